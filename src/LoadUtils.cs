/*
 * Static texture and file helpers that share no state. Resampling runs on the CPU over a row-major
 * pixel array with one of three filters. The readback helpers blit a texture into a temporary
 * RenderTexture and use ReadPixels to get a CPU-side copy; getChestTexture then crops a square
 * from that copy. Other helpers load images from files or Base64 data URIs, flip rows, write PNGs
 * and copy folders recursively. The readback helpers restore the previously active RenderTexture,
 * whereas OutputRt leaves none active.
 */
using System;
using System.IO;
using UnityEngine;

public class LoadUtils
{
    /// <summary>
    /// Picks the sampling branch in ResizeTexture. A value outside these three leaves each
    /// destination pixel at the default Color, transparent black.
    /// </summary>
    public enum ImageFilterMode : int
    {
        Nearest = 0,
        Biliner = 1,
        Average = 2
    }

    /// <summary>
    /// Reads mip level 0 of pSource, so the source must be CPU-readable. The result is a new RGBA32
    /// texture without mipmaps, already applied.
    /// </summary>
    public static Texture2D ResizeTexture(Texture2D pSource, ImageFilterMode pFilterMode, int xWidth, int xHeight)
    {
        int xcount = 0;
        Color[] sourceColors = pSource.GetPixels(0);
        Vector2 sourceSize = new Vector2(pSource.width, pSource.height);

        Texture2D dest = new Texture2D(xWidth, xHeight, TextureFormat.RGBA32, false);
        int newWidth = xWidth;
        int newHeight = xHeight;
        int newCount = newWidth * newHeight;
        Color[] destColors = new Color[newCount];

        // Source pixels per destination pixel on each axis. For example, 400x200 into 100x50 gives
        // (4, 4). Only the Average branch uses it.
        Vector2 stretch = new Vector2(sourceSize.x / newWidth, sourceSize.y / newHeight);
        Vector2 uv;
        for (xcount = 0; xcount < newCount; xcount++)
        {
            // Row-major walk starting at Unity's bottom-left pixel. With newWidth 100, xcount 250
            // gives x 50 and y 2. The integer division already truncates, so Floor changes
            // nothing.
            float x = xcount % newWidth;
            float y = Mathf.Floor(xcount / newWidth);
            // Maps the destination pixel's lower-left corner, not its centre, into source
            // coordinates. For example, x 50 of 100 on a 400-wide source gives 200.
            uv.x = (x / newWidth) * sourceSize.x;
            uv.y = (y / newHeight) * sourceSize.y;

            if (pFilterMode == ImageFilterMode.Nearest)
            {
                // Rounding can reach sourceSize, one past the last column or row, so the value is
                // clamped back to the last valid one before the index is built.
                uv.x = Mathf.Min(Mathf.Round(uv.x), sourceSize.x - 1);
                uv.y = Mathf.Min(Mathf.Round(uv.y), sourceSize.y - 1);
                int source = (int)(uv.y * sourceSize.x + uv.x);
                destColors[xcount] = sourceColors[source];
            }
            else if (pFilterMode == ImageFilterMode.Biliner)
            {
                // 双线行滤波
                float xDifference = uv.x - Mathf.Floor(uv.x);
                // The fractional parts are the blend weights. At uv (2.25, 7.5), the result takes
                // 25% of the right-hand neighbours and 50% of the upper row.
                float yDifference = uv.y - Mathf.Floor(uv.y);
                // Floor and Ceil pick the four surrounding pixels, and each index is clamped to
                // the array. When uv is integral, Floor equals Ceil, so all four are the same
                // pixel and the sample is exact.
                int Y1 = Mathf.Min((int)(Mathf.Floor(uv.y) * sourceSize.x + Mathf.Floor(uv.x)), sourceColors.Length - 1);
                int Y2 = Mathf.Min((int)(Mathf.Floor(uv.y) * sourceSize.x + Mathf.Ceil(uv.x)), sourceColors.Length - 1);
                int Y3 = Mathf.Min((int)(Mathf.Ceil(uv.y) * sourceSize.x + Mathf.Floor(uv.x)), sourceColors.Length - 1);
                int Y4 = Mathf.Min((int)(Mathf.Ceil(uv.y) * sourceSize.x + Mathf.Ceil(uv.x)), sourceColors.Length - 1);

                // Blends horizontally within the lower and upper rows first, then blends those two
                // results vertically.
                destColors[xcount] = Color.Lerp(
                    Color.Lerp(sourceColors[Y1], sourceColors[Y2], xDifference),
                    Color.Lerp(sourceColors[Y3], sourceColors[Y4], xDifference),
                    yDifference);
            }
            else if (pFilterMode == ImageFilterMode.Average)
            {
                // 平均值滤波
                int startX = (int)Mathf.Max(Mathf.Floor(uv.x - (stretch.x * 0.5f)), 0);
                // The box is about one stretch wide, centred on uv and clipped to the image, with
                // end bounds exclusive. For example, uv.x 200 with stretch 4 covers columns 198 to
                // 201.
                int endX = (int)Mathf.Min(Mathf.Ceil(uv.x + (stretch.x * 0.5f)), sourceSize.x);
                int startY = (int)Mathf.Max(Mathf.Floor(uv.y - (stretch.y * 0.5f)), 0);
                int endY = (int)Mathf.Min(Mathf.Ceil(uv.y + (stretch.y * 0.5f)), sourceSize.y);
                Color com;
                com.r = com.g = com.b = com.a = 0f;
                // Counts the summed pixels, so the result is their plain mean.
                float cc = 0f;
                for (int iy = startY; iy < endY; ++iy)
                {
                    for (int ix = startX; ix < endX; ++ix)
                    {
                        com += sourceColors[(int)(iy * sourceSize.x + ix)];
                        ++cc;
                    }
                }
                destColors[xcount] = com / cc;
            }
        }
        // SetPixels only fills CPU memory; Apply uploads it so the texture renders.
        dest.SetPixels(destColors);
        dest.Apply();
        return dest;
    }

    /// <summary>
    /// Returns a readable square of side equal to the height, cut from the right edge. For example,
    /// a 300x200 body gives 200x200 from columns 100 to 299. The width must be at least the height.
    /// </summary>
    public static Texture2D getChestTexture(Texture2D bodytexture)
    {
        // A GPU blit followed by ReadPixels works even when bodytexture itself cannot be read on
        // the CPU.
        RenderTexture tmp = RenderTexture.GetTemporary(
                bodytexture.width, bodytexture.height,
                0,
                RenderTextureFormat.Default,
                RenderTextureReadWrite.Linear);

        // Blit the pixels on texture to the RenderTexture
        Graphics.Blit(bodytexture, tmp);
        // Backup the currently set RenderTexture
        RenderTexture previous = RenderTexture.active;
        // Set the current RenderTexture to the temporary one we created
        RenderTexture.active = tmp;
        Texture2D texture = new Texture2D(bodytexture.width, bodytexture.height);
        // Copies the pixels from the RenderTexture to the texture
        texture.ReadPixels(new Rect(0, 0, tmp.width, tmp.height), 0, 0);
        // Apply changes in pixels and upload to graphics card
        texture.Apply();
        // Reset the active RenderTexture
        RenderTexture.active = previous;
        // Release the temporary RenderTexture
        RenderTexture.ReleaseTemporary(tmp);
        Texture2D chest = new Texture2D(bodytexture.height, bodytexture.height);//可能长宽不同,让width arer head the same.
        // The x offset of width minus height aligns the square with the right edge, starting at
        // the bottom row.
        Color[] colors = texture.GetPixels(bodytexture.width - bodytexture.height, 0, bodytexture.height, bodytexture.height);
        chest.SetPixels(colors);
        chest.Apply();
        return chest;
    }

    /// <summary>
    /// Returns a same-sized CPU-readable copy of texture, using the same temporary-RenderTexture
    /// readback as getChestTexture but without cropping.
    /// </summary>
    public static Texture2D getUnreadTexture(Texture2D texture)
    {
        RenderTexture tmp = RenderTexture.GetTemporary(
                texture.width, texture.height,
                0,
                RenderTextureFormat.Default,
                RenderTextureReadWrite.Linear);

        // Blit the pixels on texture to the RenderTexture
        Graphics.Blit(texture, tmp);
        // Backup the currently set RenderTexture
        RenderTexture previous = RenderTexture.active;
        // Set the current RenderTexture to the temporary one we created
        RenderTexture.active = tmp;
        Texture2D outtexture = new Texture2D(texture.width, texture.height);
        outtexture.ReadPixels(new Rect(0, 0, tmp.width, tmp.height), 0, 0);
        outtexture.Apply();
        RenderTexture.active = previous;
        RenderTexture.ReleaseTemporary(tmp);
        return outtexture;
    }

    public static Texture2D loadTexture(string path, bool mipChain)
    {
        // Combining a single segment yields the path itself. A missing file returns null rather
        // than throwing.
        string fileAddr = Path.Combine(new string[] { path });
        bool isExists = File.Exists(fileAddr);
        if (!isExists)
            return null;
        byte[] bytes = File.ReadAllBytes(fileAddr);
        // The 1x1 size is a placeholder; LoadImage replaces it with the decoded image's
        // dimensions.
        Texture2D texture = new Texture2D(1, 1, TextureFormat.RGBA32, mipChain);
        texture.LoadImage(bytes);
        return texture;
    }

    /// <summary>
    /// Returns the raw file bytes, or null when no file exists at path.
    /// </summary>
    public static byte[] LoadImageByte(string path)
    {
        return File.Exists(path) ? File.ReadAllBytes(path) : null;
    }

    /// <summary>
    /// Builds a new texture with rows reversed; the source must be readable.
    /// </summary>
    public static Texture2D VerticalFlipTexture(Texture2D texture)
    {
        int width = texture.width;
        int height = texture.height;
        Texture2D flipped = new Texture2D(width, height);
        for (int y = 0; y < height; y++)
        {
            // Destination row y takes source row height-1-y. With height 4, row 0 gets row 3 and
            // row 3 gets row 0.
            flipped.SetPixels(0, y, width, 1, texture.GetPixels(0, height - 1 - y, width, 1));
        }
        flipped.Apply();
        return flipped;
    }

    /// <summary>
    /// Encodes png to PNG bytes and writes them to strSaveFile, creating the file or replacing an
    /// existing one.
    /// </summary>
    public static void saveTexture(Texture2D png, string strSaveFile)
    {
        byte[] pngdata = png.EncodeToPNG();
        // Create truncates an existing file, so a shorter PNG written over a longer file leaves
        // none of its old tail bytes.
        FileStream file = System.IO.File.Open(strSaveFile, FileMode.Create);
        file.Write(pngdata, 0, pngdata.Length);
        file.Flush();
        file.Close();
    } 

    /// <summary>
    /// Reads the whole rt into an ARGB32 texture and saves it as PNG. RenderTexture.active is set
    /// to null at the end, not to whatever was active before.
    /// </summary>
    public static void OutputRt(RenderTexture rt, string strSaveFile)
    {
        RenderTexture.active = rt;
        Texture2D png = new Texture2D(rt.width, rt.height, TextureFormat.ARGB32, false);
        // ReadPixels fills CPU-side data, which EncodeToPNG reads directly, so no Apply is needed.
        png.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
        byte[] pngdata = png.EncodeToPNG();
        FileStream file = System.IO.File.Open(strSaveFile, FileMode.Create);
        file.Write(pngdata, 0, pngdata.Length);
        file.Flush();
        file.Close();
        RenderTexture.active = null;
    }

    /// <summary>
    /// Creates the target if needed and recurses into each subfolder under the same name, then
    /// copies files, overwriting existing ones. For example, a subfolder "A\B" maps to to + "/B\".
    /// </summary>
    public static void CopyFolder(string from, string to)
    {
        if (!Directory.Exists(to))
            Directory.CreateDirectory(to);

        // 子文件夹
        foreach (string sub in Directory.GetDirectories(from))
            CopyFolder(sub + "\\", to + "/" + Path.GetFileName(sub) + "\\");

        // 文件
        foreach (string file in Directory.GetFiles(from))
            File.Copy(file, to + "/" + Path.GetFileName(file), true);
    }

    public static Sprite LoadSpriteFromBase64(string base64)
    {
        if (!string.IsNullOrEmpty(base64))
        {
            try
            {
                // Only these exact prefixes are stripped. Any other data-URI header stays in the
                // string, so FromBase64String throws and the catch returns null.
                base64 = base64
                      .Replace("data:image/png;base64,", "")
                      .Replace("data:image/jgp;base64,", "")
                      .Replace("data:image/jpg;base64,", "")
                      .Replace("data:image/jpeg;base64,", "");
                byte[] bytes = Convert.FromBase64String(base64);
                // The 0x0 size is a placeholder; LoadImage resizes the texture to the decoded
                // image.
                Texture2D texture = new Texture2D(0, 0);
                texture.LoadImage(bytes);
                if (texture)
                {
                    // The sprite covers the whole texture, with its pivot at the bottom-left
                    // corner.
                    return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0));
                }
            }
            catch (Exception ex)
            {
                // Invalid Base64 or any other failure is logged, and execution falls through to
                // return null.
                Debug.LogError(ex.ToString());
            }
        }
        return null;
    }
}
