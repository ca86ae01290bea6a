// Stand-in for UnityEngine's assets and scene components: textures (size and pixels, nothing drawn), Sprite, Material, Font,
// Camera (renders nothing), Canvas, CanvasGroup, audio (logged), Animation, AssetBundle (placeholder prefabs the host registers).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        Color[] pixels;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
        /// <summary>
        /// This is always RGBA32, whatever format the constructor was given, whereas Unity reports
        /// the requested format.
        /// </summary>
        public TextureFormat format { get { return TextureFormat.RGBA32; } }
        Color[] Pixels { get { return pixels ?? (pixels = new Color[width * height]); } }
        public Color[] GetPixels() { return (Color[])Pixels.Clone(); }
        /// <summary>
        /// Out-of-range coordinates are always clamped to the edge, whatever wrapMode says, whereas
        /// Unity repeats them when the mode is Repeat. Example: in a 4×4 texture, (5, -1) reads
        /// pixel (3, 0).
        /// </summary>
        public Color GetPixel(int x, int y) { return Pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }
        /// <summary>
        /// This picks the nearest pixel instead of blending four as Unity does. Example: with width
        /// 4, u = 0.5 gives 0.5 × 3 + 0.5 = 2, so column 2.
        /// </summary>
        public Color GetPixelBilinear(float u, float v) { return GetPixel((int)(u * (width - 1) + 0.5f), (int)(v * (height - 1) + 0.5f)); }
        public void SetPixels(Color[] colors) { Array.Copy(colors, Pixels, Math.Min(colors.Length, Pixels.Length)); }
        public void SetPixel(int x, int y, Color c) { Pixels[y * width + x] = c; }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public bool Resize(int w, int h) { width = w; height = h; pixels = null; return true; }
        /// <summary>Copies from RenderTexture.active: a render texture holds no drawing, so the area comes out blank.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height && y + destY < height; y++)
                for (int x = 0; x < (int)source.width && x + destX < width; x++) Pixels[(y + destY) * width + x + destX] = Color.clear;
        }
        /// <summary>Reads the size from a PNG or JPEG header; the picture itself is not decoded.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24) return false;
            if (data[0] == 0x89 && data[1] == 'P')
            {
                Resize(BigEndian(data, 16), BigEndian(data, 20));
                return true;
            }
            for (int i = 2; data[0] == 0xFF && data[1] == 0xD8 && i + 9 < data.Length;)
            {
                if (data[i] != 0xFF) return false;
                byte marker = data[i + 1];
                if (marker >= 0xC0 && marker <= 0xC2) { Resize(data[i + 7] << 8 | data[i + 8], data[i + 5] << 8 | data[i + 6]); return true; }
                i += 2 + (data[i + 2] << 8 | data[i + 3]);
            }
            return false;
        }
        static int BigEndian(byte[] d, int i) { return d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3]; }

        /// <summary>Encodes the pixels as PNG (the stand-in has no JPEG codec; PNG readers and the size reader accept it).</summary>
        public byte[] EncodeToJPG(int quality = 75) { return EncodeToPNG(); }
        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++) { Color32 c = Pixels[y * width + x]; raw.Write(new[] { c.r, c.g, c.b, c.a }, 0, 4); }
            }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Fastest, true)) raw.WriteTo(zs);
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            var header = new byte[13];
            Put(header, 0, width); Put(header, 4, height); header[8] = 8; header[9] = 6;
            Chunk(png, "IHDR", header); Chunk(png, "IDAT", z.ToArray()); Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }
        static void Put(byte[] d, int i, int v) { d[i] = (byte)(v >> 24); d[i + 1] = (byte)(v >> 16); d[i + 2] = (byte)(v >> 8); d[i + 3] = (byte)v; }
        static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            Put(head, 0, data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head, 0, 8); s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in new ArraySegment<byte>(head, 4, 4)) crc = Crc(crc, b);
            foreach (byte b in data) crc = Crc(crc, b);
            var tail = new byte[4];
            Put(tail, 0, (int)~crc);
            s.Write(tail, 0, 4);
        }
        static uint Crc(uint crc, byte b)
        {
            crc ^= b;
            for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            return crc;
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public int depth { get; set; }
        public int antiAliasing { get; set; } = 1;
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
        public bool Create() { return true; }
        public void Release() { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture?.name }; }
    }

    /// <summary>
    /// This gives a new shader for any name, whereas Unity gives null when no shader of that name
    /// exists.
    /// </summary>
    public class Shader : Object { public static Shader Find(string name) { return new Shader { name = name }; } }
    public class Material : Object
    {
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; renderQueue = source.renderQueue; color = source.color; }
        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;
        public Color color { get; set; } = Color.white;
    }
    public class Font : Object { }

    public class Renderer : Component
    {
        Material shared;
        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get { return shared ?? (shared = new Material((Shader)null)); } set { shared = value; } }
        /// <summary>
        /// Unity's material getter hands back a per-renderer copy of the shared material; here it
        /// is the shared one itself, so changing it changes sharedMaterial too. sharedMaterial is
        /// never null here, unlike in Unity when none is set.
        /// </summary>
        public Material material { get { return sharedMaterial; } set { shared = value; } }
        public Material[] materials { get { return new[] { material }; } set { shared = value.Length > 0 ? value[0] : null; } }
        /// <summary>
        /// The bounds are centred on the position with the lossy scale as their size, whereas Unity
        /// derives them from the rendered mesh.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
    }
    public class MeshRenderer : Renderer { public Rendering.ShadowCastingMode shadowCastingMode { get; set; } public bool receiveShadows { get; set; } }

    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    /// <summary>A camera that draws nothing; its projection is a plain orthographic one over the viewport.</summary>
    public class Camera : Behaviour
    {
        /// <summary>
        /// This returns any Camera found, not the first enabled one tagged MainCamera as Unity
        /// does.
        /// </summary>
        public static Camera main { get { return FindObjectOfType<Camera>(); } }
        public RenderTexture targetTexture { get; set; }
        public float orthographicSize { get; set; } = 5;
        public bool orthographic { get; set; }
        public float fieldOfView { get; set; } = 60;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000;
        public float depth { get; set; }
        public Color backgroundColor { get; set; }
        public CameraClearFlags clearFlags { get; set; }
        public int cullingMask { get; set; } = -1;
        public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
        public float aspect { get { return (float)pixelWidth / pixelHeight; } }
        public int RenderCount { get; private set; }
        public void Render() { RenderCount++; }
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 local = transform.InverseTransformPoint(p);
            float h = orthographicSize * 2, w = h * aspect;
            return new Vector3(local.x / w + 0.5f, local.y / h + 0.5f, local.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p) { Vector3 v = WorldToViewportPoint(p); return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z); }
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float h = orthographicSize * 2, w = h * aspect;
            return transform.TransformPoint(new Vector3((v.x - 0.5f) * w, (v.y - 0.5f) * h, v.z));
        }
        public Ray ViewportPointToRay(Vector3 v) { return new Ray(ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane)), transform.forward); }
        public Ray ScreenPointToRay(Vector3 p) { return ViewportPointToRay(new Vector3(p.x / pixelWidth, p.y / pixelHeight, 0)); }
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public float scaleFactor { get; set; } = 1;
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
        public static void ForceUpdateCanvases() { }
    }
    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    /// <summary>
    /// Every clip reports a length of one second here; Unity gives the clip's real length.
    /// </summary>
    public class AudioClip : Object { public float length { get { return 1; } } }
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool mute { get; set; }
        public float volume { get; set; } = 1;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop or Pause, since no clip ever finishes here, whereas
        /// Unity clears it when a non-looping clip ends.
        /// </summary>
        public void Play() { isPlaying = true; Debug.Log("AudioSource.Play " + (clip != null ? clip.name : "")); }
        public void PlayOneShot(AudioClip c) { Debug.Log("AudioSource.PlayOneShot " + (c != null ? c.name : "")); }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
    }

    public class AnimationClip : Object { }
    public class Animation : Behaviour
    {
        public AnimationClip clip { get; set; }
        public bool isPlaying { get; private set; }
        public bool Play() { isPlaying = true; return true; }
        public bool Play(string animation) { isPlaying = true; return true; }
        public void Stop() { isPlaying = false; }
    }

    /// <summary>Bundles hold no real assets: LoadAsset gives a fresh instance of the placeholder the host registered under that name.</summary>
    public class AssetBundle : Object
    {
        static readonly Dictionary<string, Func<string, GameObject>> prefabs = new Dictionary<string, Func<string, GameObject>>();
        /// <summary>Host: registers the placeholder made for an asset name ("*" for any name not registered).</summary>
        public static void Register(string assetName, Func<string, GameObject> make) { prefabs[assetName] = make; }
        internal static GameObject Prefab(string name)
        {
            if (prefabs.TryGetValue(name, out var make) || prefabs.TryGetValue("*", out make))
            {
                GameObject g = make(name);
                if (g != null) g.name = name;
                return g;
            }
            return null;
        }
        /// <summary>
        /// Any non-empty bytes give a bundle, whereas Unity gives null for data that is not a valid
        /// asset bundle; likewise any existing file counts as a bundle in LoadFromFile.
        /// </summary>
        public static AssetBundle LoadFromMemory(byte[] binary) { return binary == null || binary.Length == 0 ? null : new AssetBundle(); }
        public static AssetBundle LoadFromFile(string path) { return File.Exists(path) ? new AssetBundle { name = Path.GetFileName(path) } : null; }
        public T LoadAsset<T>(string name) where T : Object { return typeof(T) == typeof(GameObject) ? Prefab(name) as T : null; }
        public Object LoadAsset(string name) { return Prefab(name); }
        public void Unload(bool unloadAllLoadedObjects) { destroyed = true; }
    }
}
