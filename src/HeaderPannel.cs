using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The header: each tab button shows its page and hides the others, and the profile picture.
/// </summary>
public class HeaderPannel : MonoBehaviour
{
    [SerializeField] private List<Button> _tabButtons = new List<Button>();
    [SerializeField] private List<GameObject> _pages = new List<GameObject>();
    [SerializeField] private Image _profileImage;

    private GameObject _lastActiveTab;

    private void Start()
    {
        for (int i = 0; i < _tabButtons.Count; i++)
        {
            int index = i;
            _tabButtons[i].onClick.AddListener(() => ShowTab(index));
        }
        ShowTab(0);
    }

    public void ShowTab(int index)
    {
        for (int i = 0; i < _pages.Count; i++)
        {
            _pages[i].SetActive(i == index);
        }
        _lastActiveTab = _pages[index];
    }

    /// <summary>
    /// The page shown last; the single game page hides it while it is open.
    /// </summary>
    public GameObject GetLastActiveTab()
    {
        return _lastActiveTab;
    }

    /// <summary>
    /// Asks the server for the user's avatar, then shows its thumb image.
    /// </summary>
    public void LoadProfilePic(string user_id)
    {
        Singleton<APIManager>.Instance.GetRequest(Singleton<APIConfig>.Instance.GetUrl("avatar") + user_id, null, (data) =>
        {
            var avatar = JsonConvert.DeserializeObject<Avatar>(Encoding.UTF8.GetString(data));
            Singleton<APIManager>.Instance.GetRequest(avatar.thumb, null, (image) =>
            {
                _profileImage.sprite = ImageLoader.OnImageDownloadSuccess(image);
            }, null);
        }, (error) => Debug.LogError("Failed to load the profile picture: " + error));
    }
}
