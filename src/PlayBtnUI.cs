/*
 * Colours the Play button image and shows or hides its update indicator; Refresh sets both in one
 * call.
 */
using UnityEngine;
using UnityEngine.UI;
public class PlayBtnUI : MonoBehaviour
{

    [SerializeField] Image _playBtn;
    [SerializeField] GameObject _updateIndicator;
    public void SetColor(Color color)
    {
        _playBtn.color = color;
    }

    public void SetActiveUpdateIndicator(bool active)
    {
        _updateIndicator.SetActive(active);
    }

    public void Refresh(Color color, bool isUpdateAvaiable)
    {
        SetColor(color);
        SetActiveUpdateIndicator(isUpdateAvaiable);
    }
}
