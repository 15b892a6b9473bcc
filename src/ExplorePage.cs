using System.Collections.Generic;
using System.Linq;
using alter.learning;
using TMPro;
using UnityEngine;

/// <summary>
/// Shows one ExploreItem for each catalogue game, and how many of the allowed games are picked.
/// </summary>
public class ExplorePage : MonoBehaviour
{
    [SerializeField] private ExploreItem _exploreItemPrefab;
    [SerializeField] private Transform _container;
    [SerializeField] private TextMeshProUGUI _information;

    private readonly Dictionary<string, ExploreItem> _exploreItems = new Dictionary<string, ExploreItem>();

    public ExploreItem SpawnItems(Content content, bool isSelected)
    {
        var item = Instantiate(_exploreItemPrefab, _container);
        item.gameObject.name = content.GameName;
        item.Setup(content, isSelected);
        Singleton<APIManager>.Instance.GetRequest(content.ImageIcon, null, (data) =>
        {
            item.SetImage(ImageLoader.OnImageDownloadSuccess(data));
        }, null);
        _exploreItems[content.gameNumber] = item;
        return item;
    }

    public ExploreItem GetExploreItem(Content content)
    {
        return _exploreItems.TryGetValue(content.gameNumber, out var item) ? item : null;
    }

    /// <summary>
    /// Orders the items by GameObject name, which SpawnItems sets to GameName, as MyGamesPage does.
    /// </summary>
    public void SortExploreItems()
    {
        List<ExploreItem> sortedItems = _exploreItems.Values.OrderBy(item => item.gameObject.name).ToList();
        for (int i = 0; i < sortedItems.Count; i++)
        {
            sortedItems[i].transform.SetSiblingIndex(i);
        }
    }

    public void UpdateInformation(int maxSelectedItems, int selectedItemsCount)
    {
        _information.text = selectedItemsCount + " of " + maxSelectedItems + " games selected";
    }

    public void UpdateInformation(string message)
    {
        _information.text = message;
    }

    public void ClearAllExploreItemSelections()
    {
        foreach (var item in _exploreItems.Values)
        {
            item.SetToggle(false);
        }
    }
}
