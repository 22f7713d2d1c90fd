// Stand-in for the Otter engine, written from the game's calls alone: math helpers, random numbers,
// vectors and the debug console's commands. Angles are in degrees, and Y grows downward.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Otter
{
    public enum CommandType
    {
        Int,
        Float,
    }

    public static class Util
    {
        internal static readonly Dictionary<string, (Action<string[]> command, CommandType[] types)> Commands =
            new Dictionary<string, (Action<string[]>, CommandType[])>();

        /// <summary>
        /// Maps value from min..max onto min2..max2, kept within min2..max2.
        /// </summary>
        public static float ScaleClamp(float value, float min, float max, float min2, float max2)
        {
            if (max == min)
            {
                return min2;
            }
            float result = min2 + (value - min) / (max - min) * (max2 - min2);
            return Clamp(result, Math.Min(min2, max2), Math.Max(min2, max2));
        }

        /// <summary>
        /// The sine of value (in degrees) mapped from -1..1 onto min..max.
        /// </summary>
        public static float SinScale(float value, float min, float max)
        {
            float sin = (float)Math.Sin(value * Math.PI / 180);
            return min + (sin + 1) / 2 * (max - min);
        }

        /// <summary>
        /// Moves val toward target by at most max.
        /// </summary>
        public static float Approach(float val, float target, float max)
        {
            return val < target ? Math.Min(val + max, target) : Math.Max(val - max, target);
        }

        public static float Clamp(float value, float min, float max)
        {
            return value < min ? min : value > max ? max : value;
        }

        public static float Min(params float[] values)
        {
            return values.Min();
        }

        public static float Distance(float x1, float y1, float x2, float y2)
        {
            return (float)Math.Sqrt((x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1));
        }

        public static float Distance(Entity a, Entity b)
        {
            return Distance(a.X, a.Y, b.X, b.Y);
        }

        public static float Round(float value)
        {
            return (float)Math.Round(value);
        }

        public static float Ceil(float value)
        {
            return (float)Math.Ceiling(value);
        }

        /// <summary>
        /// Snaps value down to the grid of the given size, moved by offset.
        /// </summary>
        public static float SnapToGrid(float value, float increment, float offset = 0)
        {
            return (float)Math.Floor((value - offset) / increment) * increment + offset;
        }

        public static float PolarX(float angle, float length)
        {
            return (float)Math.Cos(angle * Math.PI / 180) * length;
        }

        public static float PolarY(float angle, float length)
        {
            return -(float)Math.Sin(angle * Math.PI / 180) * length;
        }

        /// <summary>
        /// Keeps a debug console command under its method's name, with the types its arguments take.
        /// </summary>
        public static void RegisterCommand(Action<string[]> command, params CommandType[] types)
        {
            Commands[command.Method.Name] = (command, types);
        }

        /// <summary>
        /// Runs a typed command line; one whose arguments don't fit the command's types is refused.
        /// </summary>
        internal static void RunCommand(string line)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || !Commands.TryGetValue(words[0], out var entry))
            {
                Console.WriteLine("[console] unknown command: {0}", line);
                return;
            }
            string[] args = words.Skip(1).ToArray();
            bool fits = args.Length == entry.types.Length;
            for (int i = 0; fits && i < args.Length; i++)
            {
                fits = entry.types[i] == CommandType.Int
                    ? int.TryParse(args[i], NumberStyles.Integer, CultureInfo.InvariantCulture, out _)
                    : float.TryParse(args[i], NumberStyles.Float, CultureInfo.InvariantCulture, out _);
            }
            if (!fits)
            {
                Console.WriteLine("[console] {0} takes ({1})", words[0], string.Join(", ", entry.types));
                return;
            }
            Console.WriteLine("[console] {0}", line);
            entry.command(args);
        }
    }

    /// <summary>
    /// Random numbers; a maximum is exclusive.
    /// </summary>
    public static class Rand
    {
        // Shared is safe to use from the background sound loaders too.
        static Random Random { get { return System.Random.Shared; } }

        public static int Int(int max)
        {
            return Random.Next(max);
        }

        public static int Int(int min, int max)
        {
            return Random.Next(min, max);
        }

        public static float Float()
        {
            return Random.NextSingle();
        }

        public static float Float(float max)
        {
            return Random.NextSingle() * max;
        }

        public static float Float(float min, float max)
        {
            return min + Random.NextSingle() * (max - min);
        }

        public static float Angle { get { return Float(360); } }
        public static bool Flip { get { return Random.Next(2) == 0; } }

        /// <summary>
        /// True with the given percent chance.
        /// </summary>
        public static bool Chance(float percent)
        {
            return Float(100) < percent;
        }

        public static T ChooseElement<T>(IEnumerable<T> elements)
        {
            List<T> list = elements.ToList();
            return list[Random.Next(list.Count)];
        }
    }

    public struct Vector2
    {
        public float X;
        public float Y;

        public Vector2(float x, float y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Scales the vector to the given length; a zero vector stays zero.
        /// </summary>
        public void Normalize(float length)
        {
            float current = (float)Math.Sqrt(X * X + Y * Y);
            if (current > 0)
            {
                X = X / current * length;
                Y = Y / current * length;
            }
        }
    }
}
