// Stand-in for the Unity engine's built-in components and assets. There is no renderer and no audio
// device: components keep their state and draw or play nothing; Rigidbody2D is moved by Engine.Step;
// ReadPixels reads a blank screen (outside the end of the frame it logs Unity's error) and
// EncodeToPNG writes a real PNG of it.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Components here are plain holders of state; TextAsset only wraps its text, and
    /// ParticleSystem, Collider2D and TrailRenderer add nothing to their base classes, so none of
    /// them emits, collides or draws as Unity's do.
    /// </summary>
    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
        public override string ToString() => text;
    }

    public class AudioClip : Object
    {
    }

    public enum FFTWindow
    {
        Rectangular,
        BlackmanHarris
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public float time;
        bool playing;

        public bool isPlaying => playing;
        public void Play() { playing = true; time = 0; }
        public void Stop() { playing = false; time = 0; }
        public void Pause() => playing = false;
        public void UnPause() => playing = clip is not null && (playing || time > 0 || true);
        public void PlayOneShot(AudioClip oneShot) { }

        /// <summary>No audio device: the spectrum is silent.</summary>
        public void GetSpectrumData(float[] samples, int channel, FFTWindow window) => Array.Clear(samples);
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class TrailRenderer : Renderer
    {
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
    }

    public class Collider2D : Behaviour
    {
    }

    public class ParticleSystem : Component
    {
    }

    public class Animator : Behaviour
    {
        /// <summary>
        /// The trigger is dropped, whereas Unity's Animator sets the parameter so that a transition
        /// can fire.
        /// </summary>
        public void SetTrigger(string name) { }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera")
            .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c is not null);

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float unitsPerPixel = 2f * orthographicSize / Screen.height;
            var at = transform.position;
            return new Vector3(at.x + (p.x - Screen.width / 2f) * unitsPerPixel, at.y + (p.y - Screen.height / 2f) * unitsPerPixel, at.z + p.z);
        }
    }

    public class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
            => new Sprite { name = (texture ?? throw new ArgumentNullException(nameof(texture))).name };
    }

    public enum TextureFormat
    {
        RGB24 = 3
    }

    public class Texture2D : Object
    {
        public int width { get; }
        public int height { get; }

        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        /// <summary>
        /// format and mipChain are ignored, and EncodeToPNG writes 8-bit RGB whatever format was
        /// asked for.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

        internal static Texture2D FromPng(byte[] png, string name)
        {
            int Read(int at) => png[at] << 24 | png[at + 1] << 16 | png[at + 2] << 8 | png[at + 3];
            return new Texture2D(Read(16), Read(20)) { name = name };
        }

        public void ReadPixels(Rect source, int destX, int destY)
        {
            if (!Engine.EndOfFrame) Debug.LogError("ReadPixels was called to read pixels from system frame buffer, while not inside drawing frame.");
        }
        public void Apply() { }

        /// <summary>A real PNG of the blank (black) texture.</summary>
        public byte[] EncodeToPNG()
        {
            var raw = new byte[(width * 3 + 1) * height];
            var pixels = new MemoryStream();
            using (var z = new ZLibStream(pixels, CompressionLevel.Fastest, true)) z.Write(raw);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new byte[13];
            BigEndian(header, 0, width);
            BigEndian(header, 4, height);
            header[8] = 8;
            header[9] = 2;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", pixels.ToArray());
            Chunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        static void BigEndian(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            BigEndian(head, 0, data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head);
            s.Write(data);
            uint crc = 0xFFFFFFFF;
            foreach (var b in head.Skip(4).Concat(data))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            var tail = new byte[4];
            BigEndian(tail, 0, (int)~crc);
            s.Write(tail);
        }
    }

    public class Gradient
    {
        public GradientColorKey[] colorKeys;
        public GradientAlphaKey[] alphaKeys;

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color color, float time) { this.color = color; this.time = time; }
    }

    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }
}
