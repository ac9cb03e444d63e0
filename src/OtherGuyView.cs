/*
 * Holds the UI references of the opponent card and exposes them read-only: name, rating, rank
 * name, level, profile picture and bet text, plus two colours for the bet. The matchmaking popup
 * fills the name, rating, rank name, level and picture. This class only stores the references and
 * sets nothing itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class OtherGuyView : MonoBehaviour {
    [SerializeField]
    private Text _playerName;
    [SerializeField]
    private Text _rating;
    [SerializeField]
    private Text _className;
    [SerializeField]
    private Text _level;
    [SerializeField]
    private RawImage _fbPic;
    [SerializeField]
    private Text _bet;
    [SerializeField]
    private Color _betColor;
    [SerializeField]
    private Color _freeBetColor;

    public Color FreeBetColor {
        get {
            return _freeBetColor;
        }
    }

    public Color BetColor {
        get {
            return _betColor;
        }
    }

    public Text Bet {
        get {
            return _bet;
        }
    }

    public Text PlayerName {
        get {
            return _playerName;
        }
    }

    public Text Rating {
        get {
            return _rating;
        }
    }

    public Text ClassName {
        get {
            return _className;
        }
    }

    public Text Level {
        get {
            return _level;
        }
    }

    public RawImage FbPic {
        get {
            return _fbPic;
        }
    }
}
