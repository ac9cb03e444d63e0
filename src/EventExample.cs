/*
 * Sets up the event-tracking SDK singleton, starts it, and exposes one public method per event
 * type. Each of those methods builds an event through chained setters filled with fixed sample
 * values and passes it to RecordEvent. Awake sets the log handler and debug mode. Start launches
 * the SDK and a coroutine, and OnApplicationQuit stops the SDK. Unity runs Awake before Start, so
 * logging and debug settings are already in place when StartSDK is called. Update replaces the
 * settings and collector URLs on a Space press, and NiceEffect pulses the title's green channel up
 * and down for as long as it runs.
 */
using System;
using UnityEngine;
using DRAVETIA;
using DRAVETIA.Event;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class EventExample : MonoBehaviour
{
    /// <summary>
    /// Must be assigned before Start, since NiceEffect reads and writes its color on every pass and
    /// a null reference would throw on the first one.
    /// </summary>
    public Text title;
    /// <summary>
    /// Upper threshold for the green channel: rising continues while green is at most this value,
    /// so the peak overshoots it by one step, e.g. 0.70 rises to 0.75 before the turn.
    /// </summary>
    private const float MAX_GREEN = 0.7f;
    /// <summary>
    /// Step added to or taken from green every 0.1 s of real time, so a sweep from 0 to about 0.75
    /// takes around 15 ticks, roughly 1.5 s.
    /// </summary>
    private const float ADD_AMOUNT_COLOR = .05f;
    /// <summary>
    /// Direction flag shared by NiceEffect's two branches; true means the current tick may raise
    /// green.
    /// </summary>
    private bool coloringUp = true;

    void Awake ()
    {
		// Done in Awake so the SDK already has a log sink and debug mode when Start calls
		// StartSDK.
		FireRooster.Instance.SetLogHandler (Debug.logger);
		FireRooster.Instance.Settings.DebugMode = true;
    }

    void Start()
    {
        // Starts the SDK in the sandbox environment against the given server address before the
        // color loop begins. StartCoroutine ties that loop to this component, so it ends when the
        // object is destroyed or its GameObject is deactivated.
        FireRooster.Instance.StartSDK ("YOUR_APP_SECRET", DRAVETIA.Environment.SANDBOX, "http://203.0.113.10:6001");
        StartCoroutine(NiceEffect());
    } 
    private void Update()
    {
        // GetKeyDown is true only on the frame the key goes down, so holding Space applies the two
        // URL changes once per press, not every frame.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            FireRooster.Instance.Settings.SettingsServerURL = "http://lala.com";
            FireRooster.Instance.SetCollectorUrl("https://sandbox-api.firerooster.com/events");
        }
    }

    void OnApplicationQuit()
    {
        // Unity calls this before the application exits, and in the editor when play mode stops,
        // giving the SDK its shutdown call.
        FireRooster.Instance.StopSDK();
    }

    public void SendEventTutorialStarted()
    {
        // Events with no fields are recorded straight after construction.
        EventTutorialStarted tutorialStarted = new EventTutorialStarted();
        FireRooster.Instance.RecordEvent(tutorialStarted);
    }
    public void SendEventTutorialStepPassed()
    {
        // Each setter returns the event, which lets the calls chain and the final result be stored
        // in a typed variable; the step number is fixed at 1.
        EventTutorialStepPassed tutorialStepPassed = new EventTutorialStepPassed().SetTutorialStepNumber(1);
        FireRooster.Instance.RecordEvent(tutorialStepPassed);
    }
    public void SendEventTutorialCompleted()
    {
        // The completion reason is free text; here the tutorial is reported as skipped.
        EventTutorialCompleted tutorialComplete = new EventTutorialCompleted().SetCompletionReason("Skipped");
        FireRooster.Instance.RecordEvent(tutorialComplete);
    }

    public void SendEventAttribution()
    {
        // Values are typed object so one dictionary can mix strings, a bool and long integers. Add
        // throws ArgumentException on a repeated key, so each key may appear only once.
        var extraDictionary = new Dictionary<string, object>();
        extraDictionary.Add("af_status", "Organic");
        extraDictionary.Add("af_message", "This message is a test");
        extraDictionary.Add("media_source", "Facebook Ads");
        extraDictionary.Add("clickid", "123456/xsfd234");
        extraDictionary.Add("af_siteid", "Site1");
        extraDictionary.Add("af_sub1", "param 1");
        extraDictionary.Add("af_sub2", "param 2");
        extraDictionary.Add("af_sub3", "param 3");
        extraDictionary.Add("af_sub4", "param 4");
        extraDictionary.Add("af_sub5", "param 5");
        extraDictionary.Add("af_keyword", "Great,Game");
        extraDictionary.Add("click_time", "2014-01-08 00:07:53.233");
        extraDictionary.Add("install_time", "2014-01-08 00:12:51.701");
        extraDictionary.Add("agency", "nanigans");
        extraDictionary.Add("is_fb", true);
        extraDictionary.Add("ad", "Circle Sweep Facebook Ad");
        // These literals exceed int range, so C# types them as long and they are boxed as long,
        // while adset_id below is kept as a string.
        extraDictionary.Add("ad_id", 6012740800279);
        extraDictionary.Add("campaign_id", 6012700005123);
        extraDictionary.Add("adset", "US - E");
        extraDictionary.Add("adset_id", "6099800005123");

        // Network, campaign, the extra dictionary and a deep link are combined into a single
        // attribution event.
        EventNetworkAttribution attributionEvent = new EventNetworkAttribution()
                                                                    .SetNetwork("Facebook")
                                                                    .SetCampaign("Ad1/camp123")
                                                                    .SetAttributionExtra(extraDictionary)
                                                                    .SetDeeplink("potacs://action?id=1030090807");
        FireRooster.Instance.RecordEvent(attributionEvent);
    }

    public void SendEventStartedLevel()
    {
        Dictionary<string, object> powerUpsAvailable = new Dictionary<string, object>();
        string powerupName = "Din-o-mite";
        int powerupAmount = 2;
        // Random.Range with int arguments excludes the maximum, so the level id is 1 to 89. The
        // completed and failed methods each draw their own id, so ids do not match across events.
        int levelId = UnityEngine.Random.Range(1, 90);
        // Power-ups are keyed by name with their count, here two of the single sample item.
        powerUpsAvailable.Add(powerupName, powerupAmount);

        EventPuzzleProgressionStarted puzzleStarted = new EventPuzzleProgressionStarted().SetLevelId(levelId)
                                                                                        .SetLevelMovesAmount(20)
                                                                                        .SetPowerUpsAvailable(powerUpsAvailable);
        FireRooster.Instance.RecordEvent(puzzleStarted);
    }
    public void SendEventCompletedLevel() 
    {
        Dictionary<string, object> powerUpsRemnant = new Dictionary<string, object>();
        string powerupName = "Din-o-mite";
        int powerupAmount = 2;
        int levelId = UnityEngine.Random.Range(1, 90);
        powerUpsRemnant.Add(powerupName, powerupAmount);

        // Fixed sample results: 150 played time, 30450 score, 3 stars and 14 moves, plus the
        // remaining power-ups.
        EventPuzzleProgressionCompleted puzzleCompleted = new EventPuzzleProgressionCompleted().SetLevelId(levelId)
                                                                                        .SetPlayedTime(150)
                                                                                        .SetPlayerScore(30450)
                                                                                        .SetPlayerAchievedStars(3)
                                                                                        .SetPlayerMovesAmount(14)
                                                                                        .SetRemnantPowerUps(powerUpsRemnant);
        FireRooster.Instance.RecordEvent(puzzleCompleted);
    }
    public void SendEventFailedLevel() 
    {
        Dictionary<string, object> powerUpsRemnants = new Dictionary<string, object>();
        string powerupName = "Din-o-mite";
        int powerupAmount = 2;
        int levelId = UnityEngine.Random.Range(1, 90);
        powerUpsRemnants.Add(powerupName, powerupAmount);

        // Same shape as the completed event without stars, plus a text reason for the failure.
        EventPuzzleProgressionFailed puzzleFailed = new EventPuzzleProgressionFailed().SetLevelId(levelId)
                                                                                        .SetPlayedTime(120)
                                                                                        .SetPlayerScore(15000)
                                                                                        .SetPlayerMovesAmount(20)
                                                                                        .SetPlayerFailedReasons("Out Of Moves")
                                                                                        .SetRemnantPowerUps(powerUpsRemnants);
        FireRooster.Instance.RecordEvent(puzzleFailed);
    }

    public void SendEventResourceObtained()
    {
        // Product and transaction ids are passed as null; the other fields name the item, its
        // type, the amount 1 and the flow it came through.
        EventResourceObtained resourceObtained = new EventResourceObtained().SetItemId("Energy")
                                                                             .SetItemType("EnergyBoost")
                                                                             .SetItemAmount(1)
                                                                             .SetFlowName("FriendGift")
                                                                             .SetProductID(null)
                                                                             .SetTransactionID(null);
        FireRooster.Instance.RecordEvent(resourceObtained);
    }
    public void SendEventResourceUsed()
    {
        // Counterpart of the obtained event with no product or transaction setters; here 3 energy
        // is spent in a level flow.
        EventResourceConsumed resourceConsumed = new EventResourceConsumed().SetItemId("Energy")
                                                                             .SetItemType("Energy")
                                                                             .SetItemAmount(3)
                                                                             .SetFlowName("PlayedLevel");
        FireRooster.Instance.RecordEvent(resourceConsumed);
    }

    public void SendEventGiftSent()
    {
        // The sent and received events mirror each other, differing only in whether the other
        // user's id and name belong to the receiver or the sender.
        EventGiftSent giftSent = new EventGiftSent().SetNetworkId("facebook")
                                                    .SetGiftType("Energy")
                                                    .SetGiftAmount(3)                                                    
                                                    .SetReceiverUserId("10000000000000001")
                                                    .SetReceiverUserName("sample_player");
        FireRooster.Instance.RecordEvent(giftSent);
    }
    public void SendEventGiftReceived()
    {
        EventGiftReceived giftReceived = new EventGiftReceived().SetNetworkId("facebook")
                                                                .SetGiftType("Energy")
                                                                .SetGiftAmount(3)                                                    
                                                                .SetSenderUserId("10000000000000001")
                                                                .SetSenderUserName("sample_player");
        FireRooster.Instance.RecordEvent(giftReceived);
    }
    public void SendEventWatchedMovie()
    {
        EventMovieWatched movieWatched = new EventMovieWatched();
        FireRooster.Instance.RecordEvent(movieWatched);
    }

    public void SendEventOpenStore()
    {
        EventStoreOpened eventStoreOpened = new EventStoreOpened();
        FireRooster.Instance.RecordEvent(eventStoreOpened);
    }
    public void SendEventTransactionStarted()
    {   
        // String concatenation appends the random int to the prefix, e.g. 42 gives 10000042. The
        // bound 999999999 is excluded, and each of the three transaction methods draws a new id,
        // so they never share one transaction.
        string transaction_id = "100000" + UnityEngine.Random.Range(0,999999999);
        // DateTime.Today is midnight of the current local date, so the receipt date carries no
        // time of day.
        EventTransactionInitiated eventTransactionInitiated = new EventTransactionInitiated().SetSceneName("PuzzleScene")
                                                                                        .SetFlowName("PuzzleScene_RetryCart")
                                                                                        .SetStoreId("facebook")
                                                                                        .SetProductId("500 Energy")
                                                                                        .SetProductName("500 Energy")
                                                                                        .SetProductPrice(10)
                                                                                        .SetCurrencyType("USD")
                                                                                        .SetTransactionId(transaction_id)
                                                                                        .SetReceiptInfo("ewok9Ja81............991KS==")
                                                                                        .SetReceiptDate(DateTime.Today);

        FireRooster.Instance.RecordEvent(eventTransactionInitiated);
    }
    public void SendEventTransactionFailed() 
    {
        string transaction_id = "100000" + UnityEngine.Random.Range(0,999999999);
        // Same fields as the initiated event plus an error code string describing the failure.
        EventTransactionFailed eventTransactionFailed = new EventTransactionFailed().SetSceneName("PuzzleScene")
                                                                                        .SetFlowName("PuzzleScene_RetryCart")
                                                                                        .SetStoreId("facebook")
                                                                                        .SetProductId("500 Energy")
                                                                                        .SetProductName("500 Energy")
                                                                                        .SetProductPrice(10)
                                                                                        .SetCurrencyType("USD")
                                                                                        .SetTransactionId(transaction_id)
                                                                                        .SetReceiptInfo("ewok9Ja81............991KS==")
                                                                                        .SetReceiptDate(DateTime.Today)
                                                                                        .SetTransactionErrorCode("Error Processing Purchase DF-BPA-09");

        FireRooster.Instance.RecordEvent(eventTransactionFailed);
    }
    public void SendEventTransactionComplete() 
    {
        string transaction_id = "100000" + UnityEngine.Random.Range(0,999999999);
        EventTransactionCompleted eventTransactionCompleted = new EventTransactionCompleted().SetSceneName("PuzzleScene")
                                                                                        .SetFlowName("PuzzleScene_RetryCart")
                                                                                        .SetStoreId("facebook")
                                                                                        .SetProductId("500 Energy")
                                                                                        .SetProductName("500 Energy")
                                                                                        .SetProductPrice(10)
                                                                                        .SetCurrencyType("USD")
                                                                                        .SetTransactionId(transaction_id)
                                                                                        .SetReceiptInfo("ewok9Ja81............991KS==")
                                                                                        .SetReceiptDate(DateTime.Today);

        FireRooster.Instance.RecordEvent(eventTransactionCompleted);
    }
    public void SendEventClosedStore()
    {
        EventStoreClosed eventStoreClosed = new EventStoreClosed();
        FireRooster.Instance.RecordEvent(eventStoreClosed);
    }

    public void SendEventPlayerLevelUp()
    {        
        int previousUserLevelTest = 1;
        // The current level is derived as previous plus one, so 1 becomes 2.
        EventLevelUp eventPlayerLevelUp = new EventLevelUp().SetPreviousUserLevel(previousUserLevelTest)
                                                            .SetCurrentUserLevel(previousUserLevelTest + 1);
        FireRooster.Instance.RecordEvent(eventPlayerLevelUp);
    }

    public void EventSendInvite()
    {
        EventFriendInvited friendInvitedEvent = new EventFriendInvited().SetNetworkId("facebook")
                                                                        .SetNetworkUserId("10000000000000001")
                                                                        .SetNetworkUserName("sample_player");
        FireRooster.Instance.RecordEvent(friendInvitedEvent);
    }

    public void EventSendLobbyLoaded()
    {
        EventLobbyLoaded lobbyLoadedEvent = new EventLobbyLoaded();
        FireRooster.Instance.RecordEvent(lobbyLoadedEvent);
    }

    private IEnumerator NiceEffect()
    {
        // Runs for the object's lifetime; the yield at the end of each pass hands control back to
        // Unity, so the endless loop does not block the main thread.
        while (true)
        {
            // Rising phase: while green is at most MAX_GREEN, add a step. Once green passes the
            // threshold, flip the flag so the second branch starts falling in that same tick.
            if (title.color.g <= MAX_GREEN && coloringUp == true)
            {
                // Red is pinned to 1 and blue to 0, so the text moves between red and
                // orange-yellow. The three-argument constructor also resets alpha to 1.
                title.color = new Color(1, title.color.g + ADD_AMOUNT_COLOR, 0);
            }
            else
            {
                coloringUp = false;
            }
            // Falling phase: a step is removed while green is not negative, so green can dip one
            // step below zero before the flag flips back. For example, from near 0 it drops to
            // about -0.05, the next tick only sets the flag, and the tick after that resumes
            // rising.
            if (title.color.g >= 0 && coloringUp == false)
            {
                title.color = new Color(1, title.color.g - ADD_AMOUNT_COLOR, 0);
            }
            else
            {
                coloringUp = true;
            }
            // WaitForSecondsRealtime ignores Time.timeScale, so the pulse keeps running even when
            // the game is paused by setting timeScale to 0.
            yield return new WaitForSecondsRealtime(0.1f);
        }
    }
}
