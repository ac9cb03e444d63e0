/*
 * Runs ranked online matchmaking as a singleton. It charges the entry price, queues the player by
 * rating and app version, and waits for a found or not-found message. On a found match it loads
 * the opponent's data and shows the match. A coroutine then waits for both players to accept
 * within a timer, after which the first listed participant creates the room and the other joins
 * it. A not-found result shows a generated opponent and, after local acceptance, a fake room. The
 * queue, found, ready and decline flags are shared between the message handlers, the coroutines
 * and the cancel paths.
 */
using UnityEngine;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using System.Collections.Generic;
using System.Linq;
using GameSparks.Api.Messages;
using System;
using DRAVETIA;
using Chezz;
using UnityEngine.Analytics;
using System.Collections;
using UnityEngine.SceneManagement;

public class Matchmaker : MonoBehaviour
{
	public static Matchmaker Instance;

	private bool _isInQueue;

	/// <summary>
	/// Looked up lazily through Controller.
	/// </summary>
	private MatchmakingController _controller;
	private MatchFoundMessage _message;
	/// <summary>
	/// Opponent's cloud region, read from their player data and used only when this side joins
	/// their room.
	/// </summary>
	private CloudRegionCode _otherRegion;

	private bool _localIsReady;
	private bool _opponentIsReady;
	private bool _opponentHasDecline;
	/// <summary>
	/// Set by a local decline or cancel; it ends both waiting coroutines without joining a room.
	/// </summary>
	private bool _localHasDecline;
	private bool _matchFound;

	public bool IsInQueue
	{
		get
		{
			return _isInQueue;
		}
	}

	public bool MatchFound
	{
		get
		{
			return _matchFound;
		}
	}

	public MatchmakingController Controller
    {
        get
        {
            // A failed search leaves null and is retried on the next access.
            if (_controller == null)
            {
                _controller = FindObjectOfType<MatchmakingController>();
            }            

            return _controller;
        }
    }

    private void Awake()
    {
        // The first instance to wake becomes Instance; any later one destroys its whole
        // GameObject, not just this component.
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    private void Start()
    {
        // Loaded additively so the current scene stays loaded.
        SceneManager.LoadScene("scn_matchmaking", LoadSceneMode.Additive);
	}

    public void StartRankedMatchmaking()
	{
        // The entry price is taken up front; cancel and the opponent-decline path add it back.
        CurrencyController.Instance.PlayModifyCurrency(Constants.kEntryPrice * -1);
		SingletonUnity<FireRooster>.Instance.RecordEvent("onlineGameRequestStarted", new Dictionary<string, object>());

		// Every flag and the previous match are reset, so a new search never inherits a past
		// match's state.
		_matchFound = false;
		_localHasDecline = false;
		_opponentHasDecline = false;
		_opponentIsReady = false;
		_localIsReady = false;
		_message = null;
		_otherRegion = CloudRegionCode.none;

		MatchFoundMessage.Listener += OnMatchFound;
		MatchNotFoundMessage.Listener += OnMatchNotFound;

		Controller.ShowWaiting();

		MainMenuSelector mainMenuSelector = FindObjectOfType<MainMenuSelector>();

		if (mainMenuSelector != null)
		{
			mainMenuSelector.RankedMatchmaking(true);
		}

		// Tells cancel, pause and quit that a search is running.
		_isInQueue = true;

		new MatchmakingRequest()
		.SetMatchShortCode("RANKED_MATCH")
		.SetMatchGroup(Application.version.Replace(".", string.Empty))
        .SetSkill(UserDataManager.Instance.UserProfile.rating)
		.Send(delegate (MatchmakingResponse response)
		{
            // A failed request is handled like a user cancel, which also adds back the entry
            // price.
            if (response.HasErrors)
            {
                Debug.Log(response.Errors);
                RequestCancelMatchMaking();
            }
		});

	}

    private IEnumerator WaitForBothConfirmation()
    {
        float t = Constants.kWaitForOpponentConfirmationTimer;
		// Loops until both sides are ready or the local player declined. The timer drops only
		// after each frame has passed.
		while ((!_localIsReady || !_opponentIsReady) && !_localHasDecline)
		{
            yield return null;
			t -= Time.deltaTime;

			// A timeout and an opponent decline end the wait the same way: the entry price is
			// restored, the decline is shown and the queue state is cleared.
			if (t < 0 || _opponentHasDecline)
			{
				_opponentHasDecline = true;
				ScriptMessage.Listener -= OnScriptMessage;				
                
                CurrencyController.Instance.PlayModifyCurrency(Constants.kEntryPrice);
				Controller.ShowOpponentDecline();
                

				MainMenuSelector mainMenuSelector = FindObjectOfType<MainMenuSelector>();

				if (mainMenuSelector != null)
				{
					mainMenuSelector.RankedMatchmaking(false);
				}

				_isInQueue = false;
				_matchFound = false;
				yield break;
			}
		}

		// Reached when both sides accepted or the local player declined; only the first case
		// joins.
		if (!_opponentHasDecline && !_localHasDecline)
        {
			JoinOrCreateRoom();
		}

    }

	private IEnumerator FakeWaitForBothConfirmation()
	{
		// No opponent answer exists here, so after two seconds only the local accept is awaited.
		yield return new WaitForSeconds(2.0f);
		while (!_localIsReady && !_localHasDecline)
		{
			yield return null;
		}

        if (!_localHasDecline)
        {
        	JoinOrCreateRoom();
        }

    }


	private void OnScriptMessage(ScriptMessage message)
	{
		// An accept is final, so the handler detaches. A decline is only flagged, and the waiting
		// coroutine acts on it on its next frame.
		if (message.ExtCode == "OpponentAccept")
		{
			ScriptMessage.Listener -= OnScriptMessage;
			_opponentIsReady = true;
		}
		else if (message.ExtCode == "OpponentDecline")
		{
			_opponentHasDecline = true;
		}
	}

	private void RemoveListeners()
	{
		// Removing a handler that is not attached does nothing, so this can run from any state.
		MenuFlowController.Instance.Loading.CancelClickEvent.RemoveListener(RequestCancelMatchMaking);
		MatchFoundMessage.Listener -= OnMatchFound;
		MatchNotFoundMessage.Listener -= OnMatchNotFound;
		ScriptMessage.Listener -= OnScriptMessage;
	}

	private void OnApplicationPause()
	{
		// Cancel runs first. When it applies, it clears _matchFound, so the decline below is then
		// skipped.
		if (IsInQueue)
		{
			RequestCancelMatchMaking();
		}

		if (MatchFound)
		{
			DeclineMatch();
		}
	}

	private void OnApplicationQuit()
	{
		if (IsInQueue)
		{
			RequestCancelMatchMaking();
		}

		if (MatchFound)
		{
			DeclineMatch();
		}
	}

    public void RequestCancelMatchMaking()
    {
        // Acts only while queued, so a repeated call does not add back the entry price twice.
        if (Controller != null && _isInQueue)
        {
            CurrencyController.Instance.PlayModifyCurrency(Constants.kEntryPrice);
			var properties = new Dictionary<string, object>
			{
				{ "reason", "untracked"  }
			};
			SingletonUnity<FireRooster>.Instance.RecordEvent("onlineGameRequestFailed", properties);
			MainMenuSelector mainMenuSelector = FindObjectOfType<MainMenuSelector>();

			if (mainMenuSelector != null)
			{
				mainMenuSelector.RankedMatchmaking(false);
			}

			Controller.Hide();
			RemoveListeners();

            Analytics.CustomEvent("OnlineGameCancel");

            _isInQueue = false;
            // A match already found is given up too, so its wait neither joins nor refunds again.
            _matchFound = false;
            _localHasDecline = true;

            // Uses the same short code and match group as the request in StartRankedMatchmaking.
            new MatchmakingRequest()
            .SetAction("cancel")
			.SetMatchGroup(Application.version.Replace(".", string.Empty))
            .SetMatchShortCode("RANKED_MATCH")
            .Send(delegate (MatchmakingResponse response)
            {
                if (response.HasErrors)
                {
                    Debug.Log(response.Errors);
                }
            });
        }
    }

    internal void StartGame()
    {
        if (Controller != null)
        {
            Controller.HideImmediate();
        }
    }

    private void OnMatchFound(MatchFoundMessage message)
    {
        MainMenuSelector mainMenuSelector = FindObjectOfType<MainMenuSelector>();

        if (mainMenuSelector != null)
        {
            mainMenuSelector.MatchFound();
        }

        // Queue listeners are dropped before the opponent-answer handler is attached, so that
        // handler is attached once.
        RemoveListeners();
		ScriptMessage.Listener += OnScriptMessage;

        if (message.HasErrors)
        {
            Debug.LogError(message.Errors.JSON);
        }

        Analytics.CustomEvent("OnlineGameFound");

        List<MatchFoundMessage._Participant> participants = message.Participants.ToList();
        // The opponent is the first participant whose id differs from the local profile id.
        MatchFoundMessage._Participant otherGuy = participants.Find(v => v.Id != UserDataManager.Instance.UserProfile.Id);
        
		_matchFound = true;
		// Kept for accept, decline and room setup, which all read the participants from it.
		_message = message;

        new LogEventRequest()
            .SetEventKey("GetPlayerInfo")
            .SetEventAttribute("id", otherGuy.Id)
            .Send(response =>
            {
                if (!response.HasErrors)
                {
                    GSData scriptData = response.ScriptData.GetGSData("player_Data");

                    string referenceId = string.Empty;

                    // A linked FB external id is passed on when present; otherwise the reference
                    // id stays empty.
                    if (otherGuy.ExternalIds.ContainsKey("FB"))
                    {
                        referenceId = otherGuy.ExternalIds.GetString("FB");
                    }

                    // The stored integer is cast to a region, used later when this side joins the
                    // opponent's room.
                    _otherRegion = (CloudRegionCode)scriptData.GetInt(Constants.kRegion);

                    Controller.ShowMatchFound(scriptData, otherGuy.DisplayName, referenceId);
                    StartCoroutine(WaitForBothConfirmation());
                }
                else
                {
                    // Without the opponent's data the match is still shown, with defaults, and
                    // the answer timeout still runs.
                    Debug.Log("Error getting opponent info");
                    Controller.ShowMatchFound(new GSData(new Dictionary<string, object>()), otherGuy.DisplayName, string.Empty);
                    StartCoroutine(WaitForBothConfirmation());
                }
            });
    }

	public void DeclineMatch()
	{
		MainMenuSelector mainMenuSelector = FindObjectOfType<MainMenuSelector>();

		if (mainMenuSelector != null)
		{
			mainMenuSelector.RankedMatchmaking(false);
		}

		// With a real match, the server is told of the decline and local state is cleared only on
		// a successful reply. A generated match is cleared at once.
		if (_message != null)
		{
			List<MatchFoundMessage._Participant> participants = _message.Participants.ToList();
			MatchFoundMessage._Participant otherGuy = participants.Find(v => v.Id != UserDataManager.Instance.UserProfile.Id);

			new LogEventRequest()
			.SetEventKey("ReadyForRanked")
			.SetEventAttribute(Constants.kOpponentId, otherGuy.Id)
			.SetEventAttribute("Accept", "false")
			.Send(response =>
			{
				if (!response.HasErrors)
				{
					ScriptMessage.Listener -= OnScriptMessage;
					_isInQueue = false;
					_matchFound = false;
					_localHasDecline = true;
					Controller.Hide();
				}
				else
				{
					Debug.Log("Error Starting game...");
				}
			});
		}
		else
		{
			_isInQueue = false;
			_matchFound = false;
			_localHasDecline = true;
			Controller.Hide();
		}
    }

	public void AcceptMatch()
	{
        Controller.ShowWaitingForOpponent();
		// Marked ready before the server replies; a failed reply is only logged.
		_localIsReady = true;
		MainMenuSelector mainMenuSelector = FindObjectOfType<MainMenuSelector>();

		if (mainMenuSelector != null)
		{
			mainMenuSelector.RankedMatchmaking(false);
		}

		if (_message != null)
        {
			List<MatchFoundMessage._Participant> participants = _message.Participants.ToList();
			MatchFoundMessage._Participant otherGuy = participants.Find(v => v.Id != UserDataManager.Instance.UserProfile.Id);

			new LogEventRequest()
			.SetEventKey("ReadyForRanked")
			.SetEventAttribute(Constants.kOpponentId, otherGuy.Id)
			.SetEventAttribute("Accept", "true")
			.Send(response =>
			{
				if (response.HasErrors)
				{
					Debug.Log("Error Starting game...");
				}
			});
		}
    }

	private void JoinOrCreateRoom()
	{
		_isInQueue = false;
		_matchFound = false;
		Controller.ShowWaitingForOpponent();
		if (_message != null)
		{
			List<MatchFoundMessage._Participant> participants = _message.Participants.ToList();

			// The first listed participant creates the room named by the match id, and the other
			// joins it in the opponent's region, so both reach the same room.
			if (participants[0].Id == UserDataManager.Instance.UserProfile.Id)
			{
                StartCoroutine(ChezzPhotonManager.Instance.CreatePrivateRoom(_message.MatchId, true, false, 0));
            }
			else
			{
                ChezzPhotonManager.Instance.JoinPrivateRoom(_message.MatchId, true, _otherRegion, 0, string.Empty);
            }
        }
		else
		{
			// No message means a generated opponent, so a fake room is used.
			StartCoroutine(ChezzPhotonManager.Instance.CreateFakeRoom());
        }
	}

    private void OnMatchNotFound(MatchNotFoundMessage message)
    {
        MainMenuSelector mainMenuSelector = FindObjectOfType<MainMenuSelector>();

        if (mainMenuSelector != null)
        {
            mainMenuSelector.RankedMatchmaking(false);
        }

		_message = null;
		_otherRegion = CloudRegionCode.none;
		// Random.Range with ints excludes the upper bound, giving a rating of 900 to 1099 and a
		// level of 2 to 14.
		GSData scriptData = new GSData(new Dictionary<string, object>()
			{
				{Constants.kRating, UnityEngine.Random.Range(900, 1100)},
				{Constants.kLevel, UnityEngine.Random.Range(2, 15)}
			});

		Controller.ShowMatchFound(scriptData, LoginManager.CreateGuestDisplayName() , string.Empty);
		StartCoroutine(FakeWaitForBothConfirmation());

        _isInQueue = false;

        RemoveListeners();
        
        if (message != null)
        {
            if (message.HasErrors)
            {
                Debug.LogError(message.Errors.JSON);
            }
        }

        MenuFlowController.Instance.Loading.ShowError("txt_couldnotfindmatch".Localize());
		MenuFlowController.Instance.CancelGameStart();
	}
}
