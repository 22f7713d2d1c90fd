/*
 * Plain data for one planet's level: Destination fills it with random values, HudPlanet shows some
 * of them, and it is passed to the ScenePlatforming constructor.
 */
namespace August2014Jam
{
    class ScenePlatformingConfig
    {
        public int Width;
        public int Height;

        public int ShipStartOffset;

        /// <summary>
        /// Destination sets this to either 1 or -1.
        /// </summary>
        public int TreasureDirection;
        public int TreasureDistanceOffset;

        public int GroundLevelOffset;

        public bool Explored;
        public bool Pillaged;

        public int Jagginess;

        public int Platforms;

        public int DecaySpots;
        public int DecayChance;

        public int IslandSpots;
        public int IslandSize;

        public int Rooms;

        public string Name;

        public int BreakableChance;
        public int CreatureChance;

        public ScenePlatformingConfig()
        {
        }
    }
}
