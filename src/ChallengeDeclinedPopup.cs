/*
 * Popup that sets its message text and then opens through its PopupController; OnClose closes it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChallengeDeclinedPopup : MonoBehaviour
{
    [SerializeField] private PopupController _popupController;
    [SerializeField] private Text _message;

    public void Show(string text)
    {
        _message.text = text;
        _popupController.Open();
    }

    public void OnClose()
    {
        _popupController.Close();
    }
}
