// Stand-in for the Otter engine, written from the game's calls alone. Graphics keep their settings
// and their sizes (images read theirs from the PNG header); the renderer draws nothing and only
// notes the texts it would draw.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Otter
{
    public class Graphic
    {
        public float X;
        public float Y;
        public float OriginX;
        public float OriginY;
        public float Angle;
        public float ScaleX = 1;
        public float ScaleY = 1;
        public float Scroll = 1;
        public float Alpha = 1;
        public bool Visible = true;
        public bool Smooth = true;
        public bool FlippedX;
        public bool FlippedY;
        public Color Color = Color.White;
        public Shader Shader;

        public float Scale
        {
            get { return ScaleX; }
            set { ScaleX = ScaleY = value; }
        }

        public virtual int Width { get; protected set; }
        public virtual int Height { get; protected set; }

        public void CenterOrigin()
        {
            OriginX = Width / 2f;
            OriginY = Height / 2f;
        }

        internal virtual void Update()
        {
        }

        internal virtual void Draw()
        {
        }
    }

    public class Image : Graphic
    {
        public Image(string path)
        {
            (Width, Height) = Files.ImageSize(path);
        }

        Image(int width, int height, Color color)
        {
            Width = width;
            Height = height;
            Color = color;
        }

        /// <summary>
        /// A rectangle as large as the game's screen.
        /// </summary>
        public static Image CreateRectangle(Color color)
        {
            return new Image(Game.Instance.Width, Game.Instance.Height, color);
        }

        public static Image CreateRectangle(int size, Color color)
        {
            return new Image(size, size, color);
        }

        public static Image CreateRectangle(int width, int height, Color color)
        {
            return new Image(width, height, color);
        }

        public static Image CreateCircle(int radius, Color color)
        {
            return new Image(radius * 2, radius * 2, color);
        }
    }

    /// <summary>
    /// An image cut into frames of a fixed size; Width and Height are a frame's.
    /// </summary>
    public class ImageSet : Image
    {
        public int Frame;

        public ImageSet(string path, int width, int height) : base(path)
        {
            Width = width;
            Height = height;
        }
    }

    public class Spritemap<TAnim> : ImageSet
    {
        readonly Dictionary<TAnim, (int[] frames, float delay)> animations = new Dictionary<TAnim, (int[], float)>();
        TAnim buffered;
        TAnim playing;
        bool started;
        int counter;

        public Spritemap(string path, int width, int height) : base(path, width, height)
        {
        }

        public int CurrentFrame { get; private set; }

        public void Add(TAnim animation, int frame)
        {
            animations[animation] = (new[] { frame }, 1);
        }

        public void Add(TAnim animation, string frames, float delay, string separator)
        {
            int[] list = frames.Split(separator).Select(f => int.Parse(f, CultureInfo.InvariantCulture)).ToArray();
            animations[animation] = (list, delay);
        }

        public void Buffer(TAnim animation)
        {
            buffered = animation;
        }

        /// <summary>
        /// Plays the buffered animation, from its start when it is not the one already playing.
        /// </summary>
        public void Play()
        {
            if (!started || !EqualityComparer<TAnim>.Default.Equals(buffered, playing))
            {
                playing = buffered;
                started = true;
                counter = 0;
            }
            Frame = CurrentFrame = FrameAt(counter);
        }

        internal override void Update()
        {
            if (started)
            {
                counter++;
                Frame = CurrentFrame = FrameAt(counter);
            }
        }

        int FrameAt(int count)
        {
            if (!animations.TryGetValue(playing, out var animation))
            {
                return 0;
            }
            int step = (int)(count / Math.Max(1, animation.delay));
            return animation.frames[step % animation.frames.Length];
        }
    }

    public class Text : Graphic
    {
        public string String;
        internal int FontSize;
        public Color OutlineColor;
        public int OutlineThickness;

        public Text(string str, string font, int size)
        {
            Files.Check(font);
            String = str;
            FontSize = size;
        }

        // The stand-in measures text as half the font size per character and a font size per line.
        public override int Width
        {
            get { return (String ?? "").Split('\n').Max(l => l.Length) * FontSize / 2; }
        }

        public override int Height
        {
            get { return (String ?? "").Split('\n').Length * FontSize; }
        }

        public void CenterTextOrigin()
        {
            CenterOrigin();
        }

        public void CenterTextOriginX()
        {
            OriginX = Width / 2f;
        }

        internal override void Draw()
        {
            if (Visible && Alpha > 0 && !string.IsNullOrEmpty(String))
            {
                Game.Instance.DrawnTexts.Add(String);
            }
        }
    }

    public class RichTextConfig
    {
        public int FontSize;
        public string Font;
    }

    public class RichText : Text
    {
        public RichText(string str, RichTextConfig config) : base(str, config.Font, config.FontSize)
        {
        }
    }

    /// <summary>
    /// A panel stretched from a nine-part image to PanelWidth by PanelHeight.
    /// </summary>
    public class NineSlice : Image
    {
        internal int PanelWidth;
        public int PanelHeight;

        public NineSlice(string path, int width, int height) : base(path)
        {
            PanelWidth = width;
            PanelHeight = height;
        }

        public override int Width { get { return PanelWidth; } }
        public override int Height { get { return PanelHeight; } }
    }

    /// <summary>
    /// Tiles cut from one image and set on a grid.
    /// </summary>
    public class Tilemap : Image
    {
        readonly Dictionary<(int, int), int> tiles = new Dictionary<(int, int), int>();

        /// <summary>
        /// The tile size is ignored in this stub, unlike Otter, which cuts the image into tiles of
        /// that size.
        /// </summary>
        public Tilemap(string path, int width, int height, int tileWidth, int tileHeight) : base(path)
        {
            Width = width;
            Height = height;
        }

        public void SetTile(int tileX, int tileY, int index)
        {
            tiles[(tileX, tileY)] = index;
        }
    }

    public struct Color
    {
        internal float R;
        internal float G;
        internal float B;
        internal float A;

        public Color(float r, float g, float b, float a = 1)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        /// <summary>
        /// From a hex string such as "BBBBBB".
        /// </summary>
        public Color(string hex)
            : this(Channel(hex, 0), Channel(hex, 2), Channel(hex, 4), hex.Length >= 8 ? Channel(hex, 6) : 1)
        {
        }

        static float Channel(string hex, int index)
        {
            return int.Parse(hex.Substring(index, 2), NumberStyles.HexNumber) / 255f;
        }

        public static Color Black { get { return new Color(0, 0, 0); } }
        public static Color White { get { return new Color(1, 1, 1); } }
    }

    public static class Draw
    {
        /// <summary>
        /// The position is ignored in this stub, unlike Otter, which draws the graphic at (x, y).
        /// </summary>
        public static void Graphic(Graphic graphic, float x, float y)
        {
            graphic.Draw();
        }
    }

    public enum ShaderType
    {
        Fragment,
    }

    /// <summary>
    /// Checks that its source exists and keeps the parameters set on it.
    /// </summary>
    public class Shader
    {
        internal readonly Dictionary<string, object> Parameters = new Dictionary<string, object>();

        /// <summary>
        /// The shader type is ignored in this stub, unlike Otter, which compiles the source as that
        /// kind of shader.
        /// </summary>
        public Shader(ShaderType type, string path)
        {
            Files.Check(path);
        }

        public void SetParameter(string name, float value)
        {
            Parameters[name] = value;
        }

        public void SetParameter(string name, Texture texture)
        {
            Parameters[name] = texture;
        }
    }

    public class Texture
    {
        /// <summary>
        /// The repeat flag is ignored in this stub, unlike Otter, which sets the texture to repeat.
        /// </summary>
        public Texture(string path, bool repeat)
        {
            Files.Check(path);
        }
    }
}
