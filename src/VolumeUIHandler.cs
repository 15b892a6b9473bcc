/*
 * Keeps a volume slider and a mute button in sync with VolumeManager in both directions while
 * enabled. User input calls SetVolume or ToggleMute, and each OnVolumeChanged event writes the new
 * value back into the slider and the mute icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class VolumeUIHandler : MonoBehaviour
{
    [SerializeField] private Slider volumeSlider;
    [SerializeField] private Button muteButton;
    [SerializeField] private Sprite muteSprite;
    [SerializeField] private Sprite unmuteSprite;
    [SerializeField] private Image buttonIcon;

    private void OnEnable()
    {
        // Set before the listener is added below, so showing the current volume does not call
        // SetVolume.
        volumeSlider.value = VolumeManager.Volume;
        UpdateMuteIcon();
        VolumeManager.OnVolumeChanged += UpdateUI;

        volumeSlider.onValueChanged.AddListener(OnSliderValueChanged);
        muteButton.onClick.AddListener(OnMuteButtonClicked);
    }

    private void OnDisable()
    {
        VolumeManager.OnVolumeChanged -= UpdateUI;

        volumeSlider.onValueChanged.RemoveListener(OnSliderValueChanged);
        muteButton.onClick.RemoveListener(OnMuteButtonClicked);
    }

    private void OnSliderValueChanged(float value)
    {
        VolumeManager.SetVolume(value);
    }

    private void OnMuteButtonClicked()
    {
        VolumeManager.ToggleMute();
    }

    private void UpdateUI(float newVolume)
    {
        // Assigning value raises onValueChanged, so SetVolume runs again with the same value and
        // re-saves it. Slider does not raise the event when the value is unchanged, which ends the
        // cycle.
        volumeSlider.value = newVolume;
        UpdateMuteIcon();
    }

    private void UpdateMuteIcon()
    {
        if (buttonIcon != null)
        {
            buttonIcon.sprite = VolumeManager.IsMuted ? muteSprite : unmuteSprite;
        }
    }
}
