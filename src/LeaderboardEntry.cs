/*
 * One leaderboard row, showing an entry's user name and the raw Rating value from its JSON data.
 * The stroke image is exposed so the list controller can colour the player's own row.
 */
using UnityEngine;
using GameSparks.Api.Responses;
using UnityEngine.UI;

public class LeaderboardEntry : MonoBehaviour {
    [SerializeField]
    private Text _username;
    [SerializeField]
    private Text _rating;
    [SerializeField]
    private Image _stroke;

    public Image Stroke {
        get {
            return _stroke;
        }
    }

    public void ShowEntry(AroundMeLeaderboardResponse._LeaderboardData entryData) {
        _username.text = entryData.UserName;
        _rating.text = entryData.JSONData["Rating"].ToString();
    }

    public void OnClickChallenge() {
    }
}
