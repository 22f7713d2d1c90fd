/*
 * Entry point that builds the window, input bindings, scenes, looping engine sound and a
 * full-screen palette shader, then starts on the title scene. One per-frame handler feeds the
 * palette shader a random offset and the current palette shift. The other counts frames with no
 * input and handles the window-scale hotkeys. Console commands registered at init change the
 * scale, toggle the shader, set the treasure count, resize the window and reset the game.
 */
namespace August2014Jam
{
    class Program
    {
        static void Main(string[] args)
        {
            Init();
            Core.Game.Start();
        }

        static void Init()
        {
            Core.Game = new Otter.Game("Starforger II", 320, 240, 60, false);
            Core.Game.SetWindowScale(2);

            Core.PlayerSession = Core.Game.AddSession("Player");
            Core.PlayerSession.Controller = Otter.Controller.Get360Controller(0, 1, 2, 3, 4, 5, 6, 7);
            Core.Controller = Core.PlayerSession.Controller;

            // Both WASD and the arrow keys drive the left stick, and Up and Down also follow the
            // stick's vertical direction.
            Core.Controller.AxisLeft.AddKeys(Otter.Key.W, Otter.Key.D, Otter.Key.S, Otter.Key.A);
            Core.Controller.AxisLeft.AddKeys(Otter.Key.Up, Otter.Key.Right, Otter.Key.Down, Otter.Key.Left);
            Core.Controller.Up.AddAxisButton(Otter.AxisButton.YMinus);
            Core.Controller.Down.AddAxisButton(Otter.AxisButton.YPlus);
            Core.Controller.AxisLeft.AddAxis(Otter.JoyAxis.PovX, Otter.JoyAxis.PovY, 0, 1, 2, 3, 4, 5, 6, 7);
            Core.Controller.Up.AddKey(Otter.Key.W);
            Core.Controller.Down.AddKey(Otter.Key.S);
            Core.Controller.Start.AddKey(Otter.Key.Space, Otter.Key.Return);
            Core.Controller.A.AddKey(Otter.Key.X);// A
            Core.Controller.X.AddKey(Otter.Key.C);// X
            Core.Controller.X.AddAxisButton(Otter.AxisButton.ZMinus);
            
            Core.Controller.AxisLeft.DeadZone = .4f;
            

            // Scenes
            Core.SceneTitle = new SceneTitle();
            Core.SceneMap = new SceneMap();
            Core.SceneEnding = new SceneEnding();


            // The engine loop starts here at zero volume and keeps playing; the ship only adjusts
            // its volume.
            Sounds.EngineLoop = new Otter.Music(Assets.SoundEngineLoop, true);
            Sounds.EngineLoop.Volume = 0;
            Sounds.EngineLoop.Play();

            Otter.Sound.GlobalVolume = .25f;
         
            

            Core.Game.FirstScene = Core.SceneTitle;
            Core.Game.SetIcon(Assets.ImageIcon);


            // Palette Swap
            Core.ShaderScreen = new Otter.Shader(Otter.ShaderType.Fragment, Assets.ShaderScreen);
            Core.ShaderScreen.SetParameter("palette", new Otter.Texture(Assets.ImagePalette, true));

            Core.Game.OnUpdate += () =>
            {
                Core.ShaderScreen.SetParameter("offset", Otter.Rand.Float());
                Core.ShaderScreen.SetParameter("shift", Core.PaletteShift);
            };

            Core.Game.OnUpdate += () =>
            {
                // IdleTime counts consecutive frames with the stick neutral and A, X and Start all
                // released; any input resets it to 0.
                bool idle = false;

                if (Core.Controller.AxisLeft.Neutral && 
                    Core.Controller.A.Up &&
                    Core.Controller.X.Up &&
                    Core.Controller.Start.Up)
                {
                    idle = true;
                }

                // Number keys 1 to 4 set the window scale directly.
                if (Otter.Input.Instance.KeyPressed(Otter.Key.Num1))
                {
                    Otter.Game.Instance.SetWindowScale(1);
                }
                if (Otter.Input.Instance.KeyPressed(Otter.Key.Num2))
                {
                    Otter.Game.Instance.SetWindowScale(2);
                }
                if (Otter.Input.Instance.KeyPressed(Otter.Key.Num3))
                {
                    Otter.Game.Instance.SetWindowScale(3);
                }
                if (Otter.Input.Instance.KeyPressed(Otter.Key.Num4))
                {
                    Otter.Game.Instance.SetWindowScale(4);
                }
                if (Otter.Input.Instance.KeyPressed(Otter.Key.F))
                {
                    Otter.Game.Instance.SetWindowAutoFullscreen(false);
                }

                if (idle)
                {
                    Core.IdleTime ++;
                }
                else
                {
                    Core.IdleTime = 0;
                }

            };


            // The palette shader is applied to the whole game surface from the start.
            Core.Game.Surface.AddShader(Core.ShaderScreen);

            Core.Game.OnInit += () =>
            {

                Otter.Util.RegisterCommand(WindowScale, Otter.CommandType.Float);
                Otter.Util.RegisterCommand(Shader, Otter.CommandType.Int);
                Otter.Util.RegisterCommand(Reset);
                Otter.Util.RegisterCommand(Treasures, Otter.CommandType.Int);
                Otter.Util.RegisterCommand(FullScreen, Otter.CommandType.Int, Otter.CommandType.Int);

            };
            
        }


        private static void WindowScale(string[] args)
        {
            // float.Parse throws if the argument is not a number.
            float scale = float.Parse(args[0]);
            Core.Game.SetWindowScale(scale);
        }

        private static void Shader(string[] args)
        {
            int s = int.Parse(args[0]);
            // 1 adds the screen shader; any other value pops the surface's top shader.
            if (s == 1)
            {
                Core.Game.Surface.AddShader(Core.ShaderScreen);
            }
            else
            {
                Core.Game.Surface.PopShader();
            }
        }

        private static void FullScreen(string[] args)
        {
            // The first argument is the width and the second the height.
            Core.Game.SetWindow(int.Parse(args[0]), int.Parse(args[1]), true, false);
        }

        private static void Treasures(string[] args)
        {
            Core.TreasureCollected = int.Parse(args[0]);
        }

        private static void Reset(string[] args)
        {
            Core.Reset();
        }

    }
}
