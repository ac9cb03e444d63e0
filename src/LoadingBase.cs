/*
 * Drives a loading overlay. StartLoading shows it with a message and an optional cancel button,
 * ShowError swaps in an error and forces cancel on, and StopLoading clears and hides it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class LoadingBase : MonoBehaviour
{
    [SerializeField]
    private Text _text;

    [SerializeField]
    private GameObject _cancel;

    public UnityEvent CancelClickEvent = new UnityEvent();

    private void Awake()
    {
        _cancel.SetActive(false);
    }

    public void StartLoading(string message, bool showCancel = false)
    {
        _text.text = message;
        _cancel.SetActive(showCancel);

        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
    }

    public void StopLoading()
    {
        _text.text = string.Empty;
        gameObject.SetActive(false);
    }

    public void ShowError(string message)
    {
        _text.text = message;
        _cancel.SetActive(true);
    }

    public void OnCancelClick()
    {
        // Listeners run before the overlay clears and hides itself.
        CancelClickEvent.Invoke();
        StopLoading();
    }
}
