/*
 * Drives the game through scripted input and checks the state and printed output it leaves, one
 * test per player-facing job. Each test passes Play a list of steps: a frame count with optional
 * keys, "?" captures whose screens Screens returns in order, "~" console commands, Until waits and
 * Func<string> steps that read or change live state mid-run. Player's shared routes (ToPlanet,
 * ToFlatPlanet, FlyTo, TakeOre) shorten the common paths. Assertions read the static Core state
 * after the last step, so the order of steps decides what each captured value means.
 */
using System;
using System.Linq;
using August2014Jam.Map;
using August2014Jam.Platforming;
using Xunit;
using static August2014Jam.Tests.Player;

namespace August2014Jam.Tests
{
    /// <summary>
    /// One test for each of the game's jobs, played from the program's start.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// Reads the private image field of the level's OreLocation entity through Field, so it
        /// needs a live ScenePlatforming. CaptainRunsJumpsAndFocuses checks the marker's Visible
        /// and Alpha.
        /// </summary>
        static Otter.Image Marker()
        {
            return Field<Otter.Image>(Core.ScenePlatforming.GetEntity<OreLocation>(), "image");
        }

        /// <summary>
        /// Each key must leave the title. The first capture comes before the 90-frame wait, so the
        /// name is not shown yet. The second comes after that wait, and one key press plus 60
        /// frames must reach SceneMap.
        /// </summary>
        [Theory]
        [InlineData("X")]
        [InlineData("C")]
        [InlineData("Return")]
        public void TitleFadesInAndGoesToTheMap(string key)
        {
            string output = Play("?", "90", "?", "1 " + key, "60");

            string[] screens = Screens(output);
            Assert.DoesNotContain("[text] Starforger II", screens[0]);
            Assert.Contains("[text] Starforger II", screens[1]);
            Assert.Contains("] SceneMap", output);
            Assert.NotNull(Core.Game.GetScene<SceneMap>());
        }

        [Fact]
        public void VideoModesScaleTheWindowAndGoFullscreen()
        {
            // Num3, Num1 and F each run for one frame before a capture. The screens therefore show
            // scale 3 (960x720, three times 320x240), then scale 1, then fullscreen.
            string[] screens = Screens(Play("1 Num3", "?", "1 Num1", "?", "1 F", "?"));

            Assert.Contains("window 960x720 windowed", screens[0]);
            Assert.Contains("window 320x240 windowed", screens[1]);
            Assert.Contains("fullscreen", screens[2]);
        }

        [Fact]
        public void MapShipTurnsThrustsAndBrakes()
        {
            float startX = 0;
            float shift = 0;
            // The start X is read inside a step because the ship exists only once the map is up.
            // Holding X for 60 frames must then move it more than 50 units, with the camera
            // leading by over 20.
            Play("1 X", "60", (Func<string>)(() => { startX = Core.SceneMap.Ship.X; return null; }), "60 X", "?");
            SceneMap map = Core.SceneMap;
            Assert.True(map.Ship.X > startX + 50);
            Assert.True(map.CameraCenterX > map.Ship.X + 20);

            // Turns left for 18 frames, thrusts until the palette shift starts and records that
            // shift. It then brakes with C for up to 300 frames until IsGoingSlow. A smaller Y is
            // higher, so the ship must end more than 800 above home.
            Play("1 X", "60", "18 Left", "1", Until(() => Core.PaletteShift > 0, "X"), (Func<string>)(() => { shift = Core.PaletteShift; return null; }), Until(() => Core.SceneMap.Ship.IsGoingSlow, "C", 300));
            Assert.True(shift > 0);
            Assert.True(Core.SceneMap.Ship.Y < Core.SceneMap.HomeBase.Y - 800);
            Assert.True(Core.SceneMap.Ship.IsGoingSlow);
        }

        [Fact]
        public void MapHudShowsDistancePlanetAndOre()
        {
            Destination planet = null;
            // NearestPlanet is read, and FlyTo is given a lambda, inside the run because no map
            // exists before the title is left. "~Treasures 3" sets the carried ore, so exactly
            // three HUD ore images show.
            string output = Play("1 X", "60", (Func<string>)(() => { planet = NearestPlanet; return null; }), FlyTo(() => planet), "~Treasures 3", "1", "?");

            string screen = Screens(output)[0];
            // The distance label is the home-to-ship distance with four digits and no decimals.
            // For example, 123.6 prints as 0124.
            Assert.Contains(string.Format("[text] {0:0000}m", Otter.Util.Distance(Core.SceneMap.HomeBase, Core.SceneMap.Ship)), screen);
            Assert.Contains("[text] " + planet.SceneConfig.Name.ToUpper(), screen);
            Assert.Contains("Caves  ", screen);
            // Reads the HUD's private image list. The count of visible images must match the ore
            // set by the console command.
            var ore = Field<System.Collections.Generic.List<Otter.Image>>(Core.SceneMap.GetEntity<HudTreasures>(), "imageTreasures");
            Assert.Equal(3, ore.Count(i => i.Visible));
        }

        [Fact]
        public void StarMapHasSpacedPlanetsAndLoadsTheirSound()
        {
            Destination planet = null;
            // After reaching the nearest planet, waits until its ambience sound has been loaded.
            Play("1 X", "60", (Func<string>)(() => { planet = NearestPlanet; return null; }), FlyTo(() => planet), Until(() => planet.SoundAmbience != null));

            SceneMap map = Core.SceneMap;
            var planets = map.GetEntities<Destination>();
            // There must be 99 destinations, none of them too close to another. Each needs a name
            // and a level of at least 640x480, and there must be 100 nebulae and 200 stars.
            Assert.Equal(99, planets.Count);
            Assert.All(planets, d => Assert.False(d.CloseToOtherDestination()));
            Assert.All(planets, d => Assert.True(d.SceneConfig.Name.Length > 0 && d.SceneConfig.Width >= 640 && d.SceneConfig.Height >= 480));
            Assert.Equal(100, map.GetEntities<Nebula>().Count);
            Assert.Equal(200, map.GetEntities<Star>().Count);
            Assert.NotNull(planet.SoundAmbience);
        }

        [Fact]
        public void LandingOnAPlanetFadesToItsLevel()
        {
            Destination planet = null;
            float white = 0;
            // One idle frame, one frame of C to land, then 30 frames into the fade the white
            // amount is sampled. The run then waits for the captain to appear.
            Play("1 X", "60", (Func<string>)(() => { planet = NearestPlanet; return null; }), FlyTo(() => planet), "1", "1 C", "30", (Func<string>)(() => { white = Overlay.Instance.FadeWhite; return null; }), Until(() => TheCaptain != null));

            // A value between 0.3 and 0.7 means the sample fell mid-fade. Afterwards the level
            // must be the destination's own scene and config, marked explored, with no black fade
            // left.
            Assert.InRange(white, 0.3f, 0.7f);
            Assert.Same(planet.ScenePlatforming, Core.ScenePlatforming);
            Assert.Same(planet.SceneConfig, Core.ScenePlatforming.Config);
            Assert.True(planet.SceneConfig.Explored);
            Assert.Equal(0, Overlay.Instance.FadeBlack);
        }

        [Fact]
        public void LevelIsBuiltAndTheLanderDropsTheCaptainOff()
        {
            float thrusting = 0, falling = -1;
            // Samples the engine loop volume at two points in the lander's descent. The first,
            // once Y passes 90, must be audible; the second, past 150, must be silent.
            Play(ToFlatPlanet, Until(() => Core.ScenePlatforming?.Ship?.Y > 90), (Func<string>)(() => { thrusting = Sounds.EngineLoop.Volume; return null; }),
                Until(() => Core.ScenePlatforming.Ship.Y > 150), (Func<string>)(() => { falling = Sounds.EngineLoop.Volume; return null; }));
            // A second run waits 120 frames after the captain appears, so he has landed before his
            // footing is checked.
            Play(ToPlanet, Until(() => TheCaptain != null), "120");

            ScenePlatforming level = Core.ScenePlatforming;
            Assert.NotNull(level.Ground);
            Assert.Single(level.GetEntities<Ground>());
            Assert.Single(level.GetEntities<TreasureBigOre>());
            // Standing is tested by overlapping ground or a breakable block one pixel below the
            // captain.
            Assert.True(TheCaptain.Overlap(TheCaptain.X, TheCaptain.Y + 1, CollisionTag.Ground, CollisionTag.Breakable));
            Assert.True(level.Ship.Y < TheCaptain.Y);
            Assert.True(thrusting > 0);
            Assert.Equal(0, falling);
        }

        [Fact]
        public void CaptainRunsJumpsAndFocuses()
        {
            float x = 0;
            float y = 0;
            float lowest = 0;
            int focus = 0;
            float marker = 0;
            // Records X, walks right 40 frames, settles 30 frames, records Y, jumps for one frame
            // and samples Y five frames later. After 60 more frames, Up is held for 130 frames
            // while the focus timer and marker alpha are sampled. A last 30 frames without Up
            // follows.
            Play(ToFlatPlanet, Until(() => TheCaptain != null), "120", (Func<string>)(() => { x = TheCaptain.X; return null; }), "40 Right", "30",
                (Func<string>)(() => { y = TheCaptain.Y; return null; }), "1 X", "5", (Func<string>)(() => { lowest = TheCaptain.Y; return null; }),
                "60", "130 Up", (Func<string>)(() => { focus = TheCaptain.LookUpTimer; marker = Marker().Visible ? Marker().Alpha : 0; return null; }), "30");

            // A smaller Y is higher, so the jump must rise more than 10 units within five frames.
            Assert.True(lowest < y - 10);
            // Holding Up for 130 frames must leave LookUpTimer at exactly 120. The marker must
            // then be nearly opaque and fade to zero within the final 30 frames.
            Assert.Equal(120, focus);
            Assert.True(marker > 0.9f);
            Assert.Equal(0, Marker().Alpha);
            Assert.True(TheCaptain.X > x + 10);
        }

        [Fact]
        public void WalkerSendsTheCaptainBackAndDropsTheOre()
        {
            // After TakeOre, Num8 places a walker that touches the captain. Two frames later he
            // must not be collidable, and 300 frames give the return trip time to finish.
            Play(ToFlatPlanet, Until(() => TheCaptain != null), "120", TakeOre, "1", "1 Num8", "2",
                (Func<string>)(() => { Assert.False(TheCaptain.Collidable); return null; }), "300");

            ScenePlatforming level = Core.ScenePlatforming;
            Assert.Equal(0, Core.TreasureCollected);
            Assert.False(TheCaptain.HasTreasure);
            Assert.True(TheCaptain.Collidable);
            Assert.Equal(0, TheCaptain.WhiteOverlay);
            Assert.All(level.GetEntities<EnemyWalker>(), w => Assert.Equal(0, w.WhiteOverlay));
            // The carried ore must be back in the level as a collidable entity with no white
            // flash. The captain must stand within one unit of the lander, with every overlay
            // cleared.
            Assert.Contains(level.GetEntities<TreasureBigOre>(), t => t.Collidable && t.WhiteOverlay == 0);
            Assert.InRange(TheCaptain.X, level.Ship.X - 1, level.Ship.X + 1);
            Assert.Equal(0, Overlay.Instance.FadeBlack);
        }

        [Fact]
        public void TouchingTheOreCarriesItAndPillagesThePlanet()
        {
            // Taking the ore raises the carried count to one and marks this planet's config as
            // pillaged.
            Play(ToFlatPlanet, Until(() => TheCaptain != null), "120", TakeOre);

            Assert.Equal(1, Core.TreasureCollected);
            Assert.True(TheCaptain.HasTreasure);
            Assert.True(Core.ScenePlatforming.Config.Pillaged);
        }

        [Fact]
        public void CaptainBoardsAndTheLanderTakesOffToTheMap()
        {
            // Num2 brings the lander to the captain. After 30 frames, X held 10 frames boards,
            // then X is pressed for up to 600 frames until the map scene exists.
            string output = Play(ToFlatPlanet, Until(() => TheCaptain != null), "200", "1 Num2", "30", "10 X", Until(() => Core.Game.GetScene<SceneMap>() != null, "X", 600));

            Assert.Null(TheCaptain);
            // The last "[frame" line printed must name SceneMap, showing the map was the final
            // scene entered.
            Assert.EndsWith("SceneMap", output.Split('\n').Last(l => l.StartsWith("[frame")).Trim());
            Assert.NotNull(Core.Game.GetScene<SceneMap>());
        }
        [Fact]
        public void StoppedOverHomeTheShipDepositsOneOreASecond()
        {
            int before = -1;
            int after = -1;
            // Parks over home with three ore. It waits for the first deposit, samples 59 frames
            // later, then samples again one frame after that. This shows deposits are 60 frames
            // apart, and 300 more frames empty the hold into the base.
            Play("1 X", "60", "~Treasures 3", Until(() => Core.TreasureInHomeBase == 1), "59", (Func<string>)(() => { before = Core.TreasureInHomeBase; return null; }),
                "1", (Func<string>)(() => { after = Core.TreasureInHomeBase; return null; }), "300");

            Assert.Equal(1, before);
            Assert.Equal(2, after);
            Assert.Equal(3, Core.TreasureInHomeBase);
            Assert.Equal(0, Core.TreasureCollected);
            Assert.True(Core.LandingEnabled);
        }

        [Fact]
        public void TenthOreRunsTheEndingAndResetsToTheTitle()
        {
            SceneMap map = null;
            float dither = 0;
            // Ten deposited ore start the ending. The dither is sampled 299 frames after the tenth
            // deposit, then the run waits for the title scene to return.
            string output = Play("1 X", "60", (Func<string>)(() => { map = Core.SceneMap; return null; }), "~Treasures 10", Until(() => Core.TreasureInHomeBase == 10),
                "299", (Func<string>)(() => { dither = Overlay.Instance.Dither; return null; }), Until(() => Core.Game.GetScene<SceneTitle>() != null));

            Assert.True(dither > 0.9f);
            // SceneEnding must be followed directly by a frame line for SceneTitle. A new map with
            // 99 destinations and zeroed counters shows the whole game was reset.
            Assert.Matches(@"SceneEnding\s+\[frame \d+\] SceneTitle", output);
            Assert.NotSame(map, Core.SceneMap);
            Assert.Equal(99, Core.SceneMap.GetEntities<Destination>().Count);
            Assert.Equal(0, Core.TreasureInHomeBase);
            Assert.Equal(0, Core.TreasureCollected);
            Assert.True(Core.LandingEnabled);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void StartShowsTheHelpAndStartAgainClosesIt(bool onPlanet)
        {
            Platforming.Ship lander = null;
            // The lander is captured after 30 frames; it is null on the map. It must be the same
            // object after pausing and unpausing, so pausing keeps the level. screens[0] is the
            // pause screen and screens[1] the screen after the second Return.
            string output = Play(onPlanet ? ToPlanet : new object[] { "1 X", "60" }, "30", (Func<string>)(() => { lander = Core.ScenePlatforming?.Ship; return null; }),
                "1 Return", "40", "?", "1 Return", "40", "?");

            string[] screens = Screens(output);
            Assert.Contains("ScenePause", screens[0]);
            Assert.Contains("[text] Paused!", screens[0]);
            Assert.Contains("Use (X) or [C] to throw a bomb.", screens[0]);
            Assert.DoesNotContain("Paused!", screens[1]);
            Assert.Null(Core.Game.GetScene<ScenePause>());
            Assert.Contains(onPlanet ? "ScenePlatforming" : "SceneMap", screens[1]);
            Assert.Same(lander, Core.ScenePlatforming?.Ship);
        }

        [Fact]
        public void TutorialPromptsAdvanceAsThePlayerDoesEachStep()
        {
            // The fly prompt stays up through 100 and 300 idle frames. Thirty frames of X complete
            // the flying step, after which the brake prompt shows while its own step is still
            // open.
            string[] screens = Screens(Play("1 X", "60", "100", "?", "300", "?", "30 X", "300", "?"));

            Assert.Contains("[text] Hold GAMEPAD (A) or KEY [X] to fly.", screens[0]);
            Assert.Contains("[text] Hold GAMEPAD (A) or KEY [X] to fly.", screens[1]);
            Assert.Contains("[text] Hold GAMEPAD (X) or KEY [C] to brake.", screens[2]);
            Assert.True(Tutorial.Instance.CheckStep(GameEvent.TutorialFlying));
            Assert.False(Tutorial.Instance.CheckStep(GameEvent.TutorialBrake));
        }

        [Fact]
        public void DebugConsoleRunsItsCommands()
        {
            // Each console command runs for a frame before a capture. "WindowScale big" must be
            // rejected with a message naming the Float parameter. The ore count is checked inside
            // a step because Reset later zeroes it.
            string output = Play("~WindowScale 3", "1", "?", "~Shader 0", "1", "?", "~Shader 1", "1", "?", "~FullScreen 800 600", "1", "?",
                "~WindowScale big", "~Treasures 4", "1", (Func<string>)(() => { Assert.Equal(4, Core.TreasureCollected); return null; }),
                "1 X", "60", "~Reset", "1");

            string[] screens = Screens(output);
            Assert.Contains("window 960x720 windowed, 1 screen shader(s)", screens[0]);
            Assert.Contains("0 screen shader(s)", screens[1]);
            Assert.Contains("1 screen shader(s)", screens[2]);
            Assert.Contains("window 800x600 fullscreen", screens[3]);
            Assert.Contains("[console] WindowScale takes (Float)", output);
            // Reset issued on the map must print, and the next frame line must show SceneTitle.
            Assert.Matches(@"SceneMap\s+\[console\] Reset\s+\[frame \d+\] SceneTitle", output);
            Assert.Equal(0, Core.TreasureCollected);
        }

        [Fact]
        public void DebugKeysReachAPlanetAndPlaceThings()
        {
            Destination first = null;
            float shipX = 0;
            // The first destination is recorded while still on the map. Num7 then adds a second
            // ore and Num8 a walker. Num2 gives the lander and captain the same X, checked one
            // frame after the lander's X is read.
            Play(ToFlatPlanet, (Func<string>)(() => { first = Core.SceneMap.GetEntity<Destination>(); return null; }), Until(() => TheCaptain != null), "120",
                "60 Right", "1 Num7", "1", "1 Num8", "1", "1 Num2", (Func<string>)(() => { shipX = Core.ScenePlatforming.Ship.X; return null; }), "1");

            ScenePlatforming level = Core.ScenePlatforming;
            Assert.Same(first.ScenePlatforming, level);
            Assert.Equal(2, level.GetEntities<TreasureBigOre>().Count);
            Assert.Single(level.GetEntities<EnemyWalker>());
            Assert.Equal(shipX, TheCaptain.X);
        }
    }
}
