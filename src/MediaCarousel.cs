using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MediaCarousel : MonoBehaviour
{
    [SerializeField] private Transform previewContainer; // Container for preview buttons
    [SerializeField] private PreviewButton previewButtonPrefab; // Prefab for preview buttons
    [SerializeField] private TextMeshProUGUI indexDisplay; // Display for current index


    [SerializeField] private ScrollRect previewScrollRect;

    [SerializeField] private VideoPlayerController videoPlayerController;

    [SerializeField] private List<PreviewButton> previewButtons = new List<PreviewButton>(); // List of preview buttons
    [SerializeField] private int currentIndex = 0; // Current carousel index

    [SerializeField] private Color selectedColor = Color.white;
    [SerializeField] private Color darkColor = new Color(0.5f, 0.5f, 0.5f, 1); // Dim color

    [SerializeField] private float _offset;

    [SerializeField] private DisplayContainer _displayContainer;

    #region Unity Methods

    private void OnEnable()
    {
        // Initialize index to the first element when enabled
        currentIndex = 0;

        // Update the carousel state if buttons are already set
        if (previewButtons.Count > 0)
        {
            UpdateCarousel();
        }
    }

    #endregion

    #region Public Methods
    /// <summary>
    /// Spawns a new preview button and initializes it with sprite and video data.
    /// </summary>
    public void SpawnPreviewButon(string imageUrl = null, string videoUrl = null, MediaCarouselExample mediaCarouselData = null)
    {
        // Instantiate and configure the preview button
        var previewButton = Instantiate(previewButtonPrefab, previewContainer);
        previewButtons.Add(previewButton);

        // The offset is (count - 4) * 125 plus 25, e.g. 6 buttons give 275 and 4 or fewer give 25.
        // SetMediaItems does not add the 25.
        _offset = CalculateOffsetValue(previewButtons.Count) + 25;

        var count = previewButtons.Count - 1;
        // The index is the position in the list at spawn time; OnPreviewSpawned renumbers the
        // buttons when one is removed.
        previewButton.Setup(count, this, videoUrl);
        previewButton.gameObject.name = count.ToString();

        RectTransform rectTransform = previewContainer.GetComponent<RectTransform>();

        rectTransform.anchoredPosition = new Vector2(500, rectTransform.anchoredPosition.y);

        UpdateCarousel();

        // With neither URL the button is kept with no sprite and no video.
        if (!string.IsNullOrEmpty(imageUrl))
        {
            Singleton<APIManager>.Instance.GetRequest(imageUrl, null, onsucess =>
            {
                OnPreviewSpawned(previewButton, ImageLoader.OnImageDownloadSuccess(onsucess));
            }, onError => OnPreviewSpawned(previewButton, null));
        }
        else if (!string.IsNullOrEmpty(videoUrl))
        {
            // A video-only preview requires mediaCarouselData to be non-null.
            StartCoroutine(mediaCarouselData.GetSpriteCoroutine(videoUrl, sprite =>
            {
                OnPreviewSpawned(previewButton, sprite, videoUrl);
            }));
        }

    }

    /// <summary>
    /// Handles post-spawn operations to update the preview button and carousel.
    /// </summary>
    private void OnPreviewSpawned(PreviewButton previewButton, Sprite sprite, string videoUrl = null)
    {
        // A null sprite means the preview failed to load. The button is removed and the rest are
        // renumbered so each index matches its list position, e.g. removing index 1 of 3 turns
        // index 2 into 1.
        if (sprite == null)
        {
            Debug.Log("Destroyed");
            previewButtons.Remove(previewButton);
            // The download may finish after OnDisable has destroyed the button, so Unity's null
            // check guards the destroy.
            if (previewButton != null)
                Destroy(previewButton.gameObject);
            for (int i = 0; i < previewButtons.Count; i++)
            {
                previewButtons[i].Setup(i, this, previewButtons[i].VideoUrl);
                previewButtons[i].gameObject.name = i.ToString();
            }
            UpdateCarousel();
            return;
        }

        // A late callback for a destroyed button is ignored.
        if (previewButton != null)
        {
            previewButton.SetImage(sprite);
            UpdateCarousel();
        }
    }

    /// <summary>
    /// Sets the carousel to display a new list of preview buttons.
    /// </summary>
    public void SetMediaItems(List<PreviewButton> items)
    {
        _offset = CalculateOffsetValue(items.Count);

        // The caller's list is kept, not copied, so ResetCarousel clears that same list.
        previewButtons = items;
        UpdateCarousel();
    }

    /// <summary>
    /// Advances to the next item in the carousel.
    /// </summary>
    public void NextItem()
    {
        if (previewButtons.Count == 0)
            return;
        // Wraps from the last item to the first, e.g. with 3 items 2 becomes 0.
        currentIndex = (currentIndex + 1) % previewButtons.Count;
        UpdateCarousel();
    }

    /// <summary>
    /// Moves to the previous item in the carousel.
    /// </summary>
    public void PreviousItem()
    {
        if (previewButtons.Count == 0)
            return;
        // Adding Count keeps the value non-negative before the modulo, e.g. with 3 items 0 becomes
        // 2.
        currentIndex = (currentIndex - 1 + previewButtons.Count) % previewButtons.Count;
        UpdateCarousel();
    }

    /// <summary>
    /// Selects an item at a specific index in the carousel.
    /// </summary>
    public void SelectItem(int index)
    {
        // The index is not checked here; UpdateCarousel clamps it.
        currentIndex = index;
        UpdateCarousel();
    }

    /// <summary>
    /// Updates the carousel's visuals and state to highlight the active item.
    /// </summary>
    private void UpdateCarousel()
    {
        if (previewButtons.Count == 0)
            return;

        // Clamping keeps the index valid after a failed preview shrinks the list.
        currentIndex = Mathf.Clamp(currentIndex, 0, previewButtons.Count - 1);

        var currentButton = previewButtons[currentIndex];

        // A video URL takes priority over a sprite; a button with neither leaves the display
        // unchanged.
        if (!string.IsNullOrEmpty(currentButton.VideoUrl))
        {
            videoPlayerController.SetUrl(currentButton.VideoUrl);
            _displayContainer.SetActiveImageUI(false);
            _displayContainer.SetActiveVideoUI(true);
        }
        else if (currentButton.Sprite != null)
        {
            _displayContainer.SetActiveImageUI(true);
            _displayContainer.SetActiveVideoUI(false);
            _displayContainer.SetSprite(currentButton.Sprite);
        }

        indexDisplay.text = $"{currentIndex + 1} of {previewButtons.Count}";
        UpdatePreviewHighlight();
        // The layout is rebuilt before the visibility check so the corners reflect the new button
        // scales.
        LayoutRebuilder.ForceRebuildLayoutImmediate(previewContainer.GetComponent<RectTransform>());
        EnsureButtonIsVisible();
    }

    /// <summary>
    /// Highlights the currently selected preview button and dims others.
    /// </summary>
    private void UpdatePreviewHighlight()
    {
        for (int i = 0; i < previewButtons.Count; i++)
        {
            RectTransform buttonRectTransform = previewButtons[i].transform.GetComponent<RectTransform>();

            if (i == currentIndex)
            {
                buttonRectTransform.localScale = Vector3.one * 1.1f; // Slightly larger
            }
            else
            {
                buttonRectTransform.localScale = Vector3.one * 0.9f; // Slightly smaller
            }
        }
    }




    /// <summary>
    /// Ensures the selected preview button is fully visible within the scroll viewport.
    /// </summary>
    private void EnsureButtonIsVisible()
    {
        if (previewButtons.Count == 0)
            return;

        RectTransform containerRect = previewContainer.GetComponent<RectTransform>();
        RectTransform buttonRect = previewButtons[currentIndex].GetComponent<RectTransform>();
        RectTransform viewportRect = previewScrollRect.viewport.GetComponent<RectTransform>();
        // The canvases are updated so the world corners read below are current.
        Canvas.ForceUpdateCanvases();

        Vector3[] buttonWorldCorners = new Vector3[4];
        buttonRect.GetWorldCorners(buttonWorldCorners);

        Vector3[] viewportWorldCorners = new Vector3[4];
        viewportRect.GetWorldCorners(viewportWorldCorners);

        // GetWorldCorners returns bottom-left, top-left, top-right, bottom-right, so indexes 0 and
        // 3 give the left and right edges.
        float buttonLeft = buttonWorldCorners[0].x;
        float buttonRight = buttonWorldCorners[3].x;
        float viewportLeft = viewportWorldCorners[0].x;
        float viewportRight = viewportWorldCorners[3].x;

        // Interpolate between _offset and -_offset based on currentIndex
        int lastIndex = previewButtons.Count - 1;
        // The position slides linearly from _offset to -_offset across the buttons. With offset
        // 275 and 6 buttons, index 0 gives 275, index 2 gives 55 and index 5 gives -275.
        float progress = lastIndex > 0 ? (float)currentIndex / lastIndex : 0f;
        float anchoredX = Mathf.Lerp(_offset, -_offset, progress);

        float leftOverflow = viewportLeft - buttonLeft;
        float rightOverflow = buttonRight - viewportRight;

        // Trigger scroll only if partially off-screen
        if (leftOverflow > 0 || rightOverflow > 0)
        {
            containerRect.anchoredPosition = new Vector2(anchoredX, containerRect.anchoredPosition.y);
        }
    }

    /// <summary>
    /// Resets the carousel to its initial state.
    /// </summary>
    private void ResetCarousel()
    {
        currentIndex = 0;
        previewButtons.Clear();
        _displayContainer.SetSprite(null);
        _displayContainer.SetActiveImageUI(false);
        _displayContainer.SetActiveVideoUI(false);
        indexDisplay.text = string.Empty;

        // Every child of the container is destroyed, not only the buttons in the list.
        foreach (Transform child in previewContainer)
        {
            Destroy(child.gameObject);
        }

        previewButtons.Clear();

        // Reset position
        RectTransform containerRect = previewContainer.GetComponent<RectTransform>();
        containerRect.anchoredPosition = Vector2.zero;
    }
    #endregion

    #region Private Methods

    private float CalculateOffsetValue(int count)
    {
        // Up to 4 buttons need no offset; each additional one adds 125.
        if (count <= 4)
            return 0f;
        else
            return (count - 4) * 125;
    }
    private void OnDisable()
    {
        // Disabling destroys all previews, so they must be spawned or set again after the next
        // enable.
        ResetCarousel();
    }
    #endregion
}
