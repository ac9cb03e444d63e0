/*
 * Runs Photon networking for matches: it connects to the master server, saves the best region to
 * the profile, joins or creates hidden two-player private rooms, sets up fake offline matches and
 * loads the game scene. Photon's named callbacks set flags that the coroutines poll each frame.
 * Match settings go into the shared GameParameter before a room is entered. OnJoinedRoom reads the
 * level and background indices stored in the room properties. Friend challenges wait in a popup
 * for the opponent, show that player's GameSparks data, and can be cancelled through a flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

using ExitGames.Client.Photon;
using UnityEngine.UI;
using GameSparks.Core;
using GameSparks.Api;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using Chezz;

public class ChezzPhotonManager : MonoBehaviour
{
    /// <summary>
    /// Only the first instance to wake is stored; later ones leave it unchanged.
    /// </summary>
    public static ChezzPhotonManager Instance;

    /// <summary>
    /// Set by OnConnectedToMaster, and cleared on disconnect and at the start of each connect
    /// attempt in ConnectToServer.
    /// </summary>
    public bool ConnectedToMaster { get; private set; }

    private string _privateRoomName;
    public bool IsInGame { get { return _isInGame; } }
    public string PrivateRoomName { get { return _privateRoomName; } }

    private bool _isInGame;
    /// <summary>
    /// Set true by OnJoinedRoom or OnPhotonJoinRoomFailed, which ends the wait for one join attempt
    /// in DoJoinPrivateRoom.
    /// </summary>
    private bool _joinRoomRequestOver;
    /// <summary>
    /// Polled by WaitForOpponent's wait loop; CancelChallenge sets it.
    /// </summary>
    private bool _cancelChallenge;
    /// <summary>
    /// Blocks a second UpdateRegion from starting while one is running.
    /// </summary>
    private bool _updatingRegion;
    /// <summary>
    /// Once true, Update never starts UpdateRegion again.
    /// </summary>
    private bool _updatedRegion;
    /// <summary>
    /// Set by OnFailedToConnectToPhoton so ConnectToServer stops waiting.
    /// </summary>
    private bool _connectFailed;
    private Texture2D _fbPicture;

    public GameParameter param;

    private void Awake()
    {
        if (Instance == null)
            Instance = this;

        // Falls back to a GameParameter on the same GameObject when none was assigned.
        if (param == null)
            param = gameObject.GetComponent<GameParameter>();
    }

    private void Update()
    {
        // Polled every frame. The region is saved once, after GameSparks authentication and
        // profile loading. If the connection fails, both flags end false and a later frame tries
        // again.
        if(!_updatingRegion && !_updatedRegion
            && GS.Authenticated && UserDataManager.Instance.ProfileLoaded)
        {
            StartCoroutine(UpdateRegion());
        }
    }

    private IEnumerator UpdateRegion()
    {
        if (_updatingRegion) yield break;

        _updatingRegion = true;
        _updatedRegion = false;
        // With no region given, the connection uses the settings; the region Photon stored as best
        // is then sent to the profile.
        yield return StartCoroutine(ConnectToServer(CloudRegionCode.none));
        if (PhotonNetwork.connected)
        {
            yield return StartCoroutine(UserDataManager.Instance.SaveRegion((int) PhotonHandler.BestRegionCodeInPreferences));
            // The connection is dropped after saving; match code reconnects through
            // ConnectToServer when needed.
            PhotonNetwork.Disconnect();
            _updatedRegion = true;
        }
        _updatingRegion = false;
    }

    private IEnumerator ConnectToServer(CloudRegionCode region = CloudRegionCode.none)
    {
        // When already connected, nothing is done and the region argument is ignored. Otherwise
        // this yields each frame until OnConnectedToMaster sets the flag or the connection fails.
        if (!PhotonNetwork.connected)
        {
            ConnectedToMaster = false;
            _connectFailed = false;

            // Photon matches clients only with the same game version string, so every client must
            // send the same value.
            string version = "1.0";
            if (region == CloudRegionCode.none)
                PhotonNetwork.ConnectUsingSettings(version);
            else
                PhotonNetwork.ConnectToRegion(region, version);

            while (!ConnectedToMaster && !_connectFailed) yield return null;
        }
    }

    public void StartOfflineMode()
    {
        // Sets up an unranked local match: Photon offline mode is switched on before the game
        // scene loads.
        PhotonNetwork.offlineMode = true;

        param.IsOffline = true;
        param.IsRanked = false;
        SceneManager.LoadScene("scn_game");
    }

    public IEnumerator DoLeavePrivateRoom()
    {
        // Does nothing unless a room was joined; otherwise it waits frame by frame until Photon
        // reports no room, then clears the flag.
        if (_isInGame)
        {
            PhotonNetwork.LeaveRoom();
            while (PhotonNetwork.room != null) yield return null;
            _isInGame = false;
        }
    }

    public void JoinPrivateRoom(string roomId, bool ranked, CloudRegionCode region, int betAmount = 0, string challengeId = "")
    {
        // Clears any offline mode left from StartOfflineMode or CreateFakeRoom before connecting.
        PhotonNetwork.offlineMode = false;
        StartCoroutine(DoJoinPrivateRoom(roomId, ranked, region, betAmount, challengeId));
    }

    private IEnumerator DoJoinPrivateRoom(string roomId, bool ranked, CloudRegionCode region, int betAmount, string challengeId)
    {
        // Continues even when the connection failed, since ConnectToServer returns either way.
        yield return StartCoroutine(ConnectToServer(region));

        param.IsOffline = false;
        param.IsFake = false;
        param.IsRanked = ranked;
        param.IsPrivate = true;
        param.IsStoryMode = false;
        param.BetAmount = betAmount;
        param.ChallengeId = challengeId;

        _isInGame = false;

        // Makes up to 15 attempts, each waiting for the join callback and then one second, so a
        // room created later can still be joined. Example: if the room appears 5 seconds in, about
        // the sixth attempt succeeds. After a success, the loop still waits its second and then
        // breaks.
        for (int i = 0; i < 15; i++)
        {
            if (_isInGame)
                break;
            // A join that cannot be sent (no connection) gets no callback, so it ends the attempt.
            _joinRoomRequestOver = !PhotonNetwork.JoinRoom(roomId);
            while (!_joinRoomRequestOver)
                yield return null;
            yield return new WaitForSeconds(1);
        }
    }

    /// <summary>
    /// Creates the room without waiting for a callback; Photon then calls OnJoinedRoom for the
    /// creator too, and the match continues there.
    /// </summary>
    public IEnumerator CreatePrivateRoom(string roomName = "", bool ranked = false,
        bool isFriendChallenge = false, int betAmount = 0)
    {
        PhotonNetwork.offlineMode = false;
        yield return StartCoroutine(ConnectToServer());
        param.IsOffline = false;
        param.IsFake = false;
        param.IsRanked = ranked;
        param.IsPrivate = true;
        param.IsStoryMode = false;
        param.BetAmount = betAmount;
        param.IsFriendChallenge = isFriendChallenge;

        // Picks a random ranked level, and a random background index when that level uses random
        // backgrounds. Both go into the room properties so every player reads the same choice in
        // OnJoinedRoom; -1 keeps the level's own background.
        int paramIndex = Random.Range(0, GameDataManager.Instance.RankedLevels.Count);
        int paramBgIndex = -1;
        if (GameDataManager.Instance.RankedLevels[paramIndex].UseRandomBackground)
            paramBgIndex = Random.Range(0, GameDataManager.Instance.RandomBackgroundList.Count);

        // An empty or null name gets a new GUID, which makes the room name unique.
        if (string.IsNullOrEmpty(roomName))
            _privateRoomName = System.Guid.NewGuid().ToString();
        else
            _privateRoomName = roomName;

        ExitGames.Client.Photon.Hashtable customRoomProperties = new ExitGames.Client.Photon.Hashtable
        {
            {"paramIndex", paramIndex },
            {"paramBgIndex", paramBgIndex }
        };

        // The room is hidden from lobby listings and holds at most two players, so it can be
        // entered only by its name.
        PhotonNetwork.CreateRoom(_privateRoomName,
            new RoomOptions()
            {
                IsVisible = false,
                MaxPlayers = 2,
                CustomRoomProperties = customRoomProperties
            },
            new TypedLobby() { Name = "privateGame" });
    }

    public IEnumerator CreateFakeRoom()
    {
        PhotonNetwork.offlineMode = true;
        param.IsOffline = true;
        param.IsFake = true;
        param.IsRanked = true;
        param.IsStoryMode = false;
        // The offline opponent is the FakeOpponent of the rank that matches the user's rating. A
        // random background is assigned onto that LevelData object itself.
        param.LevelData = GameDataManager.Instance.GetRank(UserDataManager.Instance.UserProfile.rating).FakeOpponent;

        if (param.LevelData.UseRandomBackground)
            param.LevelData.Background = GameDataManager.Instance.RandomBackgroundList[Random.Range(0, GameDataManager.Instance.RandomBackgroundList.Count)];
        yield return new WaitForSeconds(1);
        if (MenuFlowController.Instance != null)
            MenuFlowController.Instance.StartLoading("txt_gameabouttostart".Localize());
        Matchmaker.Instance.StartGame();

        SceneManager.LoadScene("scn_game");
    }

    /// <summary>
    /// Ends ConnectToServer's wait loop, while ConnectedToMaster stays false.
    /// </summary>
    public virtual void OnFailedToConnectToPhoton(DisconnectCause cause)
    {
        Debug.LogError("Cause: " + cause);
        _connectFailed = true;
    }

    /// <summary>
    /// Sets the flag that WaitForOpponent polls and withdraws pending requests through
    /// FriendChallengeManager.
    /// </summary>
    public void CancelChallenge()
    {
        _cancelChallenge = true;
        FriendChallengeManager.Instance.CancelAllRequest();
    }


    public void LoadProfilePic(string fbId, OtherGuyView otherGuyView)
    {
        StartCoroutine(getFBPicture(fbId, otherGuyView));
    }

    /// <summary>
    /// Downloads the player's 300x300 Facebook profile picture and shows it in the view's FbPic.
    /// </summary>
    public IEnumerator getFBPicture(string facebookID, OtherGuyView otherGuyView)
    {
        WWW www = new WWW("http://graph.facebook.com/" + facebookID + "/picture?width=300&height=300");
        yield return www;

        // One texture is kept and loaded again for each opponent.
        if (_fbPicture == null)
            _fbPicture = new Texture2D(300, 300);
        www.LoadImageIntoTexture(_fbPicture);
        www.Dispose();
        otherGuyView.FbPic.texture = _fbPicture;
    }

    /// <summary>
    /// Opens the waiting popup and requests the friend's data from GameSparks. It then waits each
    /// frame until another player is in the room or the challenge is cancelled.
    /// </summary>
    private IEnumerator WaitForOpponent()
    {
        MenuFlowController.Instance.WaitingFriendPopup.Open();
        OtherGuyView otherGuyView = MenuFlowController.Instance.WaitingFriendPopup.GetComponentInChildren<OtherGuyView>();
        LogEventRequest request = new LogEventRequest();
        request.SetEventKey("GetPlayerInfo")
        .SetEventAttribute("id", param.FriendId)
        .Send((response) => {
            if (!response.HasErrors)
            {
                GSData data = response.ScriptData.GetGSData("player_Data");
                // Name and Facebook id come from the menu's friend list, and rating and level come
                // from the server data. A missing rating reads as 1000 and a missing level as 0.
                PlayerBasicInfo info = FindObjectOfType<FriendListController>().FriendInfo.Find(i => i.id == param.FriendId);

                if (info != null)
                {
                    otherGuyView.PlayerName.text = info.displayName;
                    int rating = data.GetInt(Constants.kRating).GetValueOrDefault(1000);
                    otherGuyView.Rating.text = rating.ToString();
                    otherGuyView.ClassName.text = GameDataManager.Instance.GetRank(rating).Name.Localize();
                    otherGuyView.ClassName.color = GameDataManager.Instance.GetRank(rating).Color;
                    otherGuyView.Level.text = data.GetInt(Constants.kLevel).GetValueOrDefault(0).ToString();
                    // A bet of 0 or less shows the localized free label.
                    if (param.BetAmount > 0)
                    {
                        otherGuyView.Bet.text = param.BetAmount.ToString();
                        otherGuyView.Bet.color = otherGuyView.BetColor;
                    }
                    else
                    {
                        otherGuyView.Bet.text = "txt_free_caps".Localize();
                        otherGuyView.Bet.color = otherGuyView.FreeBetColor;
                    }
                    if (!string.IsNullOrEmpty(info.fbId))
                        LoadProfilePic(info.fbId, otherGuyView);
                }
            }
            else
            {
                Debug.Log("Error getting opponent info");
            }
        });

        // Cleared when each wait starts, so a cancel left over from an earlier challenge does not
        // end this one.
        _cancelChallenge = false;
        while (PhotonNetwork.otherPlayers.Length == 0 && !_cancelChallenge)
            yield return null;
        
        if (MenuFlowController.Instance != null)
            MenuFlowController.Instance.WaitingFriendPopup.Close();

        if (!_cancelChallenge)
        {
            if (MenuFlowController.Instance != null)
                MenuFlowController.Instance.StartLoading("txt_gameabouttostart".Localize());
            SceneManager.LoadScene("scn_game");
        }
        else
        {
            // After a cancel the room is left and the connection closed instead of loading the
            // game.
            if (PhotonNetwork.inRoom) PhotonNetwork.LeaveRoom();
            if (PhotonNetwork.connected) PhotonNetwork.Disconnect();
        }
    }

    public void OnJoinedRoom()
    {
        // Ends the current join attempt in DoJoinPrivateRoom, whose next iteration then breaks out
        // of the loop.
        _joinRoomRequestOver = true;
        _isInGame = true;
        // A room made without these properties (OnPhotonRandomJoinFailed) plays the first level
        // on its own background.
        int paramIndex = (int?)PhotonNetwork.room.customProperties["paramIndex"] ?? 0;
        int bgIndex = (int?)PhotonNetwork.room.customProperties["paramBgIndex"] ?? -1;
        param.IsStoryMode = false;
        param.LevelData = GameDataManager.Instance.RankedLevels[paramIndex];
        if(bgIndex >= 0)
        {
            param.LevelData.Background = GameDataManager.Instance.RandomBackgroundList[bgIndex];
        }

        // Friend challenges wait for the opponent first; other matches start at once through
        // Matchmaker and load the game scene.
        if (param.IsFriendChallenge)
            StartCoroutine(WaitForOpponent());
        else
        {
            if(MenuFlowController.Instance != null)
                MenuFlowController.Instance.StartLoading("txt_gameabouttostart".Localize());
            Matchmaker.Instance.StartGame();
            SceneManager.LoadScene("scn_game");
        }
    }

    public void QuitGame()
    {
        if (PhotonNetwork.room != null) PhotonNetwork.LeaveRoom();
        if (PhotonNetwork.connected) PhotonNetwork.Disconnect();
        // Returns to the menu scene unless it is already active, so calling this from the menu
        // does not reload it.
        if (SceneManager.GetActiveScene().name != "scn_menu")
            SceneManager.LoadScene("scn_menu");
        _isInGame = false;
        // Pending friend requests are withdrawn only when the match was a friend challenge.
        if (param.IsFriendChallenge)
        {
            FriendChallengeManager.Instance.CancelAllRequest();
        }
    }

    public void OnDisconnectedFromPhoton()
    {
        ConnectedToMaster = false;
    }

    public void OnPhotonJoinRoomFailed(object[] codeAndMsg)
    {
        // Ends the current join attempt; DoJoinPrivateRoom tries again after one second.
        // codeAndMsg[1] holds Photon's message.
        _joinRoomRequestOver = true;
        Debug.LogWarning(codeAndMsg[1]);
    }

    public void OnPhotonRandomJoinFailed(object[] codeAndMsg)
    {
        Debug.LogWarning(codeAndMsg[1]);
        // When no random room can be joined, a new visible two-player room named after the
        // device's unique identifier is created instead.
        PhotonNetwork.CreateRoom(SystemInfo.deviceUniqueIdentifier, new RoomOptions() { MaxPlayers = 2 }, null);
    }

    public void OnPhotonCreateRoomFailed(object[] codeAndMsg)
    {
        Debug.LogWarning(codeAndMsg[1]);
    }

    public void OnConnectedToMaster()
    {
        ConnectedToMaster = true;
    }
}
