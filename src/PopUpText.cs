/*
 * Shows a message at a given height, floats it upward at _speed world units per second and
 * destroys it after two seconds.
 */
using TMPro;
using UnityEngine;
public class PopUpText : MonoBehaviour
{

    [SerializeField] private float _speed;
    [SerializeField] private TextMeshProUGUI _messageText;

    public void Show(string message, float yPos)
    {
        _messageText.text = message;
        transform.localPosition = new Vector3(0, yPos, 0);
        Destroy(gameObject, 2f);
    }

    private void Update()
    {
        transform.position += Vector3.up * Time.deltaTime * _speed;
    }
}
