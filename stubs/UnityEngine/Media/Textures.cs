// Stand-in for Unity's textures (engine stand-in): Texture2D holds 8-bit pixels (row 0 is the bottom), PNG/JPG decoding
// and PNG encoding go through System.Drawing, RenderTextures hold pixels that Blit, ReadPixels, Camera.Render and ScreenCapture fill.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using UnityEngine.Experimental.Rendering;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum RenderTextureFormat { ARGB32 = 0, Default = 7 }
    public enum RenderTextureReadWrite { Default = 0, Linear = 1 }
    public enum ScaleMode { StretchToFill = 0, ScaleToFit = 2 }

    public class Texture : Object
    {
        internal int m_Width, m_Height;
        internal Color32[] m_Pixels;
        protected Texture() { }
        public int width => m_Width;
        public int height => m_Height;

        internal Color32[] Pixels => m_Pixels ?? (m_Pixels = new Color32[Math.Max(0, m_Width * m_Height)]);

        // Bilinear sample at normalised coordinates (u, v), texel centres at (i + 0.5) / size, as a GPU does.
        internal Color Sample(float u, float v, bool clamp)
        {
            if (m_Width <= 0 || m_Height <= 0) return Color.clear;
            float fx = u * m_Width - 0.5f, fy = v * m_Height - 0.5f;
            int x0 = (int)Math.Floor(fx), y0 = (int)Math.Floor(fy);
            float tx = fx - x0, ty = fy - y0;
            Color c00 = Texel(x0, y0, clamp), c10 = Texel(x0 + 1, y0, clamp), c01 = Texel(x0, y0 + 1, clamp), c11 = Texel(x0 + 1, y0 + 1, clamp);
            return Color.Lerp(Color.Lerp(c00, c10, tx), Color.Lerp(c01, c11, tx), ty);
        }
        internal Color Texel(int x, int y, bool clamp)
        {
            if (clamp) { x = Mathf.Clamp(x, 0, m_Width - 1); y = Mathf.Clamp(y, 0, m_Height - 1); }
            else { x = ((x % m_Width) + m_Width) % m_Width; y = ((y % m_Height) + m_Height) % m_Height; }
            return Pixels[y * m_Width + x];
        }
        internal void CopyFrom(Texture source)
        {
            Color32[] dst = Pixels;
            if (source.m_Width == m_Width && source.m_Height == m_Height) { Array.Copy(source.Pixels, dst, dst.Length); return; }
            for (int y = 0; y < m_Height; y++)
                for (int x = 0; x < m_Width; x++)
                    dst[y * m_Width + x] = source.Sample((x + 0.5f) / m_Width, (y + 0.5f) / m_Height, true);
        }
        internal void Fill(Color32 c) { Color32[] p = Pixels; for (int i = 0; i < p.Length; i++) p[i] = c; }
    }

    public sealed class Texture2D : Texture
    {
        TextureFormat m_Format;
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            m_Width = width; m_Height = height; m_Format = textureFormat;
            // A new texture is not cleared in Unity; here it starts transparent black.
            m_Pixels = new Color32[width * height];
            if (!HasAlpha(textureFormat)) Fill(new Color32(0, 0, 0, 255));
        }
        static bool HasAlpha(TextureFormat f) => f != TextureFormat.RGB24;
        public TextureFormat format => m_Format;

        Color32 Store(Color32 c)
        {
            if (m_Format == TextureFormat.RGB24) c.a = 255;
            return c;
        }

        public Color GetPixel(int x, int y) => Texel(x, y, false);
        public Color GetPixelBilinear(float u, float v) => Sample(u, v, false);
        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
            m_Pixels[y * m_Width + x] = Store(color);
        }

        public Color[] GetPixels() => GetPixels(0);
        public Color[] GetPixels(int miplevel) => GetPixels(0, 0, m_Width, m_Height);
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            CheckBlock(x, y, blockWidth, blockHeight);
            var result = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    result[j * blockWidth + i] = m_Pixels[(y + j) * m_Width + x + i];
            return result;
        }
        public Color32[] GetPixels32() => (Color32[])m_Pixels.Clone();

        public void SetPixels(Color[] colors) => SetPixels(0, 0, m_Width, m_Height, colors);
        public void SetPixels(Color[] colors, int miplevel) => SetPixels(0, 0, m_Width, m_Height, colors);
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            if (colors == null) throw new ArgumentNullException(nameof(colors));
            CheckBlock(x, y, blockWidth, blockHeight);
            if (colors.Length < blockWidth * blockHeight) throw new ArgumentException("fewer colours than the block has pixels");
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    m_Pixels[(y + j) * m_Width + x + i] = Store(colors[j * blockWidth + i]);
        }
        public void SetPixels32(Color32[] colors)
        {
            if (colors == null) throw new ArgumentNullException(nameof(colors));
            if (colors.Length < m_Pixels.Length) throw new ArgumentException("fewer colours than the texture has pixels");
            for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = Store(colors[i]);
        }
        void CheckBlock(int x, int y, int w, int h)
        {
            if (x < 0 || y < 0 || w < 0 || h < 0 || x + w > m_Width || y + h > m_Height)
                throw new ArgumentException("block " + x + "," + y + " " + w + "x" + h + " is not inside the " + m_Width + "x" + m_Height + " texture");
        }

        // Pixels live in memory only, so there is nothing to upload.
        public void Apply() { }

        public bool Reinitialize(int width, int height)
        {
            if (width < 0 || height < 0) return false;
            m_Width = width; m_Height = height;
            m_Pixels = new Color32[width * height];
            if (!HasAlpha(m_Format)) Fill(new Color32(0, 0, 0, 255));
            return true;
        }

        // Copies from RenderTexture.active (the blank screen when none is active); rect origin is the bottom left.
        public void ReadPixels(Rect source, int destX, int destY) => ReadPixels(source, destX, destY, true);
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            Texture src = RenderTexture.active ?? (Texture)ScreenCapture.Screen();
            int sx = (int)source.x, sy = (int)source.y, w = (int)source.width, h = (int)source.height;
            Color32[] from = src.Pixels;
            for (int j = 0; j < h; j++)
                for (int i = 0; i < w; i++)
                {
                    int x = sx + i, y = sy + j, dx = destX + i, dy = destY + j;
                    if (x < 0 || y < 0 || x >= src.m_Width || y >= src.m_Height || dx < 0 || dy < 0 || dx >= m_Width || dy >= m_Height) continue;
                    m_Pixels[dy * m_Width + dx] = Store(from[y * src.m_Width + x]);
                }
        }

        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length == 0) return false;
            Color32[] px; int w, h;
            try { px = ImageCodec.Decode(data, out w, out h); }
            catch (Exception) { return false; }
            bool jpg = data.Length > 2 && data[0] == 0xFF && data[1] == 0xD8;
            m_Width = w; m_Height = h; m_Format = jpg ? TextureFormat.RGB24 : TextureFormat.ARGB32;
            m_Pixels = px;
            if (jpg) for (int i = 0; i < px.Length; i++) px[i].a = 255;
            return true;
        }
        public byte[] EncodeToPNG() => ImageCodec.EncodePng(this, HasAlpha(m_Format));
    }

    internal static class ImageCodec
    {
        // Bitmap rows run top-down, Unity rows bottom-up.
        internal static Color32[] Decode(byte[] data, out int width, out int height)
        {
            using (var ms = new MemoryStream(data))
            using (var img = new Bitmap(ms))
            using (var bmp = new Bitmap(img.Width, img.Height, PixelFormat.Format32bppArgb))
            {
                using (var g = System.Drawing.Graphics.FromImage(bmp)) { g.Clear(System.Drawing.Color.Transparent); g.DrawImage(img, 0, 0, img.Width, img.Height); }
                width = bmp.Width; height = bmp.Height;
                var raw = new byte[width * height * 4];
                BitmapData bd = bmp.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                try { for (int y = 0; y < height; y++) Marshal.Copy(bd.Scan0 + y * bd.Stride, raw, y * width * 4, width * 4); }
                finally { bmp.UnlockBits(bd); }
                var px = new Color32[width * height];
                for (int y = 0; y < height; y++)
                    for (int x = 0; x < width; x++)
                    {
                        int o = (y * width + x) * 4;
                        px[(height - 1 - y) * width + x] = new Color32(raw[o + 2], raw[o + 1], raw[o], raw[o + 3]);
                    }
                return px;
            }
        }

        internal static byte[] EncodePng(Texture tex, bool alpha)
        {
            int w = tex.m_Width, h = tex.m_Height;
            if (w == 0 || h == 0) return new byte[0];
            Color32[] px = tex.Pixels;
            var raw = new byte[w * h * 4];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    Color32 c = px[(h - 1 - y) * w + x];
                    int o = (y * w + x) * 4;
                    raw[o] = c.b; raw[o + 1] = c.g; raw[o + 2] = c.r; raw[o + 3] = alpha ? c.a : (byte)255;
                }
            using (var bmp = new Bitmap(w, h, PixelFormat.Format32bppArgb))
            {
                BitmapData bd = bmp.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
                try { for (int y = 0; y < h; y++) Marshal.Copy(raw, y * w * 4, bd.Scan0 + y * bd.Stride, w * 4); }
                finally { bmp.UnlockBits(bd); }
                using (var ms = new MemoryStream())
                {
                    if (alpha) bmp.Save(ms, ImageFormat.Png);
                    else using (var rgb = bmp.Clone(new Rectangle(0, 0, w, h), PixelFormat.Format24bppRgb)) rgb.Save(ms, ImageFormat.Png);
                    return ms.ToArray();
                }
            }
        }
    }

    public class RenderTexture : Texture
    {
        static readonly List<RenderTexture> s_Free = new List<RenderTexture>();
        static RenderTexture s_Active;
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth, format, RenderTextureReadWrite.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
        {
            m_Width = width; m_Height = height; this.depth = depth; this.format = format; sRGB = readWrite != RenderTextureReadWrite.Linear;
        }
        public RenderTexture(int width, int height, int depth, GraphicsFormat format) : this(width, height, depth, RenderTextureFormat.ARGB32) { graphicsFormat = format; }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public GraphicsFormat graphicsFormat { get; set; } = GraphicsFormat.R8G8B8A8_UNorm;
        public bool sRGB { get; private set; }
        internal bool m_Temporary;

        public static RenderTexture active
        {
            get => s_Active;
            set { s_Active = value; value?.Create(); }
        }
        public bool Create() { _ = Pixels; return true; }
        public void Release() { m_Pixels = null; }
        internal override void DestroyNow() { Release(); if (s_Active == this) s_Active = null; base.DestroyNow(); }

        public static RenderTexture GetTemporary(int width, int height) => GetTemporary(width, height, 0, RenderTextureFormat.Default, RenderTextureReadWrite.Default);
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite)
        {
            RenderTexture rt = Take(width, height, depthBuffer, t => t.format == format && t.sRGB == (readWrite != RenderTextureReadWrite.Linear))
                ?? new RenderTexture(width, height, depthBuffer, format, readWrite) { m_Temporary = true, name = "TempBuffer " + width + "x" + height };
            rt.Create();
            return rt;
        }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, GraphicsFormat format)
        {
            RenderTexture rt = Take(width, height, depthBuffer, t => t.graphicsFormat == format)
                ?? new RenderTexture(width, height, depthBuffer, format) { m_Temporary = true, name = "TempBuffer " + width + "x" + height };
            rt.Create();
            return rt;
        }
        static RenderTexture Take(int w, int h, int d, Func<RenderTexture, bool> match)
        {
            s_Free.RemoveAll(t => t.m_Destroyed);
            RenderTexture rt = s_Free.FirstOrDefault(t => t.m_Width == w && t.m_Height == h && t.depth == d && match(t));
            if (rt != null) s_Free.Remove(rt);
            return rt;
        }
        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp == null || !temp.m_Temporary || s_Free.Contains(temp)) return;
            s_Free.Add(temp);
        }
    }

    public static class Graphics
    {
        // No shaders run: a blit (with or without a material pass) copies the source's pixels, scaled to the target.
        public static void Blit(Texture source, RenderTexture dest)
        {
            if (dest == null) return;
            dest.Create();
            if (source == null) return;
            dest.CopyFrom(source);
        }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass)
        {
            if (mat == null) throw new ArgumentNullException(nameof(mat));
            Blit(source, dest);
        }
    }

    public class Sprite : Object
    {
        Sprite() { }
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }
        public Bounds bounds
        {
            get
            {
                Vector2 size = rect.size / pixelsPerUnit;
                Vector2 centre = (rect.size * 0.5f - pivot) / pixelsPerUnit;
                return new Bounds(new Vector3(centre.x, centre.y, 0f), new Vector3(size.x, size.y, 0.2f));
            }
        }
        // 100 pixels to the unit; the pivot is given as a fraction of the rect.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            if (texture == null) return null;
            return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = 100f, name = texture.name };
        }
    }
}

namespace UnityEngine.Experimental.Rendering
{
    public enum GraphicsFormat { R8G8B8A8_UNorm = 4 }
}

namespace UnityEngine.Rendering
{
    internal static class RenderingNamespace { }
}

namespace Unity.Collections
{
    internal static class CollectionsNamespace { }
}
