/*
 * A platforming scene for one planet, sized by its config, that scatters nebulae and stars in the
 * constructor. It spawns a new ship on every Begin, but builds the ground, ore location and
 * captain effects only on the first Begin. Through EventRouter it toggles the config's Pillaged
 * flag on treasure grabbed or dropped and takes camera-shake requests. End unsubscribes and
 * removes the per-visit ship, tutorial and overlay, so the same instance can be begun again. Each
 * frame UpdateLast centres the camera on CameraFocus plus a decaying random shake and opens the
 * pause scene on Start.
 */
using Otter;
using System;
using August2014Jam.Map;
using August2014Jam.Platforming;
using Ship = August2014Jam.Platforming.Ship;

namespace August2014Jam
{
    class ScenePlatforming : Scene
    {
        public Captain Captain;
        public Ship Ship;
        public Ground Ground;
        public ScenePlatformingConfig Config;

        /// <summary>
        /// The entity the camera follows; if it carries a CameraFocus component, that component's
        /// position is used instead of the entity's own.
        /// </summary>
        public Entity CameraFocus;

        /// <summary>
        /// Guards one-time world creation, so the ground and ore stay in this scene across repeated
        /// Begin and End cycles.
        /// </summary>
        bool loaded = false;

        /// <summary>
        /// shake is the peak offset in pixels, shakeTimer counts frames down, and shakeTimerMax
        /// keeps the starting count so the amplitude can fall off linearly.
        /// </summary>
        float shake = 0;
        float shakeTimer = 0;
        float shakeTimerMax = 0;

        public ScenePlatforming(ScenePlatformingConfig config) : base(config.Width, config.Height)
        {
            Config = config;

            // Nebulae are placed only in the top-left quarter, and stars within the top-left 40%
            // of each dimension.
            for (int i = 0; i < 5; ++i)
            {
                Add(new Nebula(Rand.Float(HalfWidth), Rand.Float(HalfHeight)));
            }

            for (int i = 0; i < 50; ++i)
            {
                Add(new Star(Rand.Float(Width*0.4f), Rand.Float(Height*0.4f)));
            }

            UseCameraBounds = true;
        }

        /// <summary>
        /// Static so entities can set the focus without a scene reference; the scene is looked up
        /// through Core.Game.
        /// </summary>
        public static void SetCameraFocus(Entity e)
        {
            ScenePlatforming scene = Core.Game.GetScene<ScenePlatforming>();
            scene.CameraFocus = e;
        }

        public override void Begin()
        {
            base.Begin();
            Core.ScenePlatforming = this;
            // The ship starts 200 pixels above the top edge, offset horizontally from the centre
            // by the config.
            Ship = new Ship(HalfWidth + Config.ShipStartOffset, -200);
            Add(Ship);
            Add(new Overlay());
            Add(Core.Tutorial);

            if (!loaded)
            {
                loaded = true;
                Config.Explored = true;
                Add(new OreLocation());
                Add(new CaptainEffects());
                Ground = new Ground(Config);
                Add(Ground);
            }

            Tween(Overlay.Instance, new { FadeBlack = 0 }, 60);

            // Subscriptions are keyed to this scene so End can drop all three with one
            // Unsubscribe(this).
            EventRouter.Subscribe(GameEvent.TreasureGrabbed, HandleTreasureGrabbed, this);
            EventRouter.Subscribe(GameEvent.TreasureDropped, HandleTreasureDropped, this);
            EventRouter.Subscribe(GameEvent.ShakeCamera, HandleShakeCamera, this);
        }

        void HandleTreasureDropped (EventRouter.Event e)
        {
            Config.Pillaged = false;
        }

        void HandleShakeCamera(EventRouter.Event e)
        {
            // Data slot 0 is the shake amplitude and slot 1 the duration in frames, both read as
            // int.
            shake = e.GetData<int>(0);
            shakeTimer = e.GetData<int>(1);
            shakeTimerMax = shakeTimer;
        }

        void HandleTreasureGrabbed (EventRouter.Event e)
        {
            Config.Pillaged = true;
        }

        public override void End()
        {
            base.End();
            Remove(Core.Tutorial);
            Remove(Ship);

            Overlay.Instance.RemoveSelf();
            EventRouter.Unsubscribe(this);
        }

        public override void UpdateLast()
        {
            base.UpdateLast();

            // The amplitude scales with the remaining timer: shake 4, max 20 and timer 10 give 2,
            // so each offset falls in -2..2.
            float effectiveShake = Util.ScaleClamp(shakeTimer, 0, shakeTimerMax, 0, shake);
            // Casting to int truncates toward zero, so an effective shake under 1 produces no
            // visible offset.
            int shakeX = (int)Rand.Float(-effectiveShake, effectiveShake);
            int shakeY = (int)Rand.Float(-effectiveShake, effectiveShake);

            if (shakeTimer > 0)
            {
                shakeTimer--;
            }

            // Without a focus entity the camera is not moved, and the computed shake goes unused.
            if (CameraFocus != null)
            {
                int cameraX = 0;
                int cameraY = 0;

                CameraFocus cameraFocusComponent = CameraFocus.GetComponent<CameraFocus>();
                if (cameraFocusComponent != null)
                {
                    cameraX = (int)cameraFocusComponent.X;
                    cameraY = (int)cameraFocusComponent.Y;
                }
                else
                {
                    cameraX = (int)CameraFocus.X;
                    cameraY = (int)CameraFocus.Y;
                }

                cameraX += shakeX;
                cameraY += shakeY;
                CenterCamera(cameraX, cameraY);
            }

            if (Core.Controller.Start.Pressed)
            {
                // The current camera centre is passed so the pause scene opens on the same view.
                Core.Game.AddScene(new ScenePause(CameraCenterX, CameraCenterY));
            }
        }
    }
}
