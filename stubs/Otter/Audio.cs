// Stand-in for the Otter engine, written from the game's calls alone. Sounds check their file and
// keep their settings; nothing is heard. Music reads its duration from its WAV or Ogg Vorbis file.
using System;
using System.IO;
using System.Text;

namespace Otter
{
    public class Sound
    {
        public static float GlobalVolume = 1;

        internal bool Playing;

        public Sound(string path)
        {
            Files.Check(path);
        }

        public void Play()
        {
            Playing = true;
        }
    }

    public class Music : IDisposable
    {
        public float Volume = 1;
        public float Pitch = 1;
        /// <summary>
        /// Where playing starts, in milliseconds.
        /// </summary>
        public int Offset;
        internal bool Playing;

        public Music(string path, bool loop)
        {
            Files.Check(path);
            Duration = ReadDuration(File.ReadAllBytes(path));
        }

        /// <summary>
        /// In milliseconds.
        /// </summary>
        public int Duration { get; private set; }

        public void Play()
        {
            Playing = true;
        }

        public void Stop()
        {
            Playing = false;
        }

        public void Dispose()
        {
            Playing = false;
        }

        static int ReadDuration(byte[] data)
        {
            if (Find(data, "OggS", 0) == 0)
            {
                // The sample rate is in the Vorbis identification header; the last page's granule
                // position is the number of samples.
                int id = Find(data, "\u0001vorbis", 0);
                int rate = BitConverter.ToInt32(data, id + 12);
                int last = 0;
                for (int i = Find(data, "OggS", 0); i >= 0; i = Find(data, "OggS", i + 1))
                {
                    last = i;
                }
                long samples = BitConverter.ToInt64(data, last + 6);
                return (int)(samples * 1000 / rate);
            }
            int format = Find(data, "fmt ", 12);
            int byteRate = BitConverter.ToInt32(data, format + 16);
            int chunk = Find(data, "data", 12);
            int size = BitConverter.ToInt32(data, chunk + 4);
            return (int)((long)size * 1000 / byteRate);
        }

        static int Find(byte[] data, string text, int start)
        {
            byte[] pattern = Encoding.ASCII.GetBytes(text);
            for (int i = start; i <= data.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j])
                {
                    j++;
                }
                if (j == pattern.Length)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
