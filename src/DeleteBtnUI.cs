using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Controls the colour of the delete button.
/// </summary>
public class DeleteBtnUI : MonoBehaviour
{
    [SerializeField] Image _deleteBtn;

    public void SetColor(Color color)
    {
        _deleteBtn.color = color;
    }
}
