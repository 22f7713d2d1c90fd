/*
 * Builds the 5000 by 5000 space map: the ship, home base, marker, HUD, nebulae, stars and 99
 * randomly placed planet destinations. Begin adds the fade overlay and the tutorial, and End
 * removes them. UpdateLast centres the camera on the ship's CameraFocus component and opens the
 * pause scene when Start is pressed.
 */
using August2014Jam.Map;

namespace August2014Jam
{
    class SceneMap : Otter.Scene
    {
        public Ship Ship;
        public HomeBase HomeBase;

        /// <summary>
        /// Total supply budget of 3200, shared among the planets in CreatePlanets.
        /// </summary>
        int planetSupply = 100 * 32;
        public SceneMap() 
            : base(5000, 5000)
        {
            
            Ship = new Ship(HalfWidth, HalfHeight);
            Add(Ship);
            HomeBase = new HomeBase(HalfWidth, HalfHeight);
            Add(HomeBase);

            Add(new MapMarker());

            Add(new HudTreasures());
            Add(new HudPlanet());

            Core.Tutorial = new Tutorial();

            for (int i = 0; i < 100; i++)
            {
                // Nebulae are placed within 0 to 2500 on each axis, and stars within 0 to 1000.
                Add(new Nebula(Otter.Rand.Float(HalfWidth), Otter.Rand.Float(HalfHeight)));
            }

            for (int i = 0; i < 200; i++)
            {
                Add(new Star(Otter.Rand.Float(Width * .2f),
                    Otter.Rand.Float(Height * .2f)));
            }


            CreatePlanets();
        }

        public void CreatePlanets()
        {

            // Each planet draws 8 to 64 supply from the budget; once the budget reaches 0 or
            // below, every later planet gets 8. Example: with 10 left, a draw of 20 brings the
            // budget to -10 and that planet gets 8.
            for (int i = 0; i < 99; i++)
            {
                int supply = Otter.Rand.Int(8, 64);
                planetSupply -= supply;
                if(planetSupply <= 0)
                {
                    supply = 8;
                }
                float x = Otter.Rand.Float(Width);
                float y = Otter.Rand.Float(Height);
                Destination d = new Destination(x, y, supply);
                Add(d);
                // The destination is added first and then moved to new random spots until
                // CloseToOtherDestination returns false.
                while (d.CloseToOtherDestination())
                {
                    d.X = Otter.Rand.Float(Width);
                    d.Y = Otter.Rand.Float(Height);
                }
            }
        }

        public override void Begin()
        {
            base.Begin();

            Add(new Overlay());
            Add(Core.Tutorial);

            // Fades in from black over 60 each time the scene begins.
            Tween(Overlay.Instance, new { FadeBlack = 0 }, 60).From(new { FadeBlack = 1 });

        }

        public override void End()
        {
            base.End();
            Overlay.Instance.RemoveSelf();
            Remove(Core.Tutorial);
        }

        public override void Update()
        {
            base.Update();
        }

        public override void UpdateLast()
        {
            base.UpdateLast();

            // Runs after all entities have updated, so the camera uses this frame's ship focus
            // position.
            CameraFocus camera = Ship.GetComponent<CameraFocus>();
            CenterCamera((int)camera.X, (int)camera.Y);


            if (Core.Controller.Start.Pressed)
            {
                Core.Game.AddScene(new ScenePause(CameraCenterX, CameraCenterY));
            }
        }
    }
}
