/*
 * Drives the login loading panel. The panel is shown with empty text as soon as the object wakes,
 * and each StartLoading call hides the error text and replaces the loading message.
 */
using UnityEngine;
using GameSparks.Api;
using UnityEngine.UI;

public class LoginMenuController : MonoBehaviour {
    private void Awake() {
        StartLoading(string.Empty);
    }

    [SerializeField]
    private GameObject _loadingRoot;
    [SerializeField]
    private Text _loadingText;
    [SerializeField]
    private Text _errorText;
    [SerializeField]
    private InputField _input;

    public void StartLoading(string loadingText) {
        _errorText.gameObject.SetActive(false);
        _loadingText.text = loadingText;
        _loadingRoot.SetActive(true);
    }
}
