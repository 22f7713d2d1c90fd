/*
 * A five-update circular area of radius 32 centered on its position. The first time it overlaps
 * the captain, it boosts the captain from the explosion's center with the given force (default
 * 500) and removes itself.
 */
namespace August2014Jam.Platforming
{
  class Explosion : Otter.Entity
  {
    private float force;

    public Explosion(float x, float y, float force = 500) : base(x, y)
    {
      LifeSpan = 5;
      Collider = new Otter.CircleCollider(32);
      Collider.CenterOrigin();
      this.force = force;
    }

    public override void Update()
    {
      base.Update();

      if (Overlap(X, Y, CollisionTag.Captain))
      {
        var cap = Overlapped as Captain;
        cap.Boost(X, Y, (int)force);
        RemoveSelf();
      }
    }

    public override void Render()
    {
      base.Render();
      // Draws the collision circle itself so the blast area is visible.
      Collider.Render();
    }


  }
}
