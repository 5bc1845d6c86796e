// Stand-in for UnityEngine's rendering, animation and audio components and assets: blank art with real pixel arrays, kept values; no drawing, no animation states, no sound.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        Color[] _pixels;

        public Texture2D(int width, int height) { this.width = width; this.height = height; _pixels = new Color[width * height]; }

        public Color[] GetPixels() { return (Color[])_pixels.Clone(); }
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            Color[] block = new Color[blockWidth * blockHeight];
            for (int row = 0; row < blockHeight; row++) Array.Copy(_pixels, (y + row) * width + x, block, row * blockWidth, blockWidth);
            return block;
        }
        public Color32[] GetPixels32() { return Array.ConvertAll(_pixels, c => (Color32)c); }
        public void SetPixels(Color[] colors) { Array.Copy(colors, _pixels, _pixels.Length); }
        public void SetPixels32(Color32[] colors) { SetPixels(Array.ConvertAll(colors, c => (Color)c)); }
        public void Apply(bool updateMipmaps = true) { }
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }
        public Rect textureRect { get; private set; }
        public Texture2D texture { get; private set; }

        /// <summary>
        /// The pivot argument is ignored, unlike Unity, which stores it on the sprite.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, rect = rect, textureRect = rect }; }
    }

    public class Shader : Object { }

    public class Material : Object
    {
        Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();
        Dictionary<string, Color> _colors = new Dictionary<string, Color>();
        public Shader shader;

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; _textures = new Dictionary<string, Texture>(source._textures); _colors = new Dictionary<string, Color>(source._colors); }

        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Texture GetTexture(string name) { return _textures.GetValueOrDefault(name); }
        public void SetTexture(string name, Texture value) { _textures[name] = value; }
        public void SetColor(string name, Color value) { _colors[name] = value; }
    }

    public class Renderer : Component
    {
        [NonSerialized] Material _instance;
        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get; set; }

        // As in Unity: the first get copies the shared material into this renderer's own instance.
        public Material material
        {
            get { if (sharedMaterial != null && !ReferenceEquals(sharedMaterial, _instance)) sharedMaterial = _instance = new Material(sharedMaterial); return sharedMaterial; }
            set { sharedMaterial = _instance = value; }
        }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }
    public class TrailRenderer : Renderer { }
    public class LineRenderer : Renderer { }

    public class ParticleSystem : Component
    {
        MinMaxGradient _colorOverLifetime;

        public ColorOverLifetimeModule colorOverLifetime { get { return new ColorOverLifetimeModule(this); } }

        public struct ColorOverLifetimeModule
        {
            readonly ParticleSystem _system;
            internal ColorOverLifetimeModule(ParticleSystem system) { _system = system; }
            public MinMaxGradient color { get { return _system._colorOverLifetime; } set { _system._colorOverLifetime = value; } }
        }

        public struct MinMaxGradient
        {
            public Gradient gradient;
            public MinMaxGradient(Gradient gradient) { this.gradient = gradient; }
            public static implicit operator MinMaxGradient(Gradient gradient) { return new MinMaxGradient(gradient); }
        }
    }

    public struct AnimatorStateInfo
    {
        /// <summary>
        /// This stub always gives false, where Unity answers true when the current state has that
        /// name.
        /// </summary>
        public bool IsName(string name) { return false; }
    }

    public class Animator : Behaviour
    {
        // Parameters by hash; a copy starts with none, as a new Animator would.
        [NonSerialized] Dictionary<int, float> _params;

        public static int StringToHash(string name) { int h = 0; foreach (char c in name) h = h * 31 + c; return h; }

        float Get(int id) { return _params != null && _params.TryGetValue(id, out float v) ? v : 0; }
        // As in the engine, a destroyed Animator refuses to be driven.
        void Set(int id, float v) { if (destroyed) throw new MissingReferenceException("The object of type 'Animator' has been destroyed"); (_params ??= new Dictionary<int, float>())[id] = v; }

        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
        /// <summary>
        /// A trigger here stays at 1 until it is overwritten, since no transition ever consumes it
        /// as Unity's would.
        /// </summary>
        public void SetTrigger(int id) { Set(id, 1); }
        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
        public void SetBool(int id, bool value) { Set(id, value ? 1 : 0); }
        public bool GetBool(string name) { return GetBool(StringToHash(name)); }
        public bool GetBool(int id) { return Get(id) != 0; }
        public void SetFloat(string name, float value) { Set(StringToHash(name), value); }
        public void SetFloat(int id, float value) { Set(id, value); }
        public float GetFloat(string name) { return Get(StringToHash(name)); }
        public float GetFloat(int id) { return Get(id); }
        public void SetInteger(string name, int value) { Set(StringToHash(name), value); }
        public void SetInteger(int id, int value) { Set(id, value); }
        /// <summary>
        /// The layer index is ignored, and the info is always blank.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// The clip is never played and isPlaying never falls back to false, where Unity clears it
        /// once playback ends.
        /// </summary>
        public void Play() { isPlaying = true; }
    }
}
