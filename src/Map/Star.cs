/*
 * A background star drawn as two thin bars crossed at right angles, spinning slowly and flickering
 * at random. Its scroll factor gives parallax on the map but is zeroed inside ScenePlatforming.
 */
using Otter;

namespace August2014Jam.Map
{
    class Star : Entity
    {
        
        Image image1;
        Image image2;
        
        public Star(float x, float y) : base(x, y)
        {
            // The minimum of three rolls makes most stars short and long ones rare.
            var size = (int)Util.Min(Rand.Int(1, 20), Rand.Int(1, 20), Rand.Int(1, 20));

            image1 = Image.CreateRectangle(2, size, Core.ColorWhite);
            image2 = Image.CreateRectangle(2, size, Core.ColorWhite);

            AddGraphics(image1, image2);
            image1.CenterOrigin();
            image2.CenterOrigin();

            Layer = 100;

            image1.Scroll = image2.Scroll = Rand.Float(0.01f, 0.1f);
        }

        public override void Update()
        {
            base.Update();

            if (Rand.Chance(50))
            {
                image1.Alpha = Rand.Float(0.1f, 0.5f);
            }

            if (Scene is ScenePlatforming)
            {
                image1.Scroll = image2.Scroll = 0.0f;
            }

            image1.Angle += 0.1f;
            image2.Angle = image1.Angle + 90.0f;
            image2.Alpha = image1.Alpha;
        }

    }
}
