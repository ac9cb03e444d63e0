using System.Collections.Generic;
using GameSparks.Api.Messages;
using GameSparks.Api.Requests;
using UnityEngine;

/// <summary>
/// Friend challenges on GameSparks: shows the ones received, answers them, and withdraws the ones
/// this player issued. Accepting joins the challenger's private room.
/// </summary>
public class FriendChallengeManager : MonoBehaviour
{
    public static FriendChallengeManager Instance;

    // The profile is loaded again after every purchase or name change, and each load lists the
    // pending challenges; a challenge is shown once per challenge panel (the menu scene makes a new one).
    private HashSet<string> _shown = new HashSet<string>();
    private FriendChallengeController _shownIn;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            ChallengeIssuedMessage.Listener += OnChallengeIssued;
        }
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
            ChallengeIssuedMessage.Listener -= OnChallengeIssued;
        }
    }

    private bool ShouldShow(string challengeId)
    {
        if (FriendChallengeController.Instance == null)
            return false;
        if (_shownIn != FriendChallengeController.Instance)
        {
            _shown.Clear();
            _shownIn = FriendChallengeController.Instance;
        }
        return _shown.Add(challengeId);
    }

    private void OnChallengeIssued(ChallengeIssuedMessage message)
    {
        if (ShouldShow(message.Challenge.ChallengeId))
        {
            FriendChallengeController.Instance.Show(message);
        }
    }

    /// <summary>
    /// Shows every challenge received and not yet answered.
    /// </summary>
    public void CheckPendingChallenge()
    {
        new ListChallengeRequest().SetState("RECEIVED").Send((response) =>
        {
            if (response.HasErrors)
            {
                Debug.Log("Error listing challenges : " + response.Errors.JSON);
                return;
            }

            foreach (var challenge in response.ChallengeInstances)
            {
                if (ShouldShow(challenge.ChallengeId))
                    FriendChallengeController.Instance.Show(challenge);
            }
        });
    }

    /// <summary>
    /// Once the server accepts, the player joins the challenger's room in its region. A challenge
    /// that can no longer be accepted shows the declined popup.
    /// </summary>
    public void AcceptChallenge(string challengeId, string roomId, int bet, int region)
    {
        FriendChallengeController.Instance.RemoveChallengeRequest(challengeId);
        new AcceptChallengeRequest().SetChallengeInstanceId(challengeId).Send((response) =>
        {
            if (response.HasErrors)
            {
                FriendChallengeController.Instance.ShowDeclined(response.Errors.JSON);
                return;
            }

            ChezzPhotonManager.Instance.JoinPrivateRoom(roomId, false, (CloudRegionCode)region, bet, challengeId);
        });
    }

    public void DeclineChallenge(string challengeId)
    {
        FriendChallengeController.Instance.RemoveChallengeRequest(challengeId);
        new DeclineChallengeRequest().SetChallengeInstanceId(challengeId).Send((response) =>
        {
            if (response.HasErrors)
            {
                Debug.Log("Error declining challenge : " + response.Errors.JSON);
            }
        });
    }

    /// <summary>
    /// Withdraws every challenge this player issued that is still waiting for an answer.
    /// </summary>
    public void CancelAllRequest()
    {
        new ListChallengeRequest().SetState("ISSUED").Send((response) =>
        {
            if (response.HasErrors)
            {
                Debug.Log("Error listing challenges : " + response.Errors.JSON);
                return;
            }

            foreach (var challenge in response.ChallengeInstances)
            {
                new WithdrawChallengeRequest().SetChallengeInstanceId(challenge.ChallengeId).Send((withdrawResponse) =>
                {
                    if (withdrawResponse.HasErrors)
                    {
                        Debug.Log("Error withdrawing challenge : " + withdrawResponse.Errors.JSON);
                    }
                });
            }
        });
    }
}
