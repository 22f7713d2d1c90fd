/*
 * Keeps global game state in static fields: the game, the active scenes, the session, treasure
 * counters, palette colors and the landing switch. Reset starts a fresh run. It silences every
 * planet's ambient music in the current map, builds new title, map and ending scenes, zeroes the
 * counters and switches to the title.
 */
using Otter;
using System.Collections.Generic;
using August2014Jam.Map;

namespace August2014Jam
{
    class Core
    {
        public static Game Game;
        public static Shader ShaderScreen;

        public static Overlay Overlay;
        public static Session PlayerSession;
        public static Controller Controller;
        
        public static SceneTitle SceneTitle;
        public static SceneMap SceneMap;
        public static SceneEnding SceneEnding;
        public static ScenePlatforming ScenePlatforming;
        
        public static Tutorial Tutorial;

        /// <summary>
        /// TreasureCollected counts treasure carried by the ship; HomeBase.Dock moves it one at a
        /// time into TreasureInHomeBase, and reaching 10 starts the ending.
        /// </summary>
        public static int TreasureCollected = 0;
        public static int TreasureInHomeBase = 0;

        public static float PaletteShift = 0.0f;

        public static float IdleTime = 0.0f;

        #region COLORS

        /// <summary>
        /// These are expression-bodied, so each read builds a new Color value rather than sharing
        /// one.
        /// </summary>
        public static Color ColorBlack => Color.Black;
        public static Color ColorDark => new Color(0.26f, 0.26f, 0.26f);
        public static Color ColorNeutral => new Color(0.50f, 0.50f, 0.50f);
        public static Color ColorLight => new Color(0.75f, 0.75f, 0.75f);
        public static Color ColorWhite => Color.White;

        #endregion

        /// <summary>
        /// HomeBase clears this when the tenth treasure is deposited, and Reset turns it back on.
        /// </summary>
        public static bool LandingEnabled = true;

        internal static void Reset()
        {
            // SceneMap is read before it is replaced below, so only the planets of the map being
            // left are stopped; SceneMap must already exist here.
            List<Destination> planets = SceneMap.GetEntities<Destination>();
            foreach (Destination p in planets)
            {
                // A sound still loading is waited for, so that it is stopped with the others.
                while (p.LoadingSound)
                {
                    System.Threading.Thread.Sleep(1);
                }
                if (p.SoundAmbience != null)
                {
                    p.SoundAmbience.Stop();
                    p.SoundAmbience.Dispose();
                    p.SoundAmbience = null;
                }
            }

            Sounds.EngineLoop.Volume = 0.0f;
            SceneTitle = new SceneTitle();
            SceneMap = new SceneMap();
            SceneEnding = new SceneEnding();

            LandingEnabled = true;

            TreasureCollected = 0;
            TreasureInHomeBase = 0;

            Game.SwitchScene(SceneTitle);

            IdleTime = 0.0f;
        }

        public Core():base()
        {
        }
    }
}
