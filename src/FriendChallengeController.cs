/*
 * Singleton panel that lists incoming friend challenges, one entry per challenge id, from either a
 * listed challenge or an issued-challenge message. Both Show overloads parse the challenge message
 * JSON into a RoomMessage, show the panel and blur, play the in animation and fill a new entry.
 * pendingRequest tracks entries by id so RemoveChallengeRequest can destroy them, and removing the
 * last one closes the panel. _isTransitioning is set when closing starts and cleared by Update,
 * which ends the close coroutine; Show and Close do nothing while it is set.
 */
using System.Collections;
using System.Collections.Generic;
using GameSparks.Api.Messages;
using GameSparks.Api.Responses;
using Newtonsoft.Json;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class FriendChallengeController : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; later instances leave it unchanged.
    /// </summary>
    public static FriendChallengeController Instance;

    [SerializeField] private ChallengeDeclinedPopup _challengeDeclinedPopup;
    [SerializeField] private GameObject _prefabChallengeEntry;
    [SerializeField] private Transform _entryRoot;
    [SerializeField] private Animation _animation;
    [SerializeField] private GameObject _challengeDeclinedPrefab;

    [SerializeField] private BlurController blur;

    private bool _isTransitioning;

    string animIn = "FriendChallengeIn";
    string animOut = "FriendChallengeOut";

    Dictionary<string, GameObject> pendingRequest = new Dictionary<string, GameObject>();

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    void Start()
    {
        // The panel starts hidden; Show activates it again.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The id must be in pendingRequest, or the dictionary indexer throws KeyNotFoundException.
    /// </summary>
    public void RemoveChallengeRequest(string id)
    {
        Destroy(pendingRequest[id]);
        pendingRequest.Remove(id);
        if (pendingRequest.Count == 0)
        {
            Close();
        }
    }

    internal void Show(ListChallengeResponse._Challenge challenge)
    {
        if (!_isTransitioning)
        {
            if (blur != null)
            {
                blur.Activate();
            }

            // JsonConvert throws if ChallengeMessage is not valid JSON.
            var msg = JsonConvert.DeserializeObject<RoomMessage>(challenge.ChallengeMessage);
            Debug.Log("Waiting for you in room : " + msg.roomName);

            gameObject.SetActive(true);
            _animation.Play(animIn);

            var entryInstance = Instantiate(_prefabChallengeEntry);
            entryInstance.transform.SetParent(_entryRoot, false);
            var entry = entryInstance.GetComponent<FriendChallengeEntry>();
            entry.SetName(challenge.Challenger.Name);

            entry.SetMessage(msg.message);

            // A missing wager counts as 0, which the entry shows as free; a present one is cast to
            // int.
            var betAmount = challenge.Currency1Wager.HasValue ? (int) challenge.Currency1Wager.Value : 0;

            entry.SetChallengeID(challenge.ChallengeId, msg.roomName, betAmount, msg.region);

            if (challenge.Challenger.ExternalIds != null)
            {
                entry.LoadProfilePic(challenge.Challenger.ExternalIds.GetString("FB"));
            }

            // A second Show for the same id replaces the tracked entry for that id.
            pendingRequest[challenge.ChallengeId] = entryInstance;
        }
    }

    /// <summary>
    /// Works like the listed-challenge overload but first closes the main menu.
    /// </summary>
    internal void Show(ChallengeIssuedMessage message)
    {
        if (!_isTransitioning)
        {
            MenuFlowController.Instance.CloseMainMenu();
            
            if (blur != null)
            {
                blur.Activate();
            }

            var msg = JsonConvert.DeserializeObject<RoomMessage>(message.Challenge.ChallengeMessage);
            Debug.Log("Waiting for you in room : " + msg.roomName);

            gameObject.SetActive(true);
            _animation.Play(animIn);

            var entryInstance = Instantiate(_prefabChallengeEntry);
            entryInstance.transform.SetParent(_entryRoot, false);
            var entry = entryInstance.GetComponent<FriendChallengeEntry>();
            entry.SetName(message.Challenge.Challenger.Name);


            entry.SetMessage(msg.message);

            var betAmount = message.Challenge.Currency1Wager.HasValue ? (int) message.Challenge.Currency1Wager.Value : 0;
            
            entry.SetChallengeID(message.Challenge.ChallengeId, msg.roomName, betAmount, msg.region);

            if (message.Challenge.Challenger.ExternalIds != null)
            {
                entry.LoadProfilePic(message.Challenge.Challenger.ExternalIds.GetString("FB"));
            }

            pendingRequest[message.Challenge.ChallengeId] = entryInstance;
        }
    }

    public void ShowDeclined(string message)
    {
        _challengeDeclinedPopup.Show(message);
    }
    
    public void Close()
    {
        if (!_isTransitioning)
        {
            StartCoroutine(DoCloseMenu());
        }
    }

    /// <summary>
    /// The flag is set after the out animation starts. Update clears it once neither animation is
    /// playing, and the blur is then removed and the panel hidden.
    /// </summary>
    IEnumerator DoCloseMenu()
    {
        _animation.Play(animOut);

        _isTransitioning = true;
        while (_isTransitioning)
        {
            yield return null;
        }

        if (blur != null)
        {
            blur.Deactivate();
        }

        gameObject.SetActive(false);
    }

    private void Update()
    {
        // Only DoCloseMenu sets the flag, so the in animation alone never blocks Show.
        if (_isTransitioning && !_animation.IsPlaying(animIn) && !_animation.IsPlaying(animOut))
        {
            _isTransitioning = false;
        }
    }
}
