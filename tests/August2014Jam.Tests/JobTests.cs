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
        static Otter.Image Marker()
        {
            return (Otter.Image)typeof(OreLocation).GetField("image", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .GetValue(Core.ScenePlatforming.GetEntity<OreLocation>());
        }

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
            Play("1 X", "60", (Func<string>)(() => { startX = Core.SceneMap.Ship.X; return null; }), "60 X", "?");
            SceneMap map = Core.SceneMap;
            Assert.True(map.Ship.X > startX + 50);
            Assert.True(map.CameraCenterX > map.Ship.X + 20);

            Play("1 X", "60", "18 Left", "1", Until(() => Core.PaletteShift > 0, "X"), (Func<string>)(() => { shift = Core.PaletteShift; return null; }), Until(() => Core.SceneMap.Ship.IsGoingSlow, "C", 300));
            Assert.True(shift > 0);
            Assert.True(Core.SceneMap.Ship.Y < Core.SceneMap.HomeBase.Y - 800);
            Assert.True(Core.SceneMap.Ship.IsGoingSlow);
        }

        [Fact]
        public void MapHudShowsDistancePlanetAndOre()
        {
            Destination planet = null;
            string output = Play("1 X", "60", (Func<string>)(() => { planet = NearestPlanet; return null; }), FlyTo(() => planet), "~Treasures 3", "1", "?");

            string screen = Screens(output)[0];
            Assert.Matches(@"\[text\] \d{4}m", screen);
            Assert.Contains("[text] " + planet.SceneConfig.Name.ToUpper(), screen);
            Assert.Contains("Caves  ", screen);
            var ore = (System.Collections.Generic.List<Otter.Image>)typeof(HudTreasures)
                .GetField("imageTreasures", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .GetValue(Core.SceneMap.GetEntity<HudTreasures>());
            Assert.Equal(3, ore.Count(i => i.Visible));
        }

        [Fact]
        public void StarMapHasSpacedPlanetsAndLoadsTheirSound()
        {
            Destination planet = null;
            Play("1 X", "60", (Func<string>)(() => { planet = NearestPlanet; return null; }), FlyTo(() => planet), Until(() => planet.SoundAmbience != null));

            SceneMap map = Core.SceneMap;
            var planets = map.GetEntities<Destination>();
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
            Play("1 X", "60", (Func<string>)(() => { planet = NearestPlanet; return null; }), FlyTo(() => planet), "1", "1 C", "30", (Func<string>)(() => { white = Overlay.Instance.FadeWhite; return null; }), Until(() => Core.ScenePlatforming != null));

            Assert.InRange(white, 0.3f, 0.7f);
            Assert.Same(planet.ScenePlatforming, Core.ScenePlatforming);
            Assert.Same(planet.SceneConfig, Core.ScenePlatforming.Config);
            Assert.True(planet.SceneConfig.Explored);
        }

        [Fact]
        public void LevelIsBuiltAndTheLanderDropsTheCaptainOff()
        {
            Play(ToPlanet, Until(() => TheCaptain != null), "120");

            ScenePlatforming level = Core.ScenePlatforming;
            Assert.NotNull(level.Ground);
            Assert.Single(level.GetEntities<Ground>());
            Assert.Single(level.GetEntities<TreasureBigOre>());
            Assert.True(TheCaptain.Overlap(TheCaptain.X, TheCaptain.Y + 1, CollisionTag.Ground, CollisionTag.Breakable));
            Assert.True(level.Ship.Y < TheCaptain.Y);
        }

        [Fact]
        public void CaptainRunsJumpsAndFocuses()
        {
            float x = 0;
            float y = 0;
            float lowest = 0;
            int focus = 0;
            float marker = 0;
            Play(ToFlatPlanet, Until(() => TheCaptain != null), "120", (Func<string>)(() => { x = TheCaptain.X; return null; }), "40 Right", "30",
                (Func<string>)(() => { y = TheCaptain.Y; return null; }), "1 X", "5", (Func<string>)(() => { lowest = TheCaptain.Y; return null; }),
                "60", "130 Up", (Func<string>)(() => { focus = TheCaptain.LookUpTimer; marker = Marker().Visible ? Marker().Alpha : 0; return null; }), "30");

            Assert.True(lowest < y - 10);
            Assert.Equal(120, focus);
            Assert.True(marker > 0.9f);
            Assert.Equal(0, Marker().Alpha);
            Assert.True(TheCaptain.X > x + 10);
        }

        [Fact]
        public void WalkerSendsTheCaptainBackAndDropsTheOre()
        {
            Play(ToFlatPlanet, Until(() => TheCaptain != null), "120", TakeOre, "1", "1 Num8", "2",
                (Func<string>)(() => { Assert.False(TheCaptain.Collidable); return null; }), "300");

            ScenePlatforming level = Core.ScenePlatforming;
            Assert.Equal(0, Core.TreasureCollected);
            Assert.False(TheCaptain.HasTreasure);
            Assert.True(TheCaptain.Collidable);
            Assert.Equal(0, TheCaptain.WhiteOverlay);
            Assert.All(level.GetEntities<EnemyWalker>(), w => Assert.Equal(0, w.WhiteOverlay));
            Assert.Contains(level.GetEntities<TreasureBigOre>(), t => t.Collidable && t.WhiteOverlay == 0);
            Assert.InRange(TheCaptain.X, level.Ship.X - 1, level.Ship.X + 1);
            Assert.Equal(0, Overlay.Instance.FadeBlack);
        }

        [Fact]
        public void TouchingTheOreCarriesItAndPillagesThePlanet()
        {
            Play(ToFlatPlanet, Until(() => TheCaptain != null), "120", TakeOre);

            Assert.Equal(1, Core.TreasureCollected);
            Assert.True(TheCaptain.HasTreasure);
            Assert.True(Core.ScenePlatforming.Config.Pillaged);
        }

        [Fact]
        public void CaptainBoardsAndTheLanderTakesOffToTheMap()
        {
            string output = Play(ToFlatPlanet, Until(() => TheCaptain != null), "200", "1 Num2", "30", "10 X", Until(() => Core.Game.GetScene<SceneMap>() != null, "X", 600));

            Assert.Null(TheCaptain);
            Assert.EndsWith("SceneMap", output.Split('\n').Last(l => l.StartsWith("[frame")).Trim());
            Assert.NotNull(Core.Game.GetScene<SceneMap>());
        }
    }
}
