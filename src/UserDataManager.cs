/*
 * Keeps one player profile alive across scenes and syncs it between a JSON copy in PlayerPrefs and
 * GameSparks server events. Update checks connection state every frame: once authenticated with
 * the local-profile flag set, it replays local data to the server; while the service is reachable
 * but unauthenticated, it hands control to the login manager. After login, UpdateInformation
 * fetches account details, rebuilds the inventory, then either restores local data or calls
 * GetProfile, which fills the profile and marks it connected and loaded. Game-end and XP calls
 * send log events, copy the xp, level, rating and currency the server returns into the profile,
 * and write the differences into the scene's ResultHolder. The flags _requestDone, _isSaving and
 * _isRestoring let coroutines and outside callers wait on the asynchronous server callbacks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using GameSparks.Core;
using GameSparks.Api.Responses;
using GameSparks.Api.Requests;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using Newtonsoft.Json;
using System.Linq;
using Facebook.Unity;
using DRAVETIA;
using Chezz;

/// <summary>
/// Awake keeps only the first instance and marks its GameObject to survive scene loads, so the
/// profile and flags below persist across scenes.
/// </summary>
public class UserDataManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake and never cleared here; later copies destroy themselves instead of
    /// replacing it.
    /// </summary>
    private static UserDataManager instance = null;
    /// <summary>
    /// Raised after profile fields change from server responses, offline loads or saves; it carries
    /// no arguments, so listeners read UserProfile themselves.
    /// </summary>
    public UnityEvent OnUserDataRefreshed = new UnityEvent();

    /// <summary>
    /// Becomes true only in a successful GetProfile response; StartOfflineGame sets it back to
    /// false.
    /// </summary>
    private bool _isConnected;
    /// <summary>
    /// Set true by a successful GetProfile or by an offline start with a stored profile; Logout and
    /// a save conflict in SaveProgression reset it, and SaveProgression polls it while reloading.
    /// </summary>
    private bool _profileLoaded;
    /// <summary>
    /// Null until LoadLocalProfile or UpdateInformation creates it, so members that dereference it
    /// need one of those to have run first.
    /// </summary>
    public UserProfile UserProfile
    {
        get
        {
            return _userProfile;
        }
    }
    public bool IsConnected
    {
        get
        {
            return _isConnected;
        }
    }

    /// <summary>
    /// Returns null until the first instance's Awake has run.
    /// </summary>
    public static UserDataManager Instance
    {
        get
        {
            return instance;
        }
    }
    /// <summary>
    /// Shared by DoAddXP, DoWinGame, DoLoseGame and LoseGame, so it reflects whichever of them last
    /// changed it; callers poll it to know when result data is ready.
    /// </summary>
    public bool RequestDone
    {
        get
        {
            return _requestDone;
        }
    }

    public bool ProfileLoaded
    {
        get
        {
            return _profileLoaded;
        }
    }

    /// <summary>
    /// Kept across scenes for other code to read and write; nothing in this class uses it.
    /// </summary>
    public bool HasLoadedLobby
    {
        get
        {
            return _hasLoadedLobby;
        }
        set
        {
            _hasLoadedLobby = value;
        }
    }

    void Awake()
    {
        _profileLoaded = false;

        // These global settings run before the duplicate check, so a duplicate instance also
        // applies them before it is destroyed.
        Application.targetFrameRate = 30;
        Input.multiTouchEnabled = false;

        // The first instance becomes the singleton and survives scene changes; any later copy,
        // such as one in a reloaded start scene, removes its whole GameObject.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Builds a default profile, then replaces it with the stored JSON when the key exists; the key
    /// is the same one SaveProfileLocal writes.
    /// </summary>
    private void LoadLocalProfile()
    {
        // The constructor argument is true only when nothing is stored; when a stored profile
        // exists, this object is replaced by the deserialized one on the next step.
        _userProfile = new UserProfile(!PlayerPrefs.HasKey("SerializedProfile"));
        if (PlayerPrefs.HasKey("SerializedProfile"))
        {
            _userProfile = JsonConvert.DeserializeObject<UserProfile>(PlayerPrefs.GetString("SerializedProfile"));
        }
    }

    /// <summary>
    /// Entry point when no server connection is available; it needs LoginManager and, with a stored
    /// profile, MenuFlowController to be present.
    /// </summary>
    internal void StartOfflineGame()
    {
        _isConnected = false;

        // With a stored profile the menu can continue offline; without one there is nothing to
        // show, so a localized loading message appears and the login manager's coroutine waits for
        // a connection.
        if (PlayerPrefs.HasKey("SerializedProfile"))
        {
            Debug.Log("use offline");
            LoadLocalProfile();
            OnUserDataRefreshed.Invoke();
            MenuFlowController.Instance.OnLoginOver();
            // Set after the event and the menu callback, so listeners invoked above still see
            // ProfileLoaded as false.
            _profileLoaded = true;
        }
        else
        {
            Debug.Log("wait");
            LoginManager.Instance.Controller.StartLoading("txt_couldnotconnectprofile".Localize());
            StartCoroutine(LoginManager.Instance.WaitForConnection());
        }
    }

    /// <summary>
    /// Polls every frame, so each branch must be guarded by flags that turn false once its work
    /// starts.
    /// </summary>
    void Update()
    {
        // _isRestoring stops a second restore from starting while one runs; the local-profile key
        // is deleted only by a successful SaveProgression response, so if that fails a new restore
        // starts after the current one ends.
        if (GS.Authenticated && PlayerPrefs.HasKey("UseLocalProfile") && !_isRestoring && !LoginManager.Instance.IsLoggingIn)
        {
            Debug.Log("restore");
            StartCoroutine(RestoreLocalData());
        }
        else if (GS.Available && !GS.Authenticated && !_isRestoring && !LoginManager.Instance.IsLoggingIn)
        {
            Debug.Log("handle available");
            LoginManager.Instance.HandleGameSparksAvailable();
        }
    }

    /// <summary>
    /// Serializes the entire profile with Json.NET under the key LoadLocalProfile and
    /// StartOfflineGame check; win, lose, save and profile-load paths all call it to keep the
    /// offline copy current.
    /// </summary>
    public void SaveProfileLocal()
    {
        PlayerPrefs.SetString("SerializedProfile", JsonConvert.SerializeObject(_userProfile));
    }

    private UserProfile _userProfile;
    /// <summary>
    /// Set by DoSaveArmyProfile and cleared in the SAVE_LOADOUT response callback, whether or not
    /// the response has errors.
    /// </summary>
    private bool _isSaving;
    /// <summary>
    /// Server id of the current online game, read from the START_GAME response and sent with the
    /// rating, win and lose events; it keeps the previous game's id if that response has no
    /// gameData.
    /// </summary>
    private string _currentGameId;
    /// <summary>
    /// True while RestoreLocalData runs; Update checks it to avoid starting overlapping restores or
    /// login handling.
    /// </summary>
    private bool _isRestoring;

    /// <summary>
    /// Registers an online or fake game with the server and records analytics; offline non-fake
    /// games and story games return early without a server record or a new game id.
    /// </summary>
    internal void StartGame()
    {
        // Assumes a GameParameter exists in the loaded scene; the checks below dereference it
        // directly.
        GameParameter parameter = FindObjectOfType<GameParameter>();
        if (parameter.IsOffline && !parameter.IsFake)
        {
            return;
        }

        if (parameter.IsStoryMode)
        {
            return;
        }

        // Ranked games also record the entry price as a consumed currency resource; friend
        // challenges record only the game type.
        if (parameter.IsRanked)
        {
            Analytics.CustomEvent("StartGame", new Dictionary<string, object>
            {
                { "GameType", "Ranked" }
            });
            DRAVETIA.SingletonUnity<DRAVETIA.FireRooster>.Instance.RecordEvent(new DRAVETIA.Event.EventResourceConsumed() //Pay an entry price on ranked
                    .SetItemId("MatchMakingPriceEntry")
                    .SetFlowName("Game_StartRankedMatchMaking")
                    .SetItemType(Constants.kCurrencyName)
                    .SetItemAmount(Constants.kEntryPrice));
        }
        else
        {
            Analytics.CustomEvent("StartGame", new Dictionary<string, object>
            {
                { "GameType", "FriendChallenge" }
            });
        }

        // The mode attribute tells the server which kind of game to create; the response's
        // gameData holds an _id object whose $oid string becomes the game id, and its script data
        // holds the updated currency balance.
        new LogEventRequest()
            .SetEventKey("START_GAME")
            .SetEventAttribute(Constants.kGameMode, parameter.IsRanked ? "Ranked" : "FriendChallenge")
            .Send((response) =>
            {
                if (!response.HasErrors)
                {
                    Debug.Log("Game started !");
                    var data = response.ScriptData.GetGSData("gameData");
                    if (data != null)
                    {
                        // Read only when gameData is present; otherwise _currentGameId and
                        // PawnCount keep their previous values.
                        _currentGameId = data.GetGSData("_id").GetString("$oid");

                        // GetInt returns a nullable value, so this cast throws if the currency key
                        // is missing from the script data.
                        _userProfile.PawnCount = (int)response.ScriptData.GetInt(Constants.kCurrencyName);

                        Debug.Log("start game : " + _currentGameId);
                    }
                    else
                    {
                        Debug.LogError("Game Data null.");
                    }

                    // Sent on every successful response, even when gameData was null, in which
                    // case the gameID field carries the previous game's id.
                    DRAVETIA.SingletonUnity<DRAVETIA.FireRooster>.Instance.RecordEvent("onlineGameStarted",
                        new Dictionary<string, object>()
                        {
                                    { "gameType", parameter.IsRanked?"Ranked":"FriendChallenge"},
                                    { "gameID",_currentGameId},
                                    { "isFake", parameter.IsFake},
                                    { "equippedCrown", _userProfile.KingEquippedCrown},
                                    { "equippedSkinSet", _userProfile.EquippedSkinSet},
                                    { "playerRating", _userProfile.rating},
                                    { "playerLevel", _userProfile.VisualLevel}
                        }
                    );
                }
                else
                {
                    Debug.Log("Error Starting game...");
                }
            });
    }

    /// <summary>
    /// Reports the result to the server and yields once per frame until the callback sets isDone;
    /// errors are only logged, so the coroutine ends either way and the caller continues.
    /// </summary>
    private IEnumerator UpdateRating(string opponentID, string win)
    {
        bool isDone = false;

        GameParameter param = FindObjectOfType<GameParameter>();
        // Ranked games send a plain log event; friend challenges send a challenge event bound to
        // param.ChallengeId, and both carry the same game, opponent and result attributes.
        if (param.IsRanked)
        {
            Analytics.CustomEvent("EndOnlineGame", new Dictionary<string, object>
            {
                { "GameType", "Ranked" }
            });
            new LogEventRequest()
            .SetEventKey("UDPATE_RATING")
            .SetEventAttribute(Constants.kGameId, _currentGameId)
            .SetEventAttribute(Constants.kOpponentId, opponentID)
            .SetEventAttribute(Constants.kWin, win)
            .Send((response) =>
            {
                Debug.Log("Online Game Ended");
                isDone = true;
                if (response.HasErrors)
                {
                    Debug.Log("Error updating rating : " + response.Errors.JSON);
                }
            });
        }
        else
        {
            Analytics.CustomEvent("EndOnlineGame", new Dictionary<string, object>
            {
                { "GameType", "FriendChallenge" }
            });
            new LogChallengeEventRequest()
            .SetEventKey("UDPATE_CHALLENGE")
            .SetChallengeInstanceId(param.ChallengeId)
            .SetEventAttribute(Constants.kGameId, _currentGameId)
            .SetEventAttribute(Constants.kOpponentId, opponentID)
            .SetEventAttribute(Constants.kWin, win)
            .Send((response) =>
            {
                isDone = true;
                if (response.HasErrors)
                {
                    Debug.Log("Error updating rating : " + response.Errors.JSON);
                }
            });
        }

        // The loop keeps the caller's yield return pending until the server callback runs, so the
        // follow-up win or lose event is sent only after the rating update.
        while (!isDone)
        {
            yield return null;
        }
    }

    /// <summary>
    /// The default empty opponent id is passed through unchanged to UpdateRating.
    /// </summary>
    internal void WinGame(string opponentId = "")
    {
        StartCoroutine(DoWinGame(opponentId));
    }

    /// <summary>
    /// Clears the cached picture when a profile exists and marks the profile as not loaded; the
    /// profile object and the connection flag are kept.
    /// </summary>
    public void Logout()
    {
        if (_userProfile != null)
        {
            _userProfile.ResetPicture();
        }

        _profileLoaded = false;
    }

    public void AddXP(int xp)
    {
        StartCoroutine(DoAddXP(xp));
    }

    /// <summary>
    /// Sends the XP gain and copies the server's xp, level and level bounds into the profile.
    /// ResultHolder deltas are added rather than assigned, so several grants before one results
    /// screen add up: profile xp 100, server returns 150, XpDifference grows by 50.
    /// </summary>
    IEnumerator DoAddXP(int xp)
    {
        _requestDone = false;

        // Without authentication the request finishes at once and no XP is granted locally.
        if (GS.Authenticated)
        {
            new LogEventRequest()
                .SetEventKey("ADD_XP")
                .SetEventAttribute(Constants.kXp, xp)
                .Send((response) =>
                {
                    if (!response.HasErrors)
                    {
                        var data = response.ScriptData;
                        if (data != null)
                        {
                            int newXp = (int)data.GetInt(Constants.kXp);
                            int lvl = (int)data.GetInt(Constants.kLevel);
                            int nextLevelXp = (int)data.GetInt(Constants.kNextLevelXp);
                            int prevLevelXp = (int)data.GetInt(Constants.kPrevLevelXp);
                            // Assumes a ResultHolder exists in the scene; the deltas are taken
                            // against the profile before it is overwritten a few lines below.
                            ResultHolder result = FindObjectOfType<ResultHolder>();
                            result.XpDifference += newXp - _userProfile.xp;
                            result.LevelDifference += lvl - _userProfile.level;
                            Debug.Log("#DRAVETIA: PREVIOUS LEVEL = " + _userProfile.level + " - CURRENT LEVEL = " + lvl);
                            // Stored levels are reported shifted by one: stored level 2 rising to
                            // 3 is recorded as previous 3 and current 4.
                            if (_userProfile.level < lvl)
                            {
                                DRAVETIA.SingletonUnity<DRAVETIA.FireRooster>.Instance.RecordEvent
                                    (new DRAVETIA.Event.EventLevelUp()
                                    .SetPreviousUserLevel(_userProfile.level + 1)
                                    .SetCurrentUserLevel(lvl + 1));
                            }

                            _userProfile.xp = newXp;
                            _userProfile.level = lvl;
                            _userProfile.nextLevelXp = nextLevelXp;
                            _userProfile.prevLevelXp = prevLevelXp;
                        }
                    }
                    else
                    {
                        Debug.Log("Error adding XP" + response.Errors.JSON);
                    }
                    // Set in the callback on both success and error, so the wait loop below always
                    // ends once a response arrives.
                    _requestDone = true;
                });
        }
        else
        {
            _requestDone = true;
        }

        // Callers that yield on this coroutine resume only after the response has been applied.
        while (!_requestDone)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Offline non-fake and story games are handled locally and finish at once; online games report
    /// the rating, send WIN_GAME and leave _requestDone false until its callback runs.
    /// </summary>
    IEnumerator DoWinGame(string opponentId)
    {
        _requestDone = false;

        GameParameter param = FindObjectOfType<GameParameter>();
        ResultHolder result = FindObjectOfType<ResultHolder>();
        // Story mode counts as offline even for fake games, matching the early returns in
        // StartGame.
        if ((param.IsOffline && !param.IsFake) || param.IsStoryMode)
        {
            Analytics.CustomEvent("EndOfflineGame", new Dictionary<string, object>
            {
                { "Result", "Win" },
                { "Level", param.LevelData.Name }
            });
            Debug.Log("win offline game");
            // The local result is saved before any story progress, so the results screen has its
            // win state even if the save below takes several frames.
            result.SaveResult(true);

            if (param.IsStoryMode)
            {
                Debug.Log("# Win Story Mode Level");
                // Only the first clear of a level advances progress: with CurrentLevel 3, winning
                // LevelIndex 3 moves it to 4, while replaying LevelIndex 1 changes nothing.
                if (param.LevelIndex >= Instance.UserProfile.CurrentLevel)
                {
                    //increment and upload to GS
                    Instance.UserProfile.CurrentLevel++;
                    //Save to GS to get rewards
                    int xp = Instance.UserProfile.xp;
                    // These snapshots are taken before saving so the deltas below include whatever
                    // the server or the local rewards change.
                    int lvl = Instance.UserProfile.level;
                    int pawn = instance.UserProfile.PawnCount;
                    List<string> inventory = new List<string>(Instance.UserProfile.Inventory);
                    // On a successful authenticated save, the server's xp, currency, level and
                    // inventory overwrite the profile; when not authenticated, SaveProgression
                    // sets the local-profile key, which makes the branch below grant the rewards
                    // locally.
                    yield return StartCoroutine(Instance.SaveProgression());
                    Debug.Log(string.Empty);
                    // Checked after the save, so it also covers an authenticated save that failed
                    // earlier and left the key set.
                    if (PlayerPrefs.HasKey("UseLocalProfile"))
                    {
                        Debug.Log("Has key UseLocalProfile is true");
                        Instance.UserProfile.xp += Constants.kXpReward;
                        instance.UserProfile.PawnCount += Constants.kPawnReward;
                        // At most one level is added per win and nextLevelXp is left unchanged;
                        // the comparison is strict, so with nextLevelXp 100 an xp of 100 adds no
                        // level but 101 does.
                        if (Instance.UserProfile.xp > Instance.UserProfile.nextLevelXp)
                        {
                            Instance.UserProfile.level += 1;
                            Debug.Log("#DRAVETIA: PREVIOUS LEVEL = " + lvl + " - CURRENT LEVEL = " + Instance.UserProfile.level);
                            DRAVETIA.SingletonUnity<DRAVETIA.FireRooster>.Instance.RecordEvent
                            (new DRAVETIA.Event.EventLevelUp()
                            .SetPreviousUserLevel(lvl + 1)
                            .SetCurrentUserLevel(lvl + 2));
                        }
                        //Search for an item to reward
                        StoryModeReward reward = GameDataManager.Instance.Rewards.Find(r => r.LevelIndex == Instance.UserProfile.CurrentLevel);
                        if (reward != null)
                        {
                            Instance.UserProfile.Inventory.Add(reward.Item);
                        }
                        // Writes the locally granted rewards to PlayerPrefs so they survive until
                        // the pending sync with the server.
                        Instance.SaveProfileLocal();
                    }
                    // CurrentLevel equals 1 only right after the first story level is cleared for
                    // the first time.
                    if (Instance.UserProfile.CurrentLevel == 1)
                    {
                        AchievementsManager.Instance.CompleteAchievement("Grasshoper");
                    }
                    // Differences against the snapshots are correct for both paths, whether the
                    // server response or the local rewards changed the profile.
                    result.XpDifference = Instance.UserProfile.xp - xp;
                    result.LevelDifference = Instance.UserProfile.level - lvl;
                    result.PawnDifference = instance.UserProfile.PawnCount - pawn;
                    result.NewItems = new List<string>();
                    // Any inventory id missing from the snapshot counts as new: a snapshot of
                    // [crownA] and a current inventory of [crownA, skinB] yields NewItems [skinB].
                    for (int i = 0; i < Instance.UserProfile.Inventory.Count; i++)
                    {
                        if (!inventory.Contains(Instance.UserProfile.Inventory[i]))
                        {
                            result.NewItems.Add(Instance.UserProfile.Inventory[i]);
                        }
                    }
                }
            }
        }
        else
        {
            // Only the master client, or a game in Photon offline mode, reports the rating; other
            // clients wait four seconds instead before sending WIN_GAME.
            if (PhotonNetwork.isMasterClient || PhotonNetwork.offlineMode)
            {
                yield return StartCoroutine(UpdateRating(opponentId, "win"));
            }
            else
            {
                yield return new WaitForSeconds(4);
            }
            new LogEventRequest()
                .SetEventKey("WIN_GAME")
                .SetEventAttribute(Constants.kGameId, _currentGameId)
                .Send((response) =>
                {
                    if (!response.HasErrors)
                    {
                        Debug.Log("win game : " + _currentGameId);
                        if (param.IsRanked)
                        {
                            AchievementsManager.Instance.CompleteAchievement("Champion");
                            // Uses local clock time against param.StartTime, so the achievement
                            // requires the win within 30 seconds of that stored start.
                            if ((System.DateTime.Now - param.StartTime).TotalSeconds <= 30)
                            {
                                AchievementsManager.Instance.CompleteAchievement("ThunderStrike");
                            }
                        }
                        // Friend challenges with a positive bet unlock their achievement
                        // independently of the ranked ones above.
                        if (param.IsFriendChallenge && param.BetAmount > 0)
                        {
                            AchievementsManager.Instance.CompleteAchievement("Love");
                        }
                        var data = response.ScriptData;
                        if (data != null)
                        {
                            int xp = (int)data.GetInt(Constants.kXp);
                            int lvl = (int)data.GetInt(Constants.kLevel);
                            int rating = (int)data.GetInt(Constants.kRating);
                            Debug.Log("#DRAVETIA: PREVIOUS LEVEL = " + _userProfile.level + " - CURRENT LEVEL = " + lvl);

                            // Same shifted reporting as in DoAddXP: stored level 4 rising to 5 is
                            // recorded as 5 and 6.
                            if (_userProfile.level < lvl)
                            {
                                DRAVETIA.SingletonUnity<DRAVETIA.FireRooster>.Instance.RecordEvent
                                    (new DRAVETIA.Event.EventLevelUp()
                                    .SetPreviousUserLevel(_userProfile.level + 1)
                                    .SetCurrentUserLevel(lvl + 1));
                            }

                            // The differences must be computed before the profile fields are
                            // overwritten just below; reordering would make every delta zero.
                            result.XpDifference = xp - _userProfile.xp;
                            result.LevelDifference = lvl - _userProfile.level;
                            result.RatingDifference = rating - UserProfile.rating;
                            _userProfile.xp = xp;
                            _userProfile.nextLevelXp = (int)data.GetInt(Constants.kNextLevelXp);
                            _userProfile.prevLevelXp = (int)data.GetInt(Constants.kPrevLevelXp);
                            _userProfile.level = lvl;
                            _userProfile.rating = rating;

                            DRAVETIA.SingletonUnity<DRAVETIA.FireRooster>.Instance.RecordEvent("onlineGameEnded",
                            new Dictionary<string, object>()
                            {
                                        { "gameType", param.IsRanked?"Ranked":"FriendChallenge"},
                                        { "gameID", _currentGameId},
                                        { "gameResult", "win"},
                                        { "isFake", param.IsFake},
                                        { "equippedCrown", _userProfile.KingEquippedCrown},
                                        { "equippedSkinSet", _userProfile.EquippedSkinSet},
                                        { "playerRating", _userProfile.rating},
                                        { "experienceGained", result.XpDifference},
                                        { "playerLevel", _userProfile.VisualLevel}
                            });

                            // The currency delta includes whatever the server paid out: PawnCount
                            // 200 and a returned balance of 250 gives PawnDifference 50.
                            int pawn = (int)data.GetInt(Constants.kCurrencyName);
                            result.PawnDifference = pawn - _userProfile.PawnCount;
                            _userProfile.PawnCount = pawn;

                            if (param.IsRanked)
                            {
                                DRAVETIA.SingletonUnity<DRAVETIA.FireRooster>.Instance.RecordEvent(new DRAVETIA.Event.EventResourceObtained() //Get the prize on ranked
                                    .SetItemId("MatchMakingReward")
                                    .SetFlowName("Game_WinRankedMatchMaking")
                                    .SetItemType(Constants.kCurrencyName)
                                    .SetItemAmount(Constants.kEntryPrice));
                            }

                            // Online wins grant no items, so the results screen gets an empty list
                            // rather than a stale one from a previous game.
                            result.NewItems = new List<string>();
                            SaveProfileLocal();
                            OnUserDataRefreshed.Invoke();
                        }
                    }
                    else
                    {
                        Debug.Log("Error winning game..." + response.Errors.JSON);
                    }
                    // Set after both success and error, so callers waiting on RequestDone always
                    // resume once the response arrives.
                    _requestDone = true;
                });
            // Skips the final assignment below so _requestDone stays false until the WIN_GAME
            // callback sets it.
            yield break;
        }
        // Reached only by the offline and story branch, which has nothing left to wait for.
        _requestDone = true;

    }

    /// <summary>
    /// Mirrors the online half of DoWinGame for a loss; unlike the win path, fake games also report
    /// the rating, and non-reporting clients wait two seconds. The coroutine ends once the request
    /// is sent; callers wait on RequestDone instead.
    /// </summary>
    IEnumerator DoLoseGame(string opponentId)
    {
        _requestDone = false;
        GameParameter param = FindObjectOfType<GameParameter>();
        // Fake games report the rating even on a non-master client; other non-master clients only
        // wait.
        if (PhotonNetwork.isMasterClient || param.IsFake)
        {
            yield return StartCoroutine(UpdateRating(opponentId, "lose"));
        }
        else
        {
            yield return new WaitForSeconds(2);
        }

        new LogEventRequest()
            .SetEventKey("LOSE_GAME")
            .SetEventAttribute(Constants.kGameId, _currentGameId)
            .Send((response) =>
            {
                if (!response.HasErrors)
                {
                    Debug.Log("lose game : " + _currentGameId);
                    var data = response.ScriptData;
                    if (data != null)
                    {
                        ResultHolder result = FindObjectOfType<ResultHolder>();
                        int xp = (int)data.GetInt(Constants.kXp);
                        int lvl = (int)data.GetInt(Constants.kLevel);
                        int rating = (int)data.GetInt(Constants.kRating);
                        Debug.Log("#DRAVETIA: PREVIOUS LEVEL = " + _userProfile.level + "CURRENT LEVEL = " + lvl);
                        if (_userProfile.level < lvl)
                        {
                            DRAVETIA.SingletonUnity<DRAVETIA.FireRooster>.Instance.RecordEvent
                                (new DRAVETIA.Event.EventLevelUp()
                                .SetPreviousUserLevel(_userProfile.level + 1)
                                .SetCurrentUserLevel(lvl + 1));
                        }
                        // Computed before the profile is overwritten, as in DoWinGame, so each
                        // delta compares the old and new server values.
                        result.XpDifference = xp - _userProfile.xp;
                        result.LevelDifference = lvl - _userProfile.level;
                        result.RatingDifference = rating - UserProfile.rating;
                        _userProfile.xp = xp;
                        _userProfile.nextLevelXp = (int)data.GetInt(Constants.kNextLevelXp);
                        _userProfile.prevLevelXp = (int)data.GetInt(Constants.kPrevLevelXp);
                        _userProfile.level = lvl;
                        _userProfile.rating = rating;
                        DRAVETIA.SingletonUnity<DRAVETIA.FireRooster>.Instance.RecordEvent("onlineGameEnded",
                            new Dictionary<string, object>()
                            {
                                        { "gameType", param.IsRanked?"Ranked":"FriendChallenge"},
                                        { "gameID", _currentGameId},
                                        { "gameResult", "lose"},
                                        { "isFake", param.IsFake},
                                        { "equippedCrown", _userProfile.KingEquippedCrown},
                                        { "equippedSkinSet", _userProfile.EquippedSkinSet},
                                        { "playerRating", _userProfile.rating},
                                        { "experienceGained", result.XpDifference},
                                        { "playerLevel", _userProfile.VisualLevel}
                            }
                        );
                        // A loss can still change the currency balance, and the delta shows that
                        // change to the results screen.
                        int currency = (int)data.GetInt(Constants.kCurrencyName);
                        result.PawnDifference = currency - _userProfile.PawnCount;
                        _userProfile.PawnCount = currency;
                        result.NewItems = new List<string>();

                        SaveProfileLocal();
                        OnUserDataRefreshed.Invoke();
                    }
                    else
                    {
                        // With no script data the profile and ResultHolder keep their old values,
                        // but _requestDone is still set below so waiters are not blocked.
                        Debug.Log("no Data...");
                    }
                }
                else
                {
                    Debug.Log("Error losing game..." + response.Errors.JSON);
                }
                _requestDone = true;
            });
    }

    /// <summary>
    /// Sends online and fake losses that are not story mode to the server; offline and story losses
    /// only save a local result and mark the request done at once.
    /// </summary>
    internal void LoseGame(string opponentId = "")
    {
        GameParameter param = FindObjectOfType<GameParameter>();
        // Looked up up front but used only in the offline branch.
        ResultHolder result = FindObjectOfType<ResultHolder>();
        if ((!param.IsOffline || param.IsFake) && !param.IsStoryMode)
        {
            //Online
            StartCoroutine(DoLoseGame(opponentId));
        }
        else
        {
            Analytics.CustomEvent("EndOfflineGame", new Dictionary<string, object>
            {
                { "Result", "Lose" },
                { "Level", param.LevelData.Name }
            });
            Debug.Log("lose offline game");
            result.SaveResult(false);
            _requestDone = true;
        }
    }

    /// <summary>
    /// Sets the region locally first, so the profile changes even when the send fails or the player
    /// is offline; the response is not checked and the coroutine ends once any reply arrives.
    /// </summary>
    public IEnumerator SaveRegion(int region)
    {
        _userProfile.Region = region;
        bool done = false;

        if (GS.Authenticated)
        {
            new LogEventRequest()
            .SetEventKey("SAVE_REGION")

            .SetEventAttribute(Constants.kRegion, _userProfile.Region)

            .Send((response) =>
            {
                done = true;

            });
        }
        else
        {
            done = true;
        }

        while (!done)
        {
            yield return null;
        }
    }


    /// <summary>
    /// Saves locally first, then sends the story progress; on success the server's currency, xp,
    /// level and inventory replace the local values, and on a conflict error the whole profile is
    /// reloaded before the coroutine ends.
    /// </summary>
    public IEnumerator SaveProgression()
    {
        bool done = false;
        bool refresh = false;

        SaveProfileLocal();

        if (GS.Authenticated)
        {
            new LogEventRequest()
            .SetEventKey("SAVE_PROGRESSION")

            .SetEventAttribute(Constants.kCurrentLevel, _userProfile.CurrentLevel)
            .SetEventAttribute(Constants.kCurrentStory, _userProfile.CurrentStory)
            .SetEventAttribute(Constants.kIsNewProfile, _userProfile.IsNewProfile.ToString())

            .Send((response) =>
            {
                done = true;

                if (!response.HasErrors)
                {
                    // Removing the key stops Update from starting another restore and stops
                    // DoWinGame from granting story rewards locally.
                    PlayerPrefs.DeleteKey("UseLocalProfile");

                    _userProfile.PawnCount = (int)response.ScriptData.GetInt(Constants.kCurrencyName);

                    // Missing xp values fall back to 0; the level is read as a float and
                    // truncated, so 3.0 becomes 3.
                    _userProfile.xp = response.ScriptData.GetInt(Constants.kXp) ?? 0;
                    _userProfile.prevLevelXp = response.ScriptData.GetInt(Constants.kPrevLevelXp) ?? 0;
                    _userProfile.nextLevelXp = response.ScriptData.GetInt(Constants.kNextLevelXp) ?? 0;
                    _userProfile.level = (int)(response.ScriptData.GetFloat(Constants.kLevel) ?? 0);
                    // The inventory is rebuilt from the catalog, so only ids that appear among the
                    // king items or skin sets survive; any other item in the local list is
                    // dropped.
                    _userProfile.Inventory = new List<string>();

                    GSData inventory = response.ScriptData.GetGSData("inventory");
                    if (inventory != null)
                    {
                        // Each catalog id is kept only when the server count is above zero: with
                        // inventory {crownA: 2, skinB: 0}, only crownA is added.
                        List<Item> kings = GameDataManager.Instance.GetPieceData(PieceType.King).AvailableItems;
                        foreach (Item k in kings)
                        {
                            long? ownedKing = inventory.GetNumber(k.Id);
                            if (ownedKing != null)
                            {
                                if (ownedKing > 0)
                                {
                                    _userProfile.Inventory.Add(k.Id);
                                }
                            }
                        }

                        List<SkinSet> sets = GameDataManager.Instance.SkinSets;
                        foreach (SkinSet skinSet in sets)
                        {
                            long? ownedSkin = inventory.GetNumber(skinSet.Id);
                            if (ownedSkin != null)
                            {
                                if (ownedSkin > 0)
                                {
                                    _userProfile.Inventory.Add(skinSet.Id);
                                }
                            }
                        }
                    }

                    OnUserDataRefreshed.Invoke();
                }
                else
                {
                    // Only an error whose "error" value is exactly "conflict" triggers a reload;
                    // any other error leaves the local profile as it is.
                    if (response.Errors.GetString("error") == "conflict")
                    {
                        Debug.Log("Conflict -> Refresh");
                        refresh = true;
                    }
                }
            });
        }
        else
        {
            // Offline saves mark the local profile as pending so that Update or UpdateInformation
            // later push it to the server.
            done = true;
            PlayerPrefs.SetInt("UseLocalProfile", 1);
            OnUserDataRefreshed.Invoke();
        }

        while (!done)
        {
            yield return null;
        }

        // Reloads from the server and waits until GetProfile succeeds; if GetProfile keeps
        // failing, _profileLoaded stays false and this loop never ends.
        if (refresh)
        {
            _profileLoaded = false;
            GetProfile();
            while (!_profileLoaded)
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Wraps SaveArmyProfile so callers can yield until the SAVE_LOADOUT callback clears _isSaving;
    /// it sets the flag before the call because that callback resets it.
    /// </summary>
    public IEnumerator DoSaveArmyProfile()
    {
        _isSaving = true;
        SaveArmyProfile();

        while (_isSaving)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Saves the loadout locally, then sends the name-setup flag, the per-piece speed and cooldown
    /// upgrades, the equipped crown and skin set, and the public data to the server.
    /// </summary>
    internal void SaveArmyProfile()
    {
        SaveProfileLocal();

        if (GS.Authenticated)
        {
            new LogEventRequest()
            .SetEventKey("SAVE_LOADOUT")

            .SetEventAttribute(Constants.kUserNameSetup, _userProfile.HasSetupUserName.ToString())

            .SetEventAttribute(Constants.kArmyPawnSpeed, _userProfile.PawnSpeed)
            .SetEventAttribute(Constants.kArmyTowerSpeed, _userProfile.TowerSpeed)
            .SetEventAttribute(Constants.kArmyKnightSpeed, _userProfile.KnightSpeed)
            .SetEventAttribute(Constants.kArmyBishopSpeed, _userProfile.BishopSpeed)
            .SetEventAttribute(Constants.kArmyQueenSpeed, _userProfile.QueenSpeed)
            .SetEventAttribute(Constants.kArmyKingSpeed, _userProfile.KingSpeed)

            .SetEventAttribute(Constants.kArmyPawnCooldown, _userProfile.PawnCooldown)
            .SetEventAttribute(Constants.kArmyTowerCooldown, _userProfile.TowerCooldown)
            .SetEventAttribute(Constants.kArmyKnightCooldown, _userProfile.KnightCooldown)
            .SetEventAttribute(Constants.kArmyBishopCooldown, _userProfile.BishopCooldown)
            .SetEventAttribute(Constants.kArmyQueenCooldown, _userProfile.QueenCooldown)
            .SetEventAttribute(Constants.kArmyKingCooldown, _userProfile.KingCooldown)

            .SetEventAttribute(Constants.kKingEquippedCrown, _userProfile.KingEquippedCrown)
            .SetEventAttribute(Constants.kEquippedSkin, _userProfile.EquippedSkinSet)
            .SetEventAttribute(Constants.kPublic, _userProfile.SerializePublic())

            .Send((response) =>
            {
                // Cleared before the error check, so DoSaveArmyProfile also resumes after a failed
                // save.
                _isSaving = false;
                if (!response.HasErrors)
                {
                    // The server's progress values overwrite the local ones, so a loadout save
                    // also pulls in xp and level changes made on the server.
                    _userProfile.xp = response.ScriptData.GetInt(Constants.kXp) ?? 0;
                    _userProfile.prevLevelXp = response.ScriptData.GetInt(Constants.kPrevLevelXp) ?? 0;
                    _userProfile.nextLevelXp = response.ScriptData.GetInt(Constants.kNextLevelXp) ?? 0;
                    _userProfile.level = (int)(response.ScriptData.GetFloat(Constants.kLevel) ?? 0);

                    OnUserDataRefreshed.Invoke();
                }
                else
                {
                    Debug.Log("Error Saving Player Data...");
                }
            });
        }
        else
        {
            // Offline, the loadout exists only in PlayerPrefs until the pending flag makes a later
            // restore send it.
            PlayerPrefs.SetInt("UseLocalProfile", 1);
            OnUserDataRefreshed.Invoke();
        }
    }
    /// <summary>
    /// Sends the Google Play receipt and signed data for server verification; on success it plays
    /// the currency animation, refreshes account data through UpdateInformation and records the
    /// purchase in analytics, and on failure records the store and server errors together.
    /// </summary>
    internal void VerifiedPurchaseItem(VoxelBusters.NativePlugins.BillingTransaction transaction, VoxelBusters.NativePlugins.BillingProduct product)
    {
        new GooglePlayBuyGoodsRequest()
            .SetSignature(transaction.TransactionReceipt)
            .SetSignedData(transaction.RawPurchaseData)
            .Send((response) =>
            {
                if (!response.HasErrors)
                {
                    // The animation uses the price held by QuickPurchaseController, while the real
                    // balance arrives through UpdateInformation's account details.
                    CurrencyController.Instance.PlayModifyCurrency(QuickPurchaseController.Instance.VirtualPrice);
                    Debug.Log("Virtual Goods Bought Successfully...");
                    UpdateInformation(UserProfile.Id);

                    DRAVETIA.SingletonUnity<DRAVETIA.FireRooster>.Instance.RecordEvent(new DRAVETIA.Event.EventTransactionCompleted()
                            .SetFlowName(MenuFlowController.Instance.CurrentSubMenu.ToString())
                            .SetProductId(transaction.ProductIdentifier)
                            .SetStoreId("googleplay")
                            .SetProductPrice((int)(product.Price * 100))
                            .SetCurrencyType(product.CurrencyCode)
                            .SetTransactionId(product.FireRoosterTx)
                            .AddParam("store_tx_id", transaction.TransactionIdentifier)
                            .SetReceiptInfo(transaction.TransactionReceipt)
                            .SetReceiptDate(transaction.TransactionDateUTC));

                    DRAVETIA.SingletonUnity<DRAVETIA.FireRooster>.Instance.RecordEvent(new DRAVETIA.Event.EventResourceObtained()
                    .SetFlowName(MenuFlowController.Instance.CurrentSubMenu.ToString())
                    .SetItemId(transaction.ProductIdentifier)
                    .SetItemType(Constants.kCurrencyName)
                    .SetItemAmount(Mathf.Abs(QuickPurchaseController.Instance.VirtualPrice))
                    .SetTransactionID(transaction.TransactionIdentifier));

                    Debug.Log("DRAVETIA TRANSACTION COMPLETED - _tx_id:" + product.FireRoosterTx);

                    // Any exception from the Unity Analytics transaction call is discarded, so it
                    // cannot stop the purchase handling.
                    try
                    {
                        Analytics.Transaction(transaction.ProductIdentifier, (decimal)product.Price,
                        product.CurrencySymbol, transaction.TransactionIdentifier,
                        transaction.TransactionReceipt);
                    }
                    catch (System.Exception)
                    {

                    }
                }
                else
                {
                    Debug.Log("Error Buying Virtual Goods...");

                    DRAVETIA.SingletonUnity<DRAVETIA.FireRooster>.Instance.RecordEvent(new DRAVETIA.Event.EventTransactionFailed()
                        .SetFlowName(MenuFlowController.Instance.CurrentSubMenu.ToString())
                        .SetProductId(transaction.ProductIdentifier)
                        .SetStoreId("googleplay")
                        .SetProductPrice((int)(product.Price * 100))
                        .SetCurrencyType(product.CurrencyCode)
                        .SetTransactionId(product.FireRoosterTx)
                        .AddParam("store_tx_id", transaction.TransactionIdentifier)
                        .SetReceiptInfo(transaction.TransactionReceipt)
                        .SetReceiptDate(transaction.TransactionDateUTC)
                        .SetTransactionErrorCode("#STORE ERROR:  " + transaction.Error + " - # GAMESPARK VERIFICATION ERROR: " + response.Errors.JSON));

                    Debug.Log("DRAVETIA TRANSACTION FAILED - _tx_id:" + product.FireRoosterTx);
                }
            });
    }

    /// <summary>
    /// Buys one default skin set through the server's virtual-goods purchase; on success only the
    /// local inventory changes, and the currency balance is refreshed elsewhere.
    /// </summary>
    public void BuyBasicSkinSet()
    {
        new BuyVirtualGoodsRequest()
            .SetCurrencyType(1)
            .SetQuantity(1)
            .SetShortCode(GameDataManager.Instance.DefaultSkinSet.Id)
            .Send((response) =>
            {
                if (!response.HasErrors)
                {
                    _userProfile.Inventory.Add(GameDataManager.Instance.DefaultSkinSet.Id);
                    Debug.Log("# Buy Basic Skin Set");

                    DRAVETIA.SingletonUnity<DRAVETIA.FireRooster>.Instance.RecordEvent(new DRAVETIA.Event.EventResourceObtained()
                        .SetItemId(GameDataManager.Instance.DefaultSkinSet.Id)
                        .SetFlowName(MenuFlowController.Instance.CurrentSubMenu.ToString())
                        .SetItemType("SkinSet")
                        .SetItemAmount(1));
                }
                else
                {
                    Debug.LogError("Errorbuying first Skinset..." + response.Errors.JSON);
                }
            });
    }

    /// <summary>
    /// Same pattern as BuyBasicSkinSet for the default crown, recording the item type as Crown.
    /// </summary>
    public void BuyFirstCrown()
    {
        new BuyVirtualGoodsRequest()
            .SetCurrencyType(1)
            .SetQuantity(1)
            .SetShortCode(GameDataManager.Instance.DefaultCrown.Id)
            .Send((response) =>
            {
                if (!response.HasErrors)
                {
                    _userProfile.Inventory.Add(GameDataManager.Instance.DefaultCrown.Id);

                    DRAVETIA.SingletonUnity<DRAVETIA.FireRooster>.Instance.RecordEvent(new DRAVETIA.Event.EventResourceObtained()
                        .SetItemId(GameDataManager.Instance.DefaultCrown.Id)
                        .SetFlowName(MenuFlowController.Instance.CurrentSubMenu.ToString())
                        .SetItemType("Crown")
                        .SetItemAmount(1));
                }
                else
                {
                    Debug.LogError("Errorbuying first crown..." + response.Errors.JSON);
                }
            });
    }

    /// <summary>
    /// Entry point after authentication: it sets analytics and crash-report user ids, fetches
    /// account details, rebuilds the inventory from owned virtual goods, buys any missing default
    /// items, then either restores pending local data or loads the server profile.
    /// </summary>
    internal void UpdateInformation(string userId)
    {
        // Creates a default profile only when none exists, so data already loaded offline is kept
        // and updated in place.
        if (_userProfile == null)
        {
            _userProfile = new UserProfile(!PlayerPrefs.HasKey("SerializedProfile"));
        }
        _userProfile.Id = userId;
        // Empty or null ids are stored on the profile but not sent to analytics or crash
        // reporting.
        if (!string.IsNullOrEmpty(userId))
        {
            Analytics.SetUserId(userId);
            Fabric.Crashlytics.Crashlytics.SetUserIdentifier(userId);
        }
        new AccountDetailsRequest().Send((response) =>
        {
            if (!response.HasErrors)
            {
                Debug.Log("Account Details Found...");

                _userProfile.DisplayName = response.DisplayName;

                // The balance comes from the account's first currency; reading Value throws if the
                // response has no value for it.
                _userProfile.PawnCount = (int)response.Currency1.Value;

                // Reads the Facebook id from the account's external ids, or stores an empty string
                // when the account has none linked.
                if (response.ExternalIds != null)
                {
                    _userProfile.ExternalId = response.ExternalIds.GetString("FB");
                }
                else
                {
                    _userProfile.ExternalId = string.Empty;
                }


                // Same catalog-filtered rebuild as in SaveProgression: only king items and skin
                // sets with a count above zero are kept.
                _userProfile.Inventory = new List<string>();
                if (response.VirtualGoods != null)
                {
                    List<Item> kings = GameDataManager.Instance.GetPieceData(PieceType.King).AvailableItems;
                    foreach (Item k in kings)
                    {
                        long? ownedKing = response.VirtualGoods.GetNumber(k.Id);
                        if (ownedKing != null)
                        {
                            if (ownedKing > 0)
                            {
                                _userProfile.Inventory.Add(k.Id);
                            }
                        }
                    }

                    List<SkinSet> sets = GameDataManager.Instance.SkinSets;
                    foreach (SkinSet skinSet in sets)
                    {
                        long? ownedSkin = response.VirtualGoods.GetNumber(skinSet.Id);
                        if (ownedSkin != null)
                        {
                            if (ownedSkin > 0)
                            {
                                _userProfile.Inventory.Add(skinSet.Id);
                            }
                        }
                    }
                }

                // Both purchases are asynchronous, so the default ids join the inventory only when
                // their callbacks arrive, which may be after the profile load below has started.
                if (!_userProfile.Inventory.Contains(GameDataManager.Instance.DefaultSkinSet.Id))
                {
                    BuyBasicSkinSet();
                }

                if (!_userProfile.Inventory.Contains(GameDataManager.Instance.DefaultCrown.Id))
                {
                    BuyFirstCrown();
                }

                // Pending offline changes go to the server first, and RestoreLocalData calls
                // GetProfile itself when it finishes.
                if (PlayerPrefs.HasKey("UseLocalProfile"))
                {
                    StartCoroutine(RestoreLocalData());
                }
                else
                {
                    GetProfile();
                }
            }
            else
            {
                Debug.Log("Error Retrieving Account Details...");
            }
        });
    }

    /// <summary>
    /// Replaces the in-memory profile with the stored copy, then pushes it in order: loadout,
    /// progression, loadout again. SaveProgression may overwrite xp, level, currency and inventory
    /// with server values, so the second loadout save sends the profile as it stands after that.
    /// </summary>
    public IEnumerator RestoreLocalData()
    {
        _isRestoring = true;

        LoadLocalProfile();

        yield return StartCoroutine(DoSaveArmyProfile());
        yield return StartCoroutine(SaveProgression());
        yield return StartCoroutine(DoSaveArmyProfile());

        // GetProfile is not waited on, so _isRestoring turns false before the server profile
        // arrives.
        GetProfile();
        _isRestoring = false;
    }

    /// <summary>
    /// Loads the full player record. When the server has data, each field is copied with a default
    /// for missing keys; when it has none, the local loadout is saved to create it. In both cases
    /// the profile is then checked, listeners are notified and the connected and loaded flags are
    /// set.
    /// </summary>
    public void GetProfile()
    {
        new LogEventRequest()
        .SetEventKey("LOAD_PLAYER")
        .Send((response) =>
        {
            if (!response.HasErrors)
            {
                Debug.Log("Received Player Data From GameSparks...");
                // Upgrades, rating and equipment come from the nested player_Data object, while
                // xp, the level bounds and region come from the top-level script data.
                GSData data = response.ScriptData.GetGSData("player_Data");
                if (data != null)
                {
                    var hasSetUp = data.GetString(Constants.kUserNameSetup);
                    // Only the exact text "True" counts as set up; a missing value or any other
                    // text gives false.
                    _userProfile.HasSetupUserName = hasSetUp == true.ToString();
                    _userProfile.IsAdmin = data.GetBoolean("isAdmin") ?? false;
                    _userProfile.xp = response.ScriptData.GetInt(Constants.kXp) ?? 0;
                    _userProfile.prevLevelXp = response.ScriptData.GetInt(Constants.kPrevLevelXp) ?? 0;
                    _userProfile.nextLevelXp = response.ScriptData.GetInt(Constants.kNextLevelXp) ?? 0;
                    _userProfile.Region = response.ScriptData.GetInt(Constants.kRegion) ?? 0;
                    _userProfile.level = (int)(data.GetFloat(Constants.kLevel) ?? 0);
                    // A player with no stored rating starts at 1000, which matches the default
                    // rating history below.
                    _userProfile.rating = data.GetInt(Constants.kRating) ?? 1000;
                    _userProfile.KnightSpeed = data.GetInt(Constants.kArmyKnightSpeed) ?? 0;
                    _userProfile.BishopSpeed = data.GetInt(Constants.kArmyBishopSpeed) ?? 0;
                    _userProfile.TowerSpeed = data.GetInt(Constants.kArmyTowerSpeed) ?? 0;
                    _userProfile.QueenSpeed = data.GetInt(Constants.kArmyQueenSpeed) ?? 0;
                    _userProfile.KingSpeed = data.GetInt(Constants.kArmyKingSpeed) ?? 0;
                    _userProfile.PawnSpeed = data.GetInt(Constants.kArmyPawnSpeed) ?? 0;
                    _userProfile.KnightCooldown = data.GetInt(Constants.kArmyKnightCooldown) ?? 0;
                    _userProfile.BishopCooldown = data.GetInt(Constants.kArmyBishopCooldown) ?? 0;
                    _userProfile.TowerCooldown = data.GetInt(Constants.kArmyTowerCooldown) ?? 0;
                    _userProfile.QueenCooldown = data.GetInt(Constants.kArmyQueenCooldown) ?? 0;
                    _userProfile.KingCooldown = data.GetInt(Constants.kArmyKingCooldown) ?? 0;
                    _userProfile.PawnCooldown = data.GetInt(Constants.kArmyPawnCooldown) ?? 0;
                    _userProfile.CurrentLevel = data.GetInt(Constants.kCurrentLevel) ?? 0;
                    _userProfile.CurrentStory = data.GetInt(Constants.kCurrentStory) ?? 0;
                    // A missing or empty history becomes a single entry of 1000, so rating history
                    // readers always get at least one point.
                    _userProfile.ratingHistory = data.GetIntList(Constants.kRatingHistory);
                    if (_userProfile.ratingHistory == null || _userProfile.ratingHistory.Count == 0)
                    {
                        _userProfile.ratingHistory = new List<int>() { 1000 };
                    }

                    string pData = data.GetString(Constants.kPublic);
                    // An empty or missing public string gives a fresh PublicData; otherwise the
                    // JSON written by SerializePublic is parsed with Unity's JsonUtility.
                    if (string.IsNullOrEmpty(pData))
                    {
                        _userProfile.Public = new PublicData();
                    }
                    else
                    {
                        Debug.Log("public data : " + pData);
                        _userProfile.Public = JsonUtility.FromJson<PublicData>(pData);
                        Debug.Log("first time seen : " + _userProfile.Public.FirstTimeLoginSeen);
                    }

                    string crown = data.GetString(Constants.kKingEquippedCrown);
                    // Empty equipment falls back to the default crown and skin set, which
                    // UpdateInformation also makes sure are owned.
                    _userProfile.KingEquippedCrown = string.IsNullOrEmpty(crown) ? GameDataManager.Instance.DefaultCrown.Id : crown;

                    string skinSet = data.GetString(Constants.kEquippedSkin);
                    _userProfile.EquippedSkinSet = string.IsNullOrEmpty(skinSet) ? GameDataManager.Instance.DefaultSkinSet.Id : skinSet;
                    // A missing ad-credit count defaults to 10 and a missing last-ad timestamp to
                    // 0.
                    _userProfile.videoCredits = data.GetInt("videoCredit") ?? 10;
                    _userProfile.videoAdsTimestamp = data.GetDouble("lastVideoAdsTimestamp") ?? 0;
                    // Cleared before the local save, so the stored copy is no longer marked new
                    // once a server profile has loaded.
                    _userProfile.IsNewProfile = false;
                    SaveProfileLocal();
                }
                else
                {
                    // With no stored player data, the local loadout is sent to create it; the
                    // SAVE_LOADOUT callback then raises the refresh event a second time.
                    SaveArmyProfile();
                }

                // When AvailablePoint is below zero, every speed and cooldown upgrade is reset to
                // 0; the reset applies only in memory until a later save.
                if (_userProfile.AvailablePoint < 0) ////SANITY CHECK !
                {
                    _userProfile.KnightSpeed = 0;
                    _userProfile.BishopSpeed = 0;
                    _userProfile.TowerSpeed = 0;
                    _userProfile.QueenSpeed = 0;
                    _userProfile.KingSpeed = 0;
                    _userProfile.PawnSpeed = 0;
                    _userProfile.KnightCooldown = 0;
                    _userProfile.BishopCooldown = 0;
                    _userProfile.TowerCooldown = 0;
                    _userProfile.QueenCooldown = 0;
                    _userProfile.KingCooldown = 0;
                    _userProfile.PawnCooldown = 0;
                }


                OnUserDataRefreshed.Invoke();

                // Pending friend challenges are checked only after the profile is filled, and
                // FriendChallengeManager must exist at this point.
                FriendChallengeManager.Instance.CheckPendingChallenge();

                if (MenuFlowController.Instance != null)
                {
                    MenuFlowController.Instance.StopDiscreetLoading();
                }

                // Set last, after listeners and menu updates have run, so code polling these flags
                // sees a fully filled profile.
                _isConnected = true;
                _profileLoaded = true;
            }
            else
            {
                Debug.Log("Error Loading Player Data...");
            }
        });
    }

    /// <summary>
    /// Written by the XP, win and lose flows and exposed through RequestDone.
    /// </summary>
    private bool _requestDone;
    /// <summary>
    /// Backs HasLoadedLobby; this class only stores the value.
    /// </summary>
    private bool _hasLoadedLobby;
}
