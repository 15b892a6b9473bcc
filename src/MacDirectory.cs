using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Content = alter.learning.Content;

public class MacDirectory : IPlatformDirectory
{
    private PlatformDirectoryManager _platformDirectory;
    private void ProcessDirectory(string dirPath, Content content)
    {
        if (Directory.Exists(dirPath))
        {
            // Only an empty result removes the folder; a null result from a failed search keeps it
            // and treats the game as downloaded.
            if (SearchForExecutableFile(dirPath) == "")
            {
                // If no .app file is found, delete the directory
                Directory.Delete(dirPath, true);
                _platformDirectory.RemoveGameDownloadPath(content.gameNumber);
                content.IsDownloaded = false;
                return;
            }

            // The version is the text after the last underscore of the folder name, e.g.
            // "Game_1.4.2" gives "1.4.2"; a name without an underscore yields the whole name.
            content.DownloadedVersion = Path.GetFileName(dirPath).Split('_').Last();

            // This is a plain string comparison, so any difference in format counts as an update.
            content.IsUpdateAvailable = content.DownloadedVersion != content.LatestVersion;

            content.IsDownloaded = true;
            content.gameFolder = dirPath;
        }
        else
        {
            content.IsDownloaded = false;
        }


    }

    /// <summary>
    /// Searches the content's directory for its .app file.
    /// </summary>
    /// <param name="content"> The content to work on. </param>
    /// <returns> The path to the .app file, if any. Empty otherwise; null if the search fails. </returns>
    public string SearchForExecutableFile(Content content)
    {
        return SearchForExecutableFile(content.gameFolder);
    }

    /// <summary>
    /// Searches the folder for the .app file.
    /// </summary>
    /// <param name="folderPath"> The folder to search. </param>
    /// <returns> The path to the .app file, if any. Empty otherwise; null if the search fails. </returns>
    private string SearchForExecutableFile(string folderPath)
    {
        if (!Directory.Exists(folderPath))
        {
            return "";
        }
        // Check if the folderPath itself is an .app file
        if (folderPath.EndsWith(".app", StringComparison.OrdinalIgnoreCase))
        {
            return folderPath; // Return the .app file path directly if it's the .app file
        }

        try
        {
            // Look for .app directories anywhere inside the specified folder.
            // If an .app file is found, return its path; otherwise, return an empty string.
            return Directory.GetDirectories(folderPath, "*.app", SearchOption.AllDirectories).FirstOrDefault() ?? "";
        }
        catch
        {
            return null;
        }
    }

    public void FeedGameDirectoryInfo(List<Content> contents, GameDownloadPathList gameDownloadPaths,
        PlatformDirectoryManager platformDirectoryManager)
    {

        // ProcessDirectory needs this to drop stale download paths.
        _platformDirectory = platformDirectoryManager;

        // Convert JSON object to a list of pairs (key, value)
        var downloadPathsList = gameDownloadPaths.Paths
            .Select(p => new Pair<string, string>(p.GameNumber, p.DownloadPath))
            .ToList();

        foreach (var content in contents)
        {
            // The latest version is set for every content, including those not downloaded.
            content.LatestVersion = platformDirectoryManager.ExtractVersionFromURl(content.MACDownloadUrl);

            // Only the first recorded path for a game number is used; later duplicates are
            // ignored.
            var pair = downloadPathsList.FirstOrDefault(p => p.GameNumber == content.gameNumber);

            if (pair != null)
            {
                string downloadPath = pair.Path;

                if (Directory.Exists(downloadPath))
                {
                    ProcessDirectory(downloadPath, content);
                }
                else
                {
                    // The recorded folder no longer exists, so the stale path entry is removed.
                    content.IsDownloaded = false;
                    platformDirectoryManager.RemoveGameDownloadPath(content.gameNumber);
                }
            }
            else
            {
                content.IsDownloaded = false;
            }
        }
    }



}
