/*
 * Controls the landing craft in the platforming scene through a five-state machine. The ship
 * descends to a computed landing height and hovers while the captain is dropped off. It then waits
 * for the captain to walk back into its entrance, climbs away, and switches to the map scene once
 * the screen has faded to black. Each state's logic lives in the Enter and Update methods named
 * after it. ApplyThrust is how the ship pushes itself upward, and it also raises the engine volume
 * and glow timer that Update lowers every frame.
 */
using System;
using System.Collections.Generic;

namespace August2014Jam.Platforming
{
    class Ship : Otter.Entity
    {

        enum State
        {
            Landing,
            DroppingOff,
            Idle,
            TakingOff,
            Exiting
        }

        /// <summary>
        /// Y at which the landing ends; it starts at 0, which UpdateLanding takes to mean not yet
        /// computed.
        /// </summary>
        float landingHeight;
        Otter.Text textHeight;
        Otter.BoxCollider colliderGround;
        Otter.BoxCollider colliderEntrance;
        Otter.StateMachine<State> stateMachine;
        Otter.Image image;
        Otter.Image imageGlow;
        CameraFocus camera;
        Otter.Speed speed;
        Otter.PlatformingMovement movement;

        /// <summary>
        /// Thrust glow level: each thrust raises it by 4, capped at 30, and each Update lowers it
        /// by 2.
        /// </summary>
        int glowTimer;
        /// <summary>
        /// Each thrust sets this to 1 and each Update takes off 0.25, so the engine goes quiet 4
        /// frames after the last thrust.
        /// </summary>
        float engineVolume;

        public Ship(float x, float y)
            : base(x, y)
        {
            textHeight = new Otter.Text("", Assets.FontPixel, 9);
            colliderGround = new Otter.BoxCollider(120, 80);
            colliderEntrance = new Otter.BoxCollider(32,32);
            stateMachine = new Otter.StateMachine<State>();
            image = new Otter.Image(Assets.ImageShip);
            imageGlow = new Otter.Image(Assets.ImageGlow);
            camera = new CameraFocus();
            speed = new Otter.Speed(0, 5);
            movement = new Otter.PlatformingMovement(0, 500, 5);

            AddComponent(stateMachine);

            AddGraphic(image);
            image.CenterOrigin();
            image.Shader = new Otter.Shader(Otter.ShaderType.Fragment, Assets.ShaderSprite);
            colliderGround.CenterOrigin();
            colliderEntrance.CenterOrigin();
            // The entrance box sits 24 pixels below the ship's centre; the captain is spawned
            // there and must touch it to board.
            colliderEntrance.Y += 24;
            imageGlow.CenterOrigin();
            // The glow sits 40 pixels below the centre, the same height where ApplyThrust spawns
            // smoke.
            imageGlow.Y = 40;
            AddGraphic(imageGlow);
            AddColliders(colliderGround, colliderEntrance);
            AddComponent(camera);

            // No keys are bound to this axis or jump button; the ship's vertical speed is changed
            // by ApplyThrust.
            movement.Axis = new Otter.Axis();
            movement.JumpButton = new Otter.Button("");
            movement.Collider = colliderGround;
            movement.AddCollision(CollisionTag.Ground);

            AddComponent(movement);
            // Positive Y speed is downward, so only a vertical collision while falling faster than
            // 200 starts the damage effect; a slower touchdown does nothing.
            movement.OnCollideY += () =>
            {
                if (movement.Speed.Y > 200)
                {
                    Otter.Coroutine.Instance.Start(RoutineDamaged());
                }
            };

            AddGraphic(textHeight);
            // The height readout floats 80 pixels above the ship's centre.
            textHeight.Y = -80;

        }

        /// <summary>
        /// Runs for 30 frames after a hard hit. i is tested before it is incremented, so invert
        /// turns on at i = 2, 6, 10 and off at i = 0, 4, 8, which flashes the sprite every two
        /// frames. The sprite jitters up to 10 pixels for the first 20 frames and up to 2 after
        /// that. Offsets and invert are reset at the end.
        /// </summary>
        IEnumerator<int> RoutineDamaged()
        {
            int i = 0;
            EventRouter.Publish(GameEvent.ShakeCamera, 30, 15);
            Sounds.ShipHit.Play();
            while (i < 30)
            {
                if (i % 4 == 2)
                {
                    image.Shader.SetParameter("invert", 1);
                }
                if (i % 4 == 0)
                {
                    image.Shader.SetParameter("invert", 0);
                }
                i++;
                int shake = 10;
                if (i > 20)
                {
                    shake = 2;
                }
                image.X = Otter.Rand.Float(-shake, shake);
                image.Y = Otter.Rand.Float(-shake, shake);
                yield return 0;
            }
            image.X = 0;
            image.Y = 0;
            image.Shader.SetParameter("invert", 0);

        }

        public override void Added()
        {
            base.Added();
            // Every time the ship is added to a scene, it starts in Landing.
            stateMachine.ChangeState(State.Landing);
        }

        protected void EnterLanding()
        {
            ScenePlatforming.SetCameraFocus(this);
        }

        void ApplyThrust()
        {
            // Lowering Speed.Y pushes the ship upward by 10 per call; the smoke particle appears
            // 40 pixels below the centre, at the glow.
            movement.Speed.Y -= 10;
            Scene.Add(new Otter.Particle(X, Y + 40, Assets.ImageThrustSmoke, 32,32)
            {
                LifeSpan = Otter.Rand.Int(15,120),
                Alpha = Otter.Rand.Float(.5f, 1),
                FinalAlpha = 0,
                Layer = 5,
                ScaleX = Otter.Rand.Float(1,1.6f),
                LockScaleRatio = true,
                Angle = Otter.Rand.Angle,
                FlipX = Otter.Rand.Flip,
                FlipY = Otter.Rand.Flip,
                SpeedDir = 270 + Otter.Rand.Float(-10, 10),
                SpeedLen = 2,
                FinalSpeedLen = 0,
                FinalScaleX = Otter.Rand.Float(.5f,1.5f),
            });
            engineVolume = 1;
            glowTimer += 4;
            // Each call adds 4 and Update removes 2, so thrusting every frame raises the timer by
            // 2 per frame until it reaches 30.
            glowTimer = (int)Otter.Util.Clamp(glowTimer, 0, 30);
        }

        protected void UpdateLanding()
        {
            // Computed once. Starting at Y = 0, the check steps down 16 pixels at a time until the
            // ground collider at that height hits ground, then backs off 48. Example: if ground is
            // first hit at 320, the ship lands at Y = 272.
            if (landingHeight == 0)
            {
                while (colliderGround.Collide(X, landingHeight, CollisionTag.Ground) == null)
                {
                    landingHeight += 16;
                }
                landingHeight -= 48;
            }

            // Below Y = 100 the player must hold A to slow the fall; above it, thrust fires on its
            // own every third frame.
            if (Y > 100 && Core.Controller.A.Down)
            {
                ApplyThrust();
            }

            if (Y < 100 && Timer % 3 == 0)
            {
                ApplyThrust();
            }

            // Reaching the landing height starts the drop-off whatever the ship's current speed.
            if (Y >= landingHeight)
            {
                stateMachine.ChangeState(State.DroppingOff);
            }
        }

        protected void EnterDroppingOff()
        {
            // Pans the camera down to the entrance over 60, matching the 60-frame wait before the
            // captain appears.
            Tween(camera, new { YOffset = colliderEntrance.Y }, 60);
            Tutorial.Instance.StepComplete(GameEvent.TutorialLanded);
        }

        protected void UpdateDroppingOff()
        {
            // Sixty frames into this state, the captain is spawned at the entrance, the camera
            // follows it, and the scene stores it as its captain.
            if (stateMachine.Timer == 60)
            {
                var scene = Scene as ScenePlatforming;
                var captain = new Platforming.Captain(X, Y + colliderEntrance.Y);
                scene.Add(captain);
                Sounds.DropOff.Play();
                ScenePlatforming.SetCameraFocus(captain);
                scene.Captain = captain;
            }

            // Hover rule, also used in Idle and TakingOff: when ground is within 32 pixels below
            // and the ship is not already rising faster than 20, it thrusts, so it bobs just above
            // the ground.
            if (colliderGround.Overlap(X, Y + 32, CollisionTag.Ground) && movement.Speed.Y > -20)
            {
                ApplyThrust();
            }

            if (stateMachine.Timer == 120)
            {
                stateMachine.ChangeState(State.Idle);
            }
        }

        protected void UpdateIdle()
        {
            if (colliderGround.Overlap(X, Y + 32, CollisionTag.Ground) && movement.Speed.Y > -20)
            {
                ApplyThrust();
            }

            // When the captain touches the entrance, focus returns to the ship. The offsets are
            // set to the captain's position relative to the ship, so the view does not jump, and
            // the tween then slides it back onto the ship over 60.
            var captain = colliderEntrance.CollideEntity(X, Y, CollisionTag.Captain);
            if (captain != null)
            {
                ScenePlatforming.SetCameraFocus(this);
                camera.XOffset = captain.X - X;
                camera.YOffset = captain.Y - Y;
                captain.RemoveSelf();
                Sounds.Pickup.Play();
                stateMachine.ChangeState(State.TakingOff);
                Tween(camera, new { XOffset = 0, YOffset = 0}, 60).Ease(Otter.Ease.SineInOut);
            }
        }

        protected void EnterTakingOff()
        {
            // The return tutorial step counts only if at least one treasure has been collected.
            if (Core.TreasureCollected > 0)
            {
                Tutorial.Instance.StepComplete(GameEvent.TutorialReturn);
            }
        }

        protected void UpdateTakingOff()
        {

            if (Core.Controller.A.Down)
            {
                ApplyThrust();
            }
            if (colliderGround.Overlap(X, Y + 32, CollisionTag.Ground))
            {
                if (movement.Speed.Y > -20)
                {
                    ApplyThrust();
                }
                // Pressing X while still near the ground goes back to DroppingOff, which spawns
                // the captain again 60 frames later.
                if (Core.Controller.X.Pressed)
                {
                    stateMachine.ChangeState(State.DroppingOff);
                }
            }

            // Climbing to Y = 100 or higher leaves the planet.
            if (Y <= 100)
            {
                stateMachine.ChangeState(State.Exiting);
            }
        }

        protected void EnterExiting()
        {
            Tween(Overlay.Instance, new { FadeBlack = 1}, 60);
            Tutorial.Instance.StepComplete(GameEvent.TutorialTakeOff);
        }

        protected void UpdateExiting()
        {
            ApplyThrust();

            // Update clamps Y at -200, so the ship can meet this test while it keeps thrusting;
            // the scene switches only once the fade has also finished.
            if (Y <= -200 && Overlay.Instance.FadeBlack >= 1)
            {
                Core.Game.SwitchScene(Core.SceneMap);
            }
        }

        public override void Update()
        {
            base.Update();

            engineVolume -= .25f;
            engineVolume = Otter.Util.Clamp(engineVolume, 0, 1);

            float d = Otter.Util.Distance(X, Y, Scene.CameraCenterX, Scene.CameraCenterY);
            // Engine loudness is the engine volume scaled by the distance to the camera centre:
            // full at 0 and silent at 150 pixels or more.
            Sounds.EngineLoop.Volume = engineVolume * Otter.Util.ScaleClamp(d, 0, 150, 1, 0);

            // Wobble
            image.Angle = Otter.Util.SinScale(Timer, -2, 2);
            image.Scale = Otter.Util.SinScale(Timer, .95f, 1.05f);

            // The ship cannot rise past Y = -200, and its speed is zeroed there.
            if (Y < -200)
            {
                Y = -200;
                movement.Speed.Y = 0;
            }

            if (glowTimer > 0)
            {
                glowTimer -= 2;
                // Alpha maps the timer's range 0 to 30 onto 0.2 to 0.8 (15 gives 0.5), then
                // jitters by up to 0.2 either way.
                imageGlow.Alpha = Otter.Util.ScaleClamp(glowTimer, 0, 30, .2f, .8f);
                imageGlow.Alpha += Otter.Rand.Float(-0.2f, 0.2f);
                imageGlow.Scale = Otter.Rand.Float(.3f, .8f);
            }
            else
            {
                imageGlow.Alpha = 0;
            }


            textHeight.CenterOrigin();
            textHeight.OriginX = Otter.Util.Round(textHeight.OriginX);
            textHeight.OriginY = Otter.Util.Round(textHeight.OriginY);
            // The readout shows height above the landing point plus 32, so it reads 032m on
            // touchdown. Alpha is height mapped from 32..64 to 0..1, multiplied by downward speed
            // mapped from 0..50 to 0..1. The text is fully visible only when the ship is 64 or
            // more up and falling at 50 or faster.
            float height = landingHeight - Y + 32;
            textHeight.Alpha = Otter.Util.ScaleClamp(height, 32, 64, 0, 1) * 
                Otter.Util.ScaleClamp(movement.Speed.Y, 0, 50 , 0, 1);
            // The number is padded to three digits, so a height of 7 shows as 007m.
            textHeight.String = string.Format("{0:000}m", height);
            // Checked every frame: an overlapped breakable block breaks, and an overlapped enemy
            // takes 10 damage for each frame of contact.
            BreakableBlock b = colliderGround.CollideEntity(X, Y, CollisionTag.Breakable) as BreakableBlock;
            if (b != null)
            {
                b.Break();
            }
            Enemy enemy = colliderGround.CollideEntity(X, Y, CollisionTag.Enemy) as Enemy;
            if (enemy != null)
            {
                enemy.Damage(10);
            }
        }

        /// <summary>
        /// Before the regular draw, the image is stamped one pixel left, right, up and down with
        /// the shader's white parameter set to 1, and the parameter is then reset. The regular
        /// image covers the middle and leaves a one-pixel rim.
        /// </summary>
        public override void Prerender()
        {
            base.Prerender();
            image.Shader.SetParameter("white", 1);
            Otter.Draw.Graphic(image, X - 1, Y);
            Otter.Draw.Graphic(image, X + 1, Y);
            Otter.Draw.Graphic(image, X, Y - 1);
            Otter.Draw.Graphic(image, X, Y + 1);
            image.Shader.SetParameter("white", 0);
            
        }
    }
}
