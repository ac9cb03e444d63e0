/*
 * Fetches the part of the rating leaderboard around the current player and rebuilds a scrolling
 * list from it. Each opening of the menu clears the list, shows a spinner and sends the request.
 * The response callback adds a rank header wherever the rank changes and one row per entry, with
 * the player's own row highlighted. It then scrolls toward the player and hides the spinner. A
 * failed request is only logged, and the spinner stays visible.
 */
using UnityEngine;
using GameSparks.Api.Requests;
using UnityEngine.UI;
using GameSparks.Api.Responses;
using System.Linq;
using System.Collections.Generic;

using System.Collections;

public class LeaderboardController : MonoBehaviour {
    [SerializeField]
    private GameObject _leaderboardEntryPrefab;
    [SerializeField]
    private GameObject _leaderboardEntryPrefabPlayer;
    [SerializeField]
    private GameObject _leaderboardRank;
    [SerializeField]
    private GameObject _leaderboardRoot;
    [SerializeField]
    private GameObject _spinner;
    [SerializeField]
    private int nbEntry = 50;
    [SerializeField]
    private ScrollRect _scroll;

    private void Start() {
        Loading(true);
    }

    private void Loading(bool isLoading) {
        _spinner.SetActive(isLoading);
        _leaderboardRoot.SetActive(!isLoading);
    }

    public void OnEnterMenu() {
        RequestLeaderboard();
    }

    private void RequestLeaderboard() {
        Loading(true);
        // Old rows and headers are destroyed before the new ones are added; Unity removes them at
        // the end of the frame.
        foreach (Transform t in _leaderboardRoot.transform) {
            Destroy(t.gameObject);
        }

        new AroundMeLeaderboardRequest().SetLeaderboardShortCode("RatingLeaderboard").SetEntryCount(nbEntry).Send((response) => {
            if (!response.HasErrors) {
                List<AroundMeLeaderboardResponse._LeaderboardData> data = new List<AroundMeLeaderboardResponse._LeaderboardData>();
                float playerIndex = 0;
                foreach (var entryData in response.Data) {
                    data.Add(entryData);
                }
                for (int i = 0; i < data.Count; i++) {
                    var userData = data[i];
                    var rank = GameDataManager.Instance.GetRank(int.Parse(userData.JSONData["Rating"].ToString()));
                    // A header goes before the first entry and before every entry whose rank
                    // differs from the entry above. Entries of one rank therefore share a header
                    // as long as they are adjacent.
                    if (i > 0) {
                        var lastUserData = data[i - 1];
                        var lastRank = GameDataManager.Instance.GetRank(int.Parse(lastUserData.JSONData["Rating"].ToString()));
                        if (rank != lastRank) {
                            var rankHeader = Instantiate(rank.LeaderboardPrefab);
                            rankHeader.transform.SetParent(_leaderboardRoot.transform, false);
                        }
                    }else {
                        var rankHeader = Instantiate(rank.LeaderboardPrefab);
                        rankHeader.transform.SetParent(_leaderboardRoot.transform, false);
                    }

                    GameObject entryInstance;
                    // The player's own row uses its own prefab. Its stroke takes the colour of the
                    // rank from the profile rating, not from the leaderboard value.
                    if (userData.UserId == UserDataManager.Instance.UserProfile.Id) {
                        playerIndex = i;
                        entryInstance = Instantiate(_leaderboardEntryPrefabPlayer);
                        entryInstance.GetComponent<LeaderboardEntry>().Stroke.color = GameDataManager.Instance.GetRank(UserDataManager.Instance.UserProfile.rating).Color;
                    }
                    else {
                        entryInstance = Instantiate(_leaderboardEntryPrefab);
                    }

                    entryInstance.transform.SetParent(_leaderboardRoot.transform, false);
                    LeaderboardEntry entry = entryInstance.GetComponent<LeaderboardEntry>();
                    entry.ShowEntry(userData);
                }
                // The fraction counts entries only, not headers. A player at index 10 of 50 gives
                // 0.2, which becomes a scroll position of 0.8, since 1 is the top of a vertical
                // ScrollRect.
                StartCoroutine(WaitAndUpdatePos(Mathf.Clamp01(playerIndex/data.Count)));
                Loading(false);
            }
            else {
                Debug.LogError("Error on leaderboard request : " + response.Errors.JSON);
            }
        });
    }

    private IEnumerator WaitAndUpdatePos(float normalizedPosition) {
        yield return new WaitForSeconds(0.25f);
        Debug.Log(normalizedPosition);
        _scroll.verticalNormalizedPosition = 1 - normalizedPosition;
    }
}
