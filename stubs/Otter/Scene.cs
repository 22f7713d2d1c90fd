// Stand-in for the Otter engine, written from the game's calls alone: a scene holds entities,
// graphics and a camera; only the top scene of the game's stack updates.
using System.Collections.Generic;
using System.Linq;

namespace Otter
{
    public class Scene
    {
        public int Width;
        public int Height;
        public float HalfWidth { get { return Width / 2f; } }
        public float HalfHeight { get { return Height / 2f; } }

        public float Timer;
        public bool UseCameraBounds;

        internal float CameraX;
        internal float CameraY;

        public float CameraCenterX { get { return CameraX + Game.Instance.HalfWidth; } }
        public float CameraCenterY { get { return CameraY + Game.Instance.HalfHeight; } }

        internal readonly List<Entity> Entities = new List<Entity>();
        readonly List<Graphic> graphics = new List<Graphic>();
        readonly List<Entity> removals = new List<Entity>();
        bool updating;

        public Scene(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public virtual void Begin()
        {
        }

        public virtual void End()
        {
        }

        public virtual void Update()
        {
        }

        public virtual void UpdateLast()
        {
        }

        /// <summary>
        /// Takes effect at once: the entity is in the scene and its Added has run when this returns.
        /// </summary>
        public void Add(Entity e)
        {
            // The entity joins and its Added runs here even in the middle of an update pass,
            // unlike Otter, which holds added entities in a queue and takes them in when the scene
            // next updates its lists.
            if (Entities.Contains(e) && !e.Removing)
            {
                return;
            }
            e.Removing = false;
            e.Scene = this;
            Entities.Add(e);
            e.Added();
        }

        /// <summary>
        /// While the scene updates its entities a removal waits for the end of that pass;
        /// otherwise it takes effect at once.
        /// </summary>
        public void Remove(Entity e)
        {
            if (!Entities.Contains(e) || e.Removing)
            {
                return;
            }
            e.Removing = true;
            // Otter holds every removal in a queue for the scene's next list update, while this
            // stub holds a removal back only during the entity pass of UpdateScene.
            if (updating)
            {
                removals.Add(e);
            }
            else
            {
                Detach(e);
            }
        }

        void Detach(Entity e)
        {
            if (!e.Removing)
            {
                return;
            }
            e.Removed();
            Entities.Remove(e);
            e.Removing = false;
        }

        public void AddGraphic(Graphic graphic)
        {
            graphics.Add(graphic);
        }

        public void AddGraphics(params Graphic[] graphics)
        {
            this.graphics.AddRange(graphics);
        }

        public Tween Tween(object target, object values, float duration, float delay = 0)
        {
            return Game.Instance.Tweener.Tween(target, values, duration, delay);
        }

        public T GetEntity<T>() where T : Entity
        {
            foreach (Entity e in Entities)
            {
                if (e is T found)
                {
                    return found;
                }
            }
            return null;
        }

        public List<T> GetEntities<T>() where T : Entity
        {
            return Entities.OfType<T>().ToList();
        }

        public void CenterCamera(float x, float y)
        {
            CameraX = x - Game.Instance.HalfWidth;
            CameraY = y - Game.Instance.HalfHeight;
            if (UseCameraBounds)
            {
                CameraX = Util.Clamp(CameraX, 0, Width - Game.Instance.Width);
                CameraY = Util.Clamp(CameraY, 0, Height - Game.Instance.Height);
            }
        }

        internal void UpdateScene()
        {
            Update();
            updating = true;
            foreach (Entity e in Entities.ToList())
            {
                if (e.Scene == this)
                {
                    e.UpdateEntity();
                }
            }
            updating = false;
            foreach (Entity e in removals.ToList())
            {
                Detach(e);
            }
            removals.Clear();
            UpdateLast();
            Timer++;
        }

        internal void RenderScene()
        {
            foreach (Graphic g in graphics)
            {
                g.Draw();
            }
            foreach (Entity e in Entities.OrderByDescending(e => e.Layer).ToList())
            {
                e.Prerender();
                e.Render();
            }
        }
    }
}
