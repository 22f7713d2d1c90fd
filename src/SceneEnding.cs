/*
 * Plays the ending. A black star spins and grows while the ship zooms in, wobbles, tilts and sinks
 * under a fade to black. A small ship then flies across the screen, and the game resets and
 * returns to the title. The timeline runs in a coroutine started from Begin, and Update keeps
 * spinning the star and ship by starSpeed and shipAngle, which the coroutine changes.
 */
using System.Collections.Generic;

namespace August2014Jam
{
    class SceneEnding : Otter.Scene
    {
        Otter.Image image;
        Otter.Image imageFade;
        Otter.Image imageDither;
        Otter.ImageSet imageShipSmall;
        Otter.Image imageShip;
        Otter.Image imageBigStar;
        Otter.Text textEnding;

        float shipAngle;
        float starSpeed;

        public SceneEnding()
            : base(0,0)
        {
            image = Otter.Image.CreateRectangle(Core.ColorWhite);
            imageFade = Otter.Image.CreateRectangle(Core.ColorBlack);
            imageDither = new Otter.Image(Assets.ImageDither);
            imageShipSmall = new Otter.ImageSet(Assets.ImageMapShip, 16, 16);
            imageShip = new Otter.Image(Assets.ImageShip);
            imageBigStar = new Otter.Image(Assets.ImageBigStar);
            textEnding = new Otter.Text("", Assets.FontPixel, 9);
            starSpeed = 3;
            AddGraphic(image);
            AddGraphics(imageBigStar, imageShip);
            imageBigStar.CenterOrigin();
            imageShip.CenterOrigin();
            imageShipSmall.CenterOrigin();
            imageShip.Scale = 0;
            // Moves the star's pivot 5 pixels down from its centre.
            imageBigStar.OriginY += 5;
            imageBigStar.Color = Otter.Color.Black;

            imageDither.Alpha = .1f;
            imageBigStar.Scale = .1f;

            imageFade.Alpha = 0;

            AddGraphic(imageFade);
            AddGraphic(imageDither);
            AddGraphic(imageShipSmall);

            imageBigStar.X = Core.Game.HalfWidth;
            imageBigStar.Y = Core.Game.HalfHeight;
            imageShip.X = Core.Game.HalfWidth;
            imageShip.Y = Core.Game.HalfHeight;

            imageShipSmall.Visible = false;
        }

        public override void Begin()
        {
            base.Begin();
            Otter.Coroutine.Instance.Start(RoutineEnding());
        }

        System.Collections.IEnumerator RoutineEnding()
        {
            // The coroutine sets the starting alpha and scale itself rather than relying on the
            // constructor.
            imageBigStar.Alpha = 0;
            imageShip.Scale = 0;

            // Both tweens run for 300 while the following steps play over them.
            Tween(imageBigStar, new { Alpha = 1, ScaleX = 10, ScaleY = 10 }, 300);
            Tween(imageShip, new { ScaleX = 2, ScaleY = 2 }, 300);

            yield return Otter.Coroutine.Instance.WaitForFrames(30);

            // Four random tilts of up to 30 degrees either way, one every 60 frames, make this
            // part last 240 frames.
            for (int i = 0; i < 4; i++)
            {
                float newAngle = imageShip.Angle + Otter.Rand.Float(-30, 30);
                Tween(imageShip, new { Angle = newAngle }, 30).Ease(Otter.Ease.BackInOut);
                yield return Otter.Coroutine.Instance.WaitForFrames(60);
            }

            shipAngle = 0;
            Tween(imageShip, new { Angle = -45 }, 30).Ease(Otter.Ease.BackInOut);
            Tween(imageFade, new { Alpha = 1 }, 300);

            yield return Otter.Coroutine.Instance.WaitForFrames(30);

            // The star stops spinning 30 frames into the 300-long fade; the next wait of 300
            // frames lets the fade finish.
            starSpeed = 0;

            yield return Otter.Coroutine.Instance.WaitForFrames(300);

            imageShipSmall.X = 30;
            imageShipSmall.Y = 300;
            imageShipSmall.Visible = true;
            imageShipSmall.Frame = 0;

            float angle = 55f;

            // Starting at (30, 300), below the 240-pixel-high view, the small ship moves 2 pixels
            // per frame along 55 degrees until its Y is above -50.
            while (imageShipSmall.Y > -50)
            {
                imageShipSmall.X += Otter.Util.PolarX(angle, 2);
                imageShipSmall.Y += Otter.Util.PolarY(angle, 2);
                imageShipSmall.Angle = angle;
                yield return 0;
            }

            // Game state is reset before the title scene is shown again.
            Core.Reset();

            Core.Game.SwitchScene(Core.SceneTitle);

        }

        public override void Update()
        {
            base.Update();
            imageBigStar.Angle += starSpeed;
            imageShip.Angle += shipAngle;
        }
    }
}
