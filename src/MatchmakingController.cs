/*
 * Controls a matchmaking popup that slides in and out through two animation clips. It shows one of
 * three panels (searching, match found, no match found), plus nested popups for waiting on the
 * opponent and for being declined. Open and Close start the clips and set isTransitioning, which
 * Update clears once the animation stops; while a clip plays, a new open or close is ignored. The
 * match-found panel fills the opponent card, with an optional downloaded profile picture, and the
 * buttons forward to the matchmaker.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;
using GameSparks.Core;

public class MatchmakingController : MonoBehaviour {
    [SerializeField]
    private Animation animation;
    [SerializeField]
    private String animIn;
    [SerializeField]
    private String animOut;
    [SerializeField]
    private GameObject _root;
    [SerializeField]
    private GameObject _waiting;
    [SerializeField]
    private GameObject _matchFound;
    [SerializeField]
    private GameObject _matchNotFound;
    [SerializeField]
    private PopupController _waitingForOpponent;
    [SerializeField]
    private PopupController _opponentDecline;

    [SerializeField]
    private GameObject _menu;
    [SerializeField]
    private Text _matchFoundText;
    [SerializeField]
    private OtherGuyView _otherGuy;

    /// <summary>
    /// Set by Open and cleared by Update once no clip is playing.
    /// </summary>
    private bool _isBusy;
    public bool IsBusy {
        get {
            return _isBusy;
        }
        set {
            _isBusy = value;
        }
    }

    /// <summary>
    /// Set by Open and cleared by Close and CloseAndHide.
    /// </summary>
    private bool _isOpen;
    private bool isTransitioning;

    /// <summary>
    /// Set by ShowMatchFound so that the timed close started by ShowWaiting leaves the popup up.
    /// </summary>
    private bool _isMatchFound;
    private Texture2D _fbPicture;

    private void Awake() {
        _root.SetActive(false);
        _matchFound.SetActive(false);
        _waiting.SetActive(false);
        _menu.SetActive(false);
        // The popup survives scene loads.
        DontDestroyOnLoad(gameObject);
    }

    public void ShowWaiting() {
        _opponentDecline.Close();
        _waitingForOpponent.Close();
        _isMatchFound = false;
        _root.SetActive(true);
        _waiting.SetActive(true);
        _matchFound.SetActive(false);
        _matchNotFound.SetActive(false);
        _menu.SetActive(true);
        if (!_isOpen) {
            Open();
        }
        // Closes after three seconds unless a match was found in the meantime; each call starts
        // another timer.
        StartCoroutine(CloseInDelay(3f));
    }

    private IEnumerator CloseInDelay(float delay) {
        float timer = 0.0f;
        while (timer < delay) {
            timer += Time.deltaTime;
            yield return null;
        }
        // If a clip is still playing when the timer ends, Close does nothing and the popup stays
        // open.
        if (!_isMatchFound) {
            Close();
        }
    }

    public void ShowMatchNotFound() {
        _root.SetActive(true);
        _waiting.SetActive(false);
        _matchFound.SetActive(false);
        _matchNotFound.SetActive(true);
        _menu.SetActive(true);
        if (!_isOpen) {
            Open();
        }
    }

    /// <summary>
    /// Downloads the opponent's Facebook picture in a coroutine and puts it on the opponent card
    /// when it arrives.
    /// </summary>
    public void LoadProfilePic(string fbId) {
        StartCoroutine(getFBPicture(fbId));
    }

    public IEnumerator getFBPicture(string facebookID) {
        WWW www = new WWW("http://graph.facebook.com/" + facebookID + "/picture?width=300&height=300");
        yield return www;
        // The texture is resized by LoadImageIntoTexture to the downloaded image. One texture is
        // kept and loaded again for each opponent.
        if (_fbPicture == null) {
            _fbPicture = new Texture2D(300, 300);
        }
        www.LoadImageIntoTexture(_fbPicture);
        www.Dispose();
        _otherGuy.FbPic.texture = _fbPicture;
    }

    /// <summary>
    /// Fills the opponent card, with rank name and colour derived from the rating, then switches to
    /// the match-found panel.
    /// </summary>
    public void ShowMatchFound(GSData opponentData, String displayName, String fbId) {
        _matchFoundText.text = "txt_playerisready".Localize(displayName);
        _otherGuy.PlayerName.text = displayName;
        // Missing rating defaults to 1000, missing level to 0; the stored level is shown one-based.
        var rating = opponentData.GetInt(Chezz.Constants.kRating) ?? 1000;
        _otherGuy.Rating.text = rating.ToString();
        _otherGuy.ClassName.text = GameDataManager.Instance.GetRank(rating).Name.Localize();
        _otherGuy.ClassName.color = GameDataManager.Instance.GetRank(rating).Color;
        _otherGuy.Level.text = ((opponentData.GetInt(Chezz.Constants.kLevel) ?? 0) + 1).ToString();
        if (!string.IsNullOrEmpty(fbId)) {
            LoadProfilePic(fbId);
        }
        _isMatchFound = true;
        _root.SetActive(true);
        _waiting.SetActive(false);
        _matchFound.SetActive(true);
        _matchNotFound.SetActive(false);
        _menu.SetActive(true);
        if (!_isOpen) {
            // A slide-out still playing (the waiting popup's auto close) gives way to the slide-in.
            isTransitioning = false;
            Open();
        }
    }

    /// <summary>
    /// Same end state as Hide, but without any animation.
    /// </summary>
    public void HideImmediate() {
        _waitingForOpponent.CloseImmediate();
        _opponentDecline.CloseImmediate();
        _root.SetActive(false);
        _matchFound.SetActive(false);
        _waiting.SetActive(false);
        _menu.SetActive(false);
    }

    public void PlayComputerOnNoMatchFound() {
        MenuFlowController.Instance.GoToSubMenu(SubMenu.Training, false);
    }

    public void Hide() {
        StartCoroutine(CloseAndHide());
    }

    /// <summary>
    /// Waits for the slide-out only if the popup is open, then for both nested popups to close,
    /// before deactivating the panels.
    /// </summary>
    private IEnumerator CloseAndHide() {
        if (_isOpen)
            yield return StartCoroutine(DoClose());
        _isOpen = false;
        yield return StartCoroutine(_waitingForOpponent.DoClose());
        yield return StartCoroutine(_opponentDecline.DoClose());
        _root.SetActive(false);
        _matchFound.SetActive(false);
        _waiting.SetActive(false);
        _menu.SetActive(false);
    }

    internal void ShowWaitingForOpponent() {
        _root.SetActive(true);
        _waitingForOpponent.Open();
        _menu.SetActive(false);
    }

    internal void ShowOpponentDecline() {
        _root.SetActive(true);
        _waitingForOpponent.Close();
        _opponentDecline.Open();
        _menu.SetActive(false);
    }

    public void Toggle() {
        if (_isOpen) {
            Close();
        } else {
            Open();
        }
    }

    /// <summary>
    /// Ignored while a clip is transitioning. Without an animation, the popup is marked open but
    /// nothing plays.
    /// </summary>
    public void Open() {
            if (!isTransitioning) {
                _isBusy = true;
                _isOpen = true;
                if (animation != null) {
                    animation.Play(animIn);
                    isTransitioning = true;
                }
            }
    }

    public void Close() {
        if (_isOpen && !isTransitioning) {
            _isOpen = false;
            StartCoroutine(DoClose());
        }
    }

    /// <summary>
    /// Plays the slide-out and waits until Update sees the animation stop. Without an animation it
    /// returns at once.
    /// </summary>
    public IEnumerator DoClose() {
        if (animation != null) {
            animation.Play(animOut);
            isTransitioning = true;
            while (isTransitioning) {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Clears the transition and busy flags whenever no clip is playing, which is what ends the
    /// wait in DoClose.
    /// </summary>
    private void Update() {
        if (animation != null && !animation.isPlaying) {
            isTransitioning = false;
            _isBusy = false;
        }
    }

    public void OnCancelClick() {
        Matchmaker.Instance.RequestCancelMatchMaking();
    }

    public void OnAcceptClick() {
        Matchmaker.Instance.AcceptMatch();
    }

    public void OnDeclineClick() {
        Matchmaker.Instance.DeclineMatch();
    }
}
