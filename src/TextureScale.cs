using UnityEngine;

/// <summary>
/// Resizes a readable texture in place.
/// </summary>
public static class TextureScale
{
    /// <summary>
    /// Samples the texture bilinearly at each new pixel's centre, then resizes it to width x height
    /// and applies the new pixels.
    /// </summary>
    public static void Bilinear(Texture2D tex, int width, int height)
    {
        Color[] pixels = new Color[width * height];
        for (int y = 0; y < height; y++)
        {
            float v = (y + 0.5f) / height;
            for (int x = 0; x < width; x++)
            {
                pixels[y * width + x] = tex.GetPixelBilinear((x + 0.5f) / width, v);
            }
        }
        tex.Reinitialize(width, height);
        tex.SetPixels(pixels);
        tex.Apply();
    }
}
