/*
 * Keeps the My Games list. AddGame instantiates a MyGameItem under contentParent, requests its
 * icon through APIManager, sets it up and files it under the game's name. RemoveGame,
 * SortGameItems and GetGameItem all work through that name-keyed dictionary. Start shows the
 * persistent data folder taken from PlatformDirectoryManager.
 */
using alter.learning;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using TMPro;
using System;
using UnityEngine.Events;
using System.IO;
public class MyGamesPage : MonoBehaviour
{
    [SerializeField] MyGameItem myGameItemPrefab;
    [SerializeField] Transform contentParent;
    [SerializeField] TextMeshProUGUI _folderLocation;

    /// <summary>
    /// Keyed by GameName, so a second game with the same name replaces the first entry; only the
    /// newer item is then found, sorted or removed.
    /// </summary>
    Dictionary<string, MyGameItem> _myGameItems = new Dictionary<string, MyGameItem>();
    PlatformDirectoryManager _gameDirectoryManager;
    public void Start()
    {
        _gameDirectoryManager = FindObjectOfType<PlatformDirectoryManager>();
        _folderLocation.text = _gameDirectoryManager.GetDefaultDownloadFolderPath();
    }
    public void AddGame(Content content, ExploreItem exploreItem)
    {
        var item = Instantiate(myGameItemPrefab, contentParent);
        item.gameObject.name = content.GameName;

        ////Download the image

        Singleton<APIManager>.Instance.GetRequest(content.ImageIcon,
                                                            null,
                                                            (byte[] onsucess) =>
                                                            {
                                                                // The sprite is applied only when the icon bytes
                                                                // arrive; no failure callback is passed.
                                                                item.SetImage(ImageLoader.OnImageDownloadSuccess(onsucess));
                                                            },
                                                            null);


        item.Setup(content, exploreItem);
        _myGameItems[content.GameName] = item;

    }
    /// <summary>
    /// The row is destroyed only when the game is neither selected nor downloaded. For example, an
    /// uninstalled game still in the subscription keeps its row.
    /// </summary>
    public void RemoveGame(Content content)
    {
        Debug.Log("Remove game called from Mygames page" + content?.IsSelected + content?.IsDownloaded);
        if (content == null || !_myGameItems.TryGetValue(content.GameName, out MyGameItem item))
        {
            return;
        }
        if (!content.IsSelected && !content.IsDownloaded)
        {
            Destroy(item.gameObject);
            _myGameItems.Remove(content.GameName);
        }
    }

    private void OnImageDownloadSuccess(byte[] data, MyGameItem item)
    {
        // Convert the received data into a Texture2D
        Texture2D texture = new Texture2D(2, 2);
        bool isTextureLoaded = texture.LoadImage(data);

        if (isTextureLoaded)
        {
            // LoadImage resizes the 2x2 texture; the sprite covers the whole texture with a
            // centred pivot and 100 pixels per unit.
            Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100);
            item.SetImage(sprite);
        }
        else
        {
            Debug.LogError("Failed to load image.");
        }
    }

    public void SortGameItems()
    {
        // Sorts by the GameObject name, which AddGame sets to GameName. Example: items named Zeta
        // and Alpha get sibling indexes 1 and 0.
        List<MyGameItem> sortedItems = _myGameItems.Values.OrderBy(item => item.gameObject.name).ToList();
        for (int i = 0; i < sortedItems.Count; i++)
        {
            sortedItems[i].transform.SetSiblingIndex(i);
        }
    }
    public MyGameItem GetGameItem(Content content)
    {
        if (content == null || !_myGameItems.TryGetValue(content.GameName, out MyGameItem item))
        {
            return null;
        }
        return item;
    }

}
