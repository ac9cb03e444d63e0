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

    private void OnChallengeIssued(ChallengeIssuedMessage message)
    {
        if (FriendChallengeController.Instance != null)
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

            if (FriendChallengeController.Instance == null)
                return;

            foreach (var challenge in response.ChallengeInstances)
            {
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
