/*
 * Plays a video from a URL into a RawImage, with a play/pause button, a seekable progress slider
 * and a loading indicator. SetUrl assigns the source and starts preparation. When the VideoPlayer
 * reports it is prepared, playback starts from savedTime and the slider range becomes the clip
 * length. Each frame, Update moves the slider with playback unless the user is dragging or a seek
 * is pending, and CheckBuffering shows the loading image when playback time stalls. Disabling
 * pauses and remembers the slider position; re-enabling resumes or re-prepares.
 */
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class VideoPlayerController : MonoBehaviour
{
    public VideoPlayer videoPlayer;
    public RawImage videoDisplay;
    public Slider progressSlider;
    public Button playPauseButton;
    public Sprite playSprite;
    public Sprite pauseSprite;
    public Image loadingImage;
    public RenderTexture renderTexture;

    private bool isPlaying = false;
    private bool isPrepared = false;
    /// <summary>
    /// Set on pointer down or drag start on the slider. While true, Update stops writing the slider
    /// and slider changes seek the player directly.
    /// </summary>
    private bool isDragging = false;
    /// <summary>
    /// Set when the user releases the slider and cleared in OnSeekCompleted, so Update does not
    /// pull the slider back to the pre-seek time.
    /// </summary>
    private bool isSeeking = false;

    /// <summary>
    /// Smallest advance of video time, in seconds, expected between buffering checks; less than
    /// this counts as a stall.
    /// </summary>
    private double _bufferingThreshold = 0.05f;

    public string url;
    private double lastTimePlayed = 0;
    /// <summary>
    /// Slider position captured in OnDisable and applied when preparation completes; reset to 0
    /// when SetUrl receives a different URL.
    /// </summary>
    private float savedTime = 0f;

    private string _lastUrl;
    private float _lastCheckedTime;
    private double _lastVideoTime;


    void Start()
    {

        playPauseButton.onClick.AddListener(TogglePlayPause);
        videoPlayer.prepareCompleted += OnVideoPrepared;
        videoPlayer.errorReceived += OnVideoErrorReceived;
        videoPlayer.seekCompleted += OnSeekCompleted;

        // Each call adds a new EventTrigger component, so this must run only once per slider.
        AddEventTriggers();

        progressSlider.onValueChanged.AddListener(OnSliderValueChanged);
        // Shown from the start, and hidden only by completed preparation, an error, a completed
        // seek, reaching the end, or the buffering check seeing progress.
        loadingImage.gameObject.SetActive(true);
    }

    private void AddEventTriggers()
    {
        // Pointer Down - Pause when drag starts
        EventTrigger trigger = progressSlider.gameObject.AddComponent<EventTrigger>();
        EventTrigger.Entry pointerDownEntry = new EventTrigger.Entry();
        pointerDownEntry.eventID = EventTriggerType.PointerDown;
        pointerDownEntry.callback.AddListener((eventData) => { OnPointerDown(); });
        trigger.triggers.Add(pointerDownEntry);

        // Begin Drag - To indicate drag start
        EventTrigger.Entry beginDragEntry = new EventTrigger.Entry();
        beginDragEntry.eventID = EventTriggerType.BeginDrag;
        beginDragEntry.callback.AddListener((eventData) => { OnBeginDrag(); });
        trigger.triggers.Add(beginDragEntry);

        // End Drag - To indicate drag end
        EventTrigger.Entry endDragEntry = new EventTrigger.Entry();
        endDragEntry.eventID = EventTriggerType.EndDrag;
        endDragEntry.callback.AddListener((eventData) => { OnEndDrag(); });
        trigger.triggers.Add(endDragEntry);

        // Pointer Up - Play when drag ends
        EventTrigger.Entry pointerUpEntry = new EventTrigger.Entry();
        pointerUpEntry.eventID = EventTriggerType.PointerUp;
        pointerUpEntry.callback.AddListener((eventData) => { OnPointerUp(); });
        trigger.triggers.Add(pointerUpEntry);
    }

    public void SetUrl(string url)
    {
        this.url = url; // Set the URL field
        videoPlayer.url = url;
        // Keeping the same URL keeps savedTime, so re-preparation resumes where it stopped; a new
        // URL starts from 0.
        if (_lastUrl != url) // need to reset this value
        {
            _lastUrl = url;
            savedTime = 0f;
            progressSlider.value = 0;
        }
        PrepareVideo();
    }

    private void PrepareVideo()
    {
        if (!string.IsNullOrEmpty(url))
        {
            loadingImage.gameObject.SetActive(true);
            videoPlayer.Prepare();
        }
    }

    private void OnVideoPrepared(VideoPlayer source)
    {
        isPrepared = true;
        isPlaying = true;
        // Slider units are seconds, so its value can be written straight to videoPlayer.time
        // during seeks.
        progressSlider.maxValue = (float)videoPlayer.length;


        SetRenderTexture();
        videoPlayer.time = savedTime;

        // isPlaying was just set to true, so this branch always runs and a prepared video starts
        // at once.
        if (isPlaying)
        {
            videoPlayer.Play();
        }
        UpdatePlayPauseButton();
        loadingImage.gameObject.SetActive(false);
    }

    private void OnVideoErrorReceived(VideoPlayer source, string message)
    {
        Debug.LogError("Video Player Error: " + message);
        loadingImage.gameObject.SetActive(false);
    }

    private void Update()
    {
        if (isPrepared && !isDragging && !isSeeking)
        {
            if (videoPlayer.isPlaying && videoPlayer.time > 0)
            {
                progressSlider.value = (float)videoPlayer.time;
            }
        }

        CheckBuffering();
    }

    private void CheckBuffering()
    {
        // At the last frame (frame >= frameCount - 1) playback time stops moving, so the stall
        // check is skipped to keep the loading image hidden at the end.
        if (videoPlayer.isPrepared && videoPlayer.frame >= (long)(videoPlayer.frameCount - 1))
        {
            // Video has played till the end, stop buffering.
            loadingImage.gameObject.SetActive(false);
            return; // Exit early, no need for further processing.
        }

        // Explicit time-based polling for buffering detection
        if (Time.time - _lastCheckedTime > 0.2f && isPlaying && !isDragging)
        {
            _lastCheckedTime = Time.time;

            if (videoPlayer.time - _lastVideoTime < _bufferingThreshold)
            {
                loadingImage.gameObject.SetActive(true);
            }
            else
            {
                loadingImage.gameObject.SetActive(false);
            }
            // Recorded on each check so the next one measures progress over only the latest
            // interval.
            _lastVideoTime = videoPlayer.time;
        }
    }

    private void TogglePlayPause()
    {
        if (isPrepared)
        {
            if (isPlaying)
            {
                videoPlayer.Pause();
                isPlaying = false;
            }
            else
            {
                videoPlayer.Play();
                isPlaying = true;
            }
            UpdatePlayPauseButton();
        }
    }

    private void UpdatePlayPauseButton()
    {
        playPauseButton.image.sprite = isPlaying ? pauseSprite : playSprite;
    }

    void OnPointerDown()
    {
        isDragging = true;
        videoPlayer.Pause(); // Pause video network resource manipulation.
    }

    void OnBeginDrag()
    {
        isDragging = true;
    }

    void OnEndDrag()
    {
        isDragging = false;
        isSeeking = true;
        loadingImage.gameObject.SetActive(true);
        // isSeeking stays true until seekCompleted fires, which keeps Update from overwriting the
        // slider meanwhile.
        videoPlayer.time = progressSlider.value;
    }

    private void OnPointerUp()
    {
        isDragging = false;
        isSeeking = true; // You're starting a seek operation
        loadingImage.gameObject.SetActive(true);
        // Resumes only if the user had not paused, because OnPointerDown paused the player without
        // changing isPlaying.
        if (isPlaying)
        {
            videoPlayer.Play(); // Resume video network resource manipulation.
        }

        // Seek to the new position.
        videoPlayer.time = progressSlider.value;
    }

    private void OnSeekCompleted(VideoPlayer vp)
    {
        isSeeking = false; // Seek operation has completed
        loadingImage.gameObject.SetActive(false);

    }

    private void OnSliderValueChanged(float value)
    {
        if (isPrepared && isDragging)
        {
            // While dragging, each slider change seeks the player, so the shown frame follows the
            // handle.
            videoPlayer.time = value;
        }
    }

    private void SetRenderTexture()
    {


        // savedTime above 0 means the component was disabled after playing; in that case the
        // assigned renderTexture is shown instead of the player's own texture.
        if (savedTime <= 0)
        {
            videoDisplay.texture = videoPlayer.texture;
        }
        else
        {
            videoDisplay.texture = renderTexture;
        }
    }



    void OnEnable()
    {
        if (videoPlayer != null)
        {
            VolumeManager.OnVolumeChanged += UpdateVolume;
            UpdateVolume(VolumeManager.Volume);

            SetRenderTexture();

            // Resumes a video that was playing when disabled. If the player is not prepared,
            // preparation starts again, which PrepareVideo does only when url is set.
            if (isPrepared && isPlaying)
            {
                videoPlayer.Play();
            }
            else if (!videoPlayer.isPrepared)
            {
                PrepareVideo();
            }
        }
    }

    /// <summary>
    /// Applies VolumeManager's value to audio track 0 of the player's direct audio output.
    /// </summary>
    private void UpdateVolume(float value)
    {
        // Set the volume for the second AudioSource
        videoPlayer.SetDirectAudioVolume(0, value);
    }


    void OnDisable()
    {
        videoPlayer.Pause();
        // The slider position, not videoPlayer.time, is saved, and it is applied to the player
        // when the next preparation completes.
        savedTime = progressSlider.value;
        VolumeManager.OnVolumeChanged -= UpdateVolume;
    }
}
