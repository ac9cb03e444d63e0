/*
 * Runs an online or offline match of a board game played over several won rounds. Start sets up
 * the level, the players and the result holder, then the WaitForPlayers coroutine syncs both
 * sides, places pieces and plays the intro and modifiers before the first countdown. Each round
 * ends through LocalEndGame offline or the RpcGameOver RPC online. Both count wins per colour and
 * choose between another round, a boss round that swaps in the next LevelData, or saving the
 * result and leaving. Pause state, the input blocker and the play-only objects are toggled
 * together at each transition.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using System.Collections;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class FlowController : MonoBehaviour
{
    [SerializeField]
    private string _playerPrefab = "Prefab_Player";
    
    [SerializeField]
    private float _replacementSpeed;

    [SerializeField]
    private GameObject _ghostPrefabRed;

    [SerializeField]
    private LoadingBase _loading;

    [SerializeField]
    private Transform _boardRoot;

    [SerializeField]
    private Countdown _countdown;

    [SerializeField]
    private Color _commanderNormalColor;

    [SerializeField]
    private Color _commanderOrderGivenColor;

    [SerializeField]
    private Transform _backgroundRoot;

    [SerializeField]
    private Text _timer;

    [SerializeField]
    private NextRoundAnimation _nextRoundAnimator;

    [SerializeField]
    private GameObject _inputBlocker;

    [SerializeField]
    private List<GameObject> _activateOnlyInPlay;

    [SerializeField]
    private PopupController _connectionLostPopup;

    /// <summary>
    /// Countdown length for the first round; later rounds add 2, so they count down from 5.
    /// </summary>
    private int _countdownStart = 3;
    /// <summary>
    /// Wins one colour needs to end the match; Start replaces it with LevelData.WinCountToFinish
    /// whenever level data is present.
    /// </summary>
    private int _winCountToFinish = 2;

    private Board _board;
    private List<Player> _players;
    public List<Player> Players
    {
		get
        {
			return _players;
		}
	}

    private Player _localPlayer;
    public Player LocalPlayer
    {
        get
        {
            // Resolved on first read and cached. The list must already be filled, which happens in
            // Start offline or after player discovery in WaitForPlayers.
            if (_localPlayer == null)
            {
                _localPlayer = _players.Find(p => p.IsLocal());
            }
            return _localPlayer;
        }
    }

    private Player _remotePlayer;
    public Player RemotePlayer
    {
        get
        {
            if (_remotePlayer == null)
            {
                _remotePlayer = _players.Find(p => !p.IsLocal());
            }
            return _remotePlayer;
        }
    }

    private bool _gameOver;
    /// <summary>
    /// Starts paused so Update neither advances the game timer nor checks the survival limit until
    /// the first countdown ends.
    /// </summary>
    private bool _gamePaused = true;
    public bool GamePaused
    {
        get
        {
            return _gamePaused;
        }
    }

    private int _whiteWinCount = 0;
    private int _blackWinCount = 0;

    private InGameObjectiveController _gameObjectiveController;

    private PhotonView _scenePhotonView;

    private GameParameter _parameter;

    /// <summary>
    /// Set by ValidateConnectionAbandon; DoShowAbandonPopup polls it each frame.
    /// </summary>
    private bool _validateConnectionLostPopup;

    private float _gameTimer = 0;

    public bool IsInit { get { return _isInit; } }

    private bool _isInit = false;
    /// <summary>
    /// Logic clock advanced every frame by the real delta times _logicTimeScale. It stops while the
    /// scale is 0, during an offline pause or after LocalEndGame. It resumes once ReplacePiece or
    /// an offline unpause sets the scale back to 1.
    /// </summary>
    private float _logicScaledTime;
    public float LogicScaledTime
    {
        get
        {
            return _logicScaledTime;
        }
    }

    private float _logicTimeScale;

    public float LogicTimeScale
    {
        get
        {
            return _logicTimeScale;
        }
    }

    public float GameTimer
    {
        get
        {
            return _gameTimer;
        }
    }

    private int _roundCount;
    public int RoundCount
    {
        get
        {
            return _roundCount;
        }
    }


    public bool IsOffline
    {
        get
        {
            // Looked up lazily because other objects may read this before Start has stored the
            // parameter.
            if (_parameter == null)
            {
                _parameter = FindObjectOfType<GameParameter>();
            }
            return _parameter.IsOffline; 
        }
    }

    public bool IsFakeRanked
    {
        get
        {
            if (_parameter == null)
            {
                _parameter = FindObjectOfType<GameParameter>();
            }
            return _parameter.IsFake;
        }
    }

    public GameObject GhostPrefabRed
	{
		get
		{
			return _ghostPrefabRed;
		}
	}

    private static FlowController _instance;
    public static FlowController Instance
    {
        get
        {
            return _instance;
        }
    }

	public Color CommanderNormalColor {
		get {
			return _commanderNormalColor;
		}
	}

	public Color CommanderOrderGivenColor {
		get {
			return _commanderOrderGivenColor;
		}
	}

	public float ReplacementSpeed 
	{
		get 
		{
			return _replacementSpeed;
		}
		set 
		{
			_replacementSpeed = value;
		}
	}

    private Skin _remotePlayerSkin;
    public Skin RemotePlayerSkin
    {
        get
        {
            return _remotePlayerSkin;
        }
    }

    private Skin _localPlayerSkin;
    public Skin LocalPlayerSkin
    {
        get
        {
            return _localPlayerSkin;
        }
    }
    void Awake () 
    {
        _logicScaledTime = 0;
		_logicTimeScale = 1;
		_instance = this;
        _gamePaused = true;
		// Input stays blocked from scene load until the first countdown ends.
		_inputBlocker.SetActive (true);
        _gameObjectiveController = GetComponent<InGameObjectiveController>();
	}

	void OnDestroy()
	{
        if(EventSystem.current != null)
        {
            EventSystem.current.pixelDragThreshold = _treshold;
        }        
		_instance = null;
	}

    /// <summary>
    /// Drag threshold saved in Start so OnDestroy can restore the event system's value after this
    /// scene multiplies it.
    /// </summary>
    private int _treshold;
	public void Start () 
	{
        Debug.Log("DRAG TRESHOLD : " + EventSystem.current.pixelDragThreshold);
        _treshold = EventSystem.current.pixelDragThreshold;
        // Raises the drag threshold tenfold for the match, e.g. 10 pixels becomes 100, so larger
        // pointer movements are needed before a drag starts.
        EventSystem.current.pixelDragThreshold *= 10;

        AudioManager.Instance.PlayMainMusic();

        _board = FindObjectOfType<Board>();
		_scenePhotonView = GetComponent<PhotonView>();

        _parameter = FindObjectOfType<GameParameter>();
        _loading.StartLoading("txt_waitingforopponent".Localize(), false);

        // Destroying and re-adding ResultHolder leaves a component with default field values on
        // the same object, so nothing from an earlier game carries over; only IsStoryMode is set
        // here.
        var resultHolder = FindObjectOfType<ResultHolder>();
        var go = resultHolder.gameObject;
        Destroy(resultHolder);
        resultHolder = go.AddComponent<ResultHolder>();
        resultHolder.IsStoryMode = _parameter.IsStoryMode;

        if (_parameter.LevelData != null)
        {
            _winCountToFinish = _parameter.LevelData.WinCountToFinish;

            if (_parameter.LevelData.Background != null)
            {
                GameObject background = Instantiate<GameObject>(_parameter.LevelData.Background);
                background.transform.SetParent(_backgroundRoot, false);
            }
            if (_parameter.LevelData.ModifierPrefab != null)
            {
                GameObject modifier = Instantiate<GameObject>(_parameter.LevelData.ModifierPrefab);
                modifier.transform.position = Vector3.zero;
            }
        }
        
        if (IsOffline)
        {
            _players = new List<Player>();
            Analytics.CustomEvent("StartGame", new Dictionary<string, object>()
            {
                { "GameType", "Offline" },
                { "Level", _parameter.LevelData.Name }
            });
            // Offline both players are local instances: the first is white, the second black, and
            // the AI prefab, if any, is spawned separately.
            GameObject playerObj = Instantiate(Resources.Load(_playerPrefab), Vector3.zero, Quaternion.identity) as GameObject;
            Player p = playerObj.GetComponent<Player>();
            p.IsWhite = true;

            _players.Add(p);

            playerObj = Instantiate(Resources.Load(_playerPrefab), Vector3.zero, Quaternion.identity) as GameObject;
            p = playerObj.GetComponent<Player>();
            p.IsWhite = false;

            _players.Add(p);

            resultHolder.OpponentFBPic = string.Empty;
            resultHolder.OpponentName = "Bob the bot";

            if (_parameter.LevelData.AIPrefab != null)
            {
                Instantiate<GameObject>(_parameter.LevelData.AIPrefab);
            }
            if (_parameter.IsFake)
            {
                UserDataManager.Instance.StartGame();
            }
        }
        else
        {
            Debug.Log("scene is loaded");
            // Publishes a scene-loaded flag that the other client polls in WaitForPlayers before
            // players are instantiated.
            PhotonNetwork.player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable() { { Chezz.Constants.kSceneLoaded, true } });
        }        
		StartCoroutine (WaitForPlayers ());
	}

    void Update()
    {
        this._logicScaledTime += Time.deltaTime * this._logicTimeScale;
        
        if(!_gamePaused)
        {
            _gameTimer += Time.deltaTime;
            // In survival levels objectiveValue acts as a time limit, and passing it ends the
            // round as a local win. Example: with 60, the first frame after 60 seconds of unpaused
            // play calls LocalEndGame(false). That call pauses the game, so this fires once per
            // round.
            if (_parameter.LevelData != null && _parameter.LevelData.objective == GameObjective.Survival)
            {
                if(_gameTimer > _parameter.LevelData.objectiveValue)
                {
                    LocalEndGame(false, false);
                }
            }
        }
    }

    public void Pause(bool pause)
    {
        _inputBlocker.SetActive(pause);
        _gamePaused = pause;

        // Offline the logic clock stops with the pause; online it keeps running.
        if (IsOffline)
            _logicTimeScale = pause ? 0f : 1f;
        

        if(pause)
        {
            for(int i = 0; i < _activateOnlyInPlay.Count; i++)
            {
                _activateOnlyInPlay[i].SetActive(false);
            }

            _gameObjectiveController.TutoButton.SetActive(false);
        }
        else
        {
            for(int i = 0; i < _activateOnlyInPlay.Count; i++)
            {
                _activateOnlyInPlay[i].SetActive(true);
            }

            _gameObjectiveController.TutoButton.SetActive(_parameter.LevelData.ShowTutoButton);
        }
    }

    /// <summary>
    /// Prepares the first round only: marks the controller initialised, hides play-only UI, blocks
    /// input and starts the countdown that calls CountDownEnd. Win counts are zeroed before any
    /// round can end.
    /// </summary>
    private void StartCountdown()
    {
        _isInit = true;
        _gameTimer = 0;
        Debug.Log("start countdown");
        _gamePaused = true;

        for (int i = 0; i < _activateOnlyInPlay.Count; i++)
        {
            _activateOnlyInPlay[i].SetActive(false);
        }

        _gameObjectiveController.TutoButton.SetActive(false);

		_inputBlocker.SetActive (true);
		_countdown.StartCountdown(_countdownStart, CountDownEnd);

        _whiteWinCount = 0;
        _blackWinCount = 0;
    }

    /// <summary>
    /// Shared end of every countdown: re-enables play-only UI, resets the timer, unpauses, unblocks
    /// input, clears a pending retry flag and records the start time in the game parameter.
    /// </summary>
    private void CountDownEnd()
    {
        for (int i = 0; i < _activateOnlyInPlay.Count; i++)
        {
            _activateOnlyInPlay[i].SetActive(true);
        }
        _gameObjectiveController.TutoButton.SetActive(_parameter.LevelData.ShowTutoButton);
        _gameTimer = 0;
        _gamePaused = false;
        _isRetrying = false;
        _inputBlocker.SetActive(false);
        _parameter.StartTime = System.DateTime.Now;
    }

	// Callback that is triggered when another player connected to the room
	public void OnPhotonPlayerConnected(PhotonPlayer player)
	{
        // Closes and hides the room once a second player joins, so no one else can enter it.
        PhotonNetwork.room.open = false;
        PhotonNetwork.room.visible = false;

		Debug.Log("OnPhotonPlayerConnected: " + player);
	}

	public IEnumerator WaitForPlayers()
	{
		if (!IsOffline)
		{
            // Wait for 10 seconds for other player to load
            float timer = 0;
			// Waits up to 10 unscaled seconds for a second player; if none arrives, the game
			// quits.
			while (PhotonNetwork.playerList.Length < 2 && timer < 10) 
			{
				yield return null;
                timer += Time.unscaledDeltaTime;
			}

            if (PhotonNetwork.playerList.Length < 2)
            {
                ChezzPhotonManager.Instance.QuitGame();
                yield break;
            }

            bool sceneLoaded = false;
            // Polls until the other player has published the scene-loaded flag set in Start, so
            // players are instantiated only once both scenes exist.
            do
            {
                sceneLoaded = PhotonNetwork.otherPlayers[0].customProperties.ContainsKey(Chezz.Constants.kSceneLoaded) && ((bool)PhotonNetwork.otherPlayers[0].customProperties[Chezz.Constants.kSceneLoaded]);
                yield return null;
            } while (!sceneLoaded);

			// The master client plays white and the other client plays black. Each announces its
			// colour before instantiating its networked player.
			if (PhotonNetwork.isMasterClient) 
			{
                Debug.Log("start as master");
                PhotonNetwork.player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable() { { Chezz.Constants.kIsWhiteAttribute, true } });
                PhotonNetwork.Instantiate(_playerPrefab, Vector3.zero, Quaternion.identity, 0);
			} 
			else 
			{
                Analytics.CustomEvent("StartGame", new Dictionary<string, object>()
                {
                    { "GameType", "Online" },
                    { "Level", _parameter.LevelData.Name }
                });

                Debug.Log("Start as client");
                PhotonNetwork.player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable() { { Chezz.Constants.kIsWhiteAttribute, false } });
                PhotonNetwork.Instantiate(_playerPrefab, Vector3.zero, Quaternion.identity, 0);
			}
		}

        Player[] players;
        // Both modes converge here: waits until exactly two Player objects exist in the scene,
        // then until both report IsInit.
        do
        {
            players = FindObjectsOfType<Player>();
            yield return null;
        }while(players.Length != 2);

        _players = new List<Player>(players);
		while(!_players[0].IsInit || !_players[1].IsInit)
		{
			yield return null;
		}

        _players[0].UpdateKingView();
        _players[1].UpdateKingView();

        // Only the master sends the start RPC, and it targets all clients, so
        // UserDataManager.StartGame runs once on each side.
        if (PhotonNetwork.isMasterClient)
        {
            _scenePhotonView.RPC("RpcPhotonStartGame", PhotonTargets.All);
        }

		if (!IsOffline)
        {
		    _localPlayerSkin = GameDataManager.Instance.GetSkin((string)PhotonNetwork.player.customProperties[Chezz.Constants.kEquippedSkin]);
			_remotePlayerSkin = GameDataManager.Instance.GetSkin((string)PhotonNetwork.otherPlayers[0].customProperties[Chezz.Constants.kEquippedSkin]);

            ResultHolder resultHolder = FindObjectOfType<ResultHolder>();
            resultHolder.OpponentFBPic = (string)PhotonNetwork.otherPlayers[0].customProperties[Chezz.Constants.kFBId];
            resultHolder.OpponentName = PhotonNetwork.otherPlayers[0].name;
        }
        else
        {
            _localPlayerSkin = GameDataManager.Instance.GetCurrentSkinSet().SkinHome;
            _remotePlayerSkin = _parameter.LevelData.AISkin;
        }

        // Pieces are placed before the 2 second pause and the intro and modifier coroutines, after
        // which StartCountdown begins the first round.
        _players[0].PlacePieces();
        _players[1].PlacePieces();

        yield return new WaitForSeconds(2f);
        yield return StartCoroutine(_gameObjectiveController.PlayIntro(_parameter.LevelData.Intros));
        yield return StartCoroutine(_gameObjectiveController.PlayModifiers());
		StartCountdown ();
	}

    [PunRPC]
    public void RpcPhotonStartGame()
    {
        Debug.Log("Start Game.");
        FindObjectOfType<UserDataManager>().StartGame();
    }

	// Callback that is triggered when some other player disconnects
	public void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
	{
        // Ignored once the match is over or when offline. Otherwise the remaining client makes
        // itself master and names the departed player the loser by abandon, which RpcGameOver then
        // handles.
        if(!_gameOver && !IsOffline)
        {
            if (!PhotonNetwork.isMasterClient)
            {
                PhotonNetwork.SetMasterClient(PhotonNetwork.player);
            }
            LoseGame(otherPlayer, true);
        }
	}

    public void OnDisconnectedFromPhoton()
    {
        if(!IsOffline)
        {
            StartCoroutine(DoShowAbandonPopup());
        }
    }

    public void ValidateConnectionAbandon()
    {
        _validateConnectionLostPopup = true;
    }

    /// <summary>
    /// Opens the connection-lost popup and keeps the scene running until ValidateConnectionAbandon
    /// is called, then quits.
    /// </summary>
    private IEnumerator DoShowAbandonPopup()
    {
        _validateConnectionLostPopup = false;
        _connectionLostPopup.Open();
        while (!_validateConnectionLostPopup)
            yield return null;

        ChezzPhotonManager.Instance.QuitGame();
    }

	public void AbandonGame()
	{
		// Offline an abandon counts as a local loss; online it sends RpcGameOver with the local
		// player as loser.
		if (IsOffline) 
		{
            Analytics.CustomEvent("EndOfflineGame", new Dictionary<string, object>()
            {
                { "Result", "Abandon" },
                { "Level", _parameter.LevelData.Name }
            });
            LocalEndGame(true, true);
		} 
		else 
		{
            Analytics.CustomEvent("EndOnlineGame", new Dictionary<string, object>()
            {
                { "Result", "Abandon" },
                { "Level", _parameter.LevelData.Name }
            });

			LoseGame (PhotonNetwork.player, true);
		}
	}

	/// <summary>
	/// Offline round end: a loss credits black, a win credits white. With _winCountToFinish 2, a
	/// first white win makes it 1-0 and WatchLastMove starts the next round. A second win makes it
	/// 2-0, which plays a boss round when LevelData.NextRound exists; otherwise the result is saved
	/// and the game is left. An abandon always takes the final branch.
	/// </summary>
	public void LocalEndGame(bool lose, bool abandon = false)
	{
        _gameObjectiveController.EndGame();

        for (int i = 0; i < _activateOnlyInPlay.Count; i++)
        {
            _activateOnlyInPlay[i].SetActive(false);
        }

        _gameObjectiveController.TutoButton.SetActive(false);

        _inputBlocker.SetActive(true);
        _roundCount++;
        // Freezes the logic clock until ReplacePiece restores it for the next round.
        _logicTimeScale = 0;
        _gamePaused = true;
        if (lose)
            _blackWinCount++;
        else
            _whiteWinCount++;

        if (!abandon && (_whiteWinCount < _winCountToFinish && _blackWinCount < _winCountToFinish))
            StartCoroutine(WatchLastMove(false, lose, false));
        else if(_parameter.LevelData != null && _parameter.LevelData.NextRound != null && _blackWinCount < _winCountToFinish && !abandon)
            StartCoroutine(PlayNextBossRound(lose));
        else
        {
            string opponentBackEndId = _parameter.IsFake ? _parameter.LevelData.AIBackEndId : string.Empty;
            ResultHolder resultHolder = FindObjectOfType<ResultHolder>();
            GameParameter parameter = FindObjectOfType<GameParameter>();
            // Double XP requires a win and an authenticated GameSparks session. In story mode the
            // level index must also be no lower than the profile's current level.
            bool showDoubleXP = !lose && GameSparks.Core.GS.Authenticated && (!parameter.IsStoryMode || !(parameter.LevelIndex < UserDataManager.Instance.UserProfile.CurrentLevel));
            if (!lose)
            {                
                resultHolder.SaveResult(true);
                FindObjectOfType<UserDataManager>().WinGame(opponentBackEndId);
            }
            else
            {
                resultHolder.SaveResult(false);
                FindObjectOfType<UserDataManager>().LoseGame(opponentBackEndId);
            }
            // An abandon skips the outro and waits only for the user data request before quitting.
            if (abandon)
                StartCoroutine(WaitForRequestAndLeave(true, false, skipAnim: true));
            else
                StartCoroutine(WatchLastMove(true, lose, showDoubleXP));
        }
    }

	/// <summary>
	/// Sent to all clients, so each one updates win counts and results from its own side.
	/// </summary>
	public void LoseGame(PhotonPlayer loser, bool abandon = false)
	{
        Debug.Log("loser : " + loser.ID);
        _scenePhotonView.RPC("RpcGameOver", PhotonTargets.All, loser, abandon);
	}

    /// <summary>
    /// Unless skipAnim is set, waits 1 second and plays the outro. If a retry was requested during
    /// the outro, the game stays and the flag is cleared. Otherwise it shows the leaving screen,
    /// waits for UserDataManager.RequestDone and quits.
    /// </summary>
    private IEnumerator WaitForRequestAndLeave(bool lose, bool showDoubleXP, bool skipAnim = false)
    {
        if (!skipAnim)
        {
            yield return new WaitForSeconds(1f);
            yield return StartCoroutine(_gameObjectiveController.PlayOutro(lose, showDoubleXP));
        }

        if (!_isRetrying)
        {
            _loading.StartLoading("txt_leavinggame".Localize(), false);
            while (!UserDataManager.Instance.RequestDone)
            {
                yield return null;
            }

            ChezzPhotonManager.Instance.QuitGame();
        }
        else
            _isRetrying = false;
    }

	public IEnumerator WatchLastMove(bool isLastRound, bool lose, bool showDoubleXP)
	{
        // The round-end animation shows the opponent's skin on a loss and the local skin on a win;
        // win counts update after 0.8 seconds.
        _nextRoundAnimator.Play(lose, lose ? _remotePlayerSkin : _localPlayerSkin, _parameter.LevelData.objective);
        yield return new WaitForSeconds(0.8f);
        _gameObjectiveController.SetWinCount(_blackWinCount, _whiteWinCount);

        if (isLastRound)
        {
            yield return StartCoroutine(WaitForRequestAndLeave(lose, showDoubleXP));
        }
        else
        {
            StartCoroutine(StartNextRound(skipInit: false));
        }
    }

    private bool _isRetrying = false;

    /// <summary>
    /// Moves to the next boss stage. The black player's pieces are destroyed, its set cleared and
    /// win counts reset. LevelData becomes NextRound along with its win target, before its intro,
    /// board reset, piece placement and modifiers play.
    /// </summary>
    private IEnumerator PlayNextBossRound(bool lose)
    {
        _nextRoundAnimator.Play(lose, lose ? _remotePlayerSkin : _localPlayerSkin, _parameter.LevelData.objective);
        yield return new WaitForSeconds(1f);
        _gameObjectiveController.SetWinCount(_blackWinCount, _whiteWinCount);
        yield return new WaitForSeconds(1f);

        _gameObjectiveController.PlayTopBarOut();

        Player opponent = _players.Find(p => !p.IsWhite);

        foreach (PieceBase p in opponent.ActiveSet.AllPieces)
        {
            Destroy(p.gameObject);
        }
        opponent.ActiveSet.AllPieces.Clear();

        _blackWinCount = 0;
        _whiteWinCount = 0;

        _parameter.LevelData = _parameter.LevelData.NextRound;

        _winCountToFinish = _parameter.LevelData.WinCountToFinish;

        yield return StartCoroutine(_gameObjectiveController.PlayIntro(_parameter.LevelData.Intros));

        DoReset();
        yield return StartCoroutine(ReplacePiece());
        yield return new WaitForSeconds(2f);
        yield return StartCoroutine(_gameObjectiveController.PlayModifiers());
        
        // skipInit is true because the reset and the piece placement have already run above.
        StartCoroutine(StartNextRound(skipInit: true, cleanUpPieces: false));
    }

	private void DoReset()
	{
		_board.Reset ();
		foreach (Player p in _players) 
		{
			p.Reset ();
		}
	}

	/// <summary>
	/// Restores the logic clock zeroed at round end. Offline both players place pieces at once;
	/// online each client places only its local player's pieces and waits for that to finish.
	/// </summary>
	private IEnumerator ReplacePiece()
	{
		_logicTimeScale = 1;
		if (IsOffline)
		{
			foreach(Player p in _players)
			{
				p.PlacePieces();
			}
		}
		else
		{
			Player localPlayer = _players.Find(p => p.IsLocal());
			yield return StartCoroutine(localPlayer.DoPlacePieces());
 		}
    }

    /// <summary>
    /// With skipInit false, it can first kill and reset every player's pieces with a 1 second wait,
    /// then resets the board and players and places pieces. With skipInit true it only waits 1
    /// second. Either way the countdown runs from _countdownStart + 2, which is 5, and _gameOver is
    /// cleared.
    /// </summary>
    private IEnumerator StartNextRound(bool skipInit = false, bool cleanUpPieces = false)
    {
        if (!skipInit)
        {
            Debug.Log("clean up : " + cleanUpPieces);
            if (cleanUpPieces)
            {
                foreach (Player p in _players)
                {
                    foreach (PieceBase pb in p.ActiveSet.AllPieces)
                    {
                        pb.Die();
                    }
                    p.ActiveSet.Reset();
                }

                yield return new WaitForSeconds(1f);
            }
            DoReset();
            yield return StartCoroutine(ReplacePiece());
        }
        else
        {
            yield return new WaitForSeconds(1f);
        }

        _countdown.StartCountdown(_countdownStart + 2, CountDownEnd);
        _gameOver = false;
    }

    /// <summary>
    /// Offline only: restarts the match in place from the end-of-game screen, rewinding boss levels
    /// to FirstRound.
    /// </summary>
    public void RetryGame()
    {
        if (IsOffline)
        {
            Debug.Log("retry : ");

            ResultHolder resultHolder = FindObjectOfType<ResultHolder>();
            if (resultHolder != null)
            {
                resultHolder.GetAndConsumeLastResult();
            }

            AudioManager.Instance.StopAllSFX();

            _gameTimer = 0;
            _roundCount = 0;

            if (_parameter.LevelData.FirstRound != null)
            {
                _parameter.LevelData = _parameter.LevelData.FirstRound;
                _winCountToFinish = _parameter.LevelData.WinCountToFinish;
                Debug.Log("use first level data : " + _parameter.LevelData.Name);
            }

            _gameTimer = 0;
            // Tells a running WaitForRequestAndLeave not to quit; CountDownEnd clears it when the
            // new round starts.
            _isRetrying = true;


            _blackWinCount = 0;
            _whiteWinCount = 0;


            _gameObjectiveController.RefreshGameMode();
            _gameObjectiveController.SetWinCount(_blackWinCount, _whiteWinCount);
            _gameObjectiveController.OnQuitOutro();
            _gameObjectiveController.PlayTopBarIn();

            Debug.Log("start : ");
            // cleanUpPieces makes the leftover pieces die before the board is reset.
            StartCoroutine(StartNextRound(skipInit: false, cleanUpPieces: true));
        }
    }

    [PunRPC]
	public void RpcGameOver(PhotonPlayer loser, bool abandon)
	{        
        for (int i = 0; i < _activateOnlyInPlay.Count; i++)
        {
            _activateOnlyInPlay[i].SetActive(false);
        }
        _gameObjectiveController.TutoButton.SetActive(false);
        _inputBlocker.SetActive(true);

        _gamePaused = true;
        _roundCount++;

        // Win counts are kept by colour: a white loser credits black, otherwise white.
        if ((bool)loser.customProperties[Chezz.Constants.kIsWhiteAttribute])
            _blackWinCount++;
        else
            _whiteWinCount++;

        // Same limit test as offline, but with no boss-round branch.
        if (!abandon && (_whiteWinCount < _winCountToFinish && _blackWinCount < _winCountToFinish))
            StartCoroutine(WatchLastMove(false, loser.isLocal, false));
        else
        {
            // _gameOver makes later disconnect callbacks do nothing.
            _gameOver = true;
            FindObjectOfType<ResultHolder>().SaveResult(!loser.isLocal);
            GameParameter parameter = FindObjectOfType<GameParameter>();
            bool showDoubleXP = !loser.isLocal && GameSparks.Core.GS.Authenticated && (!parameter.IsStoryMode || !(parameter.LevelIndex < UserDataManager.Instance.UserProfile.CurrentLevel));
            // WinGame receives the loser's user id and LoseGame the other player's, so in a
            // two-player room both pass the opponent's id.
            if (!loser.isLocal)
            {
                FindObjectOfType<UserDataManager>().WinGame((string)loser.customProperties[Chezz.Constants.kUserId]);
            }
            else
            {
                FindObjectOfType<UserDataManager>().LoseGame((string)PhotonNetwork.otherPlayers[0].customProperties[Chezz.Constants.kUserId]);
            }

            // On abandon the outro still plays here, unlike the offline abandon path, which skips
            // it.
            if (abandon)
                StartCoroutine(WaitForRequestAndLeave(loser.isLocal, false));
            else
                StartCoroutine(WatchLastMove(true, loser.isLocal, showDoubleXP));
        }
	}
}
