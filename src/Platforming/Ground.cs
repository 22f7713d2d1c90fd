using System.Collections.Generic;
using Otter;

namespace August2014Jam.Platforming
{
    /// <summary>
    /// The planet's level on a 16 px grid, built from its config: solid ground under a rough
    /// surface, platforms and formations above it, caves and erosion in it, breakable blocks,
    /// walkers and the one ore. The bottom row is always ground, so the lander's probe always ends.
    /// </summary>
    class Ground : Entity
    {
        const int TileSize = 16;

        private ScenePlatformingConfig config;
        private GridCollider grid;
        private int columns;
        private int rows;
        private int startColumn;
        private int[] surface;
        private List<Entity> content = new List<Entity>();

        public Ground(ScenePlatformingConfig config)
            : base(0, 0)
        {
            this.config = config;
            columns = config.Width / TileSize;
            rows = config.Height / TileSize;
            startColumn = (config.Width / 2 + config.ShipStartOffset) / TileSize;
            surface = new int[columns];

            grid = new GridCollider(config.Width, config.Height, TileSize, TileSize);
            grid.AddTag(CollisionTag.Ground);
            Collider = grid;

            BuildSurface();
            AddPlatforms();
            AddIslands();
            CarveRooms();
            Decay();
            for (int x = 0; x < columns; x++)
            {
                grid.SetTile(x, rows - 1);
            }
            PlaceTreasure();
            PlaceCreatures();
            PlaceBreakables();

            var tilemap = new Tilemap(Assets.ImageTiles, config.Width, config.Height, TileSize, TileSize);
            for (int x = 0; x < columns; x++)
            {
                for (int y = 0; y < rows; y++)
                {
                    if (grid.GetTile(x, y))
                    {
                        tilemap.SetTile(x, y, 0);
                    }
                }
            }
            AddGraphic(tilemap);
        }

        public override void Added()
        {
            base.Added();

            foreach (Entity e in content)
            {
                Scene.Add(e);
            }
        }

        /// <summary>
        /// Columns near the lander's start stay clear of platforms and formations, so its descent
        /// ends on the surface.
        /// </summary>
        private bool NearLander(int x, int margin)
        {
            return System.Math.Abs(x - startColumn) <= margin;
        }

        /// <summary>
        /// The surface starts GroundLevelOffset tiles off row 20; Jagginess is the chance, in tens
        /// of percent, that it steps one tile up or down at each column.
        /// </summary>
        private void BuildSurface()
        {
            int top = 12;
            int bottom = rows - 4;
            int level = (int)Util.Clamp(20 + config.GroundLevelOffset, top, bottom);
            for (int x = 0; x < columns; x++)
            {
                if (Rand.Chance(config.Jagginess * 10))
                {
                    level = (int)Util.Clamp(level + (Rand.Flip ? 1 : -1), top, bottom);
                }
                surface[x] = level;
                for (int y = level; y < rows; y++)
                {
                    grid.SetTile(x, y);
                }
            }
        }

        private void AddPlatforms()
        {
            for (int i = 0; i < config.Platforms; i++)
            {
                int length = Rand.Int(3, 7);
                int x = Rand.Int(0, columns - length);
                int y = Rand.Int(4, surface[x] - 3);
                if (NearLander(x, 5) || NearLander(x + length - 1, 5))
                {
                    continue;
                }
                for (int j = 0; j < length; j++)
                {
                    grid.SetTile(x + j, y);
                }
            }
        }

        /// <summary>
        /// Each formation grows from a spot in the sky by a random walk of IslandSize steps.
        /// </summary>
        private void AddIslands()
        {
            for (int i = 0; i < config.IslandSpots; i++)
            {
                int x = Rand.Int(0, columns);
                int y = Rand.Int(4, surface[x] - 4);
                for (int j = 0; j < config.IslandSize; j++)
                {
                    if (!NearLander(x, 5) && y < surface[x] - 2)
                    {
                        grid.SetTile(x, y);
                    }
                    if (Rand.Flip)
                    {
                        x = (int)Util.Clamp(x + (Rand.Flip ? 1 : -1), 0, columns - 1);
                    }
                    else
                    {
                        y = (int)Util.Clamp(y + (Rand.Flip ? 1 : -1), 4, rows - 1);
                    }
                }
            }
        }

        /// <summary>
        /// Caves are carved at least three tiles under the surface and above the bottom row.
        /// </summary>
        private void CarveRooms()
        {
            for (int i = 0; i < config.Rooms; i++)
            {
                int width = Rand.Int(4, 10);
                int height = Rand.Int(3, 6);
                int x = Rand.Int(0, columns - width);
                int y = Rand.Int(surface[x] + 3, rows - 1);
                for (int cx = x; cx < x + width; cx++)
                {
                    for (int cy = System.Math.Max(y, surface[cx] + 3); cy < y + height && cy < rows - 1; cy++)
                    {
                        grid.SetTile(cx, cy, false);
                    }
                }
            }
        }

        /// <summary>
        /// Each erosion spot removes the tiles within three of it, each with DecayChance percent.
        /// </summary>
        private void Decay()
        {
            for (int i = 0; i < config.DecaySpots; i++)
            {
                int x = Rand.Int(0, columns);
                int y = Rand.Int(0, rows);
                for (int cx = x - 3; cx <= x + 3; cx++)
                {
                    for (int cy = y - 3; cy <= y + 3; cy++)
                    {
                        if ((cx - x) * (cx - x) + (cy - y) * (cy - y) <= 9 && Rand.Chance(config.DecayChance))
                        {
                            grid.SetTile(cx, cy, false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The ore lies on the TreasureDirection side of the lander's start, a quarter of the level
        /// plus TreasureDistanceOffset away, in a pocket two tiles deep and three wide dug into the
        /// surface.
        /// </summary>
        private void PlaceTreasure()
        {
            int distance = config.Width / 4 + config.TreasureDistanceOffset;
            int x = (config.Width / 2 + config.ShipStartOffset + config.TreasureDirection * distance) / TileSize;
            x = (int)Util.Clamp(x, 1, columns - 2);
            int y = surface[x];
            for (int cx = x - 1; cx <= x + 1; cx++)
            {
                for (int cy = 0; cy < y + 2; cy++)
                {
                    grid.SetTile(cx, cy, false);
                }
                grid.SetTile(cx, y + 2);
            }
            content.Add(new TreasureBigOre(x * TileSize, (y + 1) * TileSize));
        }

        /// <summary>
        /// Every surface column away from the lander with room above it is a spot for a walker.
        /// </summary>
        private void PlaceCreatures()
        {
            for (int x = 1; x < columns - 1; x++)
            {
                int y = surface[x];
                if (NearLander(x, 6) || !grid.GetTile(x, y) || grid.GetTile(x, y - 1) || grid.GetTile(x, y - 2))
                {
                    continue;
                }
                if (Rand.Chance(config.CreatureChance))
                {
                    content.Add(new EnemyWalker(x * TileSize + 8, y * TileSize - 16));
                }
            }
        }

        /// <summary>
        /// Every solid 32 px cell of the grid with open space above it is a spot for a breakable
        /// block, which takes the place of its four tiles.
        /// </summary>
        private void PlaceBreakables()
        {
            var spots = new List<(int x, int y)>();
            for (int x = 0; x + 1 < columns; x += 2)
            {
                for (int y = 1; y + 1 < rows - 1; y++)
                {
                    bool solid = grid.GetTile(x, y) && grid.GetTile(x + 1, y) && grid.GetTile(x, y + 1) && grid.GetTile(x + 1, y + 1);
                    bool open = !grid.GetTile(x, y - 1) && !grid.GetTile(x + 1, y - 1);
                    if (solid && open)
                    {
                        spots.Add((x, y));
                    }
                }
            }
            foreach (var (x, y) in spots)
            {
                if (Rand.Chance(config.BreakableChance))
                {
                    grid.SetTile(x, y, false);
                    grid.SetTile(x + 1, y, false);
                    grid.SetTile(x, y + 1, false);
                    grid.SetTile(x + 1, y + 1, false);
                    content.Add(new BreakableBlock(x * TileSize, y * TileSize));
                }
            }
        }
    }
}
