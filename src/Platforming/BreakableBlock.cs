/*
 * A 32x32 solid block tagged Breakable. A bullet calls Break on it, which shakes the camera, plays
 * a sound, spawns a burst of particles and removes the block. The block also removes itself early
 * if it starts out overlapping a Treasure.
 */
using Otter;

namespace August2014Jam.Platforming
{
    class BreakableBlock : Entity
    {
        private Image image = new Image(Assets.ImageBreakable);

        public BreakableBlock(float x, float y)
            : base(x, y)
        {
            this.Graphic = this.image;

            this.SetHitbox(32, 32);
            this.Hitbox.AddTag(CollisionTag.Breakable);

            this.Layer = -10;
        }


        public override void Update()
        {
            base.Update();

            // Timer equals 5 on only one update after the block is added, so the check for an
            // overlapping Treasure runs once.
            if (Timer == 5f)
            {
                if (Overlap(X, Y, CollisionTag.Treasure))
                {
                    RemoveSelf();
                }
            }
        }

        public void Break()
        {
            EventRouter.Publish(GameEvent.ShakeCamera, 20, 10);

            Sounds.Break.Play();

            // The hitbox has its origin at the top-left, so adding 16 gives the block's centre for
            // the effects.
            var cx = this.X + 16f;
            var cy = this.Y + 16f;


            // Eight puffs at 45-degree steps cover a full circle around the centre.
            for (int i = 0; i < 8; i++)
            {
                Scene.Add(new Particle(cx, cy, Assets.ImagePuffLight, 32, 32) { FrameCount = 5, SpeedLen = 2f, FinalSpeedLen = 0f, Angle = Rand.Angle, LifeSpan = 15f, SpeedDir = 45f * i, Layer = -1, ScaleX = 0.5f, LockScaleRatio = true });
            }

            Scene.Add(new Particle(cx, cy, Assets.ImageCircleBurst, 100, 100) { LifeSpan = 20f, FinalAlpha = 0f, ScaleX = 0.3f, LockScaleRatio = true, FinalScaleX = 1f, Layer = -20 });
            Scene.Add(new Particle(cx, cy, Assets.ImageGlow, 500, 500) { LifeSpan = 10f, FinalAlpha = 0f, ScaleX = 0.5f, LockScaleRatio = true, Layer = -20 });

            // Break removes the block itself, so callers only need to call it.
            this.RemoveSelf();
        }
    }
}
