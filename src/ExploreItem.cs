using alter.learning;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One game on the explore page: its select toggle picks or unpicks it, a click opens its page.
/// </summary>
public class ExploreItem : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _gameName;
    [SerializeField] private Image _gameImage;
    [SerializeField] private Toggle _selectToggle;

    private Content _content;

    public void Setup(Content content, bool isSelected)
    {
        _content = content;
        _gameName.text = content.GameName;
        _selectToggle.SetIsOnWithoutNotify(isSelected);
        _selectToggle.onValueChanged.AddListener(OnToggleChanged);
    }

    public void SetImage(Sprite sprite)
    {
        _gameImage.sprite = sprite;
    }

    public void ForceToggleOn()
    {
        SetToggle(true);
    }

    public void SetToggle(bool isOn)
    {
        _selectToggle.isOn = isOn;
    }

    /// <summary>
    /// The toggle then shows the content's state, so a refused pick shows off again.
    /// </summary>
    private void OnToggleChanged(bool isOn)
    {
        if (isOn)
        {
            Singleton<DownloadController>.Instance.AddSelectedGame(_content);
        }
        else
        {
            Singleton<DownloadController>.Instance.RemoveSelectedGame(_content);
        }
        _selectToggle.SetIsOnWithoutNotify(_content.IsSelected);
    }

    public void OpenSingleGamePage()
    {
        FindObjectOfType<HeaderPannel>().GetLastActiveTab().SetActive(false);
        FindObjectOfType<SingleGamepage>(true).Setup(_content, this);
    }
}
