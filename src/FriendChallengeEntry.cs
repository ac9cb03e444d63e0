/*
 * One row in the challenge panel. SetChallengeID stores the challenge id, room, wager and region.
 * The row shows the name, message, wager and a downloaded profile picture, and passes accept or
 * decline with the stored values to FriendChallengeManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FriendChallengeEntry : MonoBehaviour
{
    [SerializeField] private Text _name;
    [SerializeField] private Text _message;
    [SerializeField] private RawImage _profilePic;
    [SerializeField] private Text _betAmountText;
    [SerializeField] private Color _betColor;
    [SerializeField] private Color _freeBetColor;

    private string _challengeId;
    private string _roomId;
    private int _betAmount;
    private int _region;

    /// <summary>
    /// A wager of 0 or less shows FREE in the free colour; a wager of 50 shows 50 in the bet
    /// colour.
    /// </summary>
    public void SetChallengeID(string id, string roomID, int betAmount, int region)
    {
        _challengeId = id;
        _roomId = roomID;
        _betAmount = betAmount;
        _region = region;

        if (betAmount > 0)
        {
            _betAmountText.text = betAmount.ToString();
            _betAmountText.color = _betColor;
        }
        else
        {
            _betAmountText.text = "FREE";
            _betAmountText.color = _freeBetColor;
        }
    }

    public void SetName(string name)
    {
        _name.text = name;
    }

    public void SetMessage(string msg)
    {
        _message.text = msg;
    }

    public void LoadProfilePic(string fbId)
    {
        StartCoroutine(getFBPicture(fbId));
    }

    /// <summary>
    /// Requests a 300 by 300 picture for the id from the Facebook Graph picture endpoint and loads
    /// the downloaded image into a new texture, which LoadImageIntoTexture resizes to the image.
    /// </summary>
    public IEnumerator getFBPicture(string facebookID)
    {
        WWW www = new WWW("http://graph.facebook.com/" + facebookID + "/picture?width=300&height=300");
        yield return www;
        Texture2D tempPic = new Texture2D(300, 300);
        www.LoadImageIntoTexture(tempPic);
        _profilePic.texture = tempPic;
    }

    /// <summary>
    /// Sends the values stored by SetChallengeID, so it must have been called first.
    /// </summary>
    public void OnChallengeAccepted()
    {
        FriendChallengeManager.Instance.AcceptChallenge(_challengeId, _roomId, _betAmount, _region);
    }

    public void OnChallengeDeclined()
    {
        FriendChallengeManager.Instance.DeclineChallenge(_challengeId);
    }
}
