/*
 * A 320x240 overlay scene showing a pause header and controls help, stacked on the platforming
 * scene when Start is pressed and closed by the next Start press. The constructor fades a black
 * overlay and the help text in over 30 frames while the header drops in from above the screen.
 * Update keeps the camera on the position handed in, and RoutineDone plays the reverse animation
 * before removing the scene. Controller input is disabled for the 30 exit frames and enabled again
 * only after the scene has been removed.
 */
using System.Collections;
using System.Collections.Generic;
using Otter;

namespace August2014Jam
{
    class ScenePause : Scene
    {
        Image imageOverlay = Image.CreateRectangle(Core.ColorBlack);
        RichText textHeader = new RichText("Paused!", Config.RTHeaderBig);
        Text textHelp;
        float cx;
        float cy;
        
        /// <summary>
        /// x and y are the camera centre of the scene underneath, so this scene's camera shows the
        /// same view instead of its own origin.
        /// </summary>
        public ScenePause(float x, float y) : base(320, 240)
        {
            string helptext = "";
            helptext += "Controller buttons marked with ( )\n";
            helptext += "Keyboard buttons marked with [ ]\n";
            helptext += "\n";
            helptext += "In Space:\n";
            helptext += "Use (A) or [X] to move.\n";
            helptext += "Use (X) or [C] to brake.\n";
            helptext += "Use (X) or [C] while stopped to land.\n";
            helptext += "\n";
            helptext += "On a Planet:\n";
            helptext += "Use (A) or [X] to land the ship.\n";
            helptext += "Use (A) or [X] to jump.\n";
            helptext += "Use (Left Stick Down) or [DOWN] to crouch.\n";
            helptext += "Crouching lets you charge up a big jump!\n";
            helptext += "Use (X) or [C] to throw a bomb.\n";
            helptext += "Use (Left Stick Up) or [UP] to focus.\n";
            helptext += "Use explosions to boost yourself!\n";
            
            textHelp = new Otter.Text(helptext, Assets.FontPixel, 9);

            AddGraphic(imageOverlay);
            AddGraphic(textHeader);
            AddGraphic(textHelp);

            // Scroll 0 pins each graphic to the screen so the camera position does not move it.
            textHelp.Scroll = 0;
            textHelp.Color = Core.ColorWhite;
            textHelp.X = 40;
            textHelp.Y = Height/4;
            textHelp.OutlineColor = Core.ColorBlack;
            textHelp.Alpha = 0f;

            textHeader.Scroll = 0;
            textHeader.CenterOrigin();
            textHeader.X = HalfWidth;
            // The header starts 50 pixels above the top edge and is tweened down to y = 30 with a
            // back-out overshoot.
            textHeader.Y = -50;

            imageOverlay.Scroll = 0;
            imageOverlay.Alpha = 0f;

            Tween(imageOverlay, new { Alpha = 0.75f }, 30);
            Tween(textHelp, new { Alpha = 1 }, 30);
            Tween(textHeader, new { Y = 30 }, 30).Ease(Ease.BackOut);
            
            cx = x;
            cy = y;
        }

        public override void Update()
        {
            base.Update();
            CenterCamera(cx, cy);
            
            // Timer counts frames since the scene began; at 30 the fade-in has finished, so the
            // outline is added only once the text is fully opaque.
            if (Timer == 30)
            {
                textHelp.OutlineThickness = 1;
            }
            
            if (Core.Controller.Start.Pressed)
            {
                Coroutine.Instance.Start(RoutineDone());
            }
        }

        IEnumerator RoutineDone()
        {
            Core.Controller.Disable();
            // The outline is removed before fading, mirroring the fade-in, where it is added only
            // after the text is opaque.
            textHelp.OutlineThickness = 0;
            Tween(imageOverlay, new { Alpha = 0}, 30);
            Tween(textHelp, new { Alpha = 0 }, 30);
            Tween(textHeader, new { Y = -50 }, 30).Ease(Ease.BackIn);
            // The wait matches the 30-frame tweens, so the scene is removed only once everything
            // has faded or moved off screen.
            yield return Coroutine.Instance.WaitForFrames(30);
            Core.Game.RemoveScene();
            Core.Controller.Enable();
        }

    }
}
