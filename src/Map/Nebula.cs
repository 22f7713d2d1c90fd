/*
 * A background cloud with random scale, flips, angle and parallax scroll, whose alpha pulses
 * between 0 and 0.3; timerOffset and rate give each nebula its own phase and speed.
 */
using Otter;

namespace August2014Jam.Map
{
    class Nebula : Entity
    {

        Image image = new Image(Assets.ImageNebula1);
        int timerOffset = 0;
        float rate = 0.0f;

        public Nebula(float x, float y) : base(x, y)
        {
            Graphic = image;
            image.Scroll = Rand.Float(0.0f, 0.5f);
            image.Scale = Rand.Float(1f, 10f);
            image.FlippedX = Rand.Flip;
            image.FlippedY = Rand.Flip;
            image.Angle = Rand.Angle;

            Layer = 100;

            timerOffset = (int)Rand.Angle;
            rate = Rand.Float(0.1f, 0.4f);
        }

        public override void Update()
        {
            base.Update();

            image.Alpha = Util.SinScale((Timer + timerOffset) * rate, 0f, 0.3f);
        }

    }
}
