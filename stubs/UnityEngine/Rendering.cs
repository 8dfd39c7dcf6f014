// Stand-in for the engine's renderers, effects and assets (SpriteRenderer, Animator, ParticleSystem,
// AudioSource, AudioClip, Material, Shader, Texture2D, Sprite). There is no renderer or sound device
// here: each keeps the state the game gives it and draws or plays nothing; `show` prints it.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material instanceMaterial;

        public bool enabled = true;

        /// <summary>The renderer's own material, made at first use.</summary>
        public Material material
        {
            // A fresh material with the Sprites/Default shader is made here, whereas the engine
            // makes the renderer's own material by copying its shared material.
            get { return instanceMaterial ?? (instanceMaterial = new Material(Shader.Find("Sprites/Default"))); }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Animator : Behaviour
    {
        /// <summary>Triggers set and not consumed: there are no animation states here to consume them.</summary>
        readonly HashSet<string> triggers = new HashSet<string>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public float speed = 1f;

        public void SetTrigger(string name) { triggers.Add(name); }
        public void ResetTrigger(string name) { triggers.Remove(name); }
        public void SetBool(string name, bool value) { bools[name] = value; }
    }

    public class ParticleSystem : Component
    {
        bool playing;
        bool paused;

        public Color startColor = Color.white;
        public float startSize = 1f;
        public bool enableEmission = true;
        public float emissionRate = 10f;
        public float playbackSpeed = 1f;
        int particleCount;

        public bool isPlaying { get { return playing && !paused; } }
        public bool isPaused { get { return paused; } }

        public void Play()
        {
            playing = true;
            paused = false;
        }

        public void Pause()
        {
            if (playing) paused = true;
        }

        public void Emit(int count) { particleCount += count; }
        public void Clear() { particleCount = 0; }
    }

    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    /// <summary>Plays until its clip's length has passed, at its pitch.</summary>
    public class AudioSource : Behaviour
    {
        bool playing;
        float startTime;

        public AudioClip clip;
        public bool mute;
        public float volume = 1f;
        public float pitch = 1f;
        /// <summary>
        /// Reading time gives back only the value last set, used as the starting offset; it does
        /// not advance as play goes on, unlike the engine, where it reports the current playback
        /// position.
        /// </summary>
        public float time;

        public bool isPlaying
        {
            get { return playing && clip != null && time + (Time.time - startTime) * pitch < clip.length; }
        }

        public void Play()
        {
            playing = true;
            startTime = Time.time;
        }

        public void Stop()
        {
            playing = false;
        }
    }

    public sealed class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader here, unlike the engine, which returns null for a shader it
        /// cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public Material(Shader shader) { name = shader.name; }

        public void SetFloat(string name, float value) { floats[name] = value; }

        public float GetFloat(string name)
        {
            float value;
            return floats.TryGetValue(name, out value) ? value : 0f;
        }
    }

    public enum TextureFormat
    {
        RGBA32 = 4,
        RGB24 = 3
    }

    public enum TextureWrapMode
    {
        Repeat
    }

    public enum FilterMode
    {
        Point,
        Bilinear
    }

    public class Texture2D : Object
    {
        Color[] pixels;

        public TextureWrapMode wrapMode;
        public FilterMode filterMode = FilterMode.Bilinear;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public int width { get; private set; }
        public int height { get; private set; }

        public void SetPixel(int x, int y, Color color) { pixels[y * width + x] = color; }
        public void Apply() { }

        internal override void Release() { pixels = null; }

        /// <summary>
        /// Copies the screen's pixels; with nothing drawn here, the screen shows the main camera's
        /// background colour.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            Camera camera = Camera.main;
            Color background = camera == null ? new Color(0f, 0f, 0f) : camera.backgroundColor;
            for (int y = 0; y < (int)source.height && destY + y < height; y++)
            {
                for (int x = 0; x < (int)source.width && destX + x < width; x++) SetPixel(destX + x, destY + y, background);
            }
        }
    }

    /// <summary>Named for its texture; nothing is drawn here.</summary>
    public class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            // The rect, pivot and pixelsPerUnit arguments are ignored, whereas the engine keeps
            // them on the sprite.
            return new Sprite { name = texture.name, texture = texture };
        }

        public Texture2D texture { get; private set; }
    }
}
