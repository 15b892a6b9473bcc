/*
 * Recolors the Image and/or TextMeshPro text on its own GameObject from the active theme's
 * palette, taking the palette color selected by colorType. It registers with ThemeManager in
 * Start. ThemeManager then pushes the current theme at once if one is set, and again on each theme
 * change. It unregisters when destroyed.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[DisallowMultipleComponent]
public class ThemableUI : MonoBehaviour, IThemeObserver
{
    public ColorType colorType;
    private Image imageElement;
    private TextMeshProUGUI textElement;

    private Theme _theme;

    public enum ColorType
    {
        Primary,
        Secondary,
        PrimaryText,
        SecondaryText,
        Background,
        SurfaceBackground,
        Border,
        InputField,
        Highlight,
    }

    private void Awake()
    {
        // Either component may be missing, in which case that lookup gives null and OnThemeChanged
        // skips it. This runs in Awake so both lookups are done before Start registers and the
        // first callback can arrive.
        imageElement = GetComponent<Image>();
        textElement = GetComponent<TextMeshProUGUI>();
    }

    private void Start()
    {
        ThemeManager.Instance.Register(this);
    }

    private void OnDestroy()
    {
        // Skips unregistering when no ThemeManager instance is available at destruction time.
        if (ThemeManager.Instance != null)
        {
            ThemeManager.Instance.Unregister(this);
        }
    }

    private Color GetColorFromPalette(ColorPalette palette)
    {
        switch (colorType)
        {
            case ColorType.Primary:
                return palette.primaryColor;
            case ColorType.Secondary:
                return palette.secondaryColor;
            case ColorType.PrimaryText:
                return palette.primaryTextColor;
            case ColorType.SecondaryText:
                return palette.secondaryTextColor;
            case ColorType.Background:
                return palette.backgroundColor;
            case ColorType.SurfaceBackground:
                return palette.SurfaceColor;
            case ColorType.Border:
                return palette.borderColor;
            case ColorType.InputField:
                return palette.InputField;
            case ColorType.Highlight:
                return palette.HighlightColor;
            // Reached only for a value outside the enum, such as an integer cast to ColorType.
            default:
                return Color.white;
        }
    }

    public void OnThemeChanged(Theme theme)
    {
        if (theme == null || theme.colorPalette == null)
        {
            return;
        }

        // Stored only after the null checks, so RefreshColor reapplies the last valid theme.
        // Before any theme has arrived, _theme is null and RefreshColor does nothing.
        _theme = theme;
        Color colorToApply = GetColorFromPalette(theme.colorPalette);

        if (imageElement != null)
        {
            imageElement.color = colorToApply;
        }

        if (textElement != null)
        {
            textElement.color = colorToApply;
        }
    }

    public void RefreshColor()
    {
        OnThemeChanged(_theme);
    }

    public void Unregister()
    {
        ThemeManager.Instance.Unregister(this);
    }
}
