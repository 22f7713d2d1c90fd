using System;
using System.Collections.Generic;
using System.IO;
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
        public static string Play(params object[] steps)
        {
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            Core.TreasureCollected = 0;
            Core.TreasureInHomeBase = 0;
            Core.LandingEnabled = true;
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
        /// From the title to the map, then the first planet by debug key 1.
        /// </summary>
        public static readonly object[] ToPlanet = { "1 X", "60", "1 Num1", "1" };

        public static Platforming.Captain Captain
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
