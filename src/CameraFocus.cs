/*
 * Component giving a camera target point: its owner entity's position plus XOffset and YOffset.
 * Because X and Y are read through Entity, the point is valid only once the component is attached.
 */
using Otter;

namespace August2014Jam
{
    class CameraFocus : Component
    {
        public float X
        {
            get
            {
                return Entity.X + XOffset;
            }
        }

        public float Y
        {
            get
            {
                return Entity.Y + YOffset;
            }
        }

        public float XOffset = 0.0f;
        public float YOffset = 0.0f;

        public CameraFocus()
        {
        }
    }
}
