/*
 * Fills a page from a Swevensville record. It starts two image requests through APIManager, each
 * of which sets a sprite from the downloaded data when its success callback runs, and it sets the
 * description text directly.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class SwevensvillePage : MonoBehaviour
{
    [SerializeField] private Image _backgroundImage;
    [SerializeField] private Image _image;
    [SerializeField] private TextMeshProUGUI _description;

    public void SetUp(Swevensville swevenville)
    {
        Singleton<APIManager>.Instance.GetRequest(swevenville.BackGroundImageUrl, null, (onSuccess) =>
        {
            _backgroundImage.sprite = ImageLoader.OnImageDownloadSuccess(onSuccess);

        }, null);


        Singleton<APIManager>.Instance.GetRequest(swevenville.ImageUrl, null, (onSuccess) =>
        {
            _image.sprite = ImageLoader.OnImageDownloadSuccess(onSuccess);

        }, null);

        // Set without waiting for the image callbacks above, so the text can appear before either
        // sprite.
        _description.text = swevenville.Description;
    }

}
