/*
 * A 16 by 16 pickup with a centred hitbox tagged as treasure, shifted by 8 so the given point is
 * its top-left corner; PickedUp removes it.
 */
namespace August2014Jam.Platforming
{
    class Treasure : Otter.Entity
    {
        public Treasure(float x, float y)
            : base(x, y)
        {
            SetHitbox(16, 16);
            Hitbox.AddTag(CollisionTag.Treasure);
            Hitbox.CenterOrigin();
            X += 8;
            Y += 8;
            Layer = -1;
        }

        public virtual void PickedUp()
        {
            RemoveSelf();
        }

        public override void Render()
        {
            base.Render();
        }
    }
}
