/*
 * The player in the platforming scenes. A PlatformingMovement component handles running and
 * jumping from the left stick and A, and Update adds rules on top. These cover a run-speed cap
 * that relaxes after boosts, camera aim with the right stick, treasure pickup, a bomb throw that
 * freezes movement for 16 frames, crouch-charged jumps, a look-up timer, animation choice, boost
 * trails, and a ledge assist that nudges the captain into wall gaps while airborne. Prerender
 * draws a white outline by drawing the sprite four times, each offset by one pixel. KillMovement
 * and RestoreMovement let other code detach and reattach the movement component.
 */
using System;
using Otter;

namespace August2014Jam.Platforming
{
    class Captain : Entity
    {
        /// <summary>
        /// Frames spent looking straight up while standing still, capped at 120. It decays by 5 per
        /// frame otherwise and resets when a bomb is thrown.
        /// </summary>
        public int LookUpTimer { get; private set; }

        private Image image = Image.CreateRectangle(8, 14, Core.ColorWhite);

        /// <summary>
        /// The run cap of 150 used here is kept up by Update, and JumpStrength is overridden below.
        /// </summary>
        private PlatformingMovement movement = new PlatformingMovement(150f, 1000f, 20f);
        private CameraFocus camera = new CameraFocus();

        /// <summary>
        /// Sign of the last nonzero stick X. It stays 0 until the stick first moves, so an early
        /// bomb has no horizontal speed and the sprite is not flipped.
        /// </summary>
        private int shootDirection;
        /// <summary>
        /// Countdown from 16 after a throw: the bomb leaves at 12 and movement returns at 0.
        /// </summary>
        private int shootTimer = 0;
        /// <summary>
        /// Frames spent crouching still on the ground; it drives jump strength and arms the burst
        /// jump.
        /// </summary>
        private int crouchCharge = 0;

        /// <summary>
        /// While true, trail copies and stars are spawned. A charged jump or Boost sets it, and any
        /// vertical collision clears it.
        /// </summary>
        private bool jumpTrail = false;
        /// <summary>
        /// Armed after more than 15 frames of crouch charge; the next jump uses it up to start a
        /// trail.
        /// </summary>
        private bool nextJumpBurst = false;

        public bool HasTreasure = false;

        /// <summary>
        /// Grid-cell centre last computed by the ledge assist.
        /// </summary>
        private int gridX = 0;
        private int gridY = 0;

        /// <summary>
        /// Set once the ledge assist has nudged the captain during this airborne stretch; cleared
        /// on ground or wall contact.
        /// </summary>
        private bool boosted = false;

        /// <summary>
        /// Value given back to the shader's "white" parameter after the outline is drawn, so the
        /// normal draw uses it.
        /// </summary>
        public float WhiteOverlay = 0f;

        private Spritemap<Animation> sprite = new Spritemap<Animation>(Assets.ImagePlayer, 32, 32); 
        private enum Animation
        {
            Stand,
            Walk,
            Shoot,
            Jump,
            Fall,
            Crouch,
            LookUp
        }

        public Captain(float x, float y)
            : base(x, y)
        {
            sprite.Add(Animation.Stand, 0);
            sprite.Add(Animation.Crouch, 5);
            sprite.Add(Animation.Jump, 6);
            sprite.Add(Animation.Fall, 7);
            sprite.Add(Animation.LookUp, 10);

            sprite.Add(Animation.Walk, "1,2,3,4", 6f, ",");
            sprite.Add(Animation.Shoot, "8,9,9,9", 4f, ",");

            sprite.Shader = new Shader(ShaderType.Fragment, Assets.ShaderSprite);

            this.AddGraphic(this.sprite);
            this.sprite.CenterOrigin();
            // Lifts the 32x32 art 3 pixels relative to the centred 6x14 hitbox.
            this.sprite.Y -= 3f;

            // Base jump strength; crouch charge raises it up to 680 and it is reset to 440
            // afterwards.
            this.movement.JumpStrength = 440f;
            this.movement.Acceleration[AccelType.Air] = 10;

            SetHitbox(6, 14);
            Hitbox.AddTag(CollisionTag.Captain);
            Hitbox.CenterOrigin();

            // The movement component collides with this same centred hitbox.
            movement.Collider = Hitbox;
            movement.Axis = Core.Controller.AxisLeft;
            movement.JumpButton = Core.Controller.A;

            // Ground and breakable blocks are the ones the movement treats as solid.
            movement.AddCollision(CollisionTag.Ground);
            movement.AddCollision(CollisionTag.Breakable);

            AddComponent(movement);
            AddComponent(camera);

            // A jump taken while the burst is armed disarms it, starts the trail and adds a burst
            // effect and boost sound.
            movement.OnJump += () =>
            {
                if (this.nextJumpBurst)
                {
                    this.nextJumpBurst = false;
                    this.jumpTrail = true;
                    this.Scene.Add(new Particle(X, Y, Assets.ImageCircleBurst, 100, 100) { LifeSpan = 20f, FinalAlpha = 0f, ScaleX = 0.3f, LockScaleRatio = true, FinalScaleX = 1f, Layer = -20 });
                    Sounds.Boost.Play();
                }

                Sounds.Jump.Play();
                Tutorial.Instance.StepComplete(GameEvent.TutorialJump, false);
            };
            // Any vertical collision, landing or hitting a ceiling, ends the trail.
            this.movement.OnCollideY += () =>
            {
                if (this.jumpTrail)
                {
                    this.jumpTrail = false;
                }
            };
        }

        /// <summary>
        /// Speed is zeroed before removal so that RestoreMovement does not resume old momentum.
        /// </summary>
        public void KillMovement()
        {
            this.movement.Speed.X = 0;
            this.movement.Speed.Y = 0;

            RemoveComponent(this.movement);
        }

        public void RestoreMovement()
        {
            AddComponent(this.movement);
        }

        public override void Added()
        {
            base.Added();

            Scene.Add(new Particle(X, Y, Assets.ImageCircleBurst, 100, 100) { LifeSpan = 20f, FinalAlpha = 0f, ScaleX = 0.3f, LockScaleRatio = true, FinalScaleX = 1f, Layer = -20 });
            Scene.Add(new Flash(Color.White) { LifeSpan = 30f, Alpha = 0.1f, Layer = -2000});
            Scene.Add(new Particle(X, Y, Assets.ImageGlow, 500, 500) { LifeSpan = 10f, FinalAlpha = 0f, ScaleX = 0.5f, LockScaleRatio = true, Layer = -20 });

            for (int i = 0; i < 8; i++)
            {
                Scene.Add(new Particle(X, Y, Assets.ImageStar, 64, 64) { LifeSpan = 30f, Angle = Rand.Angle, FinalAngle = Rand.Angle * 3f, FinalScaleX = 0f, ScaleX = 0.2f, LockScaleRatio = true, Layer = -10, SpeedLen = 4f, SpeedDir = 45f * i, FinalSpeedLen = 0f });
            }
        }

        /// <summary>
        /// Pushes the captain away from (x, y) with a speed vector of length force, with the
        /// horizontal part multiplied by 1.5.
        /// </summary>
        public void Boost(float x, float y, int force)
        {
            // With no horizontal gap the push would have no X part, so the source is shifted 1 to
            // the right, which tips the push slightly left.
            if (X == x)
            {
                x += 1;
            }

            var towards = new Vector2(X - x, Y - y);
            towards.Normalize(force);
            // The cap is raised to the boosted horizontal speed so it does not clip the push at
            // once; Update then lowers it as speed falls.
            movement.Speed.MaxX = (int) Math.Abs(towards.X * 1.5f);
            movement.Speed.X += (int) (towards.X * 1.5f);
            movement.Speed.Y += towards.Y;
            this.jumpTrail = true;
        }

        public override void Removed()
        {
            base.Removed();

            Scene.Add(new Flash(Color.White) { LifeSpan = 30f, Alpha = 0.3f, Layer = -2000 });

            Scene.Add(new Particle(X, Y, Assets.ImageStar, 64, 64) { LifeSpan = 15f, Angle = Rand.Angle, FinalAngle = Rand.Angle * 3f, FinalScaleX = 0f, ScaleX = 1f, LockScaleRatio = true, Layer = -10 });


            // Drops every EventRouter subscription held by this entity.
            EventRouter.Unsubscribe(this);
        }

        public override void Update()
        {
            base.Update();
              
            if (movement.OnGround)
            {
                // On the ground the cap moves back toward 150 by 50 per frame: 300, then 250, 200,
                // 150.
                movement.Speed.MaxX = (int) Util.Approach(movement.Speed.MaxX, 150f, 50f);
            }

            // The cap never goes below 150. Above that it shrinks to the current speed, so boosted
            // speed can only fall: at speed 280 with cap 300 the cap becomes 280.
            if (Math.Abs(movement.Speed.X) <= 150f)
            {
                movement.Speed.MaxX = 150f;
            }
            else if (Math.Abs(movement.Speed.X) < movement.Speed.MaxX)
            {
                movement.Speed.MaxX = Math.Abs(movement.Speed.X);
            }

            // The right stick aims the camera up to 100 pixels off, closing 30% of the gap each
            // frame.
            var cameraTarget = new Vector2(Core.Controller.AxisRight.X * 100f, Core.Controller.AxisRight.Y * 100f);
            this.camera.XOffset += (cameraTarget.X - this.camera.XOffset) * 0.3f;
            this.camera.YOffset += (cameraTarget.Y - this.camera.YOffset) * 0.3f;

            // Pickup only happens while fewer than 10 treasures have been collected.
            if (Overlap(this.X, this.Y, CollisionTag.Treasure) && Core.TreasureCollected < 10)
            {
                var treasure = this.Overlapped as Treasure;
                treasure.PickedUp();
                HasTreasure = true;
                EventRouter.Publish(GameEvent.TreasureGrabbed);
            }

            if (movement.Axis.X != 0f)
            {
                // Facing is kept when the stick is centred.
                this.shootDirection = Math.Sign(movement.Axis.X);
            }


            sprite.FlippedX = false;
            if (this.shootDirection == -1)
            {
                sprite.FlippedX = true;
            }

            // Pressed fires on one frame only; movement is detached, so the captain freezes in
            // place during the throw.
            if (Core.Controller.X.Pressed && this.shootTimer == 0)
            {
                RemoveComponent(movement);
                this.shootTimer = 16;
                this.LookUpTimer = 0;

            }

            // The bomb leaves four frames after the press: the timer is 16 on the press frame and
            // is checked before each decrement, so it reads 12 four updates later. Its pitch comes
            // from the left stick's Y.
            if (this.shootTimer == 12)
            {
                Scene.Add(new Particle(this.X, this.Y, Assets.ImageCircleBurst, 100, 100) { LifeSpan = 10f, FinalAlpha = 0f, ScaleX = 0.1f, LockScaleRatio = true, FinalScaleX = 1f, Layer = -20 });
                Scene.Add(new Bomb(this.X, this.Y, this.shootDirection, movement.Axis.Y));
                Sounds.Throw.Play();
                Tutorial.Instance.StepComplete(GameEvent.TutorialBomb, false);
            }
            
            if (this.movement.OnGround)
            {
                // Charging needs the stick at least half down, no horizontal input and no
                // horizontal speed.
                if (movement.Axis.Y >= 0.5f && movement.Axis.X == 0f && movement.Speed.X == 0f)
                {
                    this.crouchCharge++;
                    // Strength scales from 440 at 15 frames to 680 at 60 and is clamped outside
                    // that range; 30 frames gives 520.
                    movement.JumpStrength = (int) Util.ScaleClamp(this.crouchCharge, 15f, 60f, 440f, 680f);
                }
                else
                {
                    // Leaving the crouch turns off the invert flash and resets the jump to normal.
                    if (this.crouchCharge > 0)
                    {
                        sprite.Shader.SetParameter("invert", 0f);
                    }

                    this.crouchCharge = 0;
                    movement.JumpStrength = 440f;
                    this.nextJumpBurst = false;
                }

                // Past 15 frames the sprite flashes, inverted from each multiple of 6 to the next
                // value that leaves 3 (first at 18).
                if (crouchCharge > 15)
                {
                    if (crouchCharge % 6 == 0)
                    {
                        sprite.Shader.SetParameter("invert", 1f);
                    }
                    if (crouchCharge % 6 == 3)
                    {
                        sprite.Shader.SetParameter("invert", 0f);
                    }

                    this.nextJumpBurst = true;
                    Tutorial.Instance.StepComplete(GameEvent.TutorialCharge, false);
                }

                // Looking up needs the stick fully up at exactly -1, with no horizontal input or
                // speed.
                if (movement.Axis.Y == -1f && movement.Axis.X == 0f && movement.Speed.X == 0f)
                {
                    this.LookUpTimer++;
                    if (LookUpTimer > 15)
                    {
                        Tutorial.Instance.StepComplete(GameEvent.TutorialFocus, false);
                    }
                    if (LookUpTimer > 120)
                    {
                        this.LookUpTimer = 120;
                    }
                }
                else
                {
                    // At 5 per frame a full 120 drains in 24 frames.
                    this.LookUpTimer = (int) Util.Approach(this.LookUpTimer, 0, 5);
                }
            }
            else
            {
                // Leaving the ground ends any charge and resets the jump strength.
                if (this.crouchCharge > 0)
                {
                    sprite.Shader.SetParameter("invert", 0f);

                    this.crouchCharge = 0;
                    movement.JumpStrength = 440f;
                    this.nextJumpBurst = false;
                }

                this.LookUpTimer = (int)Util.Approach(this.LookUpTimer, 0, 5);
            }

           
            // Each Buffer call replaces the one before, so later checks win: Walk over Crouch over
            // LookUp over Stand, and Shoot below over everything.
            if (movement.OnGround)
            {
                this.sprite.Buffer(Animation.Stand);

                if (movement.Axis.Y == -1f)
                {
                    this.sprite.Buffer(Animation.LookUp);
                }
                
                if (this.crouchCharge > 0)
                {
                    this.sprite.Buffer(Animation.Crouch);
                }

                if (Math.Abs(movement.Speed.X) > 50f)
                {
                    this.sprite.Buffer(Animation.Walk);
                }
            }
            else if (movement.Speed.Y < 0f)
            {
                this.sprite.Buffer(Animation.Jump);
            }
            else
            {
                this.sprite.Buffer(Animation.Fall);
            }

            if (this.shootTimer > 0)
            {
                this.sprite.Buffer(Animation.Shoot);
            }

            sprite.Play();

            // The countdown runs after the animation is chosen; movement is reattached on the
            // frame it reaches 0, 16 updates after the press.
            if (this.shootTimer > 0)
            {
                this.shootTimer--;

                if (this.shootTimer == 0)
                {
                    AddComponent(movement);
                }
            }

            if (this.jumpTrail == true)
            {
                // A trail copy of the current frame every 2 timer ticks, and a star every 5.
                if (this.Timer % 2 == 0f)
                {
                    Scene.Add(new CaptainTrail(this.X, this.Y, this.sprite.CurrentFrame));
                }
                if (this.Timer % 5 == 0f)
                {
                    Scene.Add(new Particle(X, Y, Assets.ImageStar, 64, 64)
                    {
                        LifeSpan = Rand.Int(5, 15),
                        OffsetX = Rand.Int(-10, 10),
                        OffsetY = Rand.Int(-10, 10),
                        Angle = Rand.Angle,
                        FinalAngle = Rand.Angle * 3f,
                        FinalScaleX = 0f,
                        ScaleX = Rand.Float(0.1f, 0.2f),
                        LockScaleRatio = true,
                        Layer = -10
                    });
                }
            }

            #region Debug
            // Debug keys: 2 moves to 50 pixels below the Ship if one exists, 8 spawns a walker and
            // 7 spawns ore.
            if (DebugInput.Instance.KeyPressed(Key.Num2))
            {
                var ship = this.Scene.GetEntity<Ship>();
                if (ship != null)
                {
                    X = ship.X;
                    Y = ship.Y + 50;
                }
            }

            if (DebugInput.Instance.KeyPressed(Key.Num8))
            {
                Scene.Add(new EnemyWalker(X, this.Y - 16));
            }  
            if (DebugInput.Instance.KeyPressed(Key.Num7))
            {
                Scene.Add(new TreasureBigOre(X + 16f, this.Y - 16));
            }

            #endregion

            // Keeps the captain within 8 pixels of the scene's left and right edges.
            X = Util.Clamp(X, 8f, Scene.Width - 8);

            // Ledge assist, once per airborne stretch. It steps Y through each pixel of this
            // frame's vertical travel and snaps to the 16-pixel grid. It then looks at the cell
            // ahead in the facing direction.
            if (movement.OnGround == false && this.boosted == false)
            {
                var remember = this.Y;

                var times = (int) Math.Ceiling(Math.Abs(movement.SumSpeedY) / movement.SpeedScale);
                for (int i = 0; i < times; i++)
                {
                    this.Y = remember + i * Math.Sign(movement.SumSpeedY);

                    gridX = (int)Util.SnapToGrid(this.X, 16f, 0) + 8;
                    gridY = (int)Util.SnapToGrid(this.Y, 16f, 0) + 8;

                    var loc = gridX + 16 * shootDirection;

                    // An empty cell with solid cells above and below is a one-tile gap in a wall.
                    if (Overlap(loc, gridY, CollisionTag.Ground, CollisionTag.Breakable) == false
                        && Overlap(loc, gridY + 16, CollisionTag.Ground, CollisionTag.Breakable)
                        && Overlap(loc, gridY - 16, CollisionTag.Ground, CollisionTag.Breakable))
                    {
                        // If the stick pushes to either side and a 1-pixel step there is free, the
                        // captain moves 1 pixel, keeps that Y and stops searching.
                        if (movement.Axis.X > 0.5f
                            && Overlap(this.X + 1f, this.Y, CollisionTag.Ground, CollisionTag.Breakable) == false)
                        {
                            this.X++;
                            this.boosted = true;
                            break;
                        }

                        if (movement.Axis.X < -0.5f
                            && Overlap(this.X - 1f, this.Y, CollisionTag.Ground, CollisionTag.Breakable) == false)
                        {
                            this.X--;
                            this.boosted = true;
                            break;
                        }
                    }
                }

                // When no nudge happened, the Y probe is undone.
                if (this.boosted == false)
                {
                    this.Y = remember;
                }
            }

            // Touching ground or a wall re-enables the ledge assist.
            if (this.movement.OnGround || this.movement.AgainstWallLeft || this.movement.AgainstWallRight)
            {
                this.boosted = false;
            }
        }

  
        /// <summary>
        /// Draws the sprite four times, offset by one pixel each way, with "white" set to 1 to form
        /// an outline under the normal draw.
        /// </summary>
        public override void Prerender()
        {
            base.Prerender();

            sprite.Shader.SetParameter("white", 1f);
            Draw.Graphic(this.sprite, this.X - 1, this.Y);
            Draw.Graphic(this.sprite, this.X + 1, this.Y);
            Draw.Graphic(this.sprite, this.X, this.Y - 1);
            Draw.Graphic(this.sprite, this.X, this.Y + 1);
            sprite.Shader.SetParameter("white", WhiteOverlay);
        }
    }
}
