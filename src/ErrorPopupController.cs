/*
 * Singleton popup that puts a localized error text on screen, shows or hides the shop button, and
 * opens through its PopupController.
 */
using UnityEngine;
using UnityEngine.UI;

public class ErrorPopupController : MonoBehaviour {
	[SerializeField]
	private Text text;
	[SerializeField]
	private GameObject _shopButton;
	[SerializeField]
	private PopupController _popupController;

	public static ErrorPopupController Instance;

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		Instance = null;
	}

	public void ShowError(string error, bool showShopButton = false)
	{
		text.text = error.Localize();
		_shopButton.SetActive(showShopButton);
		_popupController.Open();
	}
}
