/*
 * Singleton wrapping the Appodeal SDK for interstitial, skippable-video and rewarded-video ads.
 * ShowRewarded and ShowOnEndGame store a callback and the expected ad type, then show an ad if one
 * is loaded, muting music and sound effects. SDK listener methods and failed show attempts both go
 * through DoCallback, which records only the first status for the expected type. Update later
 * unmutes audio, invokes and clears the callback, and resets that state. End-game ads rotate
 * through a five-step cycle that a finished rewarded ad can restart.
 */
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;
using System;
using UnityEngine;

public class AppODealManager : MonoBehaviour, IInterstitialAdListener, ISkippableVideoAdListener, IRewardedVideoAdListener, AppodealAds.Unity.Common.IPermissionGrantedListener
{
	/// <summary>
	/// Position in the end-game ad rotation, from 0 to _endGameCounterCycle-1.
	/// </summary>
	int _endGameCounter;
	const int _endGameCounterCycle = 5;

	public static AppODealManager Instance;
    /// <summary>
    /// When ShowRewarded sets this, a finished ad restarts the rotation at 0.
    /// </summary>
    bool _resetEndGameCounter;

    public enum AdStatus { finished, closed, error, invalid }
    /// <summary>
    /// invalid means no result is pending. Any other value is delivered by the next Update.
    /// </summary>
    AdStatus _status = AdStatus.invalid;
    /// <summary>
    /// Only statuses for this ad type are accepted. It is cleared to 0 after each delivery.
    /// </summary>
    int _expectedAdType;

    Action<AdStatus> _callback;
	
	private void Awake ()
	{
		if (Instance == null)
		{
			Instance = this;
		}
		else
		{
			Destroy(gameObject);
		}
	}
	
	private void Start () 
	{
        string appKey = "YOUR_APPODEAL_APP_KEY";
		
        int adTypes = Appodeal.INTERSTITIAL | Appodeal.SKIPPABLE_VIDEO | Appodeal.REWARDED_VIDEO;
        
        Appodeal.confirm(Appodeal.SKIPPABLE_VIDEO);
        Appodeal.disableWriteExternalStoragePermissionCheck();
        Appodeal.disableLocationPermissionCheck();
        Appodeal.setAutoCache(adTypes, true);
        Appodeal.disableNetwork("yandex");
        
        // Set AdListener
        Appodeal.setInterstitialCallbacks(this);
        Appodeal.setSkippableVideoCallbacks(this);
        Appodeal.setRewardedVideoCallbacks(this);

        // Init Appodeal
        Appodeal.initialize(appKey, adTypes);
	}

	public void ShowRewarded(string placement, bool resetEndGameCounter, Action<AdStatus> callback)
	{
        _callback = callback;
        _resetEndGameCounter = resetEndGameCounter;

        _expectedAdType = Appodeal.REWARDED_VIDEO;
        // A failed show still records an error, so the callback fires in Update.
        if (!Show(Appodeal.REWARDED_VIDEO, placement))
        {
            DoCallback(_expectedAdType, AdStatus.error);
        }
	}

	public void ShowOnEndGame(Action<AdStatus> callback = null)
	{
		_callback = callback;
		_resetEndGameCounter = false;

		int typeWanted = 0;
		string placement = string.Empty;

        // Counters 0, 1 and 3 show an interstitial, 2 a skippable video and 4 a rewarded video.
        // The counter is appended to the placement, and Show adds "_android", giving for example
        // "skipvid_2_android".
        switch (_endGameCounter)
        {
        case 0:

                  typeWanted = Appodeal.INTERSTITIAL;
                  placement = "interstitial";
                  break;
        case 1:

                  typeWanted = Appodeal.INTERSTITIAL;
                  placement = "interstitial";
                  break;
        case 2:

                  typeWanted = Appodeal.SKIPPABLE_VIDEO;
                  placement = "skipvid";
                  break;
        case 3:

                  typeWanted = Appodeal.INTERSTITIAL;
                  placement = "interstitial";
                  break;
        case 4:

                  typeWanted = Appodeal.REWARDED_VIDEO;
                  placement = "rewarded";
                  break;
        }

		_expectedAdType = typeWanted;
		placement += "_" + _endGameCounter;

		if (!Show(typeWanted, placement))
		{
			DoCallback(typeWanted, AdStatus.error);
		}

		// The rotation advances even when the show fails. The modulo wraps 4 back to 0.
		_endGameCounter++;
		_endGameCounter %= _endGameCounterCycle;
	}

	bool Show(int adTypes, string placement)
	{
		placement += "_android";

		// When nothing of that type is loaded, it returns false without muting anything.
		if (Appodeal.isLoaded(adTypes))
		{
			AudioManager.Instance.SetMuteMusic(true);
			AudioManager.Instance.SetMuteSFX(true);
			return Appodeal.show(adTypes, placement);
		}
		
		return false;
	}

    void DoCallback(int adType, AdStatus status)
    {
        // The first matching status wins. If a video reports finished before closed, the closed
        // status is ignored until Update resets the state.
        if (_status == AdStatus.invalid && adType == _expectedAdType)
        {
            _status = status;
        }
    }

    void Update()
    {
        // The callback is cleared after use, so it fires at most once per show.
        if (_status != AdStatus.invalid)
        {
            AudioManager.Instance.SetMuteMusic(false);
            AudioManager.Instance.SetMuteSFX(false);

            if (_callback != null)
            {
                _callback(_status);
                _callback = null;
            }

            // Only a finished ad restarts the rotation, and only when ShowRewarded asked for it.
            if (_status == AdStatus.finished && _resetEndGameCounter)
            {
                _endGameCounter = 0;
                _resetEndGameCounter = false;
            }

            _status = AdStatus.invalid;
            _expectedAdType = 0;
        }
    }

	/// <summary>
	/// Listener methods for loaded, shown and clicked events only print. An interstitial closing
	/// counts as finished, while a video closing counts as closed.
	/// </summary>
	public void onInterstitialLoaded() { print("interstitial loaded"); }
	public void onInterstitialFailedToLoad() { print("interstitial failed"); DoCallback(Appodeal.INTERSTITIAL, AdStatus.error); }
	public void onInterstitialShown() { print("interstitial shown"); }
	public void onInterstitialClosed() { print("interstitial closed"); DoCallback(Appodeal.INTERSTITIAL, AdStatus.finished); }
	public void onInterstitialClicked() { print("interstitial clicked"); }

	public void onSkippableVideoLoaded() { print("skip loaded"); }
	public void onSkippableVideoFailedToLoad() { print("skip failed"); DoCallback(Appodeal.SKIPPABLE_VIDEO, AdStatus.error); }
	public void onSkippableVideoShown() { print("skip shown"); }
	public void onSkippableVideoClosed() { print("skip closed"); DoCallback(Appodeal.SKIPPABLE_VIDEO, AdStatus.closed); }
	public void onSkippableVideoFinished() { print("skip finished"); DoCallback(Appodeal.SKIPPABLE_VIDEO, AdStatus.finished); }

	public void onRewardedVideoLoaded() { print("rewarded loaded"); }
	public void onRewardedVideoFailedToLoad() { print("rewarded failed"); DoCallback(Appodeal.REWARDED_VIDEO, AdStatus.error); }
	public void onRewardedVideoShown() { print("rewarded shown"); }
	public void onRewardedVideoClosed() { print("rewarded closed"); DoCallback(Appodeal.REWARDED_VIDEO, AdStatus.closed); }
	public void onRewardedVideoFinished(int amount, string name) { print("rewarded finished"); DoCallback(Appodeal.REWARDED_VIDEO, AdStatus.finished); }

	/// <summary>
	/// Permission responses are only printed.
	/// </summary>
	public void writeExternalStorageResponse(int result) { print("Write external granted"); }
	public void accessCoarseLocationResponse(int result) { print("Access coarse location granted"); }
}
