/*
 * Holds the username and rating text fields of a rank element and exposes both read-only.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardRank : MonoBehaviour {
    [SerializeField]
    private Text _username;
    [SerializeField]
    private Text _rating;

    public Text Username {
        get {
            return _username;
        }
    }

    public Text Rating {
        get {
            return _rating;
        }
    }

}
