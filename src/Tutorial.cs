/*
 * Drives the on-screen tutorial. A coroutine started in the constructor walks a fixed script of
 * prompts; for most of them it polls every frame until other code marks the matching GameEvent
 * step through StepComplete, then shows "Neat!" before moving on. Messages appear in a GUI panel
 * that grows open, types the text one character per frame, holds it and closes when an empty
 * message is sent. A new message waits while another is still typing or holding. The last instance
 * constructed is exposed through the static Instance.
 */
using System;
using Otter;
using System.Collections;
using System.Collections.Generic;

namespace August2014Jam
{
    class Tutorial : Entity
    {
        /// <summary>
        /// The panel is 300 wide; its height is tweened between 0 (closed) and 16 (open).
        /// </summary>
        NineSlice panel = new NineSlice(Assets.ImagePanel, 300, 16);
        Text textMessage = new Text("", Assets.FontPixel, 9);
        /// <summary>
        /// Becomes true only after the open tween finishes and false after the close tween.
        /// </summary>
        bool displaying = false;
        int displayTimer = 0;
        int displayTime = 0;
        public static Tutorial Instance;

        /// <summary>
        /// Set while a message types and during its 30-frame hold; other pending messages spin on
        /// it until it clears.
        /// </summary>
        bool messageUpdating = false;

        /// <summary>
        /// A step missing from the dictionary counts as incomplete; entries are only ever added as
        /// true.
        /// </summary>
        Dictionary<GameEvent, bool> stepsComplete = new Dictionary<GameEvent, bool>();
        /// <summary>
        /// Matches the order RoutineTutorial waits in, so completePrevious marks every step the
        /// script would already have passed.
        /// </summary>
        List<GameEvent> steps = new List<GameEvent>
        {
            GameEvent.TutorialFlying,
            GameEvent.TutorialBrake,
            GameEvent.TutorialFindPlanet,
            GameEvent.TutorialPlanetSlow,
            GameEvent.TutorialPlanetLand,
            GameEvent.TutorialLanded,
            GameEvent.TutorialJump,
            GameEvent.TutorialBomb,
            GameEvent.TutorialFocus,
            GameEvent.TutorialCharge,
            GameEvent.TutorialOre,
            GameEvent.TutorialReturn,
            GameEvent.TutorialTakeOff,
        };

        public Tutorial() : base(0, 0)
        {
            // GUI graphics do not scroll with the camera, so the panel stays near the top-left
            // corner of the screen.
            AddGraphicGUI(panel);
            AddGraphicGUI(textMessage);

            // A very low layer draws the tutorial above other entities.
            Layer = -5000;
            
            Instance = this;
            
            // The origin is centred vertically but left-aligned, so the panel grows up and down
            // from its middle line while its left edge stays fixed.
            panel.CenterOrigin();
            panel.OriginX = 0;
            panel.PanelHeight = 0;

            textMessage.X = 5;
            textMessage.Y = -5;

            X = 10;
            Y = 10;
            
            Coroutine.Instance.Start(RoutineTutorial());
        }

        /// <summary>
        /// Marking is idempotent. With completePrevious, every earlier step in the list is marked
        /// too, so completing TutorialJump marks Flying through Landed. A step not in the list has
        /// index -1 and marks nothing else.
        /// </summary>
        public void StepComplete(GameEvent step, bool completePrevious = false)
        {
            if (!stepsComplete.ContainsKey(step))
            {
                stepsComplete.Add(step, true);
            }
            
            if (completePrevious)
            {
                int index = steps.IndexOf(step);
                for (int i = 0; i < index; ++i)
                {
                    GameEvent previousEvent = steps[i];
                    StepComplete(previousEvent, false);
                }
            }
        }

        public bool CheckStep(GameEvent step)
        {
            if (!stepsComplete.ContainsKey(step))
            {
                return false;
            }

            return stepsComplete[step];
        }

        public override void Update()
        {
            base.Update();
            // PanelHeight changes during the tweens, so the origin is recomputed each frame to
            // keep the panel centred on its middle line.
            panel.CenterOrigin();
            panel.OriginX = 0;
        }

        public void SetMessage(string str)
        {
            // Returns at once; the text appears over the following frames.
            Coroutine.Instance.Start(RoutineSetMessage(str));
        }

        IEnumerator RoutineSetMessage(string str)
        {
            while (messageUpdating)
            {
                yield return 0;
            }
            // An empty string closes the panel instead of typing, and does nothing if the panel is
            // not displaying.
            if (str != "")
            {
                if (!displaying)
                {
                    panel.Visible = true;
                    Tween(panel, new { PanelHeight = 16 }, 30).Ease(Ease.SineOut);
                    yield return Coroutine.Instance.WaitForFrames(30);
                    displaying = true;
                }
                // One character is added per frame, so "Neat!" takes 5 frames, followed by a
                // 30-frame hold before waiting messages may proceed.
                textMessage.String = "";
                messageUpdating = true;
                while (textMessage.String != str)
                {
                    textMessage.String = str.Substring(0, textMessage.String.Length + 1);
                    yield return Coroutine.Instance.WaitForFrames(1);
                }
                yield return Coroutine.Instance.WaitForFrames(30);
                messageUpdating = false;
                displayTimer = 0;
            }
            else if (displaying)
            {
                Tween(panel, new { PanelHeight = 0 }, 30).Ease(Ease.SineOut);
                // The text is cleared as the close tween starts, so the shrinking panel is empty.
                textMessage.String = str;
                yield return Coroutine.Instance.WaitForFrames(30);
                displaying = false;
                panel.Visible = false;
            }
        }

        IEnumerator RoutineTutorial()
        {
            yield return Coroutine.Instance.WaitForFrames(30);

            SetMessage("Hold GAMEPAD (A) or KEY [X] to fly.");
            // Each loop polls once per frame. A step marked before its prompt is reached lets the
            // script pass straight on to "Neat!".
            while (!CheckStep(GameEvent.TutorialFlying))
            {
                yield return 0;
            }
            yield return RoutineNeat();
            
            SetMessage("Hold GAMEPAD (X) or KEY [C] to brake.");
            while (!CheckStep(GameEvent.TutorialBrake))
            {
                yield return 0;
            }
            yield return RoutineNeat();
            
            SetMessage("Find a planet!");
            while (!CheckStep(GameEvent.TutorialFindPlanet))
            {
                yield return 0;
            }
            yield return RoutineNeat();
            
            SetMessage("Slow down on the planet!");
            while (!CheckStep(GameEvent.TutorialPlanetSlow))
            {
                yield return 0;
            }
            yield return RoutineNeat();
            
            SetMessage("Press GAMEPAD (X) or KEY [C] to land.");
            while (!CheckStep(GameEvent.TutorialPlanetLand))
            {
                yield return 0;
            }
            yield return RoutineNeat();
            
            SetMessage("Use GAMEPAD (A) or KEY [X] to land!");
            while (!CheckStep(GameEvent.TutorialLanded))
            {
                yield return 0;
            }
            yield return RoutineNeat();
            
            SetMessage("Press GAMEPAD (A) or KEY [X] to jump.");
            while (!CheckStep(GameEvent.TutorialJump))
            {
                yield return 0;
            }
            yield return RoutineNeat();
         
            SetMessage("Press GAMEPAD (X) to KEY [C] to bomb.");
            while (!CheckStep(GameEvent.TutorialBomb))
            {
                yield return 0;
            }
            yield return RoutineNeat();
                       
            SetMessage("Hold GAMEPAD (L. STICK UP) or KEY [UP] to focus.");
            while (!CheckStep(GameEvent.TutorialFocus))
            {
                yield return 0;
            }
            yield return RoutineNeat();

            SetMessage("Hold GAMEPAD (L. STICK DOWN) or KEY [DOWN] to charge.");
            while (!CheckStep(GameEvent.TutorialCharge))
            {
                yield return 0;
            }
            yield return RoutineNeat();

            // A timed prompt with no step check: 60*6 = 360 frames before the next message.
            SetMessage("Jump while charged for a super jump!");
            yield return Coroutine.Instance.WaitForFrames(60*6);

            SetMessage("Now find the ore!");
            while (!CheckStep(GameEvent.TutorialOre))
            {
                yield return 0;
            }
            yield return RoutineNeat();
            
            SetMessage("Return to the ship!");
            while (!CheckStep(GameEvent.TutorialReturn))
            {
                yield return 0;
            }
            yield return RoutineNeat();
            
            SetMessage("Hold GAMEPAD (A) or KEY [X] to take off!");
            while (!CheckStep(GameEvent.TutorialTakeOff))
            {
                yield return 0;
            }
            yield return RoutineNeat();
            
            SetMessage("Bring home 10 pieces of ore.");
            yield return Coroutine.Instance.WaitForFrames(60*3);
            
            SetMessage("Press GAMEPAD (START) or KEY [ENTER] for help.");
            yield return Coroutine.Instance.WaitForFrames(60*10);
            
            SetMessage("Good luck!");
            yield return Coroutine.Instance.WaitForFrames(60*2);

            // The empty message closes the panel once "Good luck!" has been typed and held.
            SetMessage("");
        }

        /// <summary>
        /// SetMessage only starts the typing. "Neat!" needs 5 typing frames plus a 30-frame hold,
        /// which fits within the 60-frame wait, so the next prompt starts without queueing.
        /// </summary>
        IEnumerator RoutineNeat()
        {
            yield return Coroutine.Instance.WaitForFrames(30);
            SetMessage("Neat!");
            yield return Coroutine.Instance.WaitForFrames(60);
        }

    }
}
