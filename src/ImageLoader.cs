using UnityEngine;

/// <summary>
/// Turns downloaded image bytes into a sprite.
/// </summary>
public class ImageLoader
{
    /// <summary>
    /// Texture2D(2, 2) is only a placeholder that LoadImage resizes; null when the bytes are no image.
    /// </summary>
    public static Sprite OnImageDownloadSuccess(byte[] data)
    {
        Texture2D texture = new Texture2D(2, 2);
        if (!texture.LoadImage(data))
        {
            Debug.LogError("Failed to load image.");
            return null;
        }
        return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100);
    }
}
