/*
 * Loads the content catalog after each subscription check and merges it with a per-user JSON file
 * of selections. Start subscribes FetchData to SubscriptionChecked. FetchData builds the user's
 * file path and requests the catalog. OnSuccess then deserializes the catalog, overlays the saved
 * IsSelected flags, sets the selection count and hands off to ProcessContent, which fetches file
 * sizes and fills the pages. _metadata and _localDataDict are shared by every method. Each later
 * selection change goes through UpdateContentSelection, which rewrites the whole file.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Text;
namespace alter.learning
{
    public class DownloadController : Singleton<DownloadController>
    {
        [SerializeField] private ContentMetadata _metadata;
        [SerializeField] private ExplorePage _explorePage;
        [SerializeField] private MyGamesPage _myGamesPage;
        [SerializeField] private HybridClassroomPage _hybridClassroomPage;
        [SerializeField] private SwevensvillePage _swevensvillePage;
        /// <summary>
        /// Starts as a bare file name. FetchData overwrites it with the full per-user path, and
        /// _localDataFileName keeps the original name.
        /// </summary>
        [SerializeField] private string LocalDataPath = "localContentData.json";
        /// <summary>
        /// Keyed by game number. It is filled in OnSuccess, and UpdateLocalData reads and writes
        /// it, so selections must not change before the catalog has loaded.
        /// </summary>
        [SerializeField] private Dictionary<string, LocalContentData> _localDataDict;
        [SerializeField] private PlatformDirectoryManager _gameDirectoryManager;
        public string RootPath;
        private string userIdentifier;
        private string _localDataFileName;

        /// <summary>
        /// Passing true to FindObjectOfType includes inactive objects, so the pages are found even
        /// while hidden.
        /// </summary>
        private void Start()
        {
            _explorePage = FindObjectOfType<ExplorePage>(true);
            _myGamesPage = FindObjectOfType<MyGamesPage>(true);
            _hybridClassroomPage = FindObjectOfType<HybridClassroomPage>(true);
            _swevensvillePage = FindObjectOfType<SwevensvillePage>(true);
            SubscriptionManager.Instance.SubscriptionChecked += FetchData;
        }

        private void FetchData(bool active, string nickname)
        {
            userIdentifier = nickname;
            RootPath = Application.persistentDataPath;
            // Built from the file name the field first held, so a second call gives the same path.
            LocalDataPath = GetLocalDataFullPath();
            // With an inactive subscription, the user's saved selections are deleted and a notice
            // is shown. The catalog request below still runs.
            if (!active)
            {
                if (File.Exists(LocalDataPath))
                {
                    File.Delete(LocalDataPath);
                }

                _explorePage.UpdateInformation("Your subscription is not active. Please renew your subscription");
            }

            APIManager.Instance.GetRequest("downloadGameData", null, OnSuccess, OnError);
        }

        /// <summary>
        /// Builds an HTTP Basic authorization value by Base64-encoding "user:password" in
        /// ISO-8859-1. For example, "a" and "b" give "a:b", which becomes "Basic YTpi".
        /// </summary>
        private string Authenticate(string username, string password)
        {
            string auth = username + ":" + password;
            auth = Convert.ToBase64String(Encoding.GetEncoding("ISO-8859-1").GetBytes(auth));
            auth = "Basic " + auth;
            return auth;
        }

        private void OnSuccess(byte[] response)
        {
            var responseString = Encoding.UTF8.GetString(response);
            _metadata = JsonConvert.DeserializeObject<ContentMetadata>(responseString);
            LauncherAutoUpdater.Instance.SetUp(_metadata);
            // Requires at least one Swevensville entry; an empty list throws here.
            _swevensvillePage.SetUp(_metadata.Swevensville[0]);
            // Local data is loaded after deserializing, so the saved flags override the IsSelected
            // values that came from the server.
            _localDataDict = LoadLocalData();
            MergeLocalDataWithMetadata(_localDataDict);
            // Game "1" is excluded because ProcessContent always marks it selected for the hybrid
            // classroom page, so it does not use up the selection quota.
            SubscriptionManager.Instance.SelectedItemsCount = _metadata.AlterGames.Count(c => c.IsSelected &&
                                                                                             c.gameNumber != "1");
            // With a maximum of zero, the explore page's count text is left untouched.
            if (SubscriptionManager.Instance.MaxSelectedItems != 0)
                _explorePage.UpdateInformation(SubscriptionManager.Instance.MaxSelectedItems,
                    SubscriptionManager.Instance.SelectedItemsCount);
            _gameDirectoryManager.FeedGameDirectoryInfo(_metadata.AlterGames);
            ProcessContent();
        }

        private void OnError(string error)
        {
            Debug.LogError("Request failed: " + error);
        }

        /// <summary>
        /// Rejects the selection once the count reaches the maximum; with a maximum of 0, every add
        /// is rejected. Otherwise it increments the count, saves the flag and refreshes the
        /// counter. Only games that are not downloaded are added to My Games here, because
        /// ProcessContent already lists downloaded ones.
        /// </summary>
        public void AddSelectedGame(Content content)
        {
            if (SubscriptionManager.Instance.SelectedItemsCount >= SubscriptionManager.Instance.MaxSelectedItems)
            {
                Debug.LogWarning("Cannot select more items. Maximum limit reached.");
                return;
            }

            if (content.IsSelected)
            {
                Debug.LogWarning(content.GameName + " Id " + content.gameNumber + "  is already selected");
                return;
            }

            SubscriptionManager.Instance.SelectedItemsCount++;
            UpdateContentSelection(content, true);
            var exploreItem = _explorePage.GetExploreItem(content);
            _explorePage.UpdateInformation(SubscriptionManager.Instance.MaxSelectedItems,
                SubscriptionManager.Instance.SelectedItemsCount);
            if (!content.IsDownloaded)
            {
                _myGamesPage.AddGame(content, exploreItem);
            }
        }

        /// <summary>
        /// An already unselected game is still removed from My Games if it is not downloaded, but
        /// the count and the file stay unchanged. Otherwise it decrements the count, saves the flag
        /// and removes the game from My Games.
        /// </summary>
        public void RemoveSelectedGame(Content content)
        {
            if (!content.IsSelected)
            {
                if (!content.IsDownloaded)
                {
                    _myGamesPage.RemoveGame(content);
                }

                Debug.LogWarning(content.GameName + " is already Unselected");
                return;
            }

            SubscriptionManager.Instance.SelectedItemsCount--;
            UpdateContentSelection(content, false);
            _explorePage.UpdateInformation(SubscriptionManager.Instance.MaxSelectedItems,
                SubscriptionManager.Instance.SelectedItemsCount);
            _myGamesPage.RemoveGame(content);
        }

        /// <summary>
        /// A missing file gives an empty dictionary. A duplicate GameNumber makes ToDictionary
        /// throw, and a null result makes the lookup throw. Either error deletes the file and
        /// reloads the active scene, and the method still returns an empty dictionary.
        /// </summary>
        private Dictionary<string, LocalContentData> LoadLocalData()
        {
            try
            {
                if (File.Exists(LocalDataPath))
                {
                    var localDataList = JsonConvert.DeserializeObject<LocalContentDataList>(File.ReadAllText(LocalDataPath));
                    return localDataList.LocalContents.ToDictionary(c => c.GameNumber, c => c);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("Failed to load local data. Error: " + ex.Message);
                // A load failure deletes this file, then reloads the scene.
                File.Delete(LocalDataPath);
                SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
            }

            return new Dictionary<string, LocalContentData>();
        }

        /// <summary>
        /// Only IsSelected is copied. Games without a saved entry keep the server's value, and
        /// saved entries for unknown games are ignored.
        /// </summary>
        private void MergeLocalDataWithMetadata(Dictionary<string, LocalContentData> localDataDict)
        {
            foreach (var content in _metadata.AlterGames)
            {
                if (localDataDict.TryGetValue(content.gameNumber, out var localData))
                {
                    content.IsSelected = localData.IsSelected;
                }
            }
        }

        /// <summary>
        /// Games with no download URL are skipped entirely. Each file-size callback re-sorts the My
        /// Games and explore lists, so they stay ordered however many callbacks have arrived.
        /// </summary>
        private void ProcessContent()
        {
            _metadata.SortGamesByName();
            foreach (var content in _metadata.AlterGames)
            {
                if (!String.IsNullOrEmpty(GetDownloadUrl(content)))
                {
                    APIManager.Instance.GetFileSize(GetDownloadUrl(content), (size) =>
                    {
                        content.downloadSize = size;

                        // Of the games with no category, only game "1" is shown, on the hybrid
                        // classroom page. Its forced selection is not written to the local file.
                        if (string.IsNullOrEmpty(content.Category))
                        {
                            if (content.gameNumber == "1")
                            {
                                content.IsSelected = true;
                                _hybridClassroomPage.AddGame(content);
                            }
                        }
                        else
                        {
                            // Categorized games always get an explore item. Selected or downloaded
                            // games are also listed in My Games.
                            bool isSelected = content.IsSelected;
                           var exploreItem= _explorePage.SpawnItems(content, isSelected);

                            if (isSelected|| content.IsDownloaded)
                            {
                                _myGamesPage.AddGame(content,exploreItem);
                                _myGamesPage.SortGameItems();
                            }

                            _explorePage.SortExploreItems();
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Always returns the Mac download URL.
        /// </summary>
        private string GetDownloadUrl(Content content)
        {
            return content.MACDownloadUrl;
        }

        /// <summary>
        /// Sets the flag and then writes the whole selection file.
        /// </summary>
        public void UpdateContentSelection(Content content, bool isSelected)
        {
            content.IsSelected = isSelected;

            UpdateLocalData(content);
        }

        /// <summary>
        /// Clears only the explore page's item selections. Content flags and the saved file are
        /// left as they are.
        /// </summary>
        public void ResetAllSelections()
        {
            _explorePage.ClearAllExploreItemSelections();
        }

        public void ResetEveryThing()
        {
            foreach (var content in _metadata.AlterGames)
            {
            }
            Debug.Log("Reset Everything");
            ResetAllSelections();
        }
        
        /// <summary>
        /// Updates the existing entry or inserts a new one, then saves the file.
        /// </summary>
        private void UpdateLocalData(Content content)
        {
            if (_localDataDict.ContainsKey(content.gameNumber))
            {
                _localDataDict[content.gameNumber].IsSelected = content.IsSelected;
            }
            else
            {
                _localDataDict[content.gameNumber] = new LocalContentData
                {
                    GameNumber = content.gameNumber,
                    IsSelected = content.IsSelected,
                };
            }

            SaveLocalData();
        }

        /// <summary>
        /// Serializes every entry and overwrites the file, so the file always mirrors the
        /// dictionary.
        /// </summary>
        private void SaveLocalData()
        {
            var data = new LocalContentDataList
            {
                LocalContents = _localDataDict.Values.ToList()
            };
            var json = JsonConvert.SerializeObject(data);
            File.WriteAllText(LocalDataPath, json);
        }

        /// <summary>
        /// The ??= caches the first value of LocalDataPath, so repeated calls do not prefix an
        /// already full path. For example, user "user1" gives
        /// persistentDataPath/"user1_localContentData.json".
        /// </summary>
        private string GetLocalDataFullPath()
        {
            _localDataFileName ??= LocalDataPath;
            var path = userIdentifier + "_" + _localDataFileName;
            return Path.Combine(
                Application.persistentDataPath,
                path);
        }

        /// <summary>
        /// Unsubscribes only when the subscription manager still exists.
        /// </summary>
        private void OnDestroy()
        {
            if (SubscriptionManager.Instance != null)
                SubscriptionManager.Instance.SubscriptionChecked -= FetchData;
        }


        /// <summary>
        /// Deletes every file and then each subdirectory recursively, but keeps the folder itself.
        /// Each failed deletion is logged and skipped. The final log line runs in both branches.
        /// </summary>
        void EmptyFolder(string folderPath)
        {
            if (Directory.Exists(folderPath))
            {
                string[] files = Directory.GetFiles(folderPath);
                foreach (string file in files)
                {
                    try
                    {
                        File.Delete(file);
                    }
                    catch (Exception ex)
                    {
                        Debug.LogError("Failed to delete file: " + file + "\nError: " + ex.Message);
                    }
                }

                string[] subdirectories = Directory.GetDirectories(folderPath);
                foreach (string subdirectory in subdirectories)
                {
                    try
                    {
                        Directory.Delete(subdirectory, true);
                    }
                    catch (Exception ex)
                    {
                        Debug.LogError("Failed to delete directory: " + subdirectory + "\nError: " + ex.Message);
                    }
                }

                Debug.Log("The folder '" + folderPath + "' has been emptied.");
            }
            else
            {
                Debug.LogError("The folder path '" + folderPath + "' does not exist.");
            }

            Debug.Log(" All file cleared");
        }
    }
}
