/*
 * Holds the relative paths of the images, fonts, shaders and sounds the game loads, as static
 * strings that other classes pass to Otter constructors such as Image, Text and Music. Every field
 * is filled through Asset, which prefixes the shared root folder and logs the registration. The
 * logging therefore happens once, when the static fields are first initialized. Config and the map
 * entities read these fields, which triggers that initialization on first use.
 */
using System;
using Otter;

namespace August2014Jam
{
    class Assets
    {
        #region IMAGES

        /// <summary>
        /// Static initializers run in declaration order the first time Assets is touched, so each
        /// path here is built and logged once per run; this one becomes "Assets/img/icon.png".
        /// </summary>
        public static string ImageIcon = Asset("img/icon.png");
        public static string ImagePalette = Asset("img/palette.png");
        public static string ImageTile = Asset("img/tile.png");
        public static string ImageTiles = Asset("img/tiles.png");
        public static string ImageTilesDark = Asset("img/tilesdark.png");
        public static string ImageTest = Asset("img/test.png");
        public static string ImageVignette = Asset("img/vignette.png");
        public static string ImageDither = Asset("img/dither.png");
        public static string ImageNebula1 = Asset("img/nebula1.png");
        public static string ImagePlanetShadow = Asset("img/planetshadow.png");
        public static string ImagePlayer = Asset("img/player.png");
        public static string ImageShip = Asset("img/ship.png");
        public static string ImageBigOre = Asset("img/bigore.png");
        public static string ImageMapShip = Asset("img/mapship.png");
        public static string ImageStar = Asset("img/star.png");
        public static string ImagePanel = Asset("img/panel.png");
        public static string ImageHomeBase = Asset("img/homebase.png");
        public static string ImageBreakable = Asset("img/breakable.png");
        public static string ImageEnemy = Asset("img/enemy.png");
        public static string ImageBigStar = Asset("img/bigstar.png");
        public static string ImageGlow = Asset("img/glow.png");
        public static string ImagePuffLight = Asset("img/pufflight.png");
        public static string ImagePuffDark = Asset("img/puffdark.png");
        public static string ImageThrustSmoke = Asset("img/thrustsmoke.png");
        public static string ImageCircleBurst = Asset("img/circleburst.png");

        #endregion

        #region FONTS
        /// <summary>
        /// Font paths go to Text and to the RichTextConfig styles in Config, and the file names are
        /// used exactly as stored, spaces included.
        /// </summary>
        public static string FontTiny = Asset("ttf/wendy.ttf");
        public static string FontPixel = Asset("ttf/Volter__28Goldfish_29.ttf");
        public static string FontBig = Asset("ttf/Reality Hyper Regular.ttf");
        #endregion

        #region SHADERS
        /// <summary>
        /// Both entries are fragment shaders, and Core keeps a Shader field for the screen pass.
        /// </summary>
        public static string ShaderScreen = Asset("shader/screen.frag");
        public static string ShaderSprite = Asset("shader/sprite.frag");
        #endregion

        #region Sound
        /// <summary>
        /// These eight looping ambience tracks are the pool Destination picks from at random when a
        /// planet's sound is first loaded.
        /// </summary>
        public static string SoundSpace1 = Asset("sfx/space1.ogg");
        public static string SoundSpace2 = Asset("sfx/space2.ogg");
        public static string SoundSpace3 = Asset("sfx/space3.ogg");
        public static string SoundSpace4 = Asset("sfx/space4.ogg");
        public static string SoundSpace5 = Asset("sfx/space5.ogg");
        public static string SoundSpace6 = Asset("sfx/space6.ogg");
        public static string SoundSpace7 = Asset("sfx/space7.ogg");
        public static string SoundSpace8 = Asset("sfx/space8.ogg");

        /// <summary>
        /// These short effects are WAV files, unlike the OGG ambience tracks above.
        /// </summary>
        public static string SoundJump = Asset("sfx/jump.wav");
        public static string SoundThrow = Asset("sfx/throw.wav");
        public static string SoundBreak = Asset("sfx/break.wav");
        public static string SoundEnemyTouch = Asset("sfx/enemytouch.wav");
        public static string SoundStarForm = Asset("sfx/starform.wav");
        public static string SoundTreasure = Asset("sfx/treasure.wav");
        public static string SoundBomb = Asset("sfx/bomb.wav");
        public static string SoundDropOff = Asset("sfx/dropoff.wav");
        public static string SoundPickup = Asset("sfx/pickup.wav");
        public static string SoundShipHit = Asset("sfx/shiphit.wav");
        public static string SoundEnding = Asset("sfx/ending.wav");
        public static string SoundBoost = Asset("sfx/boost.wav");
        public static string SoundEngineLoop = Asset("sfx/engineloop.wav");

        #endregion
        public Assets():base()
        {
        }
        /// <summary>
        /// Joins the fixed root with the relative name and writes "[ASSET] Register asset
        /// Assets/..." to the console as a side effect. It does not check that the file exists, so
        /// a wrong name only surfaces when a loader opens it.
        /// </summary>
        private static string Asset(string str)
        {
            string root = "Assets/";
            Console.WriteLine("[ASSET] Register asset {0}.", root + str);
            return root + str;
        }
    }
}
