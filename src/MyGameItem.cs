/*
 * Drives one game's row in the My Games list. Setup stores the game's Content. Download,
 * UpdateGame and RemoveGame ask for confirmation through a popup before calling AlLauncher, and
 * PlayBtn launches the executable. Their callbacks write IsDownloading, IsDownloaded and
 * IsUpdateAvailable back onto the shared Content, then call Refresh, which resets the three button
 * colours before applying the current flags. While IsDownloading is true, Update copies the
 * download percentage to the progress bar every frame. The linked SingleGamepage shows the same
 * Content, so its RefreshUI is called after each change.
 */
using alter.learning;
using System;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
public class MyGameItem : MonoBehaviour
{
    #region Serialized Fields

    [SerializeField] private Color _defaultColor;
    [SerializeField] private Color _disableColor;
    [SerializeField] private ConfirmationPopup _confirmationPopupPrefab;
    [SerializeField] private PopUpText _popupTextPrefab;
    [SerializeField] private TextMeshProUGUI _gameName;
    [SerializeField] private Image _progressbar;
    [SerializeField] private Image _gameImage;

    //ui
    [SerializeField] private DownloadButonUI _downloadButonUI;
    [SerializeField] private PlayBtnUI _playBtnUI;
    [SerializeField] private DeleteBtnUI _deleteBtnUI;

    [SerializeField] private Content _content;
    #endregion

    #region Private Fields

    private ExploreItem _exploreItem;
    private SingleGamepage _singleGamepage;

    #endregion
    /// <summary>
    /// Finds the page only when none is linked yet, including inactive objects, so SingleGamepage
    /// can link an item whose Start has not run.
    /// </summary>
    public void SetSingleGamePage()
    {
        if (_singleGamepage == null)
        {
            _singleGamepage = FindObjectOfType<SingleGamepage>(true);
        }
    }
    /// <summary>
    /// Searches inactive objects too, because ClosePage deactivates the page object and a plain
    /// search would then miss it.
    /// </summary>
    private void Start()
    {

        _singleGamepage = FindObjectOfType<SingleGamepage>(true);

    }


    /// <summary>
    /// Instantiate runs OnEnable before the caller can reach Setup, so this first Refresh reads the
    /// prefab's serialized _content; Setup then refreshes with the real one. Re-enabling the row
    /// later redraws it from the current flags.
    /// </summary>
    private void OnEnable()
    {
        Refresh();
    }
    /// <summary>
    /// The order matters: InitializeButtons restores the baseline colours, so UpdateButtonStates
    /// only switches on what the flags allow. Without the reset, colours from an earlier state
    /// would remain.
    /// </summary>
    public void Refresh()
    {
        InitializeButtons();
        UpdateButtonStates();
    }
    /// <summary>
    /// The ExploreItem is kept only to hand on to SingleGamepage in OpenSingleGamePage.
    /// </summary>
    public void Setup(Content content, ExploreItem exploreItem)
    {
        _gameName.text = content.GameName;
        _exploreItem = exploreItem;
        _content = content;
        Refresh();
    }

    public void SetImage(Sprite sprite)
    {
        _gameImage.sprite = sprite;

    }

    public void DownloadBtn()
    {
        Download();

    }

    /// <summary>
    /// Reports through result on each path. It gives false when the game is neither downloaded nor
    /// in the subscription, true when it is already downloaded, false on cancel, and the launcher's
    /// outcome otherwise. A downloaded game that has left the subscription takes the
    /// already-installed path.
    /// </summary>
    public void Download(Action<bool> result = null)
    {
        if (!_content.IsDownloaded && !_content.IsSelected)
        {
            ShowPopupMessage("Please add game to the subscription.");
            result?.Invoke(false);
            return;
        }

        if (_content.IsDownloaded)
        {
            ShowPopupMessage("Game Already Installed");
            result?.Invoke(true);
            return;
        }

        // Example: GameName "Puzzle" and downloadSize "1.2 GB" give "Do you want to download
        // Puzzle?" followed by a new line and "File Size: 1.2 GB".
        var message = "Do you want to download " + _content.GameName + "?\nFile Size: " + _content.downloadSize;

        ShowConfirmationPopup(message, () =>
        {

            // IsDownloading is set before the launcher call, so Update starts polling progress and
            // the page's RefreshUI shows the progress bar at once. The button shrinks to 0.8 scale
            // while busy.
            _content.IsDownloading = true;
            _downloadButonUI.SetActiveProgressBar(true);
            _downloadButonUI.SetScale(0.8f);
            _singleGamepage.RefreshUI();
            Singleton<AlLauncher>.Instance.DownloadAndInstallGame(_content, (onsucess) =>
            {
                Debug.Log(_content.GameName + " is sucessfully downloaded");
                _downloadButonUI.SetActiveProgressBar(false);
                // The flags change before Refresh, so UpdateButtonStates enables Play and Delete
                // and greys Download.
                _content.IsDownloaded = true;
                _content.IsDownloading = false;
                _downloadButonUI.SetColor(_disableColor);
                Refresh();
                ShowPopupMessage(_content.GameName + " is sucessfully downloaded");
                _downloadButonUI.SetScale(1f);
                result?.Invoke(true);
            }, onError =>
            {
                // Clearing IsDownloading stops the per-frame progress polling and hides the bar on
                // the next Refresh; IsDownloaded keeps its value.
                _content.IsDownloading = false;
                _downloadButonUI.SetActiveProgressBar(false);
                ShowPopupMessage("Couldn't download " + _content.GameName);
                Refresh();
                Debug.LogError("Couldn't download " + _content.GameName + " " + onError);
                _downloadButonUI.SetScale(1f);
                result?.Invoke(false);
            });
        }, () => result?.Invoke(false));

    }
    /// <summary>
    /// Checks run in order: not downloaded, not in the subscription, then update pending. A pending
    /// update starts UpdateGame instead of launching, so this method does not open the game while
    /// IsUpdateAvailable is set.
    /// </summary>
    public void PlayBtn()
    {
        if (!_content.IsDownloaded)
        {
            ShowPopupMessage("First download to play");
            return;

        }
        if (!_content.IsSelected)
        {
            ShowPopupMessage("The game is not in your subscription");
            return;

        }
        if (_content.IsUpdateAvailable)
        {
            UpdateGame();
            return;
        }
        // The lookup is delegated to PlatformDirectoryManager; both null and the empty string
        // count as no executable found.
        string exeFile = FindObjectOfType<PlatformDirectoryManager>().SearchForExecutableFile(_content);
        ShowPopupMessage("exe=" + exeFile);
        if (exeFile == null || exeFile == "")
        {
            ShowPopupMessage(_content.GameName + " file not found.");
            return;
        }
        ShowPopupMessage("Opening " + _content.GameName);
        Singleton<AlLauncher>.Instance.LaunchGame(exeFile);

    }
    /// <summary>
    /// Nothing is checked here; PlayBtn calls it only for a downloaded, selected game. Cancelling
    /// reports false.
    /// </summary>
    public void UpdateGame(Action<bool> result = null)
    {
        var message = "An update is available for \n" + _content.GameName + ".\n Do you want to update?";
        ShowConfirmationPopup(message, () =>
        {
            _content.IsDownloading = true;
            _downloadButonUI.SetActiveProgressBar(true);
            _downloadButonUI.SetScale(0.8f);
            _singleGamepage.RefreshUI();
            Singleton<AlLauncher>.Instance.UpdateGame(_content, (onsucess) =>
            {
                _downloadButonUI.SetActiveProgressBar(false);
                // IsUpdateAvailable is cleared before Refresh, so the update indicator hides and
                // Play takes the default colour.
                _content.IsUpdateAvailable = false;
                _content.IsDownloading = false;
                Refresh();
                ShowPopupMessage(_content.GameName + " is sucessfully updated");
                _downloadButonUI.SetScale(1f);
                result?.Invoke(true);
            }, onError =>
            {
                _content.IsDownloading = false;
                _downloadButonUI.SetActiveProgressBar(false);
                ShowPopupMessage("Couldn't update " + _content.GameName);
                Refresh();
                Debug.LogError("Couldn't update " + _content.GameName + " " + onError);
                _downloadButonUI.SetScale(1f);
                result?.Invoke(false);
            });
        },
        () => result?.Invoke(false));
    }

    /// <summary>
    /// Only a downloaded game can be removed; otherwise caller gets false at once.
    /// </summary>
    public void RemoveGame(Action<bool> caller = null)
    {
        if (!_content.IsDownloaded)
        {
            ShowPopupMessage("The game is not downloaded");
            caller?.Invoke(false);
            return;
        }
        var message = "Are you sure you want to uninstall \n" + _content.GameName + "?";
        ShowConfirmationPopup(message, () =>
        {

            Singleton<AlLauncher>.Instance.UninstallGame(_content,
            (bool result) =>
            {

                // On success, a game that is no longer in the subscription is also passed to
                // DownloadController.RemoveSelectedGame; a selected one is not.
                if (result)
                {

                    if (!_content.IsSelected)
                    {
                        Singleton<DownloadController>.Instance.RemoveSelectedGame(_content);
                    }
                    // Only the colour baseline is reset here; the single game page is refreshed
                    // after either outcome.
                    InitializeButtons();
                    ShowPopupMessage(_content.GameName + " is sucessfully removed.");
                    caller?.Invoke(true);
                }
                else
                {
                    ShowPopupMessage(_content.GameName + " is not removed.");
                    caller?.Invoke(false);
                }
                _singleGamepage.RefreshUI();
            });
        });

    }
    public void RemoveBtn()
    {
        RemoveGame();
    }


    /// <summary>
    /// Baseline: Download in the default colour, Play and Delete greyed, and the update indicator
    /// hidden.
    /// </summary>
    private void InitializeButtons()
    {

        _downloadButonUI.SetColor(_defaultColor);
        _playBtnUI.SetColor(_disableColor);
        _playBtnUI.SetActiveUpdateIndicator(false);
        _deleteBtnUI.SetColor(_disableColor);

    }

    /// <summary>
    /// Example: a downloaded, selected game with an update pending first gets Play and Delete in
    /// the default colour and Download greyed. The second check then greys Play again and shows the
    /// update indicator. A game that is not downloaded keeps the baseline with the indicator off.
    /// </summary>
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
        _singleGamepage?.RefreshUI();
    }

    /// <summary>
    /// Polls every frame only while a download or update runs; DownloadPrecent is read from the
    /// shared Content.
    /// </summary>
    private void Update()
    {
        if (_content.IsDownloading)
        {

            _downloadButonUI.UpdateProgressbar(_content.DownloadPrecent);
        }
    }
    private void ShowConfirmationPopup(string message, Action onConfirm, Action onCancel = null)
    {
        Instantiate(_confirmationPopupPrefab).Show(message, onConfirm, onCancel);
    }
    /// <summary>
    /// The canvas is looked up by name on every call, and GameObject.Find returns only active
    /// objects. The text starts 350 units below the canvas origin.
    /// </summary>
    private void ShowPopupMessage(string message)
    {
        var fullscreencanvas = GameObject.Find("FullScreenCanvas").transform;
        Instantiate(_popupTextPrefab, fullscreencanvas).Show(message, -350);


    }


    /// <summary>
    /// Walks parent links until one has none, giving the hierarchy root; a transform with no parent
    /// returns itself.
    /// </summary>
    public Transform GetTopParent(Transform child)
    {
        Transform current = child;

        // Traverse up the hierarchy until reaching the top parent
        while (current.parent != null)
        {
            current = current.parent;
        }

        return current;
    }

    /// <summary>
    /// Unity clamps Image.fillAmount to 0..1, so 0.5 fills half the bar.
    /// </summary>
    public void UpdateProgress(float progress)
    {
        _progressbar.fillAmount = progress;
    }
    /// <summary>
    /// Hides the header's last active tab before opening the page with this item. The page's Play,
    /// Download and Delete buttons then act through this row, and ClosePage restores that tab.
    /// </summary>
    public void OpenSingleGamePage()
    {

        FindObjectOfType<HeaderPannel>().GetLastActiveTab().SetActive(false);
        _singleGamepage.Setup(_content, _exploreItem, this);

    }
    public bool IsDownloaded()
    {
        return _content.IsDownloaded;
    }
    public bool IsUpdateAvaiable()
    {
        return _content.IsUpdateAvailable;
    }

}
