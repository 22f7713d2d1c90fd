/*
 * Base entity for enemies; subclasses override the default no-op Damage.
 */
namespace August2014Jam.Platforming
{
  class Enemy : Otter.Entity
  {
    public Enemy(float x, float y) : base(x, y) { }

    public virtual void Damage(int amount = 1) { }
  }
}
