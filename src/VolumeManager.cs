using UnityEngine;

/// <summary>
/// Keeps one saved global volume in PlayerPrefs and applies it to AudioListener.
/// </summary>
public class VolumeManager : MonoBehaviour
{
    private const string VolumeKey = "Volume";
    /// <summary>
    /// Starts at 0 and loads 0 when nothing is saved, so a first run starts muted.
    /// </summary>
    public static float Volume { get; private set; } = 0f;
    private static float previousVolume = 1f; // Default to 1 if no previous value

    public static bool IsMuted => Volume == 0f;

    public static event System.Action<float> OnVolumeChanged;

    private void Awake()
    {
        Volume = PlayerPrefs.GetFloat(VolumeKey, 0f); // Load saved volume
        // Keeps a non-zero value so unmuting from a saved 0 restores full volume.
        previousVolume = Volume > 0f ? Volume : 1f;   // Initialize previous volume
        SetVolume(Volume);
    }

    /// <summary>
    /// Sets the volume and applies it to all relevant components.
    /// </summary>
    public static void SetVolume(float value)
    {
        // Store the volume only if it's non-zero
        if (value > 0f)
        {
            previousVolume = value;
        }

        Volume = Mathf.Clamp01(value);
        AudioListener.volume = Volume;
        PlayerPrefs.SetFloat(VolumeKey, Volume);
        // Saves on every call, including every slider step.
        PlayerPrefs.Save();
        OnVolumeChanged?.Invoke(Volume);
    }

    /// <summary>
    /// Toggles mute and restores the previous volume.
    /// </summary>
    public static void ToggleMute()
    {
        if (IsMuted)
        {
            SetVolume(previousVolume);
        }
        else
        {
            SetVolume(0f);
        }
    }
}
