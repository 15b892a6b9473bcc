/*
 * Holds one carousel thumbnail. Setup records its index and owning MediaCarousel and shows a play
 * icon when a video URL is given. SetImage stores and displays the sprite, and a click selects
 * that index in the carousel.
 */
using UnityEngine;
using UnityEngine.UI;

public class PreviewButton : MonoBehaviour
{
    [SerializeField] private Image _image;
    [SerializeField] private GameObject _playIcon;

    private MediaCarousel _mediaCarousel;
    private int _index;

    public Sprite Sprite { get; private set; }
    public string VideoUrl { get; private set; }

    public void Setup(int index, MediaCarousel mediaCarousel, string videoUrl = null)
    {
        _mediaCarousel = mediaCarousel;
        _index = index;
        VideoUrl = videoUrl;

        if (videoUrl != null)
        {
            _playIcon.SetActive(true);
        }
    }

    public void SetImage(Sprite sprite)
    {
        Sprite = sprite;
        _image.sprite = sprite;
        _image.color = Color.white;
    }

    public void OnButtonClick()
    {
        _mediaCarousel.SelectItem(_index);
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so Sprite.texture can still be read after the
    /// sprite is destroyed. Both are freed, including when the button itself is destroyed.
    /// </summary>
    public void ClearTexture()
    {
        if (Sprite != null)
        {
            Destroy(Sprite);
            Destroy(Sprite.texture);
            Sprite = null;
        }
    }

    private void OnDestroy()
    {
        ClearTexture();
    }
}
