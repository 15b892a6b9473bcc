using System.IO;
using alter.learning;
using UnityEngine;

/// <summary>
/// The launcher's own update: when the catalogue's launcher version differs from this one, asks,
/// then puts the new .app in place of the running one and quits.
/// </summary>
public class LauncherAutoUpdater : Singleton<LauncherAutoUpdater>, IPersistentSingleton
{
    public void SetUp(ContentMetadata metadata)
    {
        var manager = Singleton<PlatformDirectoryManager>.Instance;
        if (metadata.Launcher == null || manager.ExtractVersionFromURl(metadata.Launcher.MACDownloadUrl) == Application.version)
        {
            return;
        }
        manager.ShowConfirmationPopup("A new version of the launcher is available.", "Do you want to update now?",
            () => UpdateLauncher(metadata.Launcher.MACDownloadUrl), null);
    }

    private void UpdateLauncher(string url)
    {
        new MacDownloadHandler(null).Download(url, null, (zipPath) =>
        {
            string tempFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string newApp = MacInstaller.ExtractApp(zipPath, tempFolder);
            // As on macOS, dataPath is the Contents folder of the running .app.
            string runningApp = Path.GetDirectoryName(Application.dataPath);
            if (newApp == null)
            {
                MacInstaller.RemoveDownload(zipPath, tempFolder);
                return;
            }
            new MacFileManager().ReplaceAppMac(newApp, Path.GetDirectoryName(runningApp), (replaced) =>
            {
                MacInstaller.RemoveDownload(zipPath, tempFolder);
                if (replaced)
                {
                    Application.Quit();
                }
            });
        }, (error) => Debug.LogError("Couldn't download the launcher: " + error));
    }
}
