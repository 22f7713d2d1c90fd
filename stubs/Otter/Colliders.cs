// Stand-in for the Otter engine, written from the game's calls alone: boxes, circles and tile
// grids that collide for real with the tagged colliders of their entity's scene.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Otter
{
    public abstract class Collider
    {
        /// <summary>
        /// Offset from the entity's position.
        /// </summary>
        public float X;
        public float Y;
        internal float OriginX;
        internal float OriginY;
        internal int Width;
        internal int Height;
        public Entity Entity { get; internal set; }

        internal readonly List<int> Tags = new List<int>();

        public void AddTag(params Enum[] tags)
        {
            Tags.AddRange(Numbers(tags));
        }

        /// <summary>
        /// Tags are kept as the numbers of their enum values.
        /// </summary>
        internal static IEnumerable<int> Numbers(Enum[] tags)
        {
            return tags.Select(tag => Convert.ToInt32(tag));
        }

        public void CenterOrigin()
        {
            OriginX = Width / 2f;
            OriginY = Height / 2f;
        }

        /// <summary>
        /// The first collider with one of the tags that this one touches with its entity at (x, y);
        /// colliders of its own entity and of entities that are not collidable are passed over.
        /// </summary>
        public Collider Collide(float x, float y, params Enum[] tags)
        {
            return Collide(x, y, Numbers(tags).ToList());
        }

        internal Collider Collide(float x, float y, List<int> tags)
        {
            Scene scene = Entity?.Scene;
            if (scene == null)
            {
                return null;
            }
            foreach (Entity e in scene.Entities)
            {
                if (e == Entity || !e.Collidable)
                {
                    continue;
                }
                foreach (Collider other in e.Colliders)
                {
                    if (other.Tags.Exists(tags.Contains) && Touches(this, x, y, other, e.X, e.Y))
                    {
                        return other;
                    }
                }
            }
            return null;
        }

        public bool Overlap(float x, float y, params Enum[] tags)
        {
            return Collide(x, y, tags) != null;
        }

        public Entity CollideEntity(float x, float y, params Enum[] tags)
        {
            return Collide(x, y, tags)?.Entity;
        }

        /// <summary>
        /// Draws nothing in this stub, unlike Otter, whose collider Render draws the collider's
        /// shape for debugging.
        /// </summary>
        public void Render()
        {
        }

        internal float Left(float entityX)
        {
            return entityX + X - OriginX;
        }

        internal float Top(float entityY)
        {
            return entityY + Y - OriginY;
        }

        /// <summary>
        /// Whether this collider, with its entity at (x, y), overlaps the rectangle; touching edges
        /// do not count.
        /// </summary>
        internal abstract bool TouchesRect(float x, float y, float left, float top, float right, float bottom);

        static bool Touches(Collider a, float ax, float ay, Collider b, float bx, float by)
        {
            if (b is GridCollider)
            {
                (a, ax, ay, b, bx, by) = (b, bx, by, a, ax, ay);
            }
            if (a is GridCollider grid)
            {
                return grid.TouchesCollider(ax, ay, b, bx, by);
            }
            if (a is CircleCollider ca && b is CircleCollider cb)
            {
                float dx = ca.CenterX(ax) - cb.CenterX(bx);
                float dy = ca.CenterY(ay) - cb.CenterY(by);
                float reach = ca.Radius + cb.Radius;
                return dx * dx + dy * dy < reach * reach;
            }
            if (a is CircleCollider)
            {
                return a.TouchesRect(ax, ay, b.Left(bx), b.Top(by), b.Left(bx) + b.Width, b.Top(by) + b.Height);
            }
            return b.TouchesRect(bx, by, a.Left(ax), a.Top(ay), a.Left(ax) + a.Width, a.Top(ay) + a.Height);
        }
    }

    public class BoxCollider : Collider
    {
        public BoxCollider(int width, int height)
        {
            Width = width;
            Height = height;
        }

        internal override bool TouchesRect(float x, float y, float left, float top, float right, float bottom)
        {
            float l = Left(x);
            float t = Top(y);
            return l < right && l + Width > left && t < bottom && t + Height > top;
        }
    }

    public class CircleCollider : Collider
    {
        internal int Radius;

        public CircleCollider(int radius)
        {
            Radius = radius;
            Width = Height = radius * 2;
        }

        internal float CenterX(float x)
        {
            return Left(x) + Radius;
        }

        internal float CenterY(float y)
        {
            return Top(y) + Radius;
        }

        internal override bool TouchesRect(float x, float y, float left, float top, float right, float bottom)
        {
            float cx = CenterX(x);
            float cy = CenterY(y);
            float dx = cx - Util.Clamp(cx, left, right);
            float dy = cy - Util.Clamp(cy, top, bottom);
            return dx * dx + dy * dy < Radius * Radius;
        }
    }

    /// <summary>
    /// A grid of solid and empty tiles; each solid tile collides as a box.
    /// </summary>
    public class GridCollider : Collider
    {
        readonly bool[,] tiles;
        readonly int tileWidth;
        readonly int tileHeight;

        public GridCollider(int width, int height, int tileWidth, int tileHeight)
        {
            Width = width;
            Height = height;
            this.tileWidth = tileWidth;
            this.tileHeight = tileHeight;
            tiles = new bool[TileColumns, TileRows];
        }

        internal int TileColumns { get { return Width / tileWidth; } }
        internal int TileRows { get { return Height / tileHeight; } }

        public void SetTile(int tileX, int tileY, bool solid = true)
        {
            if (tileX >= 0 && tileY >= 0 && tileX < TileColumns && tileY < TileRows)
            {
                tiles[tileX, tileY] = solid;
            }
        }

        /// <summary>
        /// Tiles outside the grid are empty.
        /// </summary>
        public bool GetTile(int tileX, int tileY)
        {
            return tileX >= 0 && tileY >= 0 && tileX < TileColumns && tileY < TileRows && tiles[tileX, tileY];
        }

        internal bool TouchesCollider(float x, float y, Collider other, float otherX, float otherY)
        {
            float left = other.Left(otherX) - Left(x);
            float top = other.Top(otherY) - Top(y);
            int firstX = (int)Math.Floor(left / tileWidth);
            int firstY = (int)Math.Floor(top / tileHeight);
            int lastX = (int)Math.Floor((left + other.Width) / tileWidth);
            int lastY = (int)Math.Floor((top + other.Height) / tileHeight);
            for (int tx = Math.Max(firstX, 0); tx <= Math.Min(lastX, TileColumns - 1); tx++)
            {
                for (int ty = Math.Max(firstY, 0); ty <= Math.Min(lastY, TileRows - 1); ty++)
                {
                    if (!tiles[tx, ty])
                    {
                        continue;
                    }
                    float l = Left(x) + tx * tileWidth;
                    float t = Top(y) + ty * tileHeight;
                    if (other.TouchesRect(otherX, otherY, l, t, l + tileWidth, t + tileHeight))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        internal override bool TouchesRect(float x, float y, float left, float top, float right, float bottom)
        {
            var box = new BoxCollider((int)(right - left), (int)(bottom - top));
            return TouchesCollider(x, y, box, left, top);
        }
    }
}
