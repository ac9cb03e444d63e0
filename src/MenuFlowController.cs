/*
 * Drives the lobby menus: each SubMenu value has an Animation whose GameObject is a menu section,
 * and GoToSubMenu plays the leaving section's out clip and the entering section's in clip while an
 * input blocker covers the screen. Update watches every section clip and, on the first frame none
 * plays, lifts the blocker and deactivates the section recorded in _transitioningOutSubMenu. Start
 * and OnLoginOver choose the first menu from the ResultHolder of a finished game. The click
 * handlers launch offline, story or ranked games, with offline launches guarded by _processing.
 */
using System.Collections;
using System.Collections.Generic;
using Chezz;
using GameSparks.Api.Messages;
using GameSparks.Api.Responses;
using GameSparks.Core;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MenuFlowController : MonoBehaviour {

	/// <summary>
	/// Set by the first instance to wake; any later instance destroys its own GameObject in Awake.
	/// </summary>
	public static MenuFlowController Instance;

    [SerializeField]
    private ResultScreenView _resultView;

    [SerializeField]
    private GameObject _backButton;

    [SerializeField]
    private LoadingBase _loading;

    [SerializeField]
	private Animation _loginMenuAnimation;
	[SerializeField]
	private Animation _mainMenuAnimation;
	[SerializeField]
	private Animation _armyMenuAnimation;
	[SerializeField]
	private Animation _winMenuAnimation;
	[SerializeField]
	private Animation _shopMenuAnimation;
	[SerializeField]
	private Animation _challengeMenuAnimation;
	[SerializeField]
	private Animation _playerProfileMenuAnimation;
	[SerializeField]
	private Animation _settingsAnimation;
	[SerializeField]
	private Animation _trainingAnimation;
	[SerializeField]
	private Animation _storyMenuAnimation;

    /// <summary>
    /// Receives the previous menu on each transition and is never popped in this class, so its
    /// Count is the number of transitions made so far; the Login case uses it to tell the startup
    /// login from a later one.
    /// </summary>
    private Stack<SubMenu> _menuStack = new Stack<SubMenu>();

	[SerializeField]
	private GameObject _discreetLoading;

	[SerializeField]
	private ErrorPopupController _errorPopup;

    [SerializeField]
    private PopupController _helpPopup;

    [SerializeField]
    private PopupController _leaderboardPopup;

    [SerializeField]
    private PopupController _waitingFriendPopup;

    [SerializeField]
    private InviteCreatorController _inviteCreatorPopup;

    [SerializeField]
    private TopBarController _topBarController;

    [SerializeField]
    private ArmyTutoController _armyTutoController;

    [SerializeField]
    private GameObject _inputBlocker;

	/// <summary>
	/// Holds the enum's default until the first transition; a request for this same value is
	/// ignored by GoToSubMenu.
	/// </summary>
	private SubMenu _currentSubMenu;

    /// <summary>
    /// Section that Update deactivates once the transition's clips have stopped.
    /// </summary>
    private SubMenu _transitioningOutSubMenu;

    /// <summary>
    /// True from the first Update frame in which a section clip plays until the first frame in
    /// which none does.
    /// </summary>
    private bool isTransitionning = false;

    private string playingAnimationName;

	/// <summary>
	/// Mirrors whether the back button is shown, so SetBackButton acts only on a change of state.
	/// </summary>
	private bool _backButtonActive = false;
    /// <summary>
    /// Blocks a second offline or story launch until CancelGameStart or a new Start clears it.
    /// </summary>
    private bool _processing = false;

    public ResultScreenView ResultView {
        get {
            return _resultView;
        }
    }

    public SubMenu CurrentSubMenu {
        get {
            return _currentSubMenu;
        }
    }

    public bool IsTransitionning {
        get {
            return isTransitionning;
        }
    }

    public LoadingBase Loading {
        get {
            return _loading;
        }
    }

    public InviteCreatorController InviteCreatorPopup {
        get {
            return _inviteCreatorPopup;
        }
    }

    public PopupController WaitingFriendPopup {
        get {
            return _waitingFriendPopup;
        }
    }

	#region standard methods

	void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
		}
        else
        {
			// Destroys the whole GameObject, not only this component, so everything on a duplicate
			// goes with it.
			Object.Destroy(gameObject);
        }

	}

    void OnDestroy()
    {
        // Cleared only by the instance it points at, so a destroyed duplicate leaves it unchanged.
        if (Instance == this)
        {
            Instance = null;
        }
    }

	#endregion

	public void OnBackClick()
	{
		GoToSubMenu(SubMenu.MainMenu);
	}

    internal void CloseMainMenu()
    {
        _topBarController.Close();
    }

    /// <summary>
    /// Shows the button with its in clip; hides it either by animating out and then deactivating
    /// it, or with noAnim by posing the out clip's last frame at once. Calls asking for the current
    /// state do nothing.
    /// </summary>
    void SetBackButton(bool shouldBeActive, bool noAnim)
	{
		if (shouldBeActive && !_backButtonActive)
		{
			_backButton.SetActive(true);
			_backButtonActive = true;
			_backButton.GetComponent<Animation>().Play("BackButtonIn");
		}
        else if (!shouldBeActive && _backButtonActive)
		{
            _backButtonActive = false;

            if (noAnim)
            {
                // Sampling at normalizedTime 1 jumps the button straight to the clip's end pose;
                // the state is disabled again afterwards so the clip stops driving it, and this
                // path leaves the GameObject active.
                var clipName = "BackButtonOut";
                var anim = _backButton.GetComponent<Animation>();
                anim.clip = anim.GetClip(clipName);
                anim[clipName].enabled = true;
                anim[clipName].weight = 1f;
                anim[clipName].normalizedTime = 1.0f;
                anim.Sample();
                anim[clipName].enabled = false;
            }
            else{
                StartCoroutine(DoCloseBackButton());
            }
		}
	}

    /// <summary>
    /// Polls once per frame until the out clip finishes, then deactivates the button.
    /// </summary>
    IEnumerator DoCloseBackButton(){
        var anim = _backButton.GetComponent<Animation>();
        anim.Play("BackButtonOut");
        while (anim.IsPlaying("BackButtonOut")) {
            yield return null;
        }

        _backButton.SetActive(false);
    }

    /// <summary>
    /// Starts the first-login tutorial: records the tutorial event, hides the friend-help button
    /// and puts the main menu selector in first-login mode. It then sets FirstTimeLoginSeen and
    /// saves, so OnLoginOver won't start it again for this profile.
    /// </summary>
    void FirstLoginFlowStep1()
    {
        DRAVETIA.SingletonUnity<DRAVETIA.FireRooster>.Instance.RecordEvent<DRAVETIA.Event.EventTutorialStarted> (new DRAVETIA.Event.EventTutorialStarted ());
        Debug.Log("first time seen : " + UserDataManager.Instance.UserProfile.Public.FirstTimeLoginSeen);
        FindObjectOfType<TopBarController>().FriendHelpButton.SetActive(false);
        FindObjectOfType<MainMenuSelector>().SetFirstLoginEnabled(true);

        UserDataManager.Instance.UserProfile.Public.FirstTimeLoginSeen = true;
        UserDataManager.Instance.SaveArmyProfile();
    }

	// Use this for initialization
	void Start () {
        // Resets the flags so a reloaded scene starts idle, with no launch left blocked.
        _processing = false;
		_discreetLoading.SetActive(false);
		_backButton.SetActive(false);
        isTransitionning = false;
        Debug.Log("Start menu flow " + UserDataManager.Instance.ProfileLoaded);
        // A menu is chosen here only when a profile is already loaded; otherwise this method
        // routes nothing.
        if (UserDataManager.Instance.ProfileLoaded)
        {
            _loading.StopLoading();

            var holder = FindObjectOfType<ResultHolder>();
            var lastResult = holder != null ? holder.GetLastResult() : GameResultStatus.NONE;
            // A missing holder yields NONE, and the || short-circuit keeps holder from being read
            // then. Example: a result other than NONE with XpDifference, RatingDifference and
            // PawnDifference all 0 skips the result screen; any nonzero difference shows
            // WinResult.
            if(lastResult == GameResultStatus.NONE
              || (holder.XpDifference == 0 && holder.RatingDifference == 0 && holder.PawnDifference == 0))
            {
                // holder is checked again because this branch is also reached when no holder
                // exists.
                if(holder != null && holder.IsStoryMode)
                {
                    GoToSubMenu(SubMenu.StoryMode);
                }else{
                    GoToSubMenu(SubMenu.MainMenu);
                }
            }else{
                GoToSubMenu(SubMenu.WinResult);
            }
        }
	}

	/// <summary>
	/// Notifies the friend list, cancels any matchmaking queue still open, then routes as Start
	/// does, also starting the first-login flow when the main menu is chosen and the profile hasn't
	/// seen it yet.
	/// </summary>
	public void OnLoginOver()
	{
        var friends = FindObjectOfType<FriendListController>();
        if(friends != null)
        {
            friends.OnLoginOver();
        }

        if (Matchmaker.Instance.IsInQueue)
        {
            Matchmaker.Instance.RequestCancelMatchMaking();
        }

        var holder = FindObjectOfType<ResultHolder>();
        var lastResult = holder != null ? holder.GetLastResult() : GameResultStatus.NONE;
        if (lastResult == GameResultStatus.NONE || (holder.XpDifference == 0 && holder.RatingDifference == 0 && holder.PawnDifference == 0))
        {
            if (holder != null && holder.IsStoryMode)
            {
                GoToSubMenu(SubMenu.StoryMode);
            }
            else
            {
                GoToSubMenu(SubMenu.MainMenu);

                if (!UserDataManager.Instance.UserProfile.Public.FirstTimeLoginSeen)
                {
                    FirstLoginFlowStep1();
                }
            }
        }
        else
        {
            GoToSubMenu(SubMenu.WinResult);
        }
	}

    /// <summary>
    /// _processing lets repeated clicks start only one load; the GameParameter fields are set as a
    /// non-story, non-fake game with this level before StartOfflineMode is called.
    /// </summary>
    public void OnClickOfflineTraining(LevelData levelData)
    {
        if (!_processing)
        {
            _processing = true;

            _loading.StartLoading("txt_loadinghumor1".Localize());
            var photonManager = FindObjectOfType<ChezzPhotonManager>();
            var parameter = FindObjectOfType<GameParameter>();

            parameter.LevelData = levelData;
            parameter.IsStoryMode = false;
            parameter.IsFake = false;
            photonManager.StartOfflineMode();
        }
    }

    /// <summary>
    /// Same launch as training but flagged as story mode with the node's levelIndex; _processing is
    /// shared, so either launch blocks the other until CancelGameStart.
    /// </summary>
    internal void OnClickStoryNode(LevelData levelData, int levelIndex)
    {
        if (!_processing)
        {
            _processing = true;

            _loading.StartLoading("txt_loadinghumor2".Localize());
            var photonManager = FindObjectOfType<ChezzPhotonManager>();
            var parameter = FindObjectOfType<GameParameter>();

            parameter.LevelData = levelData;
            parameter.IsStoryMode = true;
            parameter.IsFake = false;
            parameter.LevelIndex = levelIndex;
            photonManager.StartOfflineMode();

        }
    }

	/// <summary>
	/// Without GameSparks authentication it calls GS.Reset and returns. Otherwise, while the
	/// matchmaking controller isn't busy, the one button cycles three states: not queued starts
	/// ranked matchmaking if pawns cover the entry price, queued with a match found accepts it,
	/// queued without one cancels.
	/// </summary>
	public void OnClickQuickMatch()
	{
        if (!GS.Authenticated)
        {
            GS.Reset();
            return;
        }

		if (!Matchmaker.Instance.Controller.IsBusy)
		{
			// Time to start matchmaking
			if (!Matchmaker.Instance.IsInQueue)
			{
                Analytics.CustomEvent("OnlineGameClick");
                var userData = FindObjectOfType<UserDataManager>();
                // Example: PawnCount equal to kEntryPrice passes the >= check; one pawn fewer
                // shows the error popup instead.
                if (userData.UserProfile.PawnCount >= Constants.kEntryPrice)
                {
                    Matchmaker.Instance.StartRankedMatchmaking();
                }
                else
                {
                    Analytics.CustomEvent("OnlineGameInsuficienFund");
                    _errorPopup.ShowError("Insuficient fund !");
                    Debug.LogWarning ("Insuficient fund !");
                }
			}
			else if (Matchmaker.Instance.MatchFound)
			{
				Matchmaker.Instance.AcceptMatch();
			}
			else
			{
				// In Matchmaking queue, cancel
				Matchmaker.Instance.RequestCancelMatchMaking();
			}

		}
	}

    /// <summary>
    /// Lets a new offline or story launch through after one was abandoned.
    /// </summary>
    public void CancelGameStart()
    {
        _processing = false;
    }

	public void GoToSubMenu(string subMenu)
	{
		// Enum.Parse is case-sensitive here and throws ArgumentException for a name not in
		// SubMenu; noAnim stays false.
		GoToSubMenu((SubMenu)System.Enum.Parse(typeof(SubMenu),subMenu));
	}

	/// <summary>
	/// Plays the current section's out clip and the target's in clip, broadcasts OnQuitMenu and
	/// OnEnterMenu, records the move, then updates the top bar, music and back button; Update
	/// completes the transition when the clips end.
	/// </summary>
	public void GoToSubMenu(SubMenu subMenu, bool noAnim = false)
	{
		Debug.Log("Go to : " + subMenu);
		GameObject leavingMenuSection = null;
		GameObject enteringMenuSection = null;

        // Runs before the same-menu check, so even an ignored request closes the leaderboard.
        _leaderboardPopup.Close();

		if (subMenu == _currentSubMenu)
		{
			return ;
		}
        
		var matchmakingController = FindObjectOfType<MatchmakingController>();
		if (matchmakingController != null)
		{
			matchmakingController.Close();
		}

        // Update turns the blocker off once no section clip plays; the startup Login case turns it
        // off directly.
        _inputBlocker.SetActive(true);

		// Out
		switch (_currentSubMenu)
		{
            case SubMenu.MainMenu:
				leavingMenuSection = _mainMenuAnimation.gameObject;
                _mainMenuAnimation.Play("MainMenuOut");
				break;

            case SubMenu.Army:
				leavingMenuSection = _armyMenuAnimation.gameObject;
				_armyMenuAnimation.Play("ArmyOut");
				break;

            case SubMenu.Shop:
				leavingMenuSection = _shopMenuAnimation.gameObject;
				_shopMenuAnimation.Play("ShopOut");
				break;

            case SubMenu.GameSelection:
				break;
                
            case SubMenu.Settings:
				leavingMenuSection = _settingsAnimation.gameObject;
				_settingsAnimation.Play("SettingsOut");
				break;
                
            case SubMenu.WinResult:
				leavingMenuSection = _winMenuAnimation.gameObject;
                _winMenuAnimation.Play("WinOut");
				break;

            case SubMenu.Challenge:
				leavingMenuSection = _challengeMenuAnimation.gameObject;
				_challengeMenuAnimation.Play("ChallengeOut");
				break;

            case SubMenu.PlayerProfile:
				leavingMenuSection = _playerProfileMenuAnimation.gameObject;
				_playerProfileMenuAnimation.Play("PlayerProfileOut");
				break;
    
            case SubMenu.Training:
				leavingMenuSection = _trainingAnimation.gameObject;
                _trainingAnimation.Play("DifficultyOut");
				break;

            case SubMenu.Login:
				leavingMenuSection = _loginMenuAnimation.gameObject;
                _loginMenuAnimation.Play("LoginOut");
				break;

            case SubMenu.StoryMode:
				leavingMenuSection = _storyMenuAnimation.gameObject;
                _storyMenuAnimation.Play("StoryOut");
				break;

            // Leaving this state hides every section at once without a clip, so leavingMenuSection
            // stays null and no OnQuitMenu is broadcast.
            case SubMenu.AppStart:
				_armyMenuAnimation.gameObject.SetActive(false);
				_winMenuAnimation.gameObject.SetActive(false);
				_armyMenuAnimation.gameObject.SetActive(false);
				_shopMenuAnimation.gameObject.SetActive(false);
				_challengeMenuAnimation.gameObject.SetActive(false);
				_settingsAnimation.gameObject.SetActive(false);
				_challengeMenuAnimation.gameObject.SetActive(false);
				_playerProfileMenuAnimation.gameObject.SetActive(false);
				_mainMenuAnimation.gameObject.SetActive(false);
                _loginMenuAnimation.gameObject.SetActive(false);
				_trainingAnimation.gameObject.SetActive(false);
				_storyMenuAnimation.gameObject.SetActive(false);
				break;
		}


		// In
		switch (subMenu)
		{
            case SubMenu.MainMenu:
                // The first main menu entry after loading records the lobby-loaded event and sets
                // the flag; every later entry records backToLobby.
                if(!UserDataManager.Instance.HasLoadedLobby){
                    DRAVETIA.SingletonUnity<DRAVETIA.FireRooster>.Instance.RecordEvent<DRAVETIA.Event.EventLobbyLoaded>(new DRAVETIA.Event.EventLobbyLoaded());
                    Debug.Log("#DRAVETIA: First Time Lobby Loaded");
                    UserDataManager.Instance.HasLoadedLobby = true;
                }else{
                    DRAVETIA.SingletonUnity<DRAVETIA.FireRooster>.Instance.RecordEvent("backToLobby", new Dictionary<string,object>());
                    Debug.Log("#DRAVETIA: Back to Lobby");
                }
				enteringMenuSection = _mainMenuAnimation.gameObject;
				_mainMenuAnimation.gameObject.SetActive(true);
                _mainMenuAnimation.Play("MainMenuIn");
				break;

            case SubMenu.Army:
				enteringMenuSection = _armyMenuAnimation.gameObject;
				_armyMenuAnimation.gameObject.SetActive(true);
				_armyMenuAnimation.Play("ArmyIn");
				break;

            case SubMenu.Shop:
				enteringMenuSection = _shopMenuAnimation.gameObject;
				_shopMenuAnimation.gameObject.SetActive(true);
				_shopMenuAnimation.Play("ShopIn");
				break;

            case SubMenu.GameSelection:
				break;
                
            case SubMenu.Settings:
				enteringMenuSection = _settingsAnimation.gameObject;
				_settingsAnimation.gameObject.SetActive(true);
				_settingsAnimation.Play("SettingsIn");
				break;
                
            case SubMenu.WinResult:
				enteringMenuSection = _winMenuAnimation.gameObject;
				_winMenuAnimation.gameObject.SetActive(true);
                _winMenuAnimation.Play("WinIn");
				break;

            case SubMenu.Challenge:
				enteringMenuSection = _challengeMenuAnimation.gameObject;
				_challengeMenuAnimation.gameObject.SetActive(true);
				_challengeMenuAnimation.Play("ChallengeIn");
				break;

            case SubMenu.PlayerProfile:
				enteringMenuSection = _playerProfileMenuAnimation.gameObject;
				_playerProfileMenuAnimation.gameObject.SetActive(true);
				_playerProfileMenuAnimation.Play("PlayerProfileIn");
				break;

            case SubMenu.Training:
				enteringMenuSection = _trainingAnimation.gameObject;
				_trainingAnimation.gameObject.SetActive(true);
				_trainingAnimation.Play("DifficultyIn");
				break;

            case SubMenu.Login:
				enteringMenuSection = _loginMenuAnimation.gameObject;
                _loginMenuAnimation.gameObject.SetActive(true);
                // Cancel login at startup
                if (_menuStack.Count > 1)
                {
				    // Count doesn't include this transition, whose push comes later. Example:
				    // startup to Login sees 0 and shows no clip; Login to MainMenu pushes, making
				    // 2; MainMenu back to Login sees 2 and plays LoginIn.
				    _loginMenuAnimation.Play("LoginIn");
                }else{
                    // The entering section plays no clip here, so input and the flag are released
                    // at once instead of waiting for Update.
                    _inputBlocker.SetActive(false);
                    isTransitionning = false;
                }
				break;

            case SubMenu.StoryMode:
				enteringMenuSection = _storyMenuAnimation.gameObject;
                _storyMenuAnimation.gameObject.SetActive(true);
                _storyMenuAnimation.Play("StoryIn");
				break;
            
			default:
				break;
		}


		if (leavingMenuSection != null)
		{
			// The message reaches every component on the section and its children;
			// DontRequireReceiver avoids an error where none defines the method.
			leavingMenuSection.BroadcastMessage("OnQuitMenu", SendMessageOptions.DontRequireReceiver);
		}

		if (enteringMenuSection != null)
		{
			enteringMenuSection.BroadcastMessage("OnEnterMenu", SendMessageOptions.DontRequireReceiver);

            if(subMenu == SubMenu.MainMenu){
                _armyTutoController.OnOpenMainMenu();
            }
		}

        // The stack and _transitioningOutSubMenu must read the old value before _currentSubMenu is
        // replaced.
        _menuStack.Push(_currentSubMenu);
        _transitioningOutSubMenu = _currentSubMenu;
        _currentSubMenu = subMenu;

        _topBarController.RefreshCurrentMenu(_currentSubMenu);

        // Login and WinResult leave whatever music is playing unchanged.
        if(_currentSubMenu == SubMenu.StoryMode){
            AudioManager.Instance.PlaySecondaryMusic();
        }else if(_currentSubMenu != SubMenu.Login && _currentSubMenu != SubMenu.WinResult){
            AudioManager.Instance.PlayMainMusic();
        }

		// The back button shows on every menu but the main menu; noAnim only matters when hiding
		// it.
		SetBackButton(_currentSubMenu != SubMenu.MainMenu, noAnim);
	}

	public void StartLoadingDiscreet(string message)
	{
		_discreetLoading.SetActive(true);
	}

	internal void StartLoading(string message)
	{
		_loading.StartLoading(message);
	}

	public void StopDiscreetLoading()
	{
		_discreetLoading.SetActive(false);
	}

	internal void StopLoading()
	{
        _loading.StopLoading();
	}

	internal void ShowError(string message)
	{
		_loading.ShowError(message);
	}

    // Update is called once per frame
    void Update () {
        // While any section clip plays the transition counts as running; the first frame with none
        // playing ends it exactly once.
        if (_mainMenuAnimation.isPlaying || _armyMenuAnimation.isPlaying || _shopMenuAnimation.isPlaying 
            || _settingsAnimation.isPlaying || _winMenuAnimation.isPlaying || _challengeMenuAnimation.isPlaying 
            || _playerProfileMenuAnimation.isPlaying || _loginMenuAnimation.isPlaying || _trainingAnimation.isPlaying
            || _storyMenuAnimation.isPlaying)
        {
            isTransitionning = true;
        }else if (isTransitionning)
        {
            _inputBlocker.SetActive(false);
            isTransitionning = false;
            // Only the section that left is deactivated; the entering section stays active.
            switch (_transitioningOutSubMenu)
            {
                case SubMenu.MainMenu:
                    _mainMenuAnimation.gameObject.SetActive(false);
                    break;

                case SubMenu.Army:
                    _armyMenuAnimation.gameObject.SetActive(false);
                    break;

                case SubMenu.Shop:
                    _shopMenuAnimation.gameObject.SetActive(false);
                    break;

                case SubMenu.GameSelection:
                    break;
                    
                case SubMenu.Settings:
                    _settingsAnimation.gameObject.SetActive(false);
                    break;
                    
                case SubMenu.WinResult:
                    _winMenuAnimation.gameObject.SetActive(false);
                    break;

                case SubMenu.Challenge:
                    _challengeMenuAnimation.gameObject.SetActive(false);
                    break;

                case SubMenu.PlayerProfile:
                    _playerProfileMenuAnimation.gameObject.SetActive(false);
                    break;

                case SubMenu.Training:
                    _trainingAnimation.gameObject.SetActive(false);
                    break;

                case SubMenu.Login:
                    _loginMenuAnimation.gameObject.SetActive(false);
                    break;

                case SubMenu.StoryMode:
                    _storyMenuAnimation.gameObject.SetActive(false);
                    break;

                default:
                    break;
            }
        }


        // Escape quits only from an idle main menu with the back button gone and no matchmaking
        // busy or queued; Matchmaker.Instance is null-checked before Controller is read.
        if (Input.GetKeyUp(KeyCode.Escape) && !isTransitionning && !_backButtonActive && _currentSubMenu == SubMenu.MainMenu // In main menu
            && Matchmaker.Instance != null && !Matchmaker.Instance.Controller.IsBusy && !Matchmaker.Instance.IsInQueue)
        {
            Debug.Log("QUIT");
            Application.Quit();
        }
	}
}
