using alter.learning;
using UnityEngine;

/// <summary>
/// Shows the classroom game as a MyGameItem row, so it downloads, plays and uninstalls as an
/// owned game does.
/// </summary>
public class HybridClassroomPage : MonoBehaviour
{
    [SerializeField] private MyGameItem _myGameItemPrefab;
    [SerializeField] private Transform _container;

    public void AddGame(Content content)
    {
        var item = Instantiate(_myGameItemPrefab, _container);
        item.gameObject.name = content.GameName;
        Singleton<APIManager>.Instance.GetRequest(content.ImageIcon, null, (data) =>
        {
            item.SetImage(ImageLoader.OnImageDownloadSuccess(data));
        }, null);
        item.Setup(content, null);
    }
}
