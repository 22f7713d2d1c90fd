// Stand-in for the Otter engine, written from the game's calls alone. The keyboard is standard
// input (see Game.Start); this machine has no joysticks, so joystick axes and axis buttons read as
// neutral.
using System.Collections.Generic;
using System.Linq;

namespace Otter
{
    public enum Key
    {
        A,
        C,
        D,
        F,
        S,
        W,
        X,
        Up,
        Down,
        Left,
        Right,
        Space,
        Return,
        Num1,
        Num2,
        Num3,
        Num4,
        Num7,
        Num8,
    }

    public enum JoyAxis
    {
        PovX,
        PovY,
    }

    public enum AxisButton
    {
        YMinus,
        YPlus,
        ZMinus,
    }

    public class Input
    {
        public static Input Instance;

        HashSet<Key> down = new HashSet<Key>();
        HashSet<Key> previous = new HashSet<Key>();

        internal void SetKeys(IEnumerable<Key> keys)
        {
            previous = down;
            down = new HashSet<Key>(keys);
        }

        internal bool KeyDown(Key key)
        {
            return down.Contains(key);
        }

        /// <summary>
        /// Down this frame and up the frame before.
        /// </summary>
        public bool KeyPressed(Key key)
        {
            return down.Contains(key) && !previous.Contains(key);
        }
    }

    /// <summary>
    /// Key presses for debugging, answered in Debug builds only.
    /// </summary>
    public class DebugInput
    {
        public static DebugInput Instance = new DebugInput();

        public bool KeyPressed(Key key)
        {
#if DEBUG
            return Input.Instance.KeyPressed(key);
#else
            return false;
#endif
        }
    }

    public class Button
    {
        readonly List<Key> keys = new List<Key>();
        bool down;
        bool wasDown;

        /// <summary>
        /// The name only labels the button.
        /// </summary>
        public Button(string name = "")
        {
        }

        public Button AddKey(params Key[] keys)
        {
            this.keys.AddRange(keys);
            return this;
        }

        public Button AddAxisButton(AxisButton button)
        {
            return this;
        }

        public bool Down { get { return down; } }
        public bool Up { get { return !down; } }
        public bool Pressed { get { return down && !wasDown; } }

        internal void Update(bool enabled)
        {
            wasDown = down;
            down = enabled && keys.Any(Input.Instance.KeyDown);
        }
    }

    /// <summary>
    /// Two values from -1 to 1 driven by sets of four keys; values under the dead zone read as 0.
    /// A forced X holds until it is forced again.
    /// </summary>
    public class Axis : Component
    {
        public float DeadZone;

        readonly List<Key[]> keySets = new List<Key[]>();
        float? forcedX;
        float x;
        float y;

        public Axis AddKeys(Key up, Key right, Key down, Key left)
        {
            keySets.Add(new[] { up, right, down, left });
            return this;
        }

        public Axis AddAxis(JoyAxis x, JoyAxis y, params int[] joysticks)
        {
            return this;
        }

        public float X { get { return Dead(forcedX ?? x); } }
        public float Y { get { return Dead(y); } }
        public bool Neutral { get { return X == 0 && Y == 0; } }

        public void ForceStateX(float x)
        {
            forcedX = x;
        }

        float Dead(float value)
        {
            return System.Math.Abs(value) < DeadZone ? 0 : value;
        }

        public override void Update()
        {
            Read(true);
        }

        internal void Read(bool enabled)
        {
            x = y = 0;
            if (!enabled)
            {
                return;
            }
            foreach (Key[] set in keySets)
            {
                if (Input.Instance.KeyDown(set[0])) y -= 1;
                if (Input.Instance.KeyDown(set[2])) y += 1;
                if (Input.Instance.KeyDown(set[1])) x += 1;
                if (Input.Instance.KeyDown(set[3])) x -= 1;
            }
            x = Util.Clamp(x, -1, 1);
            y = Util.Clamp(y, -1, 1);
        }
    }

    public class Controller
    {
        public Button A = new Button("A");
        public Button X = new Button("X");
        public Button Start = new Button("Start");
        public Button Up = new Button("Up");
        public Button Down = new Button("Down");
        public Axis AxisLeft = new Axis();
        public Axis AxisRight = new Axis();

        bool enabled = true;

        /// <summary>
        /// A controller laid out as a 360 pad on the given joystick slots; its keys are added by the
        /// game.
        /// </summary>
        public static Controller Get360Controller(params int[] joysticks)
        {
            return new Controller();
        }

        public void Disable()
        {
            enabled = false;
        }

        public void Enable()
        {
            enabled = true;
        }

        internal void Update()
        {
            foreach (Button b in new[] { A, X, Start, Up, Down })
            {
                b.Update(enabled);
            }
            AxisLeft.Read(enabled);
            AxisRight.Read(enabled);
        }
    }
}
