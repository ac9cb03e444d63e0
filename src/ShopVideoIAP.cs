/*
 * Shop entry that plays a rewarded video and grants currency for it. ShowRewardedAd asks
 * AppODealManager for an ad, and RewardedAdCallback handles the result. A skipped or failed ad
 * shows a localized error. A finished ad logs a GameSparks event whose script data carries the
 * credit granted and a video timestamp. The server decides the amount; the client stores the
 * timestamp, animates the currency change and records analytics.
 */
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using UnityEngine;
using UnityEngine.UI;

public class ShopVideoIAP : MonoBehaviour
{
    [SerializeField]
    private Text _timer;

    [SerializeField]
    private GameObject _isAvailable;

    [SerializeField]
    private GameObject _isCollingdown;

    public void ShowRewardedAd()
    {
        // Placement is "shop" when the current submenu is the shop and "main" otherwise; the
        // end-game counter reset is requested on every call.
        AppODealManager.Instance.ShowRewarded(
                                placement: (MenuFlowController.Instance.CurrentSubMenu == SubMenu.Shop ? "shop" : "main"),
                                resetEndGameCounter: true,
                                callback: RewardedAdCallback
                            );
    }

    private void RewardedAdCallback(AppODealManager.AdStatus status)
    {
        switch (status)
        {
            case AppODealManager.AdStatus.closed:
                // A closed status means the player left before the end, so no reward request is
                // sent.
                ErrorPopupController.Instance.ShowError("txt_needtowatchentirely".Localize(), false);
                Debug.Log("The ad was skipped before reaching the end.");
                break;
            case AppODealManager.AdStatus.finished:
                DRAVETIA.SingletonUnity<DRAVETIA.FireRooster>.Instance.RecordEvent(new DRAVETIA.Event.EventMovieWatched());
                Debug.Log("The ad was successfully shown.");
                // The reward is requested only after a finished ad; the callback runs when the
                // server answers.
                new LogEventRequest().SetEventKey("WatchVideoAds").Send((response) =>
                {
                    if (!response.HasErrors)
                    {
                        Debug.Log("Success !");
                        // If either value is null, GetValueOrDefault turns it into 0, so the
                        // currency change is zero and the stored timestamp is 0.
                        int? credit = response.ScriptData.GetInt("credit");
                        double? videoTimestamp = response.ScriptData.GetDouble("videoTimestamp");
                        UserDataManager.Instance.UserProfile.videoAdsTimestamp = videoTimestamp.GetValueOrDefault();

                        CurrencyController.Instance.PlayModifyCurrency(credit.GetValueOrDefault());

                        DRAVETIA.SingletonUnity<DRAVETIA.FireRooster>.Instance.RecordEvent(
                                                                                        new DRAVETIA.Event.EventResourceObtained()
                                                                                        .SetItemId("PawnVideoAdReward")
                                                                                        .SetFlowName(MenuFlowController.Instance.CurrentSubMenu.ToString() + "_WatchVideoAd")
                                                                                        .SetItemType(Chezz.Constants.kCurrencyName)
                                                                                        .SetItemAmount(credit.GetValueOrDefault())
                                                                                        );
                    }
                    else
                    {
                        // Any server error is shown to the player as a wait message, with the
                        // details only in the log.
                        ErrorPopupController.Instance.ShowError("txt_needtowaitrewardad".Localize(), false);
                        Debug.Log("Error giving reward : " + response.Errors.JSON);
                    }
                });
                break;
            // An error status ends the flow with a message and no reward request.
            case AppODealManager.AdStatus.error:
                ErrorPopupController.Instance.ShowError("txt_adtrouble".Localize(), false);
                Debug.LogError("The ad failed to be shown.");
                break;
        }
    }
}
