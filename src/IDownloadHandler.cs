/*
 * Declares downloading or updating a content item, reporting a result or an error through string
 * callbacks.
 */
using System;
using alter.learning;

public interface IDownloadHandler{
    void DownloadGame(Content content, Action<string> onComplete,Action<string> onError);
    void UpdateGame(Content content,Action<string> onComplete,Action<string> onError);
}
