using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Controls the colour and scale of the download button and its progress bar.
/// </summary>
public class DownloadButonUI : MonoBehaviour
{
    [SerializeField] Image _downloadBtn;
    [SerializeField] GameObject _progressBar;
    [SerializeField] Image _progressFill;

    public void SetColor(Color color)
    {
        _downloadBtn.color = color;
    }

    public void SetActiveProgressBar(bool active)
    {
        _progressBar.SetActive(active);
    }

    public void SetScale(float scale)
    {
        transform.localScale = Vector3.one * scale;
    }

    /// <summary>
    /// progress is the share downloaded, from 0 to 1.
    /// </summary>
    public void UpdateProgressbar(float progress)
    {
        _progressFill.fillAmount = progress;
    }
}
