/*
 * Declares an empty class whose only member is a constructor that does nothing.
 */
using Otter;

namespace August2014Jam.Map
{
    class PlayerShip
    {
        public PlayerShip()
        {
        }
    }
}
