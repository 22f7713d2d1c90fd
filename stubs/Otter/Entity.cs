// Stand-in for the Otter engine, written from the game's calls alone: entities with graphics,
// colliders, components, tweens, a frame timer and a life span.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Otter
{
    public class Entity
    {
        public float X;
        public float Y;
        public int Layer;
        public float Timer;
        /// <summary>
        /// Above zero, the entity removes itself when its timer reaches this many frames.
        /// </summary>
        public float LifeSpan;
        public bool Collidable = true;

        /// <summary>
        /// The scene the entity was last added to, kept after it leaves.
        /// </summary>
        public Scene Scene { get; internal set; }
        internal bool Removing;

        /// <summary>
        /// The entity found by the last Overlap.
        /// </summary>
        public Entity Overlapped;
        public BoxCollider Hitbox { get; private set; }

        readonly List<Graphic> graphics = new List<Graphic>();
        readonly List<Component> components = new List<Component>();
        internal readonly List<Collider> Colliders = new List<Collider>();

        public Entity(float x = 0, float y = 0)
        {
            X = x;
            Y = y;
        }

        public float ScreenX { get { return Scene == null ? X : X - Scene.CameraX; } }
        public float ScreenY { get { return Scene == null ? Y : Y - Scene.CameraY; } }

        public Graphic Graphic
        {
            get { return graphics.Count > 0 ? graphics[0] : null; }
            set
            {
                graphics.Clear();
                if (value != null)
                {
                    graphics.Add(value);
                }
            }
        }

        public Collider Collider
        {
            get { return Colliders.Count > 0 ? Colliders[0] : null; }
            set
            {
                Colliders.Clear();
                if (value != null)
                {
                    AddColliders(value);
                }
            }
        }

        public void AddGraphic(Graphic graphic)
        {
            graphics.Add(graphic);
        }

        public void AddGraphics(params Graphic[] graphics)
        {
            foreach (Graphic g in graphics)
            {
                AddGraphic(g);
            }
        }

        public T AddGraphicGUI<T>(T graphic) where T : Graphic
        {
            // Drawn in screen space; the stand-in's renderer draws nothing, so it is kept like any
            // other graphic.
            graphics.Add(graphic);
            return graphic;
        }

        public void AddGraphicsGUI(params Graphic[] graphics)
        {
            foreach (Graphic g in graphics)
            {
                AddGraphicGUI(g);
            }
        }

        public void SetHitbox(int width, int height)
        {
            Hitbox = new BoxCollider(width, height);
            Collider = Hitbox;
        }

        public void AddColliders(params Collider[] colliders)
        {
            foreach (Collider c in colliders)
            {
                c.Entity = this;
                Colliders.Add(c);
            }
        }

        public T AddComponent<T>(T component) where T : Component
        {
            component.Entity = this;
            components.Add(component);
            return component;
        }

        public void RemoveComponent(Component component)
        {
            components.Remove(component);
        }

        public T GetComponent<T>() where T : Component
        {
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Tests the entity's collider at (x, y) against the tagged colliders of the scene and keeps
        /// the entity found in Overlapped.
        /// </summary>
        public bool Overlap(float x, float y, params Enum[] tags)
        {
            Collider hit = Collider == null ? null : Collider.Collide(x, y, tags);
            Overlapped = hit?.Entity;
            return hit != null;
        }

        public Tween Tween(object target, object values, float duration, float delay = 0)
        {
            return Game.Instance.Tweener.Tween(target, values, duration, delay);
        }

        public void RemoveSelf()
        {
            Scene?.Remove(this);
        }

        public virtual void Added()
        {
        }

        public virtual void Removed()
        {
        }

        public virtual void Update()
        {
        }

        public virtual void Prerender()
        {
        }

        public virtual void Render()
        {
            foreach (Graphic graphic in graphics)
            {
                graphic.Draw();
            }
        }

        internal void UpdateEntity()
        {
            Update();
            foreach (Component c in components.ToList())
            {
                if (components.Contains(c))
                {
                    c.Update();
                }
            }
            foreach (Graphic graphic in graphics)
            {
                graphic.Update();
            }
            Timer++;
            if (LifeSpan > 0 && Timer >= LifeSpan)
            {
                RemoveSelf();
            }
        }
    }

    public class Component
    {
        public Entity Entity { get; internal set; }

        public virtual void Update()
        {
        }
    }
}
