// Stand-in for the Otter engine, written from the game's calls alone. The game loop and the scene
// stack are real; the window is a set of numbers, the keyboard is standard input and the renderer
// prints instead of drawing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Otter
{
    public class Game
    {
        public static Game Instance;

        public Scene FirstScene;
        public Surface Surface = new Surface();
        public Action OnUpdate;
        public Action OnInit;

        public int Width { get; private set; }
        public int Height { get; private set; }
        public float HalfWidth { get { return Width / 2f; } }
        public float HalfHeight { get { return Height / 2f; } }

        // The stand-in's pretend desktop, for the automatic fullscreen mode.
        const int desktopWidth = 1920;
        const int desktopHeight = 1080;

        internal int WindowWidth;
        internal int WindowHeight;
        internal bool Fullscreen;
        internal int Frame;
        /// <summary>
        /// Every tween, advanced once a frame as the coroutines are, whether or not its owner is in
        /// a scene that updates.
        /// </summary>
        internal readonly Tweener Tweener = new Tweener();

        readonly string title;
        readonly List<Scene> scenes = new List<Scene>();
        readonly List<Session> sessions = new List<Session>();
        readonly List<Action> sceneChanges = new List<Action>();

        /// <summary>
        /// The target framerate is ignored in this stub, unlike Otter, which paces its loop by it;
        /// here frames advance only as standard input asks for them.
        /// </summary>
        public Game(string title, int width, int height, int targetFramerate, bool fullscreen)
        {
            this.title = title;
            Width = width;
            Height = height;
            SetWindow(width, height, fullscreen, false);
            // A new game is a new world: the engine's shared services start empty.
            Instance = this;
            Coroutine.Instance = new Coroutine();
            Input.Instance = new Input();
            EventRouter.Clear();
            Util.Commands.Clear();
        }

        /// <summary>
        /// The name is ignored in this stub, unlike Otter, where a session keeps the name it was
        /// added with.
        /// </summary>
        public Session AddSession(string name)
        {
            var session = new Session();
            sessions.Add(session);
            return session;
        }

        /// <summary>
        /// Only checks that the file exists in this stub, unlike Otter, which sets it as the
        /// window's icon.
        /// </summary>
        public void SetIcon(string path)
        {
            Files.Check(path);
        }

        public void SetWindowScale(float scale)
        {
            SetWindow((int)(Width * scale), (int)(Height * scale), false, false);
        }

        public void SetWindowAutoFullscreen(bool vsync)
        {
            SetWindow(desktopWidth, desktopHeight, true, vsync);
        }

        /// <summary>
        /// Vsync is ignored in this stub, unlike Otter, which applies it to the window it creates.
        /// </summary>
        public void SetWindow(int width, int height, bool fullscreen, bool vsync)
        {
            WindowWidth = width;
            WindowHeight = height;
            Fullscreen = fullscreen;
        }

        public void SwitchScene(Scene scene)
        {
            sceneChanges.Add(() =>
            {
                while (scenes.Count > 0)
                {
                    RemoveTop();
                }
                Push(scene);
            });
        }

        public void AddScene(Scene scene)
        {
            sceneChanges.Add(() => Push(scene));
        }

        public void RemoveScene()
        {
            sceneChanges.Add(() =>
            {
                if (scenes.Count > 0)
                {
                    RemoveTop();
                }
            });
        }

        public T GetScene<T>() where T : Scene
        {
            for (int i = scenes.Count - 1; i >= 0; i--)
            {
                if (scenes[i] is T found)
                {
                    return found;
                }
            }
            return null;
        }

        void Push(Scene scene)
        {
            scenes.Add(scene);
            scene.Begin();
        }

        void RemoveTop()
        {
            Scene scene = scenes[scenes.Count - 1];
            scenes.RemoveAt(scenes.Count - 1);
            scene.End();
        }

        Scene Top
        {
            get { return scenes.Count > 0 ? scenes[scenes.Count - 1] : null; }
        }

        /// <summary>
        /// Runs until standard input ends. Each line holds keys for some frames ("[N] [KEY ...]"),
        /// types a debug command ("~Name args") or prints the screen ("?").
        /// </summary>
        public void Start()
        {
            Console.WriteLine("[game] {0}", title);
            OnInit?.Invoke();
            SwitchScene(FirstScene);
            ApplySceneChanges();

            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                line = line.Trim();
                if (line == "?")
                {
                    PrintScreen();
                    continue;
                }
                if (line.StartsWith("~"))
                {
                    Util.RunCommand(line.Substring(1));
                    continue;
                }

                var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries).ToList();
                int frames = 1;
                if (words.Count > 0 && int.TryParse(words[0], out int n))
                {
                    frames = n;
                    words.RemoveAt(0);
                }
                var keys = new List<Key>();
                foreach (string word in words)
                {
                    if (Enum.TryParse(word, out Key key))
                    {
                        keys.Add(key);
                    }
                    else
                    {
                        Console.WriteLine("[input] unknown key {0}", word);
                    }
                }
                for (int i = 0; i < frames; i++)
                {
                    RunFrame(keys);
                }
            }
            Console.WriteLine("[game] window closed at frame {0}", Frame);
        }

        void RunFrame(List<Key> keys)
        {
            Frame++;
            Input.Instance.SetKeys(keys);
            foreach (Session session in sessions)
            {
                session.Controller?.Update();
            }
            Coroutine.Instance.Update();
            Tweener.Update();
            OnUpdate?.Invoke();
            Top?.UpdateScene();
            ApplySceneChanges();
            Render();
        }

        void ApplySceneChanges()
        {
            Scene before = Top;
            while (sceneChanges.Count > 0)
            {
                Action change = sceneChanges[0];
                sceneChanges.RemoveAt(0);
                change();
            }
            if (Top != before && Top != null)
            {
                Console.WriteLine("[frame {0}] {1}", Frame, Top.GetType().Name);
            }
        }

        internal List<string> DrawnTexts = new List<string>();

        void Render()
        {
            DrawnTexts.Clear();
            foreach (Scene scene in scenes.ToList())
            {
                scene.RenderScene();
            }
        }

        void PrintScreen()
        {
            Console.WriteLine("[screen] frame {0}, {1}, window {2}x{3} {4}, {5} screen shader(s)",
                Frame, Top?.GetType().Name, WindowWidth, WindowHeight,
                Fullscreen ? "fullscreen" : "windowed", Surface.Shaders.Count);
            foreach (string text in DrawnTexts)
            {
                Console.WriteLine("[text] {0}", text.Replace("\n", " | "));
            }
        }
    }

    public class Session
    {
        public Controller Controller;
    }

    /// <summary>
    /// The game's render surface: keeps the screen shaders that would be applied to it.
    /// </summary>
    public class Surface
    {
        internal List<Shader> Shaders = new List<Shader>();

        public void AddShader(Shader shader)
        {
            Shaders.Add(shader);
        }

        public void PopShader()
        {
            if (Shaders.Count > 0)
            {
                Shaders.RemoveAt(Shaders.Count - 1);
            }
        }
    }

    /// <summary>
    /// Asset files are checked, as the engine does when it loads them, but not decoded.
    /// </summary>
    static class Files
    {
        static readonly Dictionary<string, (int, int)> sizes = new Dictionary<string, (int, int)>();

        internal static void Check(string path)
        {
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("Asset not found: " + path, path);
            }
        }

        /// <summary>
        /// Width and height from a PNG's header, read once per path.
        /// </summary>
        internal static (int, int) ImageSize(string path)
        {
            lock (sizes)
            {
                if (!sizes.TryGetValue(path, out var size))
                {
                    Check(path);
                    byte[] header = new byte[24];
                    using (var file = File.OpenRead(path))
                    {
                        file.ReadExactly(header, 0, 24);
                    }
                    size = (BigEndian(header, 16), BigEndian(header, 20));
                    sizes[path] = size;
                }
                return size;
            }
        }

        internal static int BigEndian(byte[] b, int i)
        {
            return (b[i] << 24) | (b[i + 1] << 16) | (b[i + 2] << 8) | b[i + 3];
        }
    }
}
