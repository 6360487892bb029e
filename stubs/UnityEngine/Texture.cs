// Stand-in for Unity's engine (part of stubs/): Texture2D with real pixels, RenderTexture, Sprite, Material, Camera, Renderer, GL.
using System;
using System.Collections.Generic;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, Default = 7 }
    public enum RenderTextureReadWrite { Default = 0, Linear = 1, sRGB = 2 }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; } = 1;
        /// <summary>
        /// Always returns IntPtr.Zero, whereas Unity returns the texture's native graphics
        /// resource.
        /// </summary>
        public IntPtr GetNativeTexturePtr() => IntPtr.Zero;
    }

    // Pixels are kept as Color32, row 0 at the bottom (as Unity's).
    public sealed class Texture2D : Texture
    {
        int m_Width, m_Height;
        bool m_MipChain;
        Color32[] m_Pixels;

        public TextureFormat format { get; private set; }
        public override int width { get => m_Width; set => throw new UnityException("Texture2D.width can't be set"); }
        public override int height { get => m_Height; set => throw new UnityException("Texture2D.height can't be set"); }
        public int mipmapCount => m_MipChain ? (int)Math.Floor(Math.Log(Math.Max(m_Width, m_Height), 2)) + 1 : 1;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            Init(width, height, textureFormat, mipChain);
        }

        void Init(int w, int h, TextureFormat fmt, bool mip)
        {
            m_Width = Math.Max(1, w); m_Height = Math.Max(1, h);
            format = fmt; m_MipChain = mip;
            m_Pixels = new Color32[m_Width * m_Height];
        }

        public bool Resize(int width, int height) { Init(width, height, format, m_MipChain); return true; }
        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap) { Init(width, height, format, hasMipMap); return true; }

        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        /// <summary>
        /// updateMipmaps and makeNoLongerReadable are ignored, so pixels stay readable afterwards.
        /// In Unity, reading pixels after making the texture non-readable throws.
        /// </summary>
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

        static int Bpp(TextureFormat f) => f == TextureFormat.Alpha8 ? 1 : f == TextureFormat.RGB24 ? 3 : 4;

        (int w, int h) MipSize(int level) => (Math.Max(1, m_Width >> level), Math.Max(1, m_Height >> level));

        int RawSize()
        {
            int n = 0;
            for (int i = 0; i < mipmapCount; i++) { var (w, h) = MipSize(i); n += w * h * Bpp(format); }
            return n;
        }

        public Color32[] GetPixels32() => GetPixels32(0);
        public Color32[] GetPixels32(int miplevel)
        {
            var src = m_Pixels; int sw = m_Width, sh = m_Height;
            for (int level = 0; level < miplevel; level++)
            {
                int dw = Math.Max(1, sw / 2), dh = Math.Max(1, sh / 2);
                var dst = new Color32[dw * dh];
                for (int y = 0; y < dh; y++)
                    for (int x = 0; x < dw; x++)
                    {
                        int r = 0, g = 0, b = 0, a = 0, n = 0;
                        for (int yy = y * 2; yy < Math.Min(sh, y * 2 + 2); yy++)
                            for (int xx = x * 2; xx < Math.Min(sw, x * 2 + 2); xx++)
                            { var c = src[yy * sw + xx]; r += c.r; g += c.g; b += c.b; a += c.a; n++; }
                        dst[y * dw + x] = new Color32((byte)(r / n), (byte)(g / n), (byte)(b / n), (byte)(a / n));
                    }
                src = dst; sw = dw; sh = dh;
            }
            return (Color32[])src.Clone();
        }

        public void SetPixels32(Color32[] colors) => SetPixels32(colors, 0);
        public void SetPixels32(Color32[] colors, int miplevel)
        {
            // Writes to any mip level other than 0 are silently dropped, whereas Unity writes that
            // level.
            if (miplevel != 0) return;
            if (colors == null || colors.Length != m_Pixels.Length)
                throw new UnityException("SetPixels32 called with invalid number of pixels in the array");
            for (int i = 0; i < colors.Length; i++) m_Pixels[i] = Normalize(colors[i]);
        }

        Color32 Normalize(Color32 c) => format == TextureFormat.RGB24 ? new Color32(c.r, c.g, c.b, 255)
            : format == TextureFormat.Alpha8 ? new Color32(255, 255, 255, c.a) : c;

        /// <summary>
        /// Out-of-range coordinates are always clamped, and wrapMode is ignored. Unity clamps or
        /// repeats them according to the texture's wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) => m_Pixels[Mathf.Clamp(y, 0, m_Height - 1) * m_Width + Mathf.Clamp(x, 0, m_Width - 1)];
        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < m_Width && y < m_Height) m_Pixels[y * m_Width + x] = Normalize(color);
        }

        public void LoadRawTextureData(byte[] data)
        {
            int bpp = Bpp(format);
            if (data == null || data.Length < RawSize())
                throw new UnityException("LoadRawTextureData: not enough data provided (will result in overread).");
            for (int i = 0; i < m_Pixels.Length; i++)
            {
                int o = i * bpp;
                m_Pixels[i] = format switch
                {
                    TextureFormat.Alpha8 => new Color32(255, 255, 255, data[o]),
                    TextureFormat.RGB24 => new Color32(data[o], data[o + 1], data[o + 2], 255),
                    TextureFormat.ARGB32 => new Color32(data[o + 1], data[o + 2], data[o + 3], data[o]),
                    _ => new Color32(data[o], data[o + 1], data[o + 2], data[o + 3]),
                };
            }
        }

        public byte[] GetRawTextureData()
        {
            int bpp = Bpp(format);
            var result = new byte[RawSize()];
            int o = 0;
            for (int level = 0; level < mipmapCount; level++)
                foreach (var c in level == 0 ? m_Pixels : GetPixels32(level))
                {
                    switch (format)
                    {
                        case TextureFormat.Alpha8: result[o] = c.a; break;
                        case TextureFormat.RGB24: result[o] = c.r; result[o + 1] = c.g; result[o + 2] = c.b; break;
                        case TextureFormat.ARGB32: result[o] = c.a; result[o + 1] = c.r; result[o + 2] = c.g; result[o + 3] = c.b; break;
                        default: result[o] = c.r; result[o + 1] = c.g; result[o + 2] = c.b; result[o + 3] = c.a; break;
                    }
                    o += bpp;
                }
            return result;
        }

        // Decodes PNG/JPG/BMP...; the texture takes the image's size (RGB24 or RGBA32 after its alpha).
        public bool LoadImage(byte[] data) => LoadImage(data, false);
        /// <summary>
        /// markNonReadable is ignored, so the decoded pixels stay readable.
        /// </summary>
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            ImageResult img;
            try { img = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            if (img == null) return false;
            bool alpha = img.SourceComp == StbImageSharp.ColorComponents.RedGreenBlueAlpha || img.SourceComp == StbImageSharp.ColorComponents.GreyAlpha;
            Init(img.Width, img.Height, alpha ? TextureFormat.RGBA32 : TextureFormat.RGB24, m_MipChain);
            for (int y = 0; y < m_Height; y++)
            {
                int src = (m_Height - 1 - y) * m_Width * 4;
                for (int x = 0; x < m_Width; x++, src += 4)
                    m_Pixels[y * m_Width + x] = new Color32(img.Data[src], img.Data[src + 1], img.Data[src + 2], img.Data[src + 3]);
            }
            return true;
        }

        public byte[] EncodeToJPG() => EncodeToJPG(75);
        public byte[] EncodeToJPG(int quality)
        {
            var rgb = new byte[m_Width * m_Height * 3];
            for (int y = 0; y < m_Height; y++)
                for (int x = 0; x < m_Width; x++)
                {
                    var c = m_Pixels[(m_Height - 1 - y) * m_Width + x];
                    int o = (y * m_Width + x) * 3;
                    rgb[o] = c.r; rgb[o + 1] = c.g; rgb[o + 2] = c.b;
                }
            using var ms = new MemoryStream();
            new ImageWriter().WriteJpg(rgb, m_Width, m_Height, StbImageWriteSharp.ColorComponents.RedGreenBlue, ms, quality);
            return ms.ToArray();
        }

        // Reads from RenderTexture.active (nothing to read without one: the screen is not drawn).
        public void ReadPixels(Rect source, int destX, int destY) => ReadPixels(source, destX, destY, true);
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            var rt = RenderTexture.active;
            int sx = (int)source.x, sy = (int)source.y, w = (int)source.width, h = (int)source.height;
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int tx = destX + x, ty = destY + y, rx = sx + x, ry = sy + y;
                    if (tx < 0 || ty < 0 || tx >= m_Width || ty >= m_Height) continue;
                    Color32 c = rt != null && rx >= 0 && ry >= 0 && rx < rt.width && ry < rt.height
                        ? rt.m_Pixels[ry * rt.width + rx] : new Color32(0, 0, 0, 255);
                    m_Pixels[ty * m_Width + tx] = Normalize(c);
                }
        }
    }

    public class RenderTexture : Texture
    {
        internal Color32[] m_Pixels;
        public static RenderTexture active { get; set; }
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width; this.height = height; this.depth = depth; this.format = format;
            m_Pixels = new Color32[Math.Max(0, width * height)];
        }

        /// <summary>
        /// Each call makes a new texture, and ReleaseTemporary does nothing. Unity instead pools
        /// released temporaries and hands them out again.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0,
            RenderTextureFormat format = RenderTextureFormat.Default, RenderTextureReadWrite readWrite = RenderTextureReadWrite.Default)
            => new RenderTexture(width, height, depthBuffer, format);
        public static void ReleaseTemporary(RenderTexture temp) { }
        public bool Create() => true;
        public void Release() { }

        internal void Fill(Color32 c) { for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = c; }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        /// <summary>
        /// The pivot argument is ignored and not stored, unlike in Unity.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect };
    }

    public sealed class Shader : Object
    {
        /// <summary>
        /// Any name yields a new Shader here, whereas Unity returns null for a shader it cannot
        /// find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;

        public Material(Shader shader) { this.shader = shader; name = shader?.name ?? ""; }
        public Material(Material source)
        {
            shader = source.shader; color = source.color; name = source.name;
            foreach (var kv in source.m_Textures) m_Textures[kv.Key] = kv.Value;
        }

        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public void SetTexture(string name, Texture value) => m_Textures[name] = value;
        public Texture GetTexture(string name) => m_Textures.TryGetValue(name, out var t) ? t : null;
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get; set; }
        /// <summary>
        /// Returns the shared material itself. Unity's material getter instead gives this renderer
        /// its own copy of the shared material on first access.
        /// </summary>
        public Material material { get => sharedMaterial; set => sharedMaterial = value; }
    }
    public class MeshRenderer : Renderer { }

    public sealed class Camera : Behaviour
    {
        internal static readonly List<Camera> s_Cameras = new List<Camera>();
        public Camera() { s_Cameras.Add(this); }

        public static Camera main
        {
            get
            {
                foreach (var c in s_Cameras)
                    if (!c.m_Destroyed && c.m_EnableCalled && c.gameObject.tag == "MainCamera") return c;
                return null;
            }
        }

        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float depth { get; set; }
        public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        public RenderTexture targetTexture { get; set; }

        public Rect pixelRect
        {
            get
            {
                float w = targetTexture != null ? targetTexture.width : Screen.width;
                float h = targetTexture != null ? targetTexture.height : Screen.height;
                return new Rect(rect.x * w, rect.y * h, rect.width * w, rect.height * h);
            }
        }
        public int pixelWidth => (int)pixelRect.width;
        public int pixelHeight => (int)pixelRect.height;
        public float aspect => pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight;

        // No scene is drawn: the target is cleared to the background colour.
        public void Render() => targetTexture?.Fill(backgroundColor);

        internal override void DestroyComponent() { base.DestroyComponent(); s_Cameras.Remove(this); }
    }

    public static class GL
    {
        /// <summary>
        /// Does nothing, whereas Unity calls the native plugin callback on the render thread.
        /// </summary>
        public static void IssuePluginEvent(IntPtr callback, int eventID) { }
    }
}
