/*
 * Drives the top bar: the pawn counter, the menu title and icon highlight, and sliding the menu by
 * tweening a camera between two node positions. Refresh follows user-data refreshes from Start
 * until OnDestroy. Opening and closing share _isOpen and _isMoving, so requests made during a move
 * are ignored. The first open stores a PlayerPrefs key that keeps the friend help button hidden on
 * later starts.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using GameSparks.Core;
using UnityEngine.EventSystems;

public class TopBarController : MonoBehaviour
{
	[SerializeField] private Text _pawnCount = default;

	[SerializeField] private Transform _openNode = default;

	[SerializeField] private Transform _closeNode = default;

	[SerializeField] private GameObject _camera = default;

	[SerializeField] private GameObject _friendHelpButton = default;

	[SerializeField] private Text _menuName = default;

	[SerializeField] private GameObject _onMenuOpened = default;

	[SerializeField] private GameObject _onMenuClosed = default;

	[SerializeField] private Color _unselected = default;
	[SerializeField] private Color _selected = default;
	[SerializeField] private Image _mainMenu = default;
	[SerializeField] private Image _adventure = default;
	[SerializeField] private Image _army = default; 
	[SerializeField] private Image _shop = default;
	[SerializeField] private Image _leaderboard = default;
	[SerializeField] private Image _settings = default;

	[SerializeField] private List<Image> _allMenus = default;

	private bool _isOpen = false;

	private bool _isMoving = false;

	public GameObject FriendHelpButton { get { return _friendHelpButton; } }

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null before this component wakes and after
    /// it is destroyed.
    /// </summary>
    public static TopBarController Instance;

	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		if (PlayerPrefs.HasKey("MenuOpenedOnce"))
			_friendHelpButton.SetActive(false);
		
		UserDataManager.Instance.OnUserDataRefreshed.AddListener(Refresh);
		Refresh();
	}

	public void Refresh()
	{
        if (UserDataManager.Instance != null && UserDataManager.Instance.UserProfile != null)
        {
            _pawnCount.text = UserDataManager.Instance.UserProfile.PawnCount.ToString();
        }
	}

    private void OnDestroy()
    {
        if (UserDataManager.Instance != null)
            UserDataManager.Instance.OnUserDataRefreshed.RemoveListener(Refresh);

        Instance = null;
    }

    public void RefreshCurrentMenu(SubMenu currentMenu)
	{
		// Every icon in the list is reset first, so at most one stays highlighted. Cases that set
		// no icon leave none selected.
		foreach (Image menuIcon in _allMenus)
		{
			menuIcon.color = _unselected;
		}

		switch (currentMenu)
		{
		case SubMenu.AppStart:
			_menuName.text = string.Empty;
			break;
		case SubMenu.Army:
			_menuName.text = "txt_armyupgrades_caps".Localize();
			_army.color = _selected;
			break;
		case SubMenu.Shop:
			_menuName.text = "txt_pawnshop_caps".Localize();
			_shop.color = _selected;
			break;
		case SubMenu.GameSelection:
			_menuName.text = string.Empty;
			break;
		case SubMenu.Settings:
			_menuName.text = "txt_settings_caps".Localize();
			_settings.color = _selected;
			break;
		case SubMenu.WinResult:
			_menuName.text = string.Empty;
			break;
		case SubMenu.LevelUp:
			_menuName.text = string.Empty;
			break;
		case SubMenu.Challenge:
			_menuName.text = string.Empty;
			break;
		case SubMenu.MainMenu:
			_menuName.text = "txt_mainmenu_caps".Localize();
			_mainMenu.color = _selected;
			break;
		case SubMenu.PlayerProfile:
			_menuName.text = UserDataManager.Instance.UserProfile.DisplayName;
			break;
		case SubMenu.Login:
			_menuName.text = string.Empty;
			break;
		case SubMenu.LoseResult:
			_menuName.text = string.Empty;
			break;
		case SubMenu.Training:
			_menuName.text = "txt_training_caps".Localize();
			break;
		case SubMenu.StoryMode:
			_menuName.text = "txt_adventure_caps".Localize();
			_adventure.color = _selected;
			break;
		default:
			// A menu with no case shows its enum name as the title.
			_menuName.text = currentMenu.ToString();
			break;
		}
	}
	
	public void ClearName()
	{
		_menuName.text = string.Empty;
	}

    #region Open Close
    public void OnDrag(object eventObject)
    {
        PointerEventData eventData = eventObject as PointerEventData;
        // Compares the drag delta of each event: more than 15 pixels left closes the menu, more
        // than 15 right opens it, and anything smaller does nothing.
        if (eventData.delta.x < -15f)
            StartCoroutine(CloseMenu());
        else if (eventData.delta.x > 15f)
            StartCoroutine(OpenMenu());
    }

	public void ToggleMenu()
	{
        if (_isMoving)
			return;

        // Any matchmaking controller in the scene is closed before the menu moves.
        var matchMaking = FindObjectOfType<MatchmakingController>();
        if (matchMaking != null)
            matchMaking.Close();

		if (_isOpen)
			StartCoroutine(CloseMenu());
		else
			StartCoroutine(OpenMenu());
	}
	
	public void Close()
	{
		if (_isMoving || !_isOpen)
			return;

		StartCoroutine(CloseMenu());
	}
	
	public float timeToMoveMenu = 0.4f;
	
	public IEnumerator CloseMenu()
	{
		if (_isOpen && !_isMoving)
		{
			_onMenuOpened.SetActive(false);
			_onMenuClosed.SetActive(true);
			_isMoving = true;
			LeanTween.move(_camera, _closeNode.transform.position, timeToMoveMenu).setEase(LeanTweenType.easeOutQuint);
			// Waits while any tween on the camera is running, so _isMoving and _isOpen change only
			// once the move has finished.
			while (LeanTween.isTweening(_camera))
			{
				yield return null;
			}
			_isMoving = false;
			_isOpen = false;
		}
	}
	
	public IEnumerator OpenMenu()
	{
		// These steps run on every call, even when the open itself is skipped because the menu is
		// already open or moving.
		PlayerPrefs.SetInt("MenuOpenedOnce",1);
		
		_friendHelpButton.SetActive(false);

		// The shop icon is shown only while the backend session is authenticated.
		_shop.gameObject.SetActive(GS.Authenticated);

		if (!_isOpen && !_isMoving)
		{
			_onMenuOpened.SetActive(true);
			_onMenuClosed.SetActive(false);
			_isMoving = true;
			LeanTween.move(_camera, _openNode.transform.position, timeToMoveMenu).setEase(LeanTweenType.easeOutQuint);
			while (LeanTween.isTweening(_camera))
			{
				yield return null;
			}
			_isMoving = false;
			_isOpen = true;
		}
	}
    #endregion
}
