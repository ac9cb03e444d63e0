/*
 * Holds the outcome of the last game and the values shown after it: xp, rating, level and pawn
 * differences, the opponent's name and picture, new items, story mode and BeginnerTutoAnim. The
 * properties pass values straight through, with no validation. SaveResult writes the win or loose
 * status. GetLastResult reads it and leaves it in place. GetAndConsumeLastResult resets it to
 * none, so the result is handled only once.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResultHolder : MonoBehaviour
{
    /// <summary>
    /// Holds the enum's default value until SaveResult runs.
    /// </summary>
    GameResultStatus _status;

    int _xpDifference;
    int _ratingDifference;
    int _levelDifference;
    int _pawnDifference;

    string _opponentName;
    string _opponentFBPic;

    /// <summary>
    /// Starts as an empty list, but the setter can replace it with any list, null included.
    /// </summary>
    List<string> _newItems = new List<string>();

    bool _beginnerTutoAnim;

    public bool IsStoryMode { get; set; }

    public int XpDifference
    {
        get
        {
            return _xpDifference;
        }
        set
        {
            _xpDifference = value;
        }
    }

    public int LevelDifference
    {
        get
        {
            return _levelDifference;
        }
        set
        {
            _levelDifference = value;
        }
    }

    public int RatingDifference
    {
        get
        {
            return _ratingDifference;
        }
        set
        {
            _ratingDifference = value;
        }
    }

    public int PawnDifference
    {
        get
        {
            return _pawnDifference;
        }
        set
        {
            _pawnDifference = value;
        }
    }

    public string OpponentName
    {
        get
        {
            return _opponentName;
        }
        set
        {
            _opponentName = value;
        }
    }

    public string OpponentFBPic
    {
        get
        {
            return _opponentFBPic;
        }
        set
        {
            _opponentFBPic = value;
        }
    }

    public List<string> NewItems
    {
        get { return _newItems; }
        set { _newItems = value; }
    }

    public bool BeginnerTutoAnim
    {
        get { return _beginnerTutoAnim; }
        set { _beginnerTutoAnim = value; }
    }

    public void SaveResult(bool winLastGame)
    {
        _status = winLastGame ? GameResultStatus.win : GameResultStatus.loose;
    }

    public GameResultStatus GetLastResult()
    {
        return _status;
    }

    public GameResultStatus GetAndConsumeLastResult()
    {
        GameResultStatus last = _status;
        _status = GameResultStatus.none;

        return last;
    }
}
