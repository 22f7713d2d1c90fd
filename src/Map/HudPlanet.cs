/*
 * A screen-space panel describing the planet the ship is targeting. While in a scene it subscribes
 * to PlanetTargeted, and SetInfo fills its text from the planet's config and restarts a frame
 * counter. When no event arrives for 10 frames, the text and ore image fade out over 60 frames and
 * the strings are cleared at 70. Each frame it also places itself opposite the map marker on
 * screen, clamped away from the edges.
 */
using System;
using Otter;

namespace August2014Jam.Map
{
    class HudPlanet : Entity
    {
        Text textInfo;
        Text textHeader;
        NineSlice panelMain;
        Image image;

        int displayTime;

        /// <summary>
        /// This is true while the panel is faded out, so SetInfo fades in once instead of
        /// restarting the tween on every event.
        /// </summary>
        bool clear;

        public HudPlanet() : base(0, 0)
        {
            textInfo = new Text("", Assets.FontTiny, 10);
            textHeader = new Text("", Assets.FontPixel, 9);
            panelMain = new NineSlice(Assets.ImagePanel, 100, 100);

            image = new Image(Assets.ImageBigOre);

            clear = true;

            AddGraphicsGUI(textHeader, textInfo, image);

            Layer = -200;

            X = Core.Game.HalfWidth;
            Y = Core.Game.HalfHeight;

            textInfo.Y = 12;

            image.Y = -26;
            image.X = 0;
            image.Alpha = 0.0f;
        }

        public override void Added()
        {
            base.Added();

            EventRouter.Subscribe(GameEvent.PlanetTargeted, HandlePlanetTargeted, this);
        }

        public override void Removed()
        {
            base.Removed();

            // Unsubscribing on removal stops the router from calling into a panel that has left
            // its scene.
            EventRouter.Unsubscribe(this);
        }

        public override void Update()
        {
            base.Update();

            displayTime++;

            if (displayTime == 10)
            {
                Tween(textInfo, new { Alpha = 0 }, 60);
                Tween(textHeader, new { Alpha = 0 }, 60);
                Tween(image, new { Alpha = 0 }, 60);
                clear = true;
            }

            if (displayTime == 70)
            {
                textInfo.String = "";
                textHeader.String = "";
            }

            // Update position
            var marker = Scene.GetEntity<MapMarker>();
            // Mirrors the marker through the screen center; on a 320 px wide screen with the
            // marker at 260, X becomes 60.
            X = Core.Game.Width - marker.X;
            Y = Core.Game.Height - marker.Y;
            // So it doesn't close to the edge
            X = Util.Clamp(X, 0, Core.Game.Width - (16 * 5));
            Y = Util.Clamp(Y, 26, Core.Game.Height - 90);
        }

        private void HandlePlanetTargeted(EventRouter.Event e)
        {
            Destination d = e.GetData<Destination>(0);
            SetInfo(d);
        }

        public void SetInfo(Destination d)
        {
            if (clear)
            {
                clear = false;
                Tween(textInfo, new { Alpha = 1 }, 60).From(new { Alpha = 0 });
                Tween(textHeader, new { Alpha = 1 }, 60).From(new { Alpha = 0 });
                Tween(image, new { Alpha = 1 }, 60).From(new { Alpha = 0 });
            }

            displayTime = 0;

            ScenePlatformingConfig c = d.SceneConfig;

            string text = "";
            // Zero-padded fixed widths keep the columns steady as values change; for example,
            // width 832 prints as 0832.
            text += String.Format("Width  {0:0000}\n", c.Width);
            text += String.Format("Height  {0:0000}\n", c.Height);
            text += String.Format("Brittle  {0:000}\n", c.BreakableChance);
            text += String.Format("Platform  {0:000}\n", c.Platforms);
            text += String.Format("Erosion  {0:000}\n", c.DecaySpots);
            text += String.Format("Formations  {0:000}\n", c.IslandSpots);
            text += String.Format("Caves  {0:00}", c.Rooms);

            // The ore picture shows only for planets whose config is not marked pillaged.
            if (c.Pillaged)
            {
                image.Visible = false;
            }
            else
            {
                image.Visible = true;
            }

            textInfo.String = text;
            textHeader.String = String.Format("{0}", c.Name.ToUpper());
        }
    }
}
