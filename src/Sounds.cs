/*
 * Holds the game's sound effects as static Sound objects, each built from its asset when the class
 * is first used, so any code can play them as Sounds.Name. EngineLoop is a Music rather than a
 * Sound and is not assigned in this class.
 */
using Otter;

namespace August2014Jam
{
    class Sounds
    {
        public static Sound Jump = new Sound(Assets.SoundJump);
        public static Sound Throw = new Sound(Assets.SoundThrow);
        public static Sound EnemyTouch = new Sound(Assets.SoundEnemyTouch);
        public static Sound Break = new Sound(Assets.SoundBreak);
        public static Sound Treasure = new Sound(Assets.SoundTreasure);
        public static Sound StarForm = new Sound(Assets.SoundStarForm);
        public static Sound Bomb = new Sound(Assets.SoundBomb);
        public static Sound DropOff = new Sound(Assets.SoundDropOff);
        public static Sound Pickup = new Sound(Assets.SoundPickup);
        public static Sound Ending = new Sound(Assets.SoundEnding);
        public static Sound Boost = new Sound(Assets.SoundBoost);
        public static Sound ShipHit = new Sound(Assets.SoundShipHit);
        public static Music EngineLoop;
    }
}
