using UnityEngine;

/// <summary>
/// Resizes a readable texture in place, with the bilinear filter of LoadUtils.ResizeTexture.
/// </summary>
public static class TextureScale
{
    public static void Bilinear(Texture2D tex, int width, int height)
    {
        Texture2D scaled = LoadUtils.ResizeTexture(tex, LoadUtils.ImageFilterMode.Biliner, width, height);
        tex.Reinitialize(width, height);
        tex.SetPixels(scaled.GetPixels());
        tex.Apply();
        Object.Destroy(scaled);
    }
}
