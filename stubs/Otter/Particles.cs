// Stand-in for the Otter engine, written from the game's calls alone: particles and flashes are
// entities that keep their settings and leave when their LifeSpan is reached.
namespace Otter
{
    public class Particle : Entity
    {
        public float Alpha = 1;
        public float FinalAlpha = 1;
        public float ScaleX = 1;
        public float FinalScaleX = 1;
        public bool LockScaleRatio;
        public float Angle;
        public float FinalAngle;
        public bool FlipX;
        public bool FlipY;
        public float SpeedDir;
        public float SpeedLen;
        public float FinalSpeedLen;
        public float OffsetX;
        public float OffsetY;
        public int FrameCount = 1;

        public Particle(float x, float y, string source, int width, int height) : base(x, y)
        {
            Graphic = new ImageSet(source, width, height);
        }
    }

    public class Flash : Entity
    {
        public float Alpha = 1;

        public Flash(Color color)
        {
            Graphic = Image.CreateRectangle(color);
        }
    }
}
