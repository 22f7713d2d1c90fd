/*
 * A projectile with a circular collider. Each frame it runs the virtual UpdateSpeed hook, moves by
 * Speed, then removes itself on hitting a breakable block (breaking it), ground, or an enemy
 * (dealing 1 damage). Bomb overrides the hook to arc under gravity. Its Removed override runs on
 * any removal, so every hit plays a sound, shakes the camera and spawns an Explosion and smoke.
 */
using Otter;

namespace August2014Jam.Platforming
{
    class Bullet : Entity
    {
        /// <summary>
        /// Velocity per frame, built with limits of 10 on each axis.
        /// </summary>
        protected Speed Speed = new Speed(10, 10);

        public Bullet(float x, float y, float size)
            : base(x, y)
        {
            this.Collider = new CircleCollider((int) size);
            this.Collider.CenterOrigin();
            this.Collider.AddTag(CollisionTag.Bullet);

        }

        /// <summary>
        /// Hook that runs before movement each frame; the base does nothing and subclasses change
        /// Speed here.
        /// </summary>
        protected virtual void UpdateSpeed()
        { 
        }

        public override void Update()
        {
            base.Update();

            UpdateSpeed();

            X += Speed.X;
            Y += Speed.Y;

            if (Overlap(X, Y, CollisionTag.Breakable))
            {
                // Anything with the Breakable tag is treated as a BreakableBlock here.
                var breakable = this.Overlapped as BreakableBlock;
                breakable.Break();
                RemoveSelf();
            }

            if (Overlap(X, Y, CollisionTag.Ground))
            {
                this.RemoveSelf();
            }

            if (Overlap(X, Y, CollisionTag.Enemy))
            {
                // Anything with the Enemy tag is treated as an Enemy and takes 1 damage.
                var enemy = this.Overlapped as Enemy;
                enemy.Damage(1);
                this.RemoveSelf();
            }
        }
    }

    class Bomb : Bullet
    {
        private Image image = Image.CreateCircle(3, Color.White);

        public Bomb(float x, float y, int direction, float pitch = 0f)
            : base(x, y, 3f)
        {
            this.Graphic = this.image;
            image.CenterOrigin();
            // direction is the thrower's facing sign, so X speed is 5 to one side or the other.
            Speed.X = 5 * direction;
            // pitch is the thrower's stick Y: -1 (up) gives -6, 0 gives -1 and 1 (down) gives 4.
            Speed.Y = -1f + pitch * 5f;
        }

        protected override void UpdateSpeed()
        {
            base.UpdateSpeed();

            // Gravity adds 0.2 per frame, and horizontal speed drains by 0.02 per frame, so a
            // speed of 5 reaches 0 after 250 frames.
            Speed.Y += 0.2f;
            Speed.X = Util.Approach(Speed.X, 0f, 0.02f);
        }

        public override void Update()
        {
            base.Update();
        }

        /// <summary>
        /// Removed runs however the bomb was removed, so hitting ground, a block or an enemy all
        /// make the same explosion.
        /// </summary>
        public override void Removed()
        {
            base.Removed();

            Sounds.Bomb.Play();

            Scene.Add(new Particle(X, Y, Assets.ImageCircleBurst, 100, 100) { LifeSpan = 10f, FinalAlpha = 0f, ScaleX = 0.1f, LockScaleRatio = true, FinalScaleX = 0.5f, Layer = -20 });
            EventRouter.Publish(GameEvent.ShakeCamera, 5, 20);
            Scene.Add(new Particle(X, Y, Assets.ImageGlow, 500, 500) { LifeSpan = 10f, FinalAlpha = 0f, ScaleX = 0.5f, LockScaleRatio = true, Layer = -20 });

            Scene.Add(new Explosion(X, Y, 500f));

            Scene.Add(new Particle(X, Y, Assets.ImagePuffLight, 32, 32) { FrameCount = 5, LifeSpan = Rand.Int(15, 30), Angle = Rand.Angle, FlipX = Rand.Flip, FlipY = Rand.Flip, Layer = -5 });
            Scene.Add(new Particle(X, Y, Assets.ImagePuffDark, 32, 32) { FrameCount = 5, LifeSpan = Rand.Int(60, 120), Angle = Rand.Angle, FlipX = Rand.Flip, FlipY = Rand.Flip, FinalAlpha = 0f, Layer = 5 });
        }
    }
}
