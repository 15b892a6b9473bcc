using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using alter.learning;
using UnityEngine;
using UnityEngine.Video;

/// <summary>
/// Fills the game page's carousel with a preview for each media URL, in random order.
/// </summary>
public class MediaCarouselExample : MonoBehaviour
{
    [SerializeField] private MediaCarousel _mediaCarousel;

    private static readonly string[] VideoExtensions = { ".mp4", ".mov", ".webm" };
    private static readonly System.Random Random = new System.Random();

    public IEnumerator FillMediaItemsRandomly(List<string> urls, Content content)
    {
        foreach (var url in urls.OrderBy(url => Random.Next()).ToList())
        {
            if (VideoExtensions.Contains(Path.GetExtension(url).ToLowerInvariant()))
            {
                _mediaCarousel.SpawnPreviewButon(null, url, this);
            }
            else
            {
                _mediaCarousel.SpawnPreviewButon(url);
            }
            yield return null;
        }
    }

    /// <summary>
    /// Prepares the video and hands on a sprite of its frame; null when the video can't be read.
    /// </summary>
    public IEnumerator GetSpriteCoroutine(string videoUrl, Action<Sprite> onSprite)
    {
        var player = gameObject.AddComponent<VideoPlayer>();
        bool finished = false;
        player.prepareCompleted += (source) => finished = true;
        player.errorReceived += (source, message) => finished = true;
        player.url = videoUrl;
        player.Prepare();
        yield return new WaitUntil(() => finished);

        var frame = player.isPrepared ? player.texture as Texture2D : null;
        Destroy(player);
        onSprite(frame == null ? null : Sprite.Create(frame, new Rect(0, 0, frame.width, frame.height), new Vector2(0.5f, 0.5f), 100));
    }
}
