/*
 * Checks the conditions and edge cases the jobs depend on: landing and docking limits, the ten-ore
 * cap, tutorial step marking, pause toggling, charged jumps, bombs, walkers, the lander
 * relaunching the captain, and random level generation. Like JobTests, most tests script play
 * through Player's Play steps and read Core's static state afterwards. A few call Play with no
 * steps before building Tutorial, ScenePlatforming or Ground objects directly.
 */
using System;
using System.IO;
using System.Linq;
using August2014Jam.Map;
using August2014Jam.Platforming;
using Xunit;
using static August2014Jam.Tests.Player;

namespace August2014Jam.Tests
{
    /// <summary>
    /// The rules, branches and error paths that the jobs rest on.
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void LandingNeedsASpeedBelowPointTwo()
        {
            Destination planet = null;
            bool landedFast = true;
            // The first approach thrusts five extra frames before a single brake, so no level
            // opens within 80 frames. The ship then flies back without that thrust, brakes once
            // and must land within 70 frames.
            Play("1 X", "60", (Func<string>)(() => { planet = NearestPlanet; return null; }), FlyTo(() => planet), "5 X", "1", "1 C", "80",
                (Func<string>)(() => { landedFast = Core.Game.GetScene<ScenePlatforming>() != null; return null; }), "1", FlyTo(() => planet), "1", "1 C", "70");

            Assert.False(landedFast);
            Assert.Same(planet.ScenePlatforming, Core.Game.GetScene<ScenePlatforming>());
        }

        [Fact]
        public void DockingNeedsOreASlowShipAndRoomInTheBase()
        {
            int whileFast = -1;
            int withoutOre = -1;
            // 130 idle frames over home with no ore deposit nothing. With two ore, six frames of
            // thrust keep the ship too fast to dock. After braking, one ore goes in; the base is
            // then set to 10 by hand, so the second ore stays carried.
            Play("1 X", "130", (Func<string>)(() => { withoutOre = Core.TreasureInHomeBase; return null; }),
                "~Treasures 2", "6 X", "60", (Func<string>)(() => { whileFast = Core.TreasureInHomeBase; return null; }),
                "30 C", "60", (Func<string>)(() => { Core.TreasureInHomeBase = 10; return null; }), "130");

            Assert.Equal(0, withoutOre);
            Assert.Equal(0, whileFast);
            Assert.Equal(10, Core.TreasureInHomeBase);
            Assert.Equal(1, Core.TreasureCollected);
        }

        [Fact]
        public void NoOreIsPickedUpWithTenCarried()
        {
            // With ten carried, the captain walks right 40 frames into a second ore placed by
            // Num7. That ore must stay in the level and leave the planet unpillaged.
            Play(ToFlatPlanet, Until(() => TheCaptain != null), "120", "~Treasures 10", "60 Right", "1 Num7", "40 Right");

            Assert.Equal(10, Core.TreasureCollected);
            Assert.False(TheCaptain.HasTreasure);
            Assert.Equal(2, Core.ScenePlatforming.GetEntities<TreasureBigOre>().Count);
            Assert.False(Core.ScenePlatforming.Config.Pillaged);
        }

        [Fact]
        public void StepCompleteMarksEarlierStepsOnlyWhenAsked()
        {
            // Play with no steps starts the game before a separate Tutorial is built.
            Play();
            var tutorial = new Tutorial();
            tutorial.StepComplete(GameEvent.TutorialJump);
            Assert.True(tutorial.CheckStep(GameEvent.TutorialJump));
            Assert.False(tutorial.CheckStep(GameEvent.TutorialLanded));

            // With the second argument true, earlier steps are marked too, but the later
            // TutorialLanded is not.
            tutorial.StepComplete(GameEvent.TutorialPlanetLand, true);
            Assert.True(tutorial.CheckStep(GameEvent.TutorialFlying));
            Assert.True(tutorial.CheckStep(GameEvent.TutorialPlanetSlow));
            Assert.False(tutorial.CheckStep(GameEvent.TutorialLanded));

            tutorial.StepComplete(GameEvent.TreasureGrabbed, true);
            // Grabbing treasure with earlier steps does not mark TutorialCharge, so Charge is not
            // among its earlier steps.
            Assert.False(tutorial.CheckStep(GameEvent.TutorialCharge));
        }

        [Fact]
        public void TutorialPanelOpensWithTheFirstPromptAndClosesAtTheEnd()
        {
            int open = 0;
            Play("1 X", "60", "100", (Func<string>)(() =>
            {
                // Reads the panel height once the first prompt is open. Completing TutorialTakeOff
                // with earlier steps then finishes the tutorial, and 3000 frames let the panel
                // close.
                open = Field<Otter.NineSlice>(Tutorial.Instance, "panel").PanelHeight;
                Tutorial.Instance.StepComplete(GameEvent.TutorialTakeOff, true);
                return null;
            }), "3000");

            var closed = Field<Otter.NineSlice>(Tutorial.Instance, "panel");
            Assert.Equal(16, open);
            Assert.Equal(0, closed.PanelHeight);
            Assert.False(closed.Visible);
        }

        [Fact]
        public void PauseClosesOnceWhateverStartIsPressed()
        {
            // Four Return presses with one or 40 frames between them; an even count must end
            // unpaused, back on the map.
            string output = Play("1 X", "60", "1 Return", "40", "1 Return", "1", "1 Return", "1", "1 Return", "60", "?");

            Assert.Null(Core.Game.GetScene<ScenePause>());
            Assert.NotNull(Core.Game.GetScene<SceneMap>());
            Assert.Contains("SceneMap", Screens(output)[0]);
        }

        [Fact]
        public void CaptainChargesASuperJump()
        {
            float ground = 0;
            float normal = float.MaxValue;
            float super = float.MaxValue;
            // ground is the standing Y. The first Until never succeeds, so it runs 40 frames after
            // a plain jump, keeping the highest point as the smallest Y. Down held 70 frames then
            // charges the jump, and Down with X launches it, tracked for 60 frames.
            Play(ToFlatPlanet, Until(() => TheCaptain != null), "120", "60 Right", "30", (Func<string>)(() => { ground = TheCaptain.Y; return null; }),
                "1 X", Until(() => { normal = Math.Min(normal, TheCaptain.Y); return false; }, "", 40), "70 Down", "1 Down X",
                Until(() => { super = Math.Min(super, TheCaptain.Y); return false; }, "", 60));

            // A plain jump must peak 30 to 60 units up and a charged one more than 90.
            Assert.InRange(ground - normal, 30, 60);
            Assert.True(ground - super > 90);
        }

        [Fact]
        public void BombsBreakBlocksShakeTheCameraAndBoostTheCaptain()
        {
            BreakableBlock block = null;
            float shake = 0;
            float ground = 0;
            float highest = float.MaxValue;
            bool trail = false;
            Play(ToFlatPlanet, Until(() => TheCaptain != null), "120", "60 Right", "30", (Func<string>)(() =>
            {
                ground = TheCaptain.Y;
                // Puts a breakable block 30 units right of the captain and 25 above him.
                block = new BreakableBlock(TheCaptain.X + 30, TheCaptain.Y - 25);
                Core.ScenePlatforming.Add(block);
                return null;
            }), "1 C", Until(() => !Core.ScenePlatforming.GetEntities<BreakableBlock>().Contains(block), "", 40), (Func<string>)(() =>
            {
                // Read right after the block is gone. A positive shake timer shows the explosion
                // shook the camera.
                shake = Field<float>(Core.ScenePlatforming, "shakeTimer");
                return null;
            }), "60", "6 Down C", Until(() => { highest = Math.Min(highest, TheCaptain.Y); trail |= Core.ScenePlatforming.GetEntity<CaptainTrail>() != null; return false; }, "", 40));

            Assert.DoesNotContain(block, Core.ScenePlatforming.GetEntities<BreakableBlock>());
            Assert.True(shake > 0);
            Assert.True(ground - highest > 10);
            Assert.True(trail);
        }

        [Fact]
        public void WalkersAreStunnedByABombAndKilledByTheLander()
        {
            EnemyWalker walker = null;
            EnemyWalker underLander = null;
            int afterOne = 0;
            int duringStun = 0;
            Play(ToFlatPlanet, Until(() => TheCaptain != null), "120", "60 Right", "30", (Func<string>)(() =>
            {
                // One walker stands 60 units right of the captain and the other 40 below the
                // lander, so the landed lander is the only thing that can remove it.
                walker = new EnemyWalker(TheCaptain.X + 60, TheCaptain.Y - 8);
                underLander = new EnemyWalker(Core.ScenePlatforming.Ship.X, Core.ScenePlatforming.Ship.Y + 40);
                Core.ScenePlatforming.Add(walker);
                Core.ScenePlatforming.Add(underLander);
                return null;
            }), "1 C", "20", (Func<string>)(() => { afterOne = Field<int>(walker, "health"); return null; }), "1 C", "20",
                (Func<string>)(() => { duringStun = Field<int>(walker, "health"); return null; }), "40", "1 C", "20");

            Assert.Equal(9, afterOne);
            Assert.Equal(9, duringStun);
            Assert.Equal(8, Field<int>(walker, "health"));
            Assert.Contains(walker, Core.ScenePlatforming.GetEntities<EnemyWalker>());
            Assert.DoesNotContain(underLander, Core.ScenePlatforming.GetEntities<EnemyWalker>());
        }

        [Fact]
        public void AWalkerKilledDuringItsTouchStillSendsTheCaptainBackAndDropsTheOre()
        {
            int ore = 0;
            Play(ToFlatPlanet, Until(() => TheCaptain != null), "120", TakeOre, (Func<string>)(() =>
            {
                // Counts ore entities after the captain has taken his ore, so the dropped one
                // shows as one more.
                ore = Core.ScenePlatforming.GetEntities<TreasureBigOre>().Count;
                return null;
            }), "1 Num2", "10", "8 Right", "10", "1 Num8", "400");

            Captain captain = TheCaptain;
            Assert.Empty(Core.ScenePlatforming.GetEntities<EnemyWalker>());
            // The captain must end within 16 units of the lander, collidable and unflashed, with
            // his ore back in the level and the carried count zero.
            Assert.InRange(captain.X - Core.ScenePlatforming.Ship.X, -16, 16);
            Assert.True(captain.Collidable);
            Assert.Equal(0, captain.WhiteOverlay);
            Assert.Equal(0, Overlay.Instance.FadeBlack);
            Assert.Equal(ore + 1, Core.ScenePlatforming.GetEntities<TreasureBigOre>().Count);
            Assert.False(captain.HasTreasure);
            Assert.Equal(0, Core.TreasureCollected);
        }

        [Fact]
        public void LanderSendsTheCaptainOutAgainOnXNearTheGround()
        {
            int frames = 0;
            // After the captain boards, X is pressed and the run waits up to 30 frames for him to
            // leave the level.
            Play(ToFlatPlanet, Until(() => TheCaptain != null), "200", "1 Num2", "30", "1 X", Until(() => TheCaptain == null, "", 30),
                (Func<string>)(() => TheCaptain != null || frames++ > 200 ? null : frames % 2 == 0 ? "1 C" : "1"));

            // The captain must be out again and no map scene opened, so C near the ground
            // relaunched him instead of flying off.
            Assert.NotNull(TheCaptain);
            Assert.Null(Core.Game.GetScene<SceneMap>());
        }

        [Fact]
        public void GroundKeepsItsRulesForAnySettings()
        {
            Play();
            for (int i = 0; i < 30; i++)
            {
                // Widths and heights grow in steps of 32 from 640 and 480. Even i turns creatures
                // off and i divisible by three turns breakable blocks off, so all combinations
                // occur.
                var config = new ScenePlatformingConfig
                {
                    Width = 640 + 32 * Otter.Rand.Int(40),
                    Height = 480 + 32 * Otter.Rand.Int(40),
                    ShipStartOffset = Otter.Rand.Int(-10, 10) * 16,
                    TreasureDirection = i % 2 == 0 ? 1 : -1,
                    GroundLevelOffset = Otter.Rand.Int(-10, 10),
                    Jagginess = Otter.Rand.Int(0, 10),
                    Platforms = Otter.Rand.Int(5, 95),
                    DecaySpots = Otter.Rand.Int(0, 20),
                    DecayChance = 100,
                    IslandSpots = Otter.Rand.Int(0, 20),
                    IslandSize = Otter.Rand.Int(10, 30),
                    Rooms = Otter.Rand.Int(3, 31),
                    BreakableChance = i % 3 == 0 ? 0 : 95,
                    CreatureChance = i % 2 == 0 ? 0 : 100,
                };
                // Set after Width because it is drawn from up to a quarter of the width.
                config.TreasureDistanceOffset = Otter.Rand.Int(config.Width / 4);
                var scene = new ScenePlatforming(config);
                var ground = new Ground(config);
                // Ore, walkers and blocks are read from the scene after the ground is added.
                scene.Add(ground);
                var grid = (Otter.GridCollider)ground.Collider;

                // The bottom row of 16-pixel tiles must be solid across the width. For example, a
                // 640x480 level checks 40 tiles in row 29.
                Assert.All(Enumerable.Range(0, config.Width / 16), x => Assert.True(grid.GetTile(x, config.Height / 16 - 1)));
                TreasureBigOre ore = scene.GetEntities<TreasureBigOre>().Single();
                Assert.InRange(ore.X, 0, config.Width);
                Assert.InRange(ore.Y, 0, config.Height);
                // The ore must sit clear of ground yet rest one pixel above ground or a breakable
                // block.
                Assert.False(ore.Overlap(ore.X, ore.Y, CollisionTag.Ground));
                Assert.True(ore.Overlap(ore.X, ore.Y + 1, CollisionTag.Ground, CollisionTag.Breakable));
                // Walkers must exist exactly when creature chance is above zero, and blocks
                // exactly when breakable chance is.
                Assert.Equal(config.CreatureChance > 0, scene.GetEntities<EnemyWalker>().Any());
                Assert.Equal(config.BreakableChance > 0, scene.GetEntities<BreakableBlock>().Any());
            }
        }
    }
}
