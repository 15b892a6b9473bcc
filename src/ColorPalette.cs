/*
 * Holds one theme's set of named colors as an asset. ThemableUI picks one color per element from
 * it, and ThemeManager uses backgroundColor for the camera.
 */
using UnityEngine;

public class ColorPalette : ScriptableObject
{
    public Color primaryColor;
    public Color secondaryColor;
    public Color activeColor;
    public Color disableColor;
    public Color primaryTextColor;
    public Color secondaryTextColor;
    public Color backgroundColor;
    public Color SurfaceColor;
    public Color HighlightColor;
    public Color InputField;
    public Color borderColor;
}
