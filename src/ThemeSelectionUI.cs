/*
 * Binds a dropdown to ThemeManager. It shows the stored choice on Start and turns each later
 * selection into a SetTheme call, with options ordered 0 System, 1 Dark, 2 Light.
 */
using TMPro;
using UnityEngine;

public class ThemeSelectionUI : MonoBehaviour
{
    [SerializeField] private TMP_Dropdown _themeDropdown;

    private void Start()
    {
        // Assigned before AddListener, so showing the saved choice does not call SetTheme and
        // re-save it.
        _themeDropdown.value = ThemeManager.Instance.GetActiveThemeIndex();
        _themeDropdown.onValueChanged.AddListener(OnThemeChanged);
    }

    private void OnThemeChanged(int value)
    {
        switch (value)
        {
            case 0: // System Default
                // Passing true makes SetTheme store System and follow the OS, so the null theme is
                // never used.
                ThemeManager.Instance.SetTheme(null, true);
                break;
            case 1: // Dark Theme
                ThemeManager.Instance.SetTheme(ThemeManager.Instance.darkTheme);
                break;
            case 2: // Light Theme
                ThemeManager.Instance.SetTheme(ThemeManager.Instance.lightTheme);
                break;
        }
    }

    private void OnDestroy()
    {
        if (_themeDropdown != null)
        {
            _themeDropdown.onValueChanged.RemoveListener(OnThemeChanged);
        }
    }
}
