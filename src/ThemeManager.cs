/*
 * Chooses the active theme, stores the choice in PlayerPrefs, and pushes it to registered
 * observers and to the main camera's background. On Start it restores the saved choice, and with
 * nothing saved it follows the OS dark-mode setting. The stored string (System, Light or Dark)
 * drives GetActiveThemeIndex, while _activeTheme holds the Theme object actually applied.
 */
using System.Collections.Generic;
using UnityEngine;

public class ThemeManager : Singleton<ThemeManager>
{
    private const string ThemeKey = "SelectedTheme";
    private List<IThemeObserver> observers = new List<IThemeObserver>();
    private Theme _activeTheme;

    public Theme lightTheme; // Light theme ScriptableObject
    public Theme darkTheme;  // Dark theme ScriptableObject

    private void Start()
    {
        // Apply the saved theme or system default
        string savedTheme = PlayerPrefs.GetString(ThemeKey, "System");
        // A saved string that matches no case applies no theme at startup, so observers get no
        // colors until SetTheme is called.
        switch (savedTheme)
        {
            case "Light":
                SetTheme(lightTheme);
                break;
            case "Dark":
                SetTheme(darkTheme);
                break;
            case "System":
                ApplySystemDefaultTheme();
                break;
        }
    }

    public void Register(IThemeObserver observer)
    {
        observers.Add(observer);
        if (_activeTheme != null)
        {
            observer.OnThemeChanged(_activeTheme); // Ensure new observers get the current theme
        }
    }

    public void Unregister(IThemeObserver observer)
    {
        observers.Remove(observer);
    }

    public void SetTheme(Theme theme, bool isSystemDefault = false)
    {
        if (isSystemDefault)
        {
            PlayerPrefs.SetString(ThemeKey, "System");
            PlayerPrefs.Save();
            // The theme argument is ignored on this path; the OS setting picks lightTheme or
            // darkTheme.
            ApplySystemDefaultTheme(); // Automatically applies system theme
            return;
        }

        if (theme != null)
        {
            // Any theme other than lightTheme is saved as Dark, so a third Theme asset would be
            // restored as darkTheme on the next start.
            PlayerPrefs.SetString(ThemeKey, theme == lightTheme ? "Light" : "Dark");
            PlayerPrefs.Save();
            // SetCameraColor reads theme.colorPalette directly, so a theme passed here needs a
            // palette and a main camera must exist.
            SetCameraColor(theme);
            _activeTheme = theme;
            Notify();
        }
    }

    public int GetActiveThemeIndex()
    {
        string theme = PlayerPrefs.GetString(ThemeKey, "System");
        // Indices match the dropdown order in ThemeSelectionUI: 0 System, 1 Dark, 2 Light. -1
        // means the stored value is unknown.
        if (theme == "System") return 0; // System Default
        if (theme == "Dark") return 1;  // Dark Theme
        if (theme == "Light") return 2; // Light Theme

        return -1;
    }

    public Theme GetActiveTheme()
    {
        return _activeTheme;
    }

    public bool IsDarkThemeActive()
    {
        bool isdark = false;
        int i = GetActiveThemeIndex();
        if (i == 0)
        {
            // In System mode this runs the OS query again on every call instead of reading
            // _activeTheme.
            isdark = SystemAppearance.IsDarkMode();
        }
        else if (i == 1)
        {
            isdark = true;
        }
        else
        {
            isdark = false;
        }
        return isdark;
    }

    private void ApplySystemDefaultTheme()
    {
        Theme defaultTheme = DetectSystemTheme();
        if (defaultTheme != null)
        {
            SetCameraColor(defaultTheme);
            _activeTheme = defaultTheme;
            Notify();
        }
    }

    private void SetCameraColor(Theme theme)
    {
        Camera.main.backgroundColor = theme.colorPalette.backgroundColor;
    }

    private Theme DetectSystemTheme()
    {
        return SystemAppearance.IsDarkMode() ? darkTheme : lightTheme;
    }

    private void Notify()
    {
        // Observers must not register or unregister from inside OnThemeChanged, because changing
        // the list during this foreach throws.
        foreach (var observer in observers)
        {
            observer.OnThemeChanged(_activeTheme);
        }
    }
}
