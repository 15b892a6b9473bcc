using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using alter.learning;
using UnityEngine;

/// <summary>
/// Installs a game's zip for macOS: its .app goes into a folder named after the zip in the download
/// folder, and that folder is recorded.
/// </summary>
public class MacInstaller : IInstaller
{
    public void InstallGame(string zipPath, Action<bool> result, Content content = null)
    {
        var manager = Singleton<PlatformDirectoryManager>.Instance;
        string tempFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        string appPath = ExtractApp(zipPath, tempFolder);
        if (appPath == null)
        {
            RemoveDownload(zipPath, tempFolder);
            result(false);
            return;
        }

        string gameFolder = Path.Combine(manager.GetDefaultDownloadFolderPath(), Path.GetFileNameWithoutExtension(zipPath));
        new MacFileManager().ReplaceAppMac(appPath, gameFolder, (replaced) =>
        {
            RemoveDownload(zipPath, tempFolder);
            if (replaced && content != null)
            {
                manager.AddOrUpdateGameDownloadPath(content.gameNumber, gameFolder);
                content.gameFolder = gameFolder;
                content.DownloadedVersion = manager.ExtractVersionFromURl(zipPath);
                content.LatestVersion = content.DownloadedVersion;
            }
            result(replaced);
        });
    }

    /// <summary>
    /// Unzips into tempFolder; the path of the first .app in it, or null for a bad zip or one
    /// without an .app.
    /// </summary>
    public static string ExtractApp(string zipPath, string tempFolder)
    {
        try
        {
            ZipFile.ExtractToDirectory(zipPath, tempFolder);
            return Directory.GetDirectories(tempFolder, "*.app", SearchOption.AllDirectories).FirstOrDefault();
        }
        catch (Exception e)
        {
            Debug.LogError("Couldn't unzip " + zipPath + ": " + e.Message);
            return null;
        }
    }

    public static void RemoveDownload(string zipPath, string tempFolder)
    {
        File.Delete(zipPath);
        if (Directory.Exists(tempFolder))
        {
            Directory.Delete(tempFolder, true);
        }
    }
}
