using System;
using TMPro;
using UnityEngine;

/// <summary>
/// Asks a yes or no question; either answer closes the pop-up.
/// </summary>
public class ConfirmationPopup : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _message1;
    [SerializeField] private TextMeshProUGUI _message2;

    private Action _onConfirm;
    private Action _onCancel;

    public void Show(string message, Action onConfirm, Action onCancel)
    {
        Show(message, "", onConfirm, onCancel);
    }

    public void Show(string message1, string message2, Action onConfirm, Action onCancel)
    {
        _message1.text = message1;
        _message2.text = message2;
        _onConfirm = onConfirm;
        _onCancel = onCancel;
    }

    public void Confirm()
    {
        Close();
        _onConfirm?.Invoke();
    }

    public void Cancel()
    {
        Close();
        _onCancel?.Invoke();
    }

    private void Close()
    {
        gameObject.SetActive(false);
        Destroy(gameObject);
    }
}
