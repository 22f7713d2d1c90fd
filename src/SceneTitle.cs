/*
 * Title screen. The title fades in over 60 frames, then a coroutine waits for a "go" event, which
 * Update publishes whenever A, X or Start is pressed. It then fades the title out over 30 frames
 * and switches to the map scene. The credit and help lines have no tweens of their own; Update
 * copies the title's alpha onto them every frame, so all three fade together.
 */
using System.Collections;
using System.Collections.Generic;
using Otter;

namespace August2014Jam
{
    class SceneTitle : Scene
    {
        RichText richTextTitle;
        Text textName;
        Text textHelp;
        bool allowInput;
        Image imageBeach;

        public SceneTitle() : base(0, 0)
        {
            richTextTitle = new RichText("Starforger II", Config.RTHeaderBig);
            textName = new Text("a video game by sam rivers games.example", Assets.FontTiny, 10);
            textHelp = new Text("Press 1, 2, 3, 4, or F to cycle video modes.", Assets.FontTiny, 10);

            allowInput = true;

            imageBeach = new Image(Assets.ImageTest);

            AddGraphics(new Graphic[] {
                richTextTitle,
                textName,
                textHelp,
            });

            richTextTitle.Smooth = false;
            richTextTitle.X = Core.Game.HalfWidth;
            richTextTitle.CenterTextOrigin();
            richTextTitle.Y = Core.Game.HalfHeight;
            richTextTitle.Alpha = 0f;

            textName.CenterOrigin();
            // Origins are truncated to whole pixels so the centred text sits on pixel boundaries;
            // an origin of 40.5 becomes 40.
            textName.OriginX = (int)textName.OriginX;
            textName.OriginY = (int)textName.OriginY;
            textName.X = Core.Game.HalfWidth;
            textName.Y = 225;
            
            textHelp.CenterOrigin();
            textHelp.OriginX = (int)textHelp.OriginX;
            textHelp.OriginY = (int)textHelp.OriginY;
            textHelp.X = Core.Game.HalfWidth;
            textHelp.Y = 5;
            textHelp.Color = new Color("BBBBBB");
            
            Coroutine.Instance.Start(RoutineStart());
        }

        IEnumerator RoutineStart()
        {
            Tween(richTextTitle, new { Alpha = 1 }, 60);
            // This wait begins right after the fade-in tween starts, so a press during the
            // 60-frame fade-in already moves on to the fade-out.
            yield return Coroutine.Instance.WaitForEvent("go");
            Tween(richTextTitle, new { Alpha = 0}, 30);
            yield return Coroutine.Instance.WaitForFrames(30);
            Core.Game.SwitchScene(Core.SceneMap);
        }


        public override void Update()
        {
            base.Update();

            if (Core.Controller.A.Pressed || Core.Controller.X.Pressed || Core.Controller.Start.Pressed)
            {
                Coroutine.Instance.PublishEvent("go");
            }

            textHelp.Alpha = textName.Alpha = richTextTitle.Alpha;
        }
    }
}
