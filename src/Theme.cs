/*
 * Pairs a display name with the color palette that ThemeManager applies.
 */
using UnityEngine;

public class Theme : ScriptableObject
{
    public ColorPalette colorPalette;
    public string ThemeName;
}
