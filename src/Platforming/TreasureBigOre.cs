/*
 * A large ore pickup that glows, gives off sparkles every fifth frame and can fall until it rests
 * on ground. Picking it up removes it as the base treasure does, then counts it, plays a sound,
 * completes the ore tutorial step and spawns a burst of effects.
 */
namespace August2014Jam.Platforming
{
    class TreasureBigOre : Treasure
    {
        Otter.Image image = new Otter.Image(Assets.ImageBigOre);
        Otter.Image imageGlow = new Otter.Image(Assets.ImageGlow);

        public bool HasGravity;
        /// <summary>
        /// Passed to the sprite shader's white parameter on every Update.
        /// </summary>
        public float WhiteOverlay;

        public TreasureBigOre(float x, float y)
            : base(x, y)
        {
            Graphic = image;
            image.CenterOrigin();
            
            AddGraphic(imageGlow);
            imageGlow.CenterOrigin();
            
            image.Shader = new Otter.Shader(Otter.ShaderType.Fragment, Assets.ShaderSprite);
        }

        public override void Update()
        {
            base.Update();

            imageGlow.Alpha = .3f;
            // The glow pulses in scale between 0.1 and 0.3 at a fixed alpha of 0.3.
            imageGlow.Scale = Otter.Util.SinScale(Timer * .3f, 0.1f, 0.3f);

            // The ore falls up to three pixels per frame, one pixel at a time, and stops once
            // ground or a breakable block is one pixel below. HasGravity then stays false until it
            // is set again.
            if (HasGravity)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (!Overlap(X, Y + 1, CollisionTag.Ground, CollisionTag.Breakable))
                    {
                        Y++;
                    }
                    else
                    {
                        HasGravity = false;
                    }
                }
            }

            if (Timer % 5 == 0)
            {
                Scene.Add(new Otter.Particle(X, Y, Assets.ImageStar, 64, 64)
                {
                    LifeSpan = Otter.Rand.Int(5, 15),
                    OffsetX = Otter.Rand.Int(-10, 10),
                    OffsetY = Otter.Rand.Int(-10, 10),
                    Angle = Otter.Rand.Angle,
                    FinalAngle = Otter.Rand.Angle * 3,
                    FinalScaleX = 0,
                    ScaleX = Otter.Rand.Float(.1f, .2f),
                    LockScaleRatio = true,
                    Layer = -10
                });
            }

            image.Shader.SetParameter("white", WhiteOverlay);
        }

        public override void PickedUp()
        {
            base.PickedUp();
            // Counts toward the total that TakingOff checks before completing the return tutorial
            // step.
            Core.TreasureCollected++;
            Sounds.Treasure.Play();
            Tutorial.Instance.StepComplete(GameEvent.TutorialOre);
            Scene.Add(new Otter.Particle(X, Y, Assets.ImageCircleBurst, 100, 100)
            {
                LifeSpan = 20,
                FinalAlpha = 0,
                ScaleX = .3f,
                LockScaleRatio = true,
                FinalScaleX = 1,
                Layer = -20
            });
            Scene.Add(new Otter.Flash(Otter.Color.White)
            {
                LifeSpan = 30,
                Alpha = .3f,
                Layer = -2000
            });
            Scene.Add(new Otter.Particle(X, Y, Assets.ImageGlow, 500, 500)
            {
                LifeSpan = 10,
                FinalAlpha = 0,
                ScaleX = .5f,
                LockScaleRatio = true,
                Layer = -20
            });

            // Sixteen stars at 22.5-degree steps, from 0 to 337.5, fill a full circle; each starts
            // at speed 4 and slows to 0.
            for (int i = 0; i < 16; i++)
            {
                Scene.Add(new Otter.Particle(X, Y, Assets.ImageStar, 64, 64)
                {
                    LifeSpan = 30,
                    Angle = Otter.Rand.Angle,
                    FinalAngle = Otter.Rand.Angle * 3,
                    FinalScaleX = 0,
                    ScaleX = .2f,
                    LockScaleRatio = true,
                    Layer = -10,
                    SpeedLen = 4,
                    SpeedDir = 22.5f * i,
                    FinalSpeedLen = 0
                });
            }

        }
    }

}
