/*
 * Declares a web view contract: load a URL, resize to a RectTransform, dispose.
 */
using UnityEngine;

public interface IALWebView
{
    public void LoadURL(string url);

    public void Resize(RectTransform rectTransform, float Quality);

    public void Dispose();
}
