/*
 * Shows one game's detail page. Setup fills the name, description, media and Select button from a
 * Content and links the matching MyGameItem, found through MyGamesPage when none is passed. Play,
 * Download and Delete are forwarded to that item, which does the work and calls RefreshUI back, so
 * both views read the same Content flags. Selecting a game checks the SubscriptionManager limit
 * and asks for confirmation before adding it.
 */
using alter.learning;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SingleGamepage : MonoBehaviour
{
    private Content _content;

    private ImageLoader _imageLoader;

    private ExploreItem _exploreItem;

    [SerializeField] private Button _selectButton;
    [SerializeField] private Image _gameImage;
    [SerializeField] private TextMeshProUGUI _gameName;

    [SerializeField] private TextMeshProUGUI _gameDescription;
    [SerializeField] private TextMeshProUGUI _systemRequirementDescription;

    [SerializeField] private PopUpText _popUpText;
    [SerializeField] private ConfirmationPopup _confirmationPopupPrefab;

    [SerializeField] private MediaCarouselExample _mediaCarouselExample;

    [SerializeField] private Color _defaultColor;
    [SerializeField] private Color _disableColor;


    //mygames page
    [SerializeField] MyGamesPage _mygamesPage;
    [SerializeField] MyGameItem _recentItem;

    //UI
    [SerializeField] private DownloadButonUI _downloadButonUI;
    [SerializeField] private PlayBtnUI _playBtnUI;
    [SerializeField] private DeleteBtnUI _deleteBtnUI;
    private void Start()
    {
        _imageLoader = new ImageLoader();
    }

    /// <summary>
    /// The linked item is told to find this page so its callbacks can refresh it. RefreshUI runs
    /// only after _content is set.
    /// </summary>
    public void Setup(Content content, ExploreItem item = null, MyGameItem recentItem = null)
    {
        _content = content;
        _recentItem = recentItem != null ? recentItem : _mygamesPage.GetGameItem(content);
        _recentItem?.SetSingleGamePage();
        RefreshUI();
        _gameName.text = _content.GameName;
        _gameDescription.text = _content.Description;
        _exploreItem = item;
        bool isSelected = _content.IsSelected;
        _selectButton.image.color = isSelected ? _disableColor : _defaultColor;
        _selectButton.GetComponentInChildren<TextMeshProUGUI>().text = isSelected ? "selected" : "select";

        // Listeners are cleared first because Setup runs for each opened game. Otherwise each call
        // would add another handler, and one click would open several popups.
        _selectButton.onClick.RemoveAllListeners();
        _selectButton.onClick.AddListener(OnSelectPressed);
        // The object is activated before StartCoroutine because Unity cannot start a coroutine on
        // an inactive GameObject.
        gameObject.SetActive(true);

        StartCoroutine(_mediaCarouselExample.FillMediaItemsRandomly(content.ImageURL, content));

    }

    public void ClosePage()
    {
        gameObject.SetActive(false);
        FindFirstObjectByType<HeaderPannel>().GetLastActiveTab().SetActive(true);

    }

    /// <summary>
    /// Refuses when the game is already selected or when SelectedItemsCount has reached
    /// MaxSelectedItems, e.g. 3 of 3 selected. On confirm the game is added through the ExploreItem
    /// toggle when one was passed, and otherwise directly through DownloadController. Cancel
    /// restores the unselected look.
    /// </summary>
    public void OnSelectPressed()
    {
        if (_content.IsSelected)
        {
            ShowPopupMessage("The game is already in your subscription");
            Debug.Log("This game is already selected");
            return;
        }

        if (Singleton<SubscriptionManager>.Instance.SelectedItemsCount < Singleton<SubscriptionManager>.Instance.MaxSelectedItems)
        {
            ShowConfirmationPopup("Do you want to add " + _content.GameName + " to your subscription?.", "Note: Games can't be changed until the subscription renews.", () =>
            {
                if (_exploreItem != null)
                {
                    _exploreItem.ForceToggleOn();
                }
                else
                {
                    Singleton<DownloadController>.Instance.AddSelectedGame(_content);
                }
                Debug.Log("Add selected game");
                _selectButton.image.color = _disableColor;
                _selectButton.GetComponentInChildren<TextMeshProUGUI>().text = "selected";
                RefreshUI();
            },
            () =>
            {
                _selectButton.image.color = _defaultColor;
                _selectButton.GetComponentInChildren<TextMeshProUGUI>().text = "select";
            });

        }
        else
        {
            ShowPopupMessage("To select more games please upgrade your subscription");
            Debug.LogWarning("Cannot select more items. Maximum limit reached.");
        }

    }
    private void ShowConfirmationPopup(string message1, string message2, System.Action onConfirm, System.Action onCancel)
    {
        Instantiate(_confirmationPopupPrefab).Show(message1, message2, onConfirm, onCancel);
    }

    private void ShowPopupMessage(string message)
    {
        // Parented to this page, unlike MyGameItem's popups, which use the full-screen canvas.
        Instantiate(_popUpText, transform).Show(message, -350);


    }

    /// <summary>
    /// The null check lets MyGameItem call this before the page has been set up.
    /// </summary>
    public void RefreshUI()
    {
        if (_content != null)
        {
            InitializeButtons();
            UpdateButtonStates();
        }
    }




    private void InitializeButtons()
    {
        _downloadButonUI.SetColor(_defaultColor);
        _playBtnUI.SetColor(_disableColor);
        _playBtnUI.SetActiveUpdateIndicator(false);
        _deleteBtnUI.SetColor(_disableColor);

    }

    private void UpdateButtonStates()
    {
        if (_content.IsDownloaded)
        {
            _playBtnUI.SetColor(_defaultColor);
            _deleteBtnUI.SetColor(_defaultColor);

            _downloadButonUI.SetColor(_disableColor);
        }

        if (!_content.IsDownloaded || !_content.IsSelected || _content.IsUpdateAvailable)
        {
            _playBtnUI.SetColor(_disableColor);
            _playBtnUI.SetActiveUpdateIndicator(_content.IsUpdateAvailable);
        }

        _downloadButonUI.SetActiveProgressBar(_content.IsDownloading);
        // The scale is derived from the flag here because the page can open while a download is
        // already running. MyGameItem sets it only when a download starts or ends.
        float downloadScale = _content.IsDownloading ? 0.8f : 1f;
        _downloadButonUI.SetScale(downloadScale);
    }

    private void Update()
    {
        if (_content.IsDownloading)
        {

            _downloadButonUI.UpdateProgressbar(_content.DownloadPrecent);
        }

    }

    /// <summary>
    /// No linked item means the game is not in the My Games list, so these buttons have nothing to
    /// forward to.
    /// </summary>
    public void PlayBtn()
    {
        if (GetRecentItem() == null)
        {
            ShowPopupMessage("Please add game to your subscription first.");
            return;

        }
        _recentItem.PlayBtn();
    }
    public void DownloadBtn()
    {
        if (GetRecentItem() == null)
        {
            ShowPopupMessage("Please add game to your subscription first.");
            return;

        }
        _recentItem.DownloadBtn();

    }

    public void DeleteBtn()
    { 
        if (GetRecentItem() == null)
        {
            ShowPopupMessage("Please add game to your subscription first.");
            return;

        }
        _recentItem.RemoveBtn();

    }

    /// <summary>
    /// Retries the lookup on each call until an item is found and then caches it, so a game added
    /// to My Games after Setup is still reached.
    /// </summary>
    private MyGameItem GetRecentItem()
    {
        if(_recentItem != null)
        {
            return _recentItem;
        }
        _recentItem = _mygamesPage.GetGameItem(_content);
        _recentItem?.SetSingleGamePage();
        return _recentItem;

    }

    /// <summary>
    /// Destroy is deferred to the end of the frame, so the texture is still reachable after the
    /// sprite is destroyed.
    /// </summary>
    private void ClearTexture()
    {
        if (_gameImage != null && _gameImage.sprite != null)
        {
            Destroy(_gameImage.sprite);
            Destroy(_gameImage.sprite.texture);
        }
    }
}
