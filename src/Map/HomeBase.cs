/*
 * The central base on the star map where carried treasure is deposited. While the ship overlaps it
 * and goes slowly, Dock counts frames and moves one treasure from Core.TreasureCollected to
 * Core.TreasureInHomeBase every 60; going fast resets the count and fades in a hint. Deposited
 * treasure appears as up to ten orbiting pellets, each popping in with a tween and a sound. The
 * tenth deposit starts RoutineFinished, which disables landing, pulls the ship in, collapses the
 * orbit and switches to the ending scene.
 */
using System;
using Otter;
using System.Collections;
using System.Collections.Generic;

namespace August2014Jam.Map
{
    class HomeBase : Entity
    {
        int dockingTimer = 0;

        Image image;
        Image imageBg1;
        Image imageBg2;
        Text textHelp;
        List<Image> imagesTreasure;
        List<float> imageAngles;
        float spinRate;
        float radiusScale;

        public HomeBase(float x, float y) : base(x, y)
        {
            image = new Image(Assets.ImageHomeBase);
            imageBg1 = Image.CreateRectangle(100, 60, Core.ColorDark);
            imageBg2 = Image.CreateRectangle(60, 100, Core.ColorDark);
            textHelp = new Text("", Assets.FontTiny, 10);
            imagesTreasure = new List<Image>();
            imageAngles = new List<float>();
            spinRate = 1.0f;
            radiusScale = 1.0f;

            AddGraphics(imageBg1, imageBg2);
            AddGraphic(image);
            AddGraphic(textHelp);

            image.CenterOrigin();
            image.Angle = 45;

            Layer = 5;

            imageBg1.CenterOrigin();
            imageBg2.CenterOrigin();

            SetHitbox(100, 100);
            Hitbox.CenterOrigin();
            Hitbox.AddTag(CollisionTag.HomeBase);

            textHelp.Y = -70;
            textHelp.Alpha = 0.0f;

            // Ten pellets sit 36 degrees apart, matching the cap of 10 deposits, and stay hidden
            // until the matching count is reached.
            for (int i = 0; i < 10; i++)
            {
                Image treasurePellet = Image.CreateCircle(4, Color.White);
                treasurePellet.CenterOrigin();
                AddGraphic(treasurePellet);
                imagesTreasure.Add(treasurePellet);
                treasurePellet.Visible = false;

                float rotation = 36 * i;
                imageAngles.Add(rotation);
            }
        }

        public override void Update()
        {
            base.Update();

            imageBg1.Angle += 0.1f;
            imageBg2.Angle -= 0.1f;

            // The hint fades out a little every frame and only the overlap branch below fades it
            // back in, so it lingers briefly after the ship leaves.
            textHelp.Alpha = Util.Approach(textHelp.Alpha, 0.0f, 0.01f);

            if (Overlap(X, Y, CollisionTag.Ship))
            {
                Ship ship = Overlapped as Ship;
                if (ship.IsGoingSlow)
                {
                    Dock();
                }
                else
                {
                    dockingTimer = 0;

                    // Show help text
                    if (Core.TreasureCollected > 0)
                    {
                        textHelp.Alpha = Util.Approach(textHelp.Alpha, 1f, 0.05f);
                        textHelp.String = "STOP TO DEPOSIT TREASURE";
                        textHelp.CenterTextOriginX();
                        textHelp.OriginX = (int)textHelp.OriginX;
                    }
                }
            }

            for (int i = 0; i < imagesTreasure.Count; i++)
            {
                Image treasure = imagesTreasure[i];
                // Each pellet is revealed once as TreasureInHomeBase passes its index, and already
                // visible ones are skipped, so the tween and sound play once per deposit.
                if (!treasure.Visible && i < Core.TreasureInHomeBase)
                {
                    treasure.Visible = true;
                    Tween(treasure, new { ScaleX = 1, ScaleY = 1 }, 60).From(new { ScaleX = 5, ScaleY = 5 }).Ease(Ease.ElasticOut);
                    Sounds.StarForm.Play();
                }

                imageAngles[i] += spinRate;
                float angle = imageAngles[i];
                // Even and odd pellets swing between 50 and 100 in opposite phase, so the ring
                // pulses alternately, and radiusScale shrinks it during the finale.
                float radius = Util.SinScale(Timer, 50, 100);
                if (i % 2 == 0)
                {
                    radius = Util.SinScale(Timer, 100, 50);
                }
                radius = radius * radiusScale;
                treasure.X = Util.PolarX(angle, radius);
                treasure.Y = Util.PolarY(angle, radius);
                treasure.Alpha = Util.SinScale(angle * 4, 0.5f, 1.0f);
            }
        }

        public void Dock()
        {
            dockingTimer++;
            // Only 60 uninterrupted frames of slow docking deposit one treasure, and the counter
            // restarts after each one, so holding still for 180 frames with treasure aboard
            // deposits three.
            if (dockingTimer == 60)
            {
                dockingTimer = 0;


                if (Core.TreasureCollected > 0 && Core.TreasureInHomeBase < 10)
                {
                    Core.TreasureInHomeBase++;
                    Core.TreasureCollected--;

                    if (Core.TreasureInHomeBase == 10)
                    {
                        Coroutine.Instance.Start(RoutineFinished());
                    }
                }
            }
        }

        /// <summary>
        /// Runs for 300 frames. Spin speed rises 0.025 per frame to 8.5 and radiusScale falls 1/300
        /// per frame to 0, collapsing the pellets into the center. Meanwhile the treasure bar
        /// slides down 90 px and the ending sound plays at frame 240, before the scene switch.
        /// </summary>
        IEnumerator RoutineFinished()
        {
            Core.LandingEnabled = false;

            Tween(Overlay.Instance, new { Dither = 1 }, 300);

            HudTreasures hudtreasure = Scene.GetEntity<HudTreasures>();
            Ship ship = Scene.GetEntity<Ship>();
            ship.ForceToPosition(X, Y, 300);

            for (var i = 0; i < 300; i++)
            {
                spinRate += 0.025f;
                radiusScale -= 1f / 300f;
                hudtreasure.Y += 0.3f;
                if (i == 240)
                {
                    Sounds.Ending.Play();
                }
                yield return 0;
            }
            Core.Game.SwitchScene(Core.SceneEnding);
        }
    }
}
