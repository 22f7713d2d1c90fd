// Stand-in for the Otter engine, written from the game's calls alone: coroutines that the game loop
// steps once a frame, with nested routines, frame waits and named events.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Otter
{
    public class Coroutine
    {
        public static Coroutine Instance = new Coroutine();

        readonly List<Stack<IEnumerator>> routines = new List<Stack<IEnumerator>>();
        readonly HashSet<string> events = new HashSet<string>();

        /// <summary>
        /// Runs the routine up to its first yield at once, then a step each frame. A yielded routine
        /// runs nested until it ends; any other yielded value waits for the next frame.
        /// </summary>
        public void Start(IEnumerator routine)
        {
            var stack = new Stack<IEnumerator>();
            stack.Push(routine);
            if (Step(stack))
            {
                routines.Add(stack);
            }
        }

        internal void Update()
        {
            foreach (Stack<IEnumerator> stack in routines.ToList())
            {
                if (!Step(stack))
                {
                    routines.Remove(stack);
                }
            }
            // An event is seen by the routines' next step, then it is gone.
            events.Clear();
        }

        static bool Step(Stack<IEnumerator> stack)
        {
            while (stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                if (!top.MoveNext())
                {
                    stack.Pop();
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                return true;
            }
            return false;
        }

        public IEnumerator WaitForFrames(int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                yield return 0;
            }
        }

        public IEnumerator WaitForEvent(string name)
        {
            while (!events.Contains(name))
            {
                yield return 0;
            }
        }

        public void PublishEvent(string name)
        {
            events.Add(name);
        }
    }
}
