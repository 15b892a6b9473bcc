using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game page's big media area: an image part and a video part.
/// </summary>
public class DisplayContainer : MonoBehaviour
{
    [SerializeField] private Image _image;
    [SerializeField] private GameObject _video;

    public void SetActiveImageUI(bool active)
    {
        _image.gameObject.SetActive(active);
    }

    public void SetActiveVideoUI(bool active)
    {
        _video.SetActive(active);
    }

    public void SetSprite(Sprite sprite)
    {
        _image.sprite = sprite;
    }
}
