// Stand-in for the Appodeal ads SDK (AppodealAds.Unity.Api / .Common): no ad network here.
// Once initialized, the ad types asked for count as loaded; show "plays" the ad and finishes it,
// calling the registered listener as the SDK does (shown, finished, closed), on the main thread
// at the start of the next frame.
using UnityEngine;

namespace AppodealAds.Unity.Common
{
    public interface IInterstitialAdListener
    {
        void onInterstitialLoaded();
        void onInterstitialShown();
        void onInterstitialClosed();
    }

    public interface ISkippableVideoAdListener
    {
        void onSkippableVideoLoaded();
        void onSkippableVideoShown();
        void onSkippableVideoClosed();
        void onSkippableVideoFinished();
    }

    public interface IRewardedVideoAdListener
    {
        void onRewardedVideoLoaded();
        void onRewardedVideoShown();
        void onRewardedVideoClosed();
        void onRewardedVideoFinished(int amount, string name);
    }

    public interface IPermissionGrantedListener
    {
    }
}

namespace AppodealAds.Unity.Api
{
    using AppodealAds.Unity.Common;

    public static class Appodeal
    {
        public const int INTERSTITIAL = 1;
        public const int SKIPPABLE_VIDEO = 2;
        public const int REWARDED_VIDEO = 128;

        /// <summary>The reward a finished rewarded video reports (the game doesn't read it).</summary>
        const int RewardAmount = 1;
        const string RewardName = "reward";

        static int _loaded;
        static IInterstitialAdListener _interstitial;
        static ISkippableVideoAdListener _skippable;
        static IRewardedVideoAdListener _rewarded;

        public static void confirm(int adTypes)
        {
        }

        public static void disableWriteExternalStoragePermissionCheck()
        {
        }

        public static void disableLocationPermissionCheck()
        {
        }

        public static void setAutoCache(int adTypes, bool autoCache)
        {
        }

        public static void disableNetwork(string network)
        {
        }

        public static void setInterstitialCallbacks(IInterstitialAdListener listener)
        {
            _interstitial = listener;
        }

        public static void setSkippableVideoCallbacks(ISkippableVideoAdListener listener)
        {
            _skippable = listener;
        }

        public static void setRewardedVideoCallbacks(IRewardedVideoAdListener listener)
        {
            _rewarded = listener;
        }

        /// <summary>Every ad type asked for loads and reports it.</summary>
        public static void initialize(string appKey, int adTypes)
        {
            Engine.Post(() =>
            {
                _loaded |= adTypes;
                Loaded(adTypes);
            });
        }

        public static bool isLoaded(int adTypes)
        {
            return (_loaded & adTypes) != 0;
        }

        /// <summary>Plays the first loaded type of those asked for to its end; false if none is loaded.</summary>
        public static bool show(int adTypes, string placement)
        {
            int type = (_loaded & adTypes & REWARDED_VIDEO) != 0 ? REWARDED_VIDEO
                : (_loaded & adTypes & SKIPPABLE_VIDEO) != 0 ? SKIPPABLE_VIDEO
                : (_loaded & adTypes & INTERSTITIAL) != 0 ? INTERSTITIAL : 0;
            if (type == 0)
            {
                return false;
            }
            Debug.Log("Appodeal stand-in: showing ad " + type + " at " + placement);
            Engine.Post(() =>
            {
                if (type == REWARDED_VIDEO && _rewarded != null)
                {
                    _rewarded.onRewardedVideoShown();
                    _rewarded.onRewardedVideoFinished(RewardAmount, RewardName);
                    _rewarded.onRewardedVideoClosed();
                }
                else if (type == SKIPPABLE_VIDEO && _skippable != null)
                {
                    _skippable.onSkippableVideoShown();
                    _skippable.onSkippableVideoFinished();
                    _skippable.onSkippableVideoClosed();
                }
                else if (type == INTERSTITIAL && _interstitial != null)
                {
                    _interstitial.onInterstitialShown();
                    _interstitial.onInterstitialClosed();
                }
                // With auto-cache the next ad of the same type is loaded at once.
                Loaded(type);
            });
            return true;
        }

        static void Loaded(int adTypes)
        {
            if ((adTypes & INTERSTITIAL) != 0 && _interstitial != null)
            {
                _interstitial.onInterstitialLoaded();
            }
            if ((adTypes & SKIPPABLE_VIDEO) != 0 && _skippable != null)
            {
                _skippable.onSkippableVideoLoaded();
            }
            if ((adTypes & REWARDED_VIDEO) != 0 && _rewarded != null)
            {
                _rewarded.onRewardedVideoLoaded();
            }
        }
    }
}
