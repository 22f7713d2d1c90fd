using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace August2014Jam.Tests
{
    /// <summary>
    /// Plays the game from its own entry point with keys on standard input. A step is an input line,
    /// or a function asked for lines until it answers null.
    /// </summary>
    static class Player
    {
        static float heading;

        public static string Play(params object[] steps)
        {
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            heading = 0;
            Core.TreasureCollected = 0;
            Core.TreasureInHomeBase = 0;
            Core.LandingEnabled = true;
            Core.ScenePlatforming = null;
            var output = new StringWriter();
            Console.SetOut(output);
            Console.SetIn(new Script(steps));
            typeof(Core).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] });
            return output.ToString();
        }

        /// <summary>
        /// Holds the keys a frame at a time until done, for at most the given frames.
        /// </summary>
        public static Func<string> Until(Func<bool> done, string keys = "", int frames = 3000)
        {
            return () => done() || frames-- <= 0 ? null : "1 " + keys;
        }

        /// <summary>
        /// Steers the map ship onto the target and stops there, turning while it brakes and then
        /// thrusting; the ship's heading is known from the turns this script makes.
        /// </summary>
        public static Func<string> FlyTo(Func<Otter.Entity> target, int frames = 3000)
        {
            float lastX = float.NaN;
            float lastY = 0;
            return () =>
            {
                Map.Ship ship = Core.SceneMap.Ship;
                float dx = target().X - ship.X;
                float dy = target().Y - ship.Y;
                float speed = float.IsNaN(lastX) ? 0 : Otter.Util.Distance(lastX, lastY, ship.X, ship.Y);
                lastX = ship.X;
                lastY = ship.Y;
                float distance = (float)Math.Sqrt(dx * dx + dy * dy);
                if ((distance < 8 && ship.IsGoingSlow) || frames-- <= 0)
                {
                    return null;
                }
                float turn = (float)(Math.Atan2(-dy, dx) * 180 / Math.PI) - heading;
                turn = ((turn % 360) + 540) % 360 - 180;
                if (Math.Abs(turn) > 2.5f && distance > 8)
                {
                    heading += turn > 0 ? 5 : -5;
                    return turn > 0 ? "1 Left C" : "1 Right C";
                }
                return distance > speed * 12.5f + 4 ? "1 X" : "1 C";
            };
        }

        /// <summary>
        /// The nearest planet that lies at least 200 pixels from the ship.
        /// </summary>
        public static Map.Destination NearestPlanet
        {
            get
            {
                Map.Ship ship = Core.SceneMap.Ship;
                return Core.SceneMap.GetEntities<Map.Destination>().Where(d => Otter.Util.Distance(d, ship) >= 200)
                    .OrderBy(d => Otter.Util.Distance(d, ship)).First();
            }
        }

        /// <summary>
        /// A private field of the game's, where it keeps no other way to see it.
        /// </summary>
        public static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(target);
        }

        /// <summary>
        /// What each "?" printed, in order.
        /// </summary>
        public static string[] Screens(string output)
        {
            return output.Split("[screen]").Skip(1).ToArray();
        }

        /// <summary>
        /// Walks right, away from the lander, drops an ore there by debug key 7 and runs into it.
        /// </summary>
        public static object[] TakeOre
        {
            get { return new object[] { "40 Right", "1 Num7", Until(() => Core.TreasureCollected > 0, "Right", 60) }; }
        }

        /// <summary>
        /// From the title to the map, then the first planet by debug key 1.
        /// </summary>
        public static readonly object[] ToPlanet = { "1 X", "60", "1 Num1", "1" };

        /// <summary>
        /// The same, with the first planet's settings made plain: a flat surface and nothing else.
        /// </summary>
        public static readonly object[] ToFlatPlanet = { (Func<string>)(() =>
        {
            ScenePlatformingConfig c = Core.SceneMap.GetEntity<Map.Destination>().SceneConfig;
            c.GroundLevelOffset = c.Jagginess = c.Platforms = c.IslandSpots = c.Rooms = c.DecaySpots = c.BreakableChance = c.CreatureChance = 0;
            return null;
        }), ToPlanet };

        public static Platforming.Captain TheCaptain
        {
            get { return Core.ScenePlatforming?.GetEntity<Platforming.Captain>(); }
        }
    }

    class Script : TextReader
    {
        readonly List<object> steps;

        public Script(IEnumerable<object> steps)
        {
            this.steps = new List<object>(steps);
        }

        public override string ReadLine()
        {
            while (steps.Count > 0)
            {
                object step = steps[0];
                if (step is string line)
                {
                    steps.RemoveAt(0);
                    return line;
                }
                if (step is object[] group)
                {
                    steps.RemoveAt(0);
                    steps.InsertRange(0, group);
                    continue;
                }
                string next = ((Func<string>)step)();
                if (next != null)
                {
                    return next;
                }
                steps.RemoveAt(0);
            }
            return null;
        }
    }
}
