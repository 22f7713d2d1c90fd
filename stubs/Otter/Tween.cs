// Stand-in for the Otter engine, written from the game's calls alone: tweens of any numeric field or
// property, found by name, with eases, a delay and start values.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Otter
{
    public class Tween
    {
        internal readonly object Target;
        readonly Dictionary<string, MemberInfo> members = new Dictionary<string, MemberInfo>();
        readonly Dictionary<string, float> to = new Dictionary<string, float>();
        Dictionary<string, float> from;
        readonly float duration;
        float delay;
        float elapsed;
        Func<float, float> ease = t => t;

        internal Tween(object target, object values, float duration, float delay)
        {
            Target = target;
            this.duration = duration;
            this.delay = delay;
            foreach (PropertyInfo value in values.GetType().GetProperties())
            {
                PropertyInfo property = target.GetType().GetProperty(value.Name);
                MemberInfo member = property != null && property.CanWrite ? property : target.GetType().GetField(value.Name);
                if (member == null)
                {
                    throw new ArgumentException(string.Format("{0} has no member {1} to tween", target.GetType().Name, value.Name));
                }
                members[value.Name] = member;
                to[value.Name] = Convert.ToSingle(value.GetValue(values));
            }
        }

        internal IEnumerable<string> Names { get { return members.Keys; } }

        internal void Drop(string name)
        {
            members.Remove(name);
        }

        public Tween Ease(Func<float, float> ease)
        {
            this.ease = ease;
            return this;
        }

        /// <summary>
        /// Starts from these values instead of the current ones, and sets them at once.
        /// </summary>
        public Tween From(object values)
        {
            from = new Dictionary<string, float>();
            foreach (PropertyInfo value in values.GetType().GetProperties())
            {
                from[value.Name] = Convert.ToSingle(value.GetValue(values));
                Set(value.Name, from[value.Name]);
            }
            return this;
        }

        /// <summary>
        /// Advances one frame; true once finished.
        /// </summary>
        internal bool Update()
        {
            if (delay > 0)
            {
                delay--;
                return false;
            }
            if (from == null)
            {
                from = members.Keys.ToDictionary(n => n, Get);
            }
            elapsed++;
            float t = duration <= 0 ? 1 : Math.Min(elapsed / duration, 1);
            float k = t >= 1 ? 1 : ease(t);
            foreach (string name in members.Keys.ToList())
            {
                float start = from.TryGetValue(name, out float f) ? f : Get(name);
                Set(name, start + (to[name] - start) * k);
            }
            return t >= 1 || members.Count == 0;
        }

        float Get(string name)
        {
            MemberInfo member = members[name];
            object value = member is PropertyInfo p ? p.GetValue(Target) : ((FieldInfo)member).GetValue(Target);
            return Convert.ToSingle(value);
        }

        void Set(string name, float value)
        {
            if (!members.TryGetValue(name, out MemberInfo member))
            {
                return;
            }
            Type type = member is PropertyInfo p ? p.PropertyType : ((FieldInfo)member).FieldType;
            object converted = Convert.ChangeType(value, type);
            if (member is PropertyInfo property)
            {
                property.SetValue(Target, converted);
            }
            else
            {
                ((FieldInfo)member).SetValue(Target, converted);
            }
        }
    }

    /// <summary>
    /// The game's tweens. A new tween takes its members over from older tweens of the same target.
    /// </summary>
    class Tweener
    {
        readonly List<Tween> tweens = new List<Tween>();

        internal Tween Tween(object target, object values, float duration, float delay)
        {
            var tween = new Tween(target, values, duration, delay);
            foreach (Tween old in tweens.Where(t => t.Target == target))
            {
                foreach (string name in tween.Names)
                {
                    old.Drop(name);
                }
            }
            tweens.Add(tween);
            return tween;
        }

        internal void Update()
        {
            foreach (Tween tween in tweens.ToList())
            {
                if (tween.Update())
                {
                    tweens.Remove(tween);
                }
            }
        }
    }

    public static class Ease
    {
        const float back = 1.70158f;

        public static float SineIn(float t)
        {
            return 1 - (float)Math.Cos(t * Math.PI / 2);
        }

        public static float SineOut(float t)
        {
            return (float)Math.Sin(t * Math.PI / 2);
        }

        public static float SineInOut(float t)
        {
            return (float)(1 - Math.Cos(t * Math.PI)) / 2;
        }

        public static float BackIn(float t)
        {
            return t * t * ((back + 1) * t - back);
        }

        public static float BackOut(float t)
        {
            return 1 - BackIn(1 - t);
        }

        public static float BackInOut(float t)
        {
            return t < 0.5f ? BackIn(t * 2) / 2 : 1 - BackIn((1 - t) * 2) / 2;
        }

        public static float ElasticOut(float t)
        {
            return (float)(Math.Pow(2, -10 * t) * Math.Sin((t - 0.075) * (2 * Math.PI) / 0.3) + 1);
        }
    }
}
