/*
 * A planet on the star map that rolls its own random level parameters and name at construction and
 * hands them to a lazily built ScenePlatforming. Each frame, while the ship overlaps its collider,
 * it shows a pulsing outline, publishes PlanetTargeted for HudPlanet and completes a tutorial
 * step. It also raises a looping ambient track as the ship nears. That track is loaded on a
 * BackgroundWorker the first time the ship comes in range, and Core.Reset waits on LoadingSound
 * before stopping it.
 */
using System.Collections.Generic;
using Otter;
using System.ComponentModel;

namespace August2014Jam.Map
{
    class Destination : Entity
    {
        public float Size { get; private set; }

        Image image;
        Image imageOutline;
        Image imageShadow = new Image(Assets.ImagePlanetShadow);

        public ScenePlatforming ScenePlatforming;
        public ScenePlatformingConfig SceneConfig = new ScenePlatformingConfig();

        public bool Explored;
        public bool Pillaged;

        public Music SoundAmbience;
        private float musicVolume;
        bool loadingSound = false;
        /// <summary>
        /// The DoWork handler is attached just before each start and detached by WorkLoadSound when
        /// the work finishes.
        /// </summary>
        BackgroundWorker soundLoader = new BackgroundWorker();

        /// <summary>
        /// True while the worker thread is still loading the ambient sound.
        /// </summary>
        public bool LoadingSound => soundLoader.IsBusy;

        List<string> syllables = new List<string>
        { 
            "a", "ai", "bu", "boo", "bara", "buo",
            "ca", "co", "cei",
            "dee", "di", "dy", "dia", "fare", "fei",
            "fae", "foo", "era", "ee", "eme", "eo",
            "gio", "ga", "gyu", "geo",
            "hai", "ho", "ha", "hene", "hea", "hei",
            "jo", "joa", "jimi", "jumani", "jarjar",
            "ky", "ko", "ka", "kee", "kei", "karpa", "kappa",
            "lee", "lono", "loa", "lia", "li", "ly",
            "my", "moo", "ma", "mai", "mei", "mi",
            "noo", "na", "nei", "ne", "ny",
            "pi", "pu", "poo", "pa", "pei",
            "qui", "quo", "qua", "que",
            "ra", "ro", "ru", "raha", "ronno", "ry", "rei",
            "se", "see", "sei", "syva", "sy", "sii",
            "te", "tuu", "tu", "too", "tata", "ty", "tie", "tei",
            "u",
            "vo", "va", "vy", "voo", "vu",
            "wi", "wee", "wii", "woo", "wu", "wy", "wei",
            "xo", "xi", "xaa",
            "ya", "yo", "yoo", "yi", "yu",
            "zi", "zai", "ze", "zei", "zumo", "zublaxo"
        };

        List<string> numbers = new List<string>
        {
            "I", "II", "III", "IV", "V", "VI",
            "VII", "VIII", "IX", "X", "XI", "XII", "XIII"
        };

        public Destination(float x, float y, int size = 16) : base(x, y)
        {
            Size = size;
            image = Image.CreateCircle(size, Core.ColorLight);
            imageOutline = Image.CreateCircle(size + 2, Core.ColorWhite);

            AddGraphic(imageOutline);
            imageOutline.CenterOrigin();

            AddGraphic(image);
            image.CenterOrigin();

            AddGraphic(imageShadow);
            imageShadow.CenterOrigin();
            // Scales the shadow texture so its width matches the planet's diameter, size * 2; for
            // example, radius 16 with a 64 px wide texture gives scale 0.5.
            imageShadow.Scale = size * 2f / imageShadow.Width;
            imageShadow.Color = Core.ColorBlack;
            imageShadow.Alpha = Rand.Float(0.5f, 0.8f);

            Collider = new CircleCollider(size + 10);
            Collider.AddTag(CollisionTag.Destination);
            Collider.CenterOrigin();

            // Splits size between width and height. With size 16 and shiftPower 6, modX is 6 and
            // modY is 10. Height is then 480 + 320 + 32*Rand.Int(10) and Width is 640 + 192 +
            // 32*Rand.Int(6), so extra width costs height, on a base of 30 by 40 tiles of 16 px.
            int shiftPower = Rand.Int(size);
            int modX = shiftPower;
            int modY = size - shiftPower;
            SceneConfig.Height = 16 * 30 + 32 * modY + 32 * Rand.Int(modY);
            SceneConfig.Width = 16 * 40 + 32 * modX + 32 * Rand.Int(modX);
            
            SceneConfig.TreasureDirection = Rand.Flip ? 1 : -1;

            SceneConfig.ShipStartOffset = Rand.Int(-10, 10) * 16;

            SceneConfig.TreasureDistanceOffset = Rand.Int(SceneConfig.Width / 4);

            SceneConfig.GroundLevelOffset = Rand.Int(-10, 10);

            SceneConfig.Jagginess = Rand.Int(0, 10);

            // Taking the minimum of several rolls skews these counts toward low values while still
            // allowing the top of the range.
            SceneConfig.DecaySpots = (int)Util.Min(Rand.Int(0, 20), Rand.Int(0, 20), Rand.Int(0, 20));
            SceneConfig.DecayChance = Rand.Int(5, 100);

            SceneConfig.IslandSize = (int)Util.Min(Rand.Int(10, 30), Rand.Int(10, 30));
            SceneConfig.IslandSpots = (int)Util.Min(Rand.Int(0, 20), Rand.Int(0, 20), Rand.Int(0, 20));

            SceneConfig.Platforms = (int)Util.Min(Rand.Int(5, 95), Rand.Int(5, 95), Rand.Int(5, 95));

            SceneConfig.Rooms = Rand.Int(3, size / 2);

            SceneConfig.BreakableChance = (int)Util.Min(Rand.Int(5, 95), Rand.Int(5, 95), Rand.Int(5, 95));

            int syllableCount = Rand.Int(1, 4);
            string basename = "";
            for (int i = 0; i < syllableCount; i++)
            {
                basename += Rand.ChooseElement(syllables);
            }

            if (Rand.Flip)
            {
                basename += " " + Rand.ChooseElement(numbers);
            }

            SceneConfig.Name = basename;

            Layer = 10;
        }

        public bool CloseToOtherDestination()
        {
            return Collider.Collide(X, Y, CollisionTag.Destination, CollisionTag.HomeBase) != null;
        }

        /// <summary>
        /// Creature chance is set here rather than in the constructor because it needs the scene's
        /// size. The distance from the scene center is mapped from 1000–2500 onto 0–7 and
        /// truncated, so 1750 gives 3 and anything inside 1000 gives 0.
        /// </summary>
        public override void Added()
        {
            base.Added();

            float distanceToCenter = Util.Distance(X, Y, Scene.HalfWidth, Scene.HalfHeight);
            SceneConfig.CreatureChance = (int)Util.ScaleClamp(distanceToCenter, 1000, 2500, 0, 7);
        }

        public override void Update()
        {
            base.Update();

            imageOutline.Visible = false;

            if (Overlap(X, Y, CollisionTag.Ship))
            {
                imageOutline.Visible = true;
                // This is published on every frame of overlap, and HudPlanet resets its display
                // timer on each event, which keeps its panel up while the ship stays here.
                EventRouter.Publish(GameEvent.PlanetTargeted, this);
                Tutorial.Instance.StepComplete(GameEvent.TutorialFindPlanet);
            }

            imageOutline.Alpha = Util.SinScale(Timer * 5.0f, 0.5f, 1.0f);

            // Sounds
            var ship = Scene.GetEntity<Ship>();
            if (ship != null)
            {
                if (SoundAmbience != null)
                {
                    SoundAmbience.Volume = 0.0f;

                }
                var distance = Util.Distance(ship, this);
                // Falls linearly from 0.8 at Size pixels to 0 at Size*16, which is 16 to 256 for
                // size 16. Cubing below steepens the falloff, so 0.4 becomes 0.064.
                var volume = Util.ScaleClamp(distance, Size, Size * 16f, 0.8f, 0f);
                // Loading starts only once the ship is in audible range and no load is pending, so
                // distant planets open no music stream.
                if (SoundAmbience == null && volume > 0.0f && !loadingSound)
                {
                    soundLoader.DoWork += WorkLoadSound;
                    soundLoader.RunWorkerAsync();
                    loadingSound = true;
                }
                if (SoundAmbience != null)
                {
                    SoundAmbience.Volume = volume * volume * volume;
                }
            }
        }
        
        /// <summary>
        /// Runs on the worker thread. It picks one of the eight ambience tracks and starts it
        /// silent, with a random pitch and start offset so nearby planets differ. It then clears
        /// the flag and detaches itself, letting Update restart the worker only while SoundAmbience
        /// is still null.
        /// </summary>
        private void WorkLoadSound(object sender, DoWorkEventArgs e)
        {
            if (SoundAmbience == null)
            {
                var spaceSound = Rand.ChooseElement(new List<string>
                {
                    Assets.SoundSpace1,
                    Assets.SoundSpace2,
                    Assets.SoundSpace3,
                    Assets.SoundSpace4,
                    Assets.SoundSpace5,
                    Assets.SoundSpace6,
                    Assets.SoundSpace7,
                    Assets.SoundSpace8,
                });
                SoundAmbience = new Music(spaceSound, true);
                SoundAmbience.Volume = 0.0f;
                SoundAmbience.Pitch = Rand.Float(0.01f, 1.0f);
                SoundAmbience.Offset = Rand.Int(SoundAmbience.Duration);
                SoundAmbience.Play();
            }

            loadingSound = false;
            soundLoader.DoWork -= WorkLoadSound;
        }

        /// <summary>
        /// Builds the platforming level on first request and reuses it afterward, so a revisited
        /// planet keeps its state.
        /// </summary>
        public Scene GetScene()
        {
            if (ScenePlatforming == null)
            {
                ScenePlatforming = new ScenePlatforming(this.SceneConfig);
            }
            return ScenePlatforming;
        }
    }
}
