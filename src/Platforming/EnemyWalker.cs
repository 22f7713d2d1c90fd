/*
 * A ground enemy that paces left and right, reverses at walls, and takes hits through Damage.
 * While hit it flashes and stands still, and at zero health it bursts into particles and removes
 * itself. Touching the captain starts a cutscene coroutine that freezes both, whites them out over
 * a black screen, and drops any carried treasure. It then carries the captain back to the ship and
 * restores both. The stunned flag stops damage and a second captain hit while the damage routine
 * runs.
 */
using System;
using Otter;
using System.Collections;

namespace August2014Jam.Platforming
{
  class EnemyWalker : Enemy
  {
    private Spritemap<Animation> sprite = new Spritemap<Animation>(Assets.ImageEnemy, 32, 48);
    private Image imageGlow = new Image(Assets.ImageGlow);
    private PlatformingMovement movement = new PlatformingMovement(10, 1000, 20);
    private Axis axis = new Axis();

    private bool dead;
    private bool stunned;
    /// <summary>
    /// Starts at 10, so ten default one-point hits kill the walker.
    /// </summary>
    private int health = 10;
    private bool placementFailure;
    /// <summary>
    /// Blend amount for the shader's white parameter, applied in Prerender and tweened back to 0
    /// after a captain hit.
    /// </summary>
    public float WhiteOverlay;

    public EnemyWalker(float x, float y) : base(x, y)
    {
      // Add graphics
      AddGraphic(imageGlow);
      AddGraphic(sprite);
      sprite.CenterOrigin();

      // Create hitbox
      SetHitbox(12, 30);
      sprite.Y -= 2;
      Hitbox.AddTag(CollisionTag.Enemy);
      Hitbox.CenterOrigin();

      imageGlow.Color = Core.ColorBlack;
      imageGlow.CenterOrigin();
      imageGlow.Scale = 0.2f;

      sprite.Shader = new Shader(ShaderType.Fragment, Assets.ShaderSprite);

      // Setup sprite
      sprite.Add(Animation.Stand, "1", 1, ",");
      sprite.Add(Animation.Walk, "0,1,2,3", 40, ",");

      movement.Axis = axis;
      movement.Collider = Hitbox;
      movement.AddCollision(CollisionTag.Ground, CollisionTag.Breakable);
      // The jump button is given an empty name, so the movement component gets a button this
      // entity never presses.
      movement.JumpButton = new Button("");

      AddComponent(axis);
      AddComponent(movement);
    }

    public override void Added()
    {
      base.Added();
    }

    public override void Damage(int amount = 1)
    {
      // Hits landing while a damage routine is running are ignored entirely, including their
      // health loss.
      if (stunned)
        return;

      health -= amount;
      Coroutine.Instance.Start(RoutineDamage());
    }

    IEnumerator RoutineDamage()
    {
      stunned = true;
      if (health <= 0)
      {
        Collidable = false;
        RemoveComponent(movement);
      }
      else
      {
        // Stun lasts 60 frames with horizontal input held at 0. The condition i % 4 > 2 is true
        // only for i = 3, 7, 11 and so on, so the sprite is inverted one frame in every four.
        for (int i = 0; i < 60; i++)
        {
          axis.ForceStateX(0);
          if (i % 4 > 2)
            sprite.Shader.SetParameter("invert", 1);
          else
            sprite.Shader.SetParameter("invert", 0);
          yield return 0;
        }
      }

      // Clears the flash on both paths, because the loop can end on an inverted frame.
      sprite.Shader.SetParameter("invert", 0);

      if (health <= 0)
      {
        axis.ForceStateX(0);
        var x = X;
        var y = Y;
        // Eight puffs with SpeedDir 0, 45, ..., 315 degrees fan out evenly in a full circle from
        // the death position.
        for (int i = 0; i < 8; i++)
        {
          Scene.Add(new Particle(x, y, Assets.ImagePuffLight, 32, 32)
          {
            FrameCount = 5,
            SpeedLen = 4,
            FinalSpeedLen = 0,
            Angle = Rand.Angle,
            LifeSpan = 25,
            SpeedDir = 45f * i,
            Layer = -1,
            LockScaleRatio = true
          });
        }

        Scene.Add(new Particle(x, y, Assets.ImageCircleBurst, 100, 100)
        {
          LifeSpan = 30,
          FinalAlpha = 0,
          ScaleX = 0.3f,
          LockScaleRatio = true,
          FinalScaleX = 1f,
          Layer = -20
        });

        Scene.Add(new Particle(x, y, Assets.ImageGlow, 500, 500)
        {
          LifeSpan = 20,
          FinalAlpha = 0,
          Alpha = 0.1f,
          ScaleX = 0.5f,
          LockScaleRatio = true,
          Layer = -20
        });

        RemoveSelf();
      }

      // On death this still runs after RemoveSelf, because the coroutine continues to its end.
      stunned = false;
    }

    public override void Prerender()
    {
      base.Prerender();
      // Four copies offset by one pixel left, right, up and down are drawn before the normal
      // render, leaving a one-pixel border around the sprite. The shader is then reset and given
      // the current white amount.
      sprite.Shader.SetParameter("black", 1);
      Draw.Graphic(sprite, X - 1, Y);
      Draw.Graphic(sprite, X + 1, Y);
      Draw.Graphic(sprite, X, Y - 1);
      Draw.Graphic(sprite, X, Y + 1);
      sprite.Shader.SetParameter("black", 0);
      sprite.Shader.SetParameter("white", WhiteOverlay);
    }

    public override void Update()
    {
      base.Update();
      // Remove if in ground
      if (Timer == 1)
      {
        int tries = 0;
        while (Overlap(X, Y, CollisionTag.Ground, CollisionTag.Breakable))
        {
          Y++;
          tries++;
          if (tries >= 100)
          {
            placementFailure = true;
            break;
          }
        }
      }
      if (placementFailure)
        RemoveSelf();

      // Move sporadically
      if (Timer % 600 == 300)
        axis.ForceStateX(1);
      if (Timer % 600 == 0)
        axis.ForceStateX(-1);

      if (movement.AgainstWallLeft)
        axis.ForceStateX(1);
      if (movement.AgainstWallRight)
        axis.ForceStateX(-1);

      // Captain collide
      if (Overlap(X, Y, CollisionTag.Captain) && !stunned)
      {
        var cap = Overlapped as Captain;
        Coroutine.Instance.Start(RoutineEnemyHit(cap));
      }

      // Animate
      if (movement.OnGround)
      {
        // Stand is buffered first and replaced by Walk if there is any speed. Neither is buffered
        // while airborne.
        sprite.Buffer(Animation.Stand);
        if (movement.Speed.Length > 0)
          sprite.Buffer(Animation.Walk);
      }
      // Any horizontal speed that is not positive, zero included, flips the sprite to face left.
      sprite.FlippedX = Math.Sign(movement.Speed.X) != 1;

      // Play animation
      sprite.Play();
    }

    /// <summary>
    /// Frame timeline: 30 frames of whiteout and black screen. If treasure was held, 30 frames
    /// rising 64 pixels, a 60-frame hold, and 30 frames falling. Then 60 frames tweening the
    /// captain to the ship and 60 frames of fade-back before movement and collision are restored.
    /// </summary>
    IEnumerator RoutineEnemyHit(Captain cap)
    {
      cap.Collidable = false;
      cap.KillMovement();
      RemoveComponent(movement);

      var ship = Scene.GetEntity<Ship>();

      EventRouter.Publish(GameEvent.ShakeCamera, 50, 15);
      Sounds.EnemyTouch.Play();
      var oldLayer = cap.Layer;
      var oldEnemyLayer = Layer;
      // Layers are raised so the captain, this enemy and any dropped treasure draw above the black
      // fade; the old values are restored at the end.
      cap.Layer = -10000;
      Layer = -9999;

      cap.WhiteOverlay = 1;
      WhiteOverlay = 1;
      Overlay.Instance.FadeBlack = 1; // Black out screen
      yield return Coroutine.Instance.WaitForFrames(30);

      TreasureBigOre treasure = null;
      int oldTreasureLayer = 0;

      if (cap.HasTreasure)
      {
        // The dropped treasure stays non-collidable until the end, so the captain cannot pick it
        // up during the sequence. The collected count is reduced by one.
        treasure = new TreasureBigOre(cap.X - 8, cap.Y - 8);
        treasure.Collidable = false;
        treasure.WhiteOverlay = 1;
        Scene.Add(treasure);
        EventRouter.Publish(GameEvent.TreasureDropped, treasure);

        oldTreasureLayer = treasure.Layer;
        treasure.Layer = -10001;
        cap.HasTreasure = false;
        Core.TreasureCollected--;

        Tween(sprite, new { X = 0 }, 30); // Cheap hide
        Tween(treasure, new { Y = treasure.Y - 64 }, 30).Ease(Otter.Ease.SineOut);
        yield return Coroutine.Instance.WaitForFrames(90);
        Tween(treasure, new { Y = treasure.Y + 64 }, 30).Ease(Otter.Ease.SineIn);
        yield return Coroutine.Instance.WaitForFrames(30);
        treasure.HasGravity = true;
      }

      // Captain to ship
      Tween(cap, new { X = ship.X, Y = ship.Y + 56 }, 60).Ease(Otter.Ease.SineInOut);
      yield return Coroutine.Instance.WaitForFrames(60);

      // Normal appearance
      Tween(cap, new { WhiteOverlay = 0 }, 15);
      Tween(this, new { WhiteOverlay = 0 }, 15);
      Tween(sprite, new { X = 1 }, 15);
      if (treasure != null)
        Tween(treasure, new { WhiteOverlay = 0 }, 15);

      Tween(Overlay.Instance, new { FadeBlack = 0 }, 60);

      yield return Coroutine.Instance.WaitForFrames(60);
      cap.Layer = oldLayer;
      Layer = oldEnemyLayer;
      cap.RestoreMovement();
      cap.Collidable = true;
      AddComponent(movement);

      if (treasure != null)
      {
        treasure.Collidable = true;
        treasure.Layer = oldTreasureLayer;
      }
    }

    private enum Animation
    {
      Stand,
      Walk
    }
  }
}
