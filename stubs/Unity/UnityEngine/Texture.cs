// Stand-in for UnityEngine.Texture, Texture2D (an RGBA pixel buffer; PNG/JPG through StbImageSharp/StbImageWriteSharp; rows bottom-up as Unity), RenderTexture and Sprite.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, RHalf = 15, RGHalf = 16, RGBAHalf = 17, RFloat = 18, RGFloat = 19, RGBAFloat = 20 }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; } = 1;
    }

    public sealed class Texture2D : Texture
    {
        int _width, _height;
        Color32[] _pixels;
        public TextureFormat format { get; private set; }
        /// <summary>
        /// Stays 1 even when mipChain is true; Unity counts every level of the mip chain.
        /// </summary>
        public int mipmapCount { get; private set; } = 1;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            _width = width; _height = height; format = textureFormat;
            _pixels = new Color32[Math.Max(0, width * height)];
            // A new Unity texture reads back grey (205, 205, 205, 205).
            for (int i = 0; i < _pixels.Length; i++) _pixels[i] = new Color32(205, 205, 205, 205);
        }

        public override int width { get { return _width; } set { throw new UnityException("Texture2D width is read-only."); } }
        public override int height { get { return _height; } set { throw new UnityException("Texture2D height is read-only."); } }

        static Texture2D _white, _black;
        public static Texture2D whiteTexture { get { return _white ?? (_white = solid(Color.white)); } }
        public static Texture2D blackTexture { get { return _black ?? (_black = solid(Color.black)); } }
        static Texture2D solid(Color c) { var t = new Texture2D(4, 4); t.SetPixels(new[] { c, c, c, c, c, c, c, c, c, c, c, c, c, c, c, c }); return t; }

        public bool isReadable { get { return true; } }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        /// <summary>
        /// makeNoLongerReadable is ignored: the pixels stay in memory and isReadable stays true,
        /// where Unity frees the CPU copy.
        /// </summary>
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
        public bool Resize(int width, int height) { return Reinitialize(width, height); }
        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap) { this.format = format; return Reinitialize(width, height); }
        public bool Reinitialize(int width, int height)
        {
            _width = width; _height = height; _pixels = new Color32[width * height];
            return true;
        }

        public Color GetPixel(int x, int y)
        {
            if (_width == 0 || _height == 0) return Color.clear;
            x = clampOrRepeat(x, _width); y = clampOrRepeat(y, _height);
            return _pixels[y * _width + x];
        }
        int clampOrRepeat(int v, int size)
        {
            if (wrapMode == TextureWrapMode.Repeat) { v %= size; if (v < 0) v += size; return v; }
            return v < 0 ? 0 : v >= size ? size - 1 : v;
        }
        public Color GetPixelBilinear(float u, float v)
        {
            if (_width == 0 || _height == 0) return Color.clear;
            float x = u * _width - 0.5f, y = v * _height - 0.5f;
            int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y);
            float fx = x - x0, fy = y - y0;
            Color a = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx);
            Color b = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx);
            return Color.Lerp(a, b, fy);
        }
        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= _width || y >= _height) return;
            _pixels[y * _width + x] = color;
        }
        public Color[] GetPixels() { return GetPixels(0, 0, _width, _height); }
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var result = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    result[j * blockWidth + i] = _pixels[(y + j) * _width + x + i];
            return result;
        }
        public Color32[] GetPixels32() { return (Color32[])_pixels.Clone(); }
        public void SetPixels(Color[] colors) { SetPixels(0, 0, _width, _height, colors); }
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            if (colors.Length < blockWidth * blockHeight) throw new ArgumentException("Array size must be at least width*height");
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    _pixels[(y + j) * _width + x + i] = colors[j * blockWidth + i];
        }
        public void SetPixels32(Color32[] colors) { SetPixels32(0, 0, _width, _height, colors); }
        public void SetPixels32(int x, int y, int blockWidth, int blockHeight, Color32[] colors)
        {
            if (colors.Length < blockWidth * blockHeight) throw new ArgumentException("Array size must be at least width*height");
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    _pixels[(y + j) * _width + x + i] = colors[j * blockWidth + i];
        }
        /// <summary>Copies from RenderTexture.active (its stored pixels) into this texture at (destX, destY).</summary>
        public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, true); }
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            RenderTexture rt = RenderTexture.active;
            for (int j = 0; j < (int)source.height; j++)
                for (int i = 0; i < (int)source.width; i++)
                {
                    int sx = (int)source.x + i, sy = (int)source.y + j;
                    // With no active RenderTexture this gives opaque black, where Unity reads from
                    // the screen; a RenderTexture's pixels are never drawn into, so they read as
                    // transparent black.
                    Color32 c = rt != null ? rt.pixel(sx, sy) : new Color32(0, 0, 0, 255);
                    SetPixel(destX + i, destY + j, c);
                }
        }

        /// <summary>Decodes PNG/JPG (and what else stb reads) into this texture, resizing it; false if the data is not an image.</summary>
        public bool LoadImage(byte[] data) { return LoadImage(data, false); }
        /// <summary>
        /// markNonReadable is ignored, and mipmapCount is not changed by loading.
        /// </summary>
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (data == null || data.Length == 0) return false;
            ImageResult img;
            try { img = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            if (img == null) return false;
            _width = img.Width; _height = img.Height;
            _pixels = new Color32[_width * _height];
            for (int y = 0; y < _height; y++)
            {
                int srcRow = (_height - 1 - y) * _width * 4;
                for (int x = 0; x < _width; x++)
                {
                    int s = srcRow + x * 4;
                    _pixels[y * _width + x] = new Color32(img.Data[s], img.Data[s + 1], img.Data[s + 2], img.Data[s + 3]);
                }
            }
            // The format follows the texture's prior format, not the file: RGB24 stays RGB24 and
            // every other format becomes RGBA32, whereas Unity loads JPG as RGB24 and PNG as
            // ARGB32.
            if (format != TextureFormat.RGB24) format = TextureFormat.RGBA32;
            return true;
        }
        byte[] topDownRgba(bool alpha)
        {
            int comp = alpha ? 4 : 3;
            var data = new byte[_width * _height * comp];
            for (int y = 0; y < _height; y++)
            {
                int dstRow = (_height - 1 - y) * _width * comp;
                for (int x = 0; x < _width; x++)
                {
                    Color32 c = _pixels[y * _width + x];
                    int d = dstRow + x * comp;
                    data[d] = c.r; data[d + 1] = c.g; data[d + 2] = c.b;
                    if (alpha) data[d + 3] = c.a;
                }
            }
            return data;
        }
        public byte[] EncodeToPNG()
        {
            bool alpha = format != TextureFormat.RGB24;
            using (var ms = new MemoryStream())
            {
                new ImageWriter().WritePng(topDownRgba(alpha), _width, _height, alpha ? StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha : StbImageWriteSharp.ColorComponents.RedGreenBlue, ms);
                return ms.ToArray();
            }
        }
        public byte[] EncodeToJPG() { return EncodeToJPG(75); }
        public byte[] EncodeToJPG(int quality)
        {
            using (var ms = new MemoryStream())
            {
                new ImageWriter().WriteJpg(topDownRgba(false), _width, _height, StbImageWriteSharp.ColorComponents.RedGreenBlue, ms, Mathf.Clamp(quality, 1, 100));
                return ms.ToArray();
            }
        }
    }

    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7, ARGBFloat = 11 }

    /// <summary>Nothing renders here: a RenderTexture holds a pixel buffer that stays as created (clear black).</summary>
    public class RenderTexture : Texture
    {
        Color32[] _pixels;
        public static RenderTexture active { get; set; }
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            base.width = width; base.height = height; this.depth = depth; this.format = format;
            _pixels = new Color32[width * height];
        }
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public int antiAliasing { get; set; } = 1;
        public bool Create() { return true; }
        public void Release() { }
        /// <summary>
        /// Always true, also before Create or after Release; Unity reports false when the texture
        /// is not created on the GPU.
        /// </summary>
        public bool IsCreated() { return true; }
        internal Color32 pixel(int x, int y)
        {
            if (x < 0 || y < 0 || x >= width || y >= height || _pixels.Length != width * height) return new Color32(0, 0, 0, 0);
            return _pixels[y * width + x];
        }
    }

    public enum SpriteMeshType { FullRect = 0, Tight = 1 }

    public sealed class Sprite : Object
    {
        Sprite() { }
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect { get { return rect; } }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }
        public Vector4 border { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f, 0, SpriteMeshType.Tight, Vector4.zero); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) { return Create(texture, rect, pivot, pixelsPerUnit, 0, SpriteMeshType.Tight, Vector4.zero); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude) { return Create(texture, rect, pivot, pixelsPerUnit, extrude, SpriteMeshType.Tight, Vector4.zero); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType) { return Create(texture, rect, pivot, pixelsPerUnit, extrude, meshType, Vector4.zero); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border)
        {
            if (texture == null) return null;
            if (rect.xMax > texture.width || rect.yMax > texture.height || rect.x < 0 || rect.y < 0)
                throw new ArgumentException("Could not create sprite (" + rect.x + ", " + rect.y + ", " + rect.width + ", " + rect.height + ") from a " + texture.width + "x" + texture.height + " texture.");
            return new Sprite { texture = texture, rect = rect, pivot = Vector2.Scale(pivot, rect.size), pixelsPerUnit = pixelsPerUnit, border = border };
        }
    }

}
