/*
 * Runs the ship on the map screen, driven by the controller each frame. The left stick turns the
 * heading, A thrusts along it and X brakes, and the built-up velocity moves the entity. When the
 * ship is slow over a Destination and X is pressed, a coroutine fades the Overlay to white and
 * switches to that destination's scene. The goingToDestination flag blocks a second start until
 * the switch happens. Each update also feeds the distance from HomeBase into Core.PaletteShift,
 * offsets the camera by velocity, clamps the position to a region around the scene and reports
 * tutorial steps.
 */
using System;
using System.Collections.Generic;
using Otter;
using System.Collections;

namespace August2014Jam.Map
{
    class Ship : Entity
    {
        /// <summary>
        /// Heading in degrees; it sets the sprite rotation, the direction of thrust and the
        /// direction the smoke drifts.
        /// </summary>
        private float thrustAngle;
        /// <summary>
        /// Acceleration added along the heading each frame: 0.05 while A is held, otherwise 0.
        /// </summary>
        private float thrust;

        private ImageSet image = new ImageSet(Assets.ImageMapShip, 16, 16);
        /// <summary>
        /// Velocity in pixels per frame, built with a limit of 3.
        /// </summary>
        private Speed speed = new Speed(3f);

        private CameraFocus camera = new CameraFocus();

        /// <summary>
        /// True from the start of GoToDestination until its scene switch; while set, landing checks
        /// are skipped and velocity decays.
        /// </summary>
        private bool goingToDestination = false;

        public Ship(float x, float y)
            : base(x, y)
        {
            this.AddGraphic(this.image);
            this.image.CenterOrigin();

            SetHitbox(16, 16);
            Hitbox.CenterOrigin();
            Hitbox.AddTag(CollisionTag.Ship);
            AddComponent(camera);

            this.Layer = -10;
        }

        /// <summary>
        /// Moves the ship to (x, y) with a sine ease over t tween units and no delay, without
        /// touching velocity.
        /// </summary>
        public void ForceToPosition(float x, float y, int t)
        {
            Tween(this, new { X = x, Y = y }, t, 0f).Ease(Ease.SineInOut);
        }

        public override void Update()
        {
            base.Update();

            // Full left stick (-1) adds 5 degrees per frame and full right subtracts 5.
            thrustAngle -= Core.Controller.AxisLeft.X * 5f;

            // Frame 0 is neutral, 1 is turning left and 2 is turning right.
            image.Frame = 0;
            if (Core.Controller.AxisLeft.X < 0f)
            {
                image.Frame = 1;
            }
            if (Core.Controller.AxisLeft.X > 0f)
            {
                image.Frame = 2;
            }

            image.Angle = thrustAngle;

            // Pressed is true only on the first frame of the press, so each press gives one burst.
            if (Core.Controller.A.Pressed)
            {
                Scene.Add(new Particle(X, Y, Assets.ImageCircleBurst, 100, 100)
                {
                    LifeSpan = 10f,
                    FinalAlpha = 0f,
                    ScaleX = 0.1f,
                    LockScaleRatio = true,
                    FinalScaleX = 1f,
                    Layer = -20,

                });
            }

            if (Core.Controller.A.Down)
            {
                thrust = 0.05f;

                // Smoke only appears when landing is enabled; it drifts opposite the heading
                // (+180) and slows to rest.
                if (Core.LandingEnabled)
                {
                    Scene.Add(new Particle(X, Y, Assets.ImageThrustSmoke, 32, 32)
                    {
                        LifeSpan = Rand.Int(15, 120),
                        Alpha = Rand.Float(0.5f, 1f),
                        FinalAlpha = 0f,
                        Layer = 5,
                        ScaleX = Rand.Float(0.3f, 0.5f),
                        LockScaleRatio = true,
                        Angle = Rand.Angle,
                        FlipX = Rand.Flip,
                        FlipY = Rand.Flip,
                        SpeedDir = this.thrustAngle + 180f,
                        SpeedLen =  0.4f,
                        FinalSpeedLen = 0f,
                        FinalScaleX = Rand.Float(0.5f, 1.5f),
                    });
                }
            }
            else
            {
                thrust = 0f;

                // Braking only works while not thrusting: 0.92 per frame takes a speed of 3 down
                // to about 1.3 after 10 frames.
                if (Core.Controller.X.Down)
                {
                    this.speed.X *= 0.92f;
                    this.speed.Y *= 0.92f;
                }
            }

            // Tiny components are snapped to zero so that braking and drag end at a true rest,
            // where speed.Length is exactly 0.
            if (Math.Abs(this.speed.X) < 0.01f)
            {
                this.speed.X = 0f;
            }
            if (Math.Abs(this.speed.Y) < 0.01f)
            {
                this.speed.Y = 0f;
            }

            this.speed.X += Util.PolarX(this.thrustAngle, this.thrust);
            this.speed.Y += Util.PolarY(this.thrustAngle, this.thrust);

            // With landing disabled the ship can still turn but never moves, because velocity is
            // zeroed after the thrust is added.
            if (!Core.LandingEnabled)
            {
                this.speed.X = 0f;
                this.speed.Y = 0f;
            }
 
            this.X += this.speed.X;
            this.Y += this.speed.Y;

            if (this.goingToDestination == false && Core.LandingEnabled)
            {
                // This uses the same 0.2 threshold as IsGoingSlow.
                if (speed.Length < 0.2f)
                {
                    if (Overlap(X, Y, CollisionTag.Destination))
                    {
                        var destination = Overlapped as Destination;

                        if (Core.Controller.X.Pressed)
                        {
                            // The coroutine sets goingToDestination on its first step, so this
                            // branch does not start it again on later frames.
                            Otter.Coroutine.Instance.Start(this.GoToDestination(destination.GetScene()));

                            Tutorial.Instance.StepComplete(GameEvent.TutorialPlanetLand, true);
                        }

                        // Being slow over a destination counts for this tutorial step even if X is
                        // never pressed.
                        Tutorial.Instance.StepComplete(GameEvent.TutorialPlanetSlow, false);
                    }
                }

                // Debug key 1 switches to the first Destination's scene at once, with no fade and
                // no landing checks.
                if (DebugInput.Instance.KeyPressed(Key.Num1))
                {
                    var destination = this.Scene.GetEntity<Destination>();
                    Core.Game.SwitchScene(destination.GetScene()); 
                }
     
            }
            else
            {
                // Drag of 0.92 per frame while a landing transition runs or landing is disabled.
                this.speed.X *= 0.92f;
                this.speed.Y *= 0.92f;
            }

            var distanceFromHome = Util.Distance(this, Scene.GetEntity<HomeBase>());
            // Distance from HomeBase is mapped from the range 800 to the scene's half width onto
            // 0..1 and clamped there, so the palette shift rises as the ship moves away from home.
            Core.PaletteShift = Util.ScaleClamp(distanceFromHome, 800f, Scene.HalfWidth, 0f, 1f);

            // The camera leads the ship by 20 times its velocity; at a speed of 3 it sits 60
            // pixels ahead.
            camera.XOffset = this.speed.X * 20f;
            camera.YOffset = this.speed.Y * 20f;

            // The ship is kept from two scene sizes before the origin to four scene sizes past it
            // on each axis.
            X = Util.Clamp(X, -Scene.Width * 2, Scene.Width * 4);
            Y = Util.Clamp(Y, -Scene.Height * 2, Scene.Height * 4);


            if (this.speed.Length > 0f)
            {
                Tutorial.Instance.StepComplete(GameEvent.TutorialFlying, false);
            }

            // X held at low speed counts as braking even when the ship was already still.
            if (Core.Controller.X.Down && this.speed.Length < 0.2f)
            {
                Tutorial.Instance.StepComplete(GameEvent.TutorialBrake, false);
            }
        }

        /// <summary>
        /// True when the velocity length is under 0.2, the same threshold used for landing and the
        /// brake tutorial.
        /// </summary>
        public bool IsGoingSlow
        {
            get
            {
                return this.speed.Length < 0.2f;
            }
        }

        /// <summary>
        /// Fades Overlay.FadeWhite to 1 over 60 units, waits 60 frames so the fade can finish, then
        /// switches scene and clears the flag.
        /// </summary>
        IEnumerator GoToDestination(Scene scene)
        {
            goingToDestination = true;

            Tween(Overlay.Instance, new { FadeWhite = 1 }, 60, 0f);

            yield return Coroutine.Instance.WaitForFrames(60);

            Core.Game.SwitchScene(scene);

            goingToDestination = false;
        }
    }
}
