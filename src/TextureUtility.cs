using UnityEngine;

/// <summary>
/// Texture helpers for downloaded pictures; both return a new readable texture.
/// </summary>
public static class TextureUtility
{
    /// <summary>
    /// Bilinear resize: each target pixel blends the four source pixels around its centre.
    /// </summary>
    public static Texture2D ScaleBilinearEx(Texture2D src, int width, int height)
    {
        width = Mathf.Max(1, width);
        height = Mathf.Max(1, height);
        Color[] from = src.GetPixels();
        Color[] to = new Color[width * height];
        int sw = src.width, sh = src.height;
        for (int y = 0; y < height; y++)
        {
            float fy = Mathf.Clamp((y + 0.5f) * sh / height - 0.5f, 0, sh - 1);
            int y0 = (int)fy, y1 = Mathf.Min(y0 + 1, sh - 1);
            for (int x = 0; x < width; x++)
            {
                float fx = Mathf.Clamp((x + 0.5f) * sw / width - 0.5f, 0, sw - 1);
                int x0 = (int)fx, x1 = Mathf.Min(x0 + 1, sw - 1);
                Color bottom = Color.Lerp(from[y0 * sw + x0], from[y0 * sw + x1], fx - x0);
                Color top = Color.Lerp(from[y1 * sw + x0], from[y1 * sw + x1], fx - x0);
                to[y * width + x] = Color.Lerp(bottom, top, fy - y0);
            }
        }
        Texture2D result = new Texture2D(width, height);
        result.SetPixels(to);
        result.Apply();
        return result;
    }

    /// <summary>
    /// The picture to share: a readable full-size copy of the design picture, ready for EncodeToJPG.
    /// </summary>
    public static Texture2D CreateShareText(Texture2D tex)
    {
        return ScaleBilinearEx(tex, tex.width, tex.height);
    }
}
