/*
 * Declares a callback that receives the new Theme when the theme changes.
 */
using alter.learning;

public interface IThemeObserver
{
    void OnThemeChanged(Theme theme);
}
