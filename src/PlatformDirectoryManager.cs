/*
 * Stores, per game number, the folder a game was downloaded to. The list lives in a JSON file
 * under Application.persistentDataPath, is loaded on Awake and is rewritten after each add, update
 * or removal. Executable lookup and directory scanning go to an IPlatformDirectory created in
 * Awake, so those calls need Awake to have run. The class also parses a version suffix from a
 * download URL and shows a two-line confirmation popup.
 */
using alter.learning;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;


public class PlatformDirectoryManager : Singleton<PlatformDirectoryManager>
{
    private string _rootPath;
    private string _gameDownloadPathsFilePath;
    [SerializeField] GameDownloadPathList gameDownloadPaths;

    private IPlatformDirectory platformDirectory;

    [SerializeField] private ConfirmationPopup _confirmationPopupPrefab;

    protected override void Awake()
    {
        base.Awake();

        _rootPath = Application.persistentDataPath;
        _gameDownloadPathsFilePath = Path.Combine(_rootPath, "gameDownloadPaths.json");
        // Every branch of the loader assigns gameDownloadPaths, so any list set in the Inspector
        // is replaced here.
        LoadGameDownloadPaths();
        platformDirectory = new MacDirectory();


    }

    public void FeedGameDirectoryInfo(List<Content> contents)
    {
        platformDirectory.FeedGameDirectoryInfo(contents, gameDownloadPaths, this);
    }
    private void LoadGameDownloadPaths()
    {
        if (File.Exists(_gameDownloadPathsFilePath))
        {
            string json = File.ReadAllText(_gameDownloadPathsFilePath);
            // A file holding only "null", or malformed JSON, gives null, so it is replaced with an
            // empty list.
            try
            {
                gameDownloadPaths = JsonConvert.DeserializeObject<GameDownloadPathList>(json);
            }
            catch (JsonException ex)
            {
                Debug.LogError("Failed to read the saved paths. Error: " + ex.Message);
                gameDownloadPaths = null;
            }
            if (gameDownloadPaths == null)
            {
                gameDownloadPaths = new GameDownloadPathList();

            }
        }
        else
        {
            Debug.Log("Path is not there");
            gameDownloadPaths = new GameDownloadPathList();
        }
    }

    private void SaveGameDownloadPaths()
    {
        // The whole list is written each time, replacing the previous file.
        string json = JsonConvert.SerializeObject(gameDownloadPaths);
        File.WriteAllText(_gameDownloadPathsFilePath, json);
    }



    /// <summary>
    /// Matches on GameNumber. The first match is updated in place; otherwise a new entry is
    /// appended. The file is saved either way.
    /// </summary>
    public void AddOrUpdateGameDownloadPath(string gameNumber, string downloadPath)
    {
        var existingPath = gameDownloadPaths.Paths.FirstOrDefault(p => p.GameNumber == gameNumber);
        if (existingPath == null)
        {
            gameDownloadPaths.Paths.Add(new GameDownloadPath { GameNumber = gameNumber, DownloadPath = downloadPath });
        }
        else
        {
            existingPath.DownloadPath = downloadPath;
        }
        SaveGameDownloadPaths();
    }

    public void RemoveGameDownloadPath(string gameNumber)
    {
        Debug.Log("Game name is :" + gameNumber);
        // Only the first entry with that number is removed, and the file is rewritten only when an
        // entry was removed.
        var pathToRemove = gameDownloadPaths.Paths.FirstOrDefault(p => p.GameNumber == gameNumber);
        if (pathToRemove != null)
        {
            Debug.Log(" " + gameNumber + " removed from the download path");
            gameDownloadPaths.Paths.Remove(pathToRemove);
            SaveGameDownloadPaths();
        }
    }

    public void SetDefaultDownloadFolderPath(string path)
    {
        SaveGameDownloadPaths();
    }

    /// <summary>
    /// This is the same folder that holds the JSON file.
    /// </summary>
    public string GetDefaultDownloadFolderPath()
    {
        return _rootPath;
    }
    public string SearchForExecutableFile(Content content)
    {
        return platformDirectory.SearchForExecutableFile(content);
    }

    /// <summary>
    /// Example: "game_1.2.3.zip" becomes "game_1.2.3" and then "1.2.3". A name without an
    /// underscore, or one ending in an underscore, gives an empty string. Only the last dot's
    /// suffix is dropped, so "game_1.2.3" with no extension yields "1.2".
    /// </summary>
    public string ExtractVersionFromURl(string downloadUrl)
    {
        downloadUrl = Path.GetFileNameWithoutExtension(downloadUrl);
        int lastUnderscoreIndex = downloadUrl.LastIndexOf('_');
        if (lastUnderscoreIndex != -1 && lastUnderscoreIndex < downloadUrl.Length - 1)
        {
            return downloadUrl.Substring(lastUnderscoreIndex + 1);
        }

        return string.Empty;
    }

    public void ShowConfirmationPopup(string message1, string message2, Action onConfirm, Action onCancel)
    {
        Instantiate(_confirmationPopupPrefab).Show(message1, message2, onConfirm, onCancel);
    }
}
