// Stands in for Unity's rendering side (UnityEngine): cameras, canvases, sprites, textures as pixel buffers, materials, particles. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        [SerializeField] float m_OrthographicSize = 5.68f;
        public float orthographicSize { get => m_OrthographicSize; set => m_OrthographicSize = value; }
        public float nearClipPlane { get; set; } = 0.3f;
        public RenderTexture targetTexture { get; set; }
        public float aspect => (float)Screen.width / Screen.height;

        /// <summary>The first active camera tagged MainCamera.</summary>
        public static Camera main => Engine.AllObjects(false).Where(g => g.tag == "MainCamera")
            .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.isActiveAndEnabled);

        /// <summary>
        /// Every camera is treated as orthographic here, and its rotation is ignored. In Unity, a
        /// perspective camera projects through its field of view.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            float h = orthographicSize, w = h * aspect;
            return new Vector3(c.x + (p.x / Screen.width * 2 - 1) * w, c.y + (p.y / Screen.height * 2 - 1) * h, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var c = transform.position;
            float h = orthographicSize, w = h * aspect;
            return new Vector3(((p.x - c.x) / w + 1) / 2 * Screen.width, ((p.y - c.y) / h + 1) / 2 * Screen.height, p.z - c.z);
        }

        /// <summary>No renderer: the target keeps what it held.</summary>
        public void Render() { }

        internal static Vector3 WorldToScreen(Vector3 p) => WorldToScreen(p, main);

        internal static Vector3 WorldToScreen(Vector3 p, Camera cam)
        {
            return cam != null ? cam.WorldToScreenPoint(p) : new Vector3(p.x * 100 + Screen.width / 2f, p.y * 100 + Screen.height / 2f, p.z);
        }

        internal static Vector3 ScreenToWorld(Vector3 p)
        {
            var cam = main;
            return cam != null ? cam.ScreenToWorldPoint(p) : new Vector3((p.x - Screen.width / 2f) / 100, (p.y - Screen.height / 2f) / 100, p.z);
        }
    }

    /// <summary>A root canvas sits at its camera's centre, one unit a screen pixel.</summary>
    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
        public float planeDistance { get; set; } = 100f;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public bool isRootCanvas => transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null;

        void Awake() => Place();

        internal void Place()
        {
            if (!isRootCanvas) return;
            var cam = worldCamera != null ? worldCamera : Camera.main;
            var rt = (RectTransform)transform;
            float s = cam != null ? cam.orthographicSize * 2 / Screen.height : 0.01f;
            rt.localScale = new Vector3(s, s, s);
            rt.localRotation = Quaternion.identity;
            rt.position = cam != null ? cam.transform.position + new Vector3(0, 0, planeDistance) : Vector3.zero;
            rt.sizeDelta = new Vector2(Screen.width, Screen.height);
        }

        internal static void PlaceAll()
        {
            foreach (var c in Engine.AllObjects(false).SelectMany(g => g.GetComponents<Canvas>())) c.Place();
        }
    }

    public enum SpriteMeshType { FullRect, Tight }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }
        public Bounds bounds => new Bounds(new Vector3((rect.width / 2 - pivot.x) / pixelsPerUnit, (rect.height / 2 - pivot.y) / pixelsPerUnit, 0), new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0.2f));

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude = 0, SpriteMeshType meshType = SpriteMeshType.Tight) =>
            new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
        public Material material { get; set; }
    }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Color color { get => m_Color; set => m_Color = value; }
        public bool flipX { get; set; }
    }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum TextureWrapMode { Repeat, Clamp, Mirror }

    public class Texture : Object
    {
        internal Color[] m_pixels;
        public int width { get; protected set; }
        public int height { get; protected set; }
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Clamp;

        internal void Allocate(int w, int h, Color fill)
        {
            width = Math.Max(w, 0);
            height = Math.Max(h, 0);
            m_pixels = Enumerable.Repeat(fill, width * height).ToArray();
        }
    }

    /// <summary>A pixel buffer, bottom row first, as in Unity.</summary>
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        /// <summary>
        /// The mipChain argument is ignored, and no mip levels exist. The format is only recorded,
        /// so every pixel keeps full RGBA whatever the format names. In Unity, an RGB24 texture
        /// stores no alpha channel.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            format = textureFormat;
            Allocate(width, height, new Color(0.8f, 0.8f, 0.8f, 1f));
        }

        public TextureFormat format { get; private set; }

        public Color GetPixel(int x, int y)
        {
            if (width == 0 || height == 0) return Color.clear;
            if (wrapMode == TextureWrapMode.Repeat)
            {
                x = ((x % width) + width) % width;
                y = ((y % height) + height) % height;
            }
            else
            {
                x = Math.Clamp(x, 0, width - 1);
                y = Math.Clamp(y, 0, height - 1);
            }
            return m_pixels[y * width + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height) m_pixels[y * width + x] = color;
        }

        public Color[] GetPixels() => (Color[])m_pixels.Clone();

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var r = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) r[j * blockWidth + i] = GetPixel(x + i, y + j);
            return r;
        }

        public void SetPixels(Color[] colors) => Array.Copy(colors, m_pixels, Math.Min(colors.Length, m_pixels.Length));

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) SetPixel(x + i, y + j, colors[j * blockWidth + i]);
        }

        /// <summary>
        /// The body is empty because pixels live only in the managed array. In Unity, Apply uploads
        /// the pixels to the GPU.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) { }
        /// <summary>
        /// Format and pixels stay unchanged here. In Unity, Compress converts the texture to a
        /// compressed block format.
        /// </summary>
        public void Compress(bool highQuality) { }

        /// <summary>Reads from RenderTexture.active, or from the screen when none is active.</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            var src = RenderTexture.active != null ? (Texture)RenderTexture.active : RenderTexture.Screen;
            for (int j = 0; j < (int)source.height; j++)
            {
                for (int i = 0; i < (int)source.width; i++)
                {
                    int sx = (int)source.x + i, sy = (int)source.y + j;
                    var c = sx >= 0 && sy >= 0 && sx < src.width && sy < src.height ? src.m_pixels[sy * src.width + sx] : Color.clear;
                    SetPixel(destX + i, destY + j, c);
                }
            }
        }

        internal static Texture2D Decode(byte[] data)
        {
            var tex = new Texture2D(2, 2);
            return tex.Load(data) ? tex : null;
        }

        internal bool Load(byte[] data)
        {
            ImageResult img;
            try
            {
                img = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            Allocate(img.Width, img.Height, Color.clear);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int i = ((height - 1 - y) * width + x) * 4;
                    m_pixels[y * width + x] = new Color32(img.Data[i], img.Data[i + 1], img.Data[i + 2], img.Data[i + 3]);
                }
            }
            return true;
        }

        internal byte[] Encode(bool jpg, int quality)
        {
            var data = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    Color32 c = m_pixels[y * width + x];
                    int i = ((height - 1 - y) * width + x) * 4;
                    data[i] = c.r; data[i + 1] = c.g; data[i + 2] = c.b; data[i + 3] = c.a;
                }
            }
            using (var ms = new MemoryStream())
            {
                var writer = new ImageWriter();
                if (jpg) writer.WriteJpg(data, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms, quality);
                else writer.WritePng(data, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
                return ms.ToArray();
            }
        }
    }

    public static class ImageConversion
    {
        public static byte[] EncodeToPNG(this Texture2D tex) => tex.Encode(false, 100);
        public static byte[] EncodeToJPG(this Texture2D tex, int quality) => tex.Encode(true, quality);
        public static byte[] EncodeToJPG(this Texture2D tex) => tex.Encode(true, 75);
    }

    public class RenderTexture : Texture
    {
        /// <summary>The screen's back buffer; nothing draws into it.</summary>
        internal static RenderTexture Screen = new RenderTexture(UnityEngine.Screen.width, UnityEngine.Screen.height, 0);

        public RenderTexture(int width, int height, int depth) { Allocate(width, height, Color.clear); }

        public static RenderTexture active { get; set; }
    }

    public static class Graphics
    {
        public static void SetRenderTarget(RenderTexture rt) => RenderTexture.active = rt;
    }

    public static class GL
    {
        /// <summary>Fills the active render target, or the screen when none is active.</summary>
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor)
        {
            if (!clearColor) return;
            var target = RenderTexture.active ?? RenderTexture.Screen;
            Array.Fill(target.m_pixels, backgroundColor);
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// A new shader carrying the given name is always returned. In Unity, Find returns null
        /// when no shader of that name exists.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> m_values = new Dictionary<string, object>();

        public Material(Shader shader) { this.shader = shader; }
        internal Material(string name) { this.name = name; }

        public Shader shader { get; set; }

        public void SetFloat(string name, float value) => m_values[name] = value;
        public float GetFloat(string name) => m_values.TryGetValue(name, out var v) ? (float)v : 0f;
        public void SetVector(string name, Vector4 value) => m_values[name] = value;
        public Vector4 GetVector(string name) => m_values.TryGetValue(name, out var v) ? (Vector4)v : default;
        public void SetTexture(string name, Texture value) => m_values[name] = value;
        public Texture GetTexture(string name) => m_values.TryGetValue(name, out var v) ? (Texture)v : null;
    }

    /// <summary>Plays while it is on an active object, until stopped.</summary>
    public sealed class ParticleSystem : Component
    {
        bool m_playing;

        public bool isPlaying => m_playing && gameObject.activeInHierarchy;

        public void Play() => Play(true);

        public void Play(bool withChildren)
        {
            foreach (var ps in withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this }) ps.m_playing = ps.gameObject.activeInHierarchy;
        }

        public void Stop() => Stop(true);

        public void Stop(bool withChildren)
        {
            foreach (var ps in withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this }) ps.m_playing = false;
        }

        public void Clear() { }
    }
}
