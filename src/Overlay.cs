/*
 * A full-screen GUI entity that draws a pulsing vignette, a faint dither, a black fade layer and a
 * white fade layer. It stores itself in the static Instance so other code can tween FadeBlack,
 * FadeWhite and Dither by name, as Ship does with FadeWhite during landing.
 */
using Otter;

namespace August2014Jam
{
    class Overlay : Entity
    {
        /// <summary>
        /// Set by the constructor, so it points at the most recently built Overlay.
        /// </summary>
        public static Overlay Instance;

        private Image imageVignette = new Image(Assets.ImageVignette);
        private Image imageOverlay = Image.CreateRectangle(Core.ColorBlack);
        private Image imageDither = new Image(Assets.ImageDither);
        private Image imageWhite = Image.CreateRectangle(Core.ColorWhite);

        public Overlay()
            : base()
        {
            AddGraphicGUI<Image>(imageVignette);
            AddGraphicGUI<Image>(imageDither);
            AddGraphicGUI<Image>(imageOverlay);
            AddGraphicGUI<Image>(imageWhite);
            
            // The dither starts at 10% opacity.
            this.imageDither.Alpha = 0.1f;

            // The white layer starts hidden and is only shown when FadeWhite is raised.
            this.imageWhite.Alpha = 0f;

            this.Layer = -1000;
            Overlay.Instance = this;
        }

        public float FadeBlack
        {
            get { return this.imageOverlay.Alpha; }
            set { this.imageOverlay.Alpha = value; }
        }

        public float FadeWhite
        {
            get { return this.imageWhite.Alpha; }
            set { this.imageWhite.Alpha = value; }
        }

        /// <summary>
        /// Alpha of the dither image; tweened by name from HomeBase.RoutineFinished.
        /// </summary>
        public float Dither
        {
            get { return this.imageDither.Alpha; }
            set { this.imageDither.Alpha = value; }
        }

        public override void Added()
        {
            base.Added();
        }

        public override void Update()
        {
            base.Update();

            // The vignette's opacity swings between 0.2 and 1, driven by the entity timer at one
            // fifth speed.
            this.imageVignette.Alpha = Util.SinScale(this.Timer * 0.2f, 0.2f, 1f);
        }
    }
}
