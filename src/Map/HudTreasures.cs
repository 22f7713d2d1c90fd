/*
 * A bottom bar of ten slots showing how much treasure the ship carries. Each frame it hides every
 * treasure square, then shows the first Core.TreasureCollected of them, so the display follows the
 * counter without tracking changes.
 */
using Otter;
using System.Collections.Generic;

namespace August2014Jam.Map
{
    class HudTreasures : Entity
    {
        Image image = Image.CreateRectangle(100, 10, Core.ColorBlack);
        List<Image> imageSlots = new List<Image>();
        List<Image> imageTreasures = new List<Image>();

        int slotCount = 10;

        public HudTreasures() : base(0, 0)
        {
            image.Y = 230;
            image.Alpha = 0.7f;
            AddGraphicGUI(image);

            Layer = -2500;

            for (int i = 0; i < slotCount; i++)
            {
                var slot = Image.CreateRectangle(8, Core.ColorBlack);
                var treasure = Image.CreateRectangle(6, Core.ColorWhite);
                slot.Y = 231;
                // Slots are 8 px wide on a 9 px pitch, leaving 1 px gaps, so ten fit the 100 px
                // bar, and each 6 px treasure square sits 1 px inside its slot.
                slot.X = 1 + (i * 9);
                treasure.X = slot.X + 1;
                treasure.Y = slot.Y + 1;
                treasure.Visible = false;

                imageSlots.Add(slot);
                imageTreasures.Add(treasure);

                AddGraphicGUI(slot);
                AddGraphicGUI(treasure);
            }
        }

        public override void Update()
        {
            base.Update();

            foreach(Image i in imageTreasures)
            {
                i.Visible = false;
            }
            for (int i = 0; i < Core.TreasureCollected; i++)
            {
                imageTreasures[i].Visible = true;
            }

        }
    }
}
