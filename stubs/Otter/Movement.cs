// Stand-in for the Otter engine, written from the game's calls alone: speeds with maxima, the
// platforming movement that moves an entity pixel by pixel against solid colliders, and a state
// machine that calls its entity's EnterX, UpdateX and ExitX methods.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Otter
{
    /// <summary>
    /// X and Y are kept within -MaxX..MaxX and -MaxY..MaxY whenever they are set.
    /// </summary>
    public class Speed
    {
        public float MaxX;
        internal float MaxY;
        float x;
        float y;

        public Speed(float max) : this(max, max)
        {
        }

        public Speed(float maxX, float maxY)
        {
            MaxX = maxX;
            MaxY = maxY;
        }

        public float X
        {
            get { return x; }
            set { x = Util.Clamp(value, -MaxX, MaxX); }
        }

        public float Y
        {
            get { return y; }
            set { y = Util.Clamp(value, -MaxY, MaxY); }
        }

        public float Length { get { return (float)Math.Sqrt(x * x + y * y); } }
    }

    public enum AccelType
    {
        Ground,
        Air,
    }

    /// <summary>
    /// Speeds are in hundredths of a pixel per frame (SpeedScale). The axis accelerates the entity
    /// sideways, gravity pulls it down, the jump button jumps from the ground, and colliders with the
    /// added tags stop it.
    /// </summary>
    public class PlatformingMovement : Component
    {
        public Speed Speed;
        public float JumpStrength;
        readonly float gravity;
        public Dictionary<AccelType, float> Acceleration = new Dictionary<AccelType, float>
        {
            { AccelType.Ground, 20 },
            { AccelType.Air, 20 },
        };
        public Collider Collider;
        public Axis Axis;
        public Button JumpButton;
        public Action OnJump;
        public Action OnCollideY;

        public int SpeedScale = 100;
        public float SumSpeedY { get; private set; }
        public bool OnGround { get; private set; }
        public bool AgainstWallLeft { get; private set; }
        public bool AgainstWallRight { get; private set; }

        readonly List<int> solids = new List<int>();
        float remainderX;
        float remainderY;

        public PlatformingMovement(float speed, float fallSpeed, float gravity)
        {
            Speed = new Speed(speed, fallSpeed);
            this.gravity = gravity;
        }

        public void AddCollision(params Enum[] tags)
        {
            solids.AddRange(Collider.Numbers(tags));
        }

        bool Solid(float dx, float dy)
        {
            return Collider.Collide(Entity.X + dx, Entity.Y + dy, solids) != null;
        }

        public override void Update()
        {
            OnGround = Solid(0, 1);

            float accel = Acceleration[OnGround ? AccelType.Ground : AccelType.Air];
            float axisX = Axis == null ? 0 : Axis.X;
            if (axisX != 0)
            {
                Speed.X += axisX * accel;
            }
            else
            {
                Speed.X = Util.Approach(Speed.X, 0, accel);
            }

            if (OnGround && JumpButton != null && JumpButton.Pressed)
            {
                Speed.Y = -JumpStrength;
                OnJump?.Invoke();
            }
            else if (!OnGround)
            {
                Speed.Y += gravity;
            }

            SumSpeedY = Speed.Y;

            remainderX += Speed.X / SpeedScale;
            int moveX = (int)remainderX;
            remainderX -= moveX;
            for (int i = 0; i < Math.Abs(moveX); i++)
            {
                if (Solid(Math.Sign(moveX), 0))
                {
                    Speed.X = 0;
                    remainderX = 0;
                    break;
                }
                Entity.X += Math.Sign(moveX);
            }

            remainderY += Speed.Y / SpeedScale;
            int moveY = (int)remainderY;
            remainderY -= moveY;
            for (int i = 0; i < Math.Abs(moveY); i++)
            {
                if (Solid(0, Math.Sign(moveY)))
                {
                    // Handlers see the speed of the impact before it is stopped.
                    OnCollideY?.Invoke();
                    Speed.Y = 0;
                    remainderY = 0;
                    break;
                }
                Entity.Y += Math.Sign(moveY);
            }

            OnGround = Solid(0, 1);
            AgainstWallLeft = Solid(-1, 0);
            AgainstWallRight = Solid(1, 0);
        }
    }

    public class StateMachine<TState> : Component
    {
        public float Timer;

        TState state;
        bool started;
        int changes;

        public void ChangeState(TState next)
        {
            if (started)
            {
                Call("Exit");
            }
            state = next;
            started = true;
            changes++;
            Timer = 0;
            Call("Enter");
        }

        public override void Update()
        {
            if (!started)
            {
                return;
            }
            int before = changes;
            Call("Update");
            if (changes == before)
            {
                Timer++;
            }
        }

        void Call(string prefix)
        {
            MethodInfo method = Entity.GetType().GetMethod(prefix + state, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method?.Invoke(Entity, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }
}
