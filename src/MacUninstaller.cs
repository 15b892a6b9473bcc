/*
 * Deletes the game folder with all it holds when it exists, removes the game's recorded path
 * through the PlatformDirectoryManager singleton and clears both flags, then reports true.
 */
using System;
using System.IO;
using alter.learning;
using UnityEngine;

/// <summary>
/// Removes an installed game's folder and its record.
/// </summary>
public class MacUninstaller : IUninstaller
{
    public void UninstallGame(Content content, Action<bool> result)
    {
        try
        {
            if (Directory.Exists(content.gameFolder))
            {
                Directory.Delete(content.gameFolder, true);
            }
            Singleton<PlatformDirectoryManager>.Instance.RemoveGameDownloadPath(content.gameNumber);
            content.IsDownloaded = false;
            content.IsUpdateAvailable = false;
        }
        catch (Exception e)
        {
            Debug.LogError("Couldn't uninstall " + content.GameName + ": " + e.Message);
            // An exception part-way leaves the earlier steps done, so the folder may already be
            // gone while its record and flags stay unchanged.
            result(false);
            return;
        }
        result(true);
    }
}
