/*
 * Exercises the shop screens and the reward ads in a World launched with a chosen pawn or XP
 * balance. Each test opens the shop or a match, clicks a view, confirms or closes the
 * quick-purchase popup and runs the engine until the popup or the profile changes. Results are
 * read from the profile, from private fields reached through Field, and from the analytics lines
 * the world collects.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static World;

// The shop, the rewarded video and the double-XP offer, from the host's scn_menu and scn_game
// against the backend stand-in.
public class ShopTests : MenuTestBase
{
    private static QuickPurchaseController Popup { get { return QuickPurchaseController.Instance; } }

    private static T InShop<T>() where T : Component
    {
        // Single throws unless exactly one such component is active, so this also checks the shop
        // shows just one.
        return UnityEngine.Object.FindObjectsOfType<T>().Single();
    }

    private static string[] CrownsOnSale()
    {
        // Each crown view's item id is read from its private _item field, giving the ids still on
        // offer.
        return UnityEngine.Object.FindObjectsOfType<ShopItemCrownView>().Select(v => Field<Item>(v, "_item").Id).ToArray();
    }

    private void OpenShop()
    {
        Flow.GoToSubMenu(SubMenu.Shop);
        Engine.Run(1);
    }

    [Fact]
    public void APawnPackGoesThroughBillingWhichAnswersUnpaidSoTheFailureIsRecordedNothingIsCreditedAndThePopupCloses()
    {
        Launch(pawns: 30);
        OpenShop();
        ShopController shop = InShop<ShopController>();
        shop.ShowItem();
        // On the item tab the in-app purchase tab stays hidden until ShowIAP switches to it.
        Assert.False(Field<GameObject>(shop, "_iapTab").activeSelf);
        shop.ShowIAP();
        ShopItemView[] packs = UnityEngine.Object.FindObjectsOfType<ShopItemView>();
        Assert.Equal(2, packs.Length);
        packs[0].OnClick();
        Assert.True(Popup.gameObject.activeSelf);
        Engine.Run(1);
        Popup.Confirm();
        // The popup closing is the wait condition; the extra run gives any late credit time to
        // arrive before the balance is checked.
        Assert.True(Engine.RunUntil(() => !Popup.gameObject.activeSelf, 5));
        Engine.Run(1);
        Assert.Equal(30, Profile.PawnCount);
        string product = (string)world.Params("transactionInitiated")["product_id"];
        Assert.Equal(product, (string)world.Params("transactionFailed")["product_id"]);
        Assert.DoesNotContain(world.Collector.Lines, l => l.StartsWith("transactionCompleted"));
    }

    [Fact]
    public void ACrownBoughtWithPawnsMovesThePriceAndAddsTheItemWhichTheShopNoLongerLists()
    {
        // With 150 pawns the commander crown leaves 50, so it costs 100; the view is picked by its
        // private item id.
        Launch(pawns: 150);
        OpenShop();
        Assert.Equal(5, CrownsOnSale().Length);
        UnityEngine.Object.FindObjectsOfType<ShopItemCrownView>().Single(v => Field<Item>(v, "_item").Id == "crown_commander").OnClick();
        Engine.Run(1);
        Popup.Confirm();
        Assert.True(Engine.RunUntil(() => !Popup.gameObject.activeSelf, 5));
        Assert.Equal(50, Profile.PawnCount);
        Assert.Contains("crown_commander", Profile.Inventory);
        Assert.DoesNotContain("crown_commander", CrownsOnSale());
        Assert.NotNull(world.Line("resourceConsumed"));
        Assert.Contains(world.Collector.Lines, l => l.StartsWith("resourceObtained") && l.Contains("crown_commander"));
    }

    [Fact]
    public void APlayerWhoCannotPaySeesTheServersRefusalAndKeepsThePawns()
    {
        Launch(pawns: 20);
        OpenShop();
        InShop<ShopSkinSetView>().OnClick();
        Engine.Run(1);
        Popup.Confirm();
        Text error = Field<Text>(Popup, "_errorText");
        // The error text starts empty, so any text means the server answered; the popup and its
        // confirm button stay up so the purchase can be tried again.
        Assert.True(Engine.RunUntil(() => error.text != "", 5));
        Assert.Contains("INSUFFICIENT_FUNDS", error.text);
        Assert.True(Field<Transform>(Popup, "_confirmButton").gameObject.activeSelf);
        Assert.True(Popup.gameObject.activeSelf);
        Assert.Equal(20, Profile.PawnCount);
        Assert.DoesNotContain("skinset_royal", Profile.Inventory);
    }

    [Fact]
    public void OfflineEachPurchasePopupShowsTheOfflinePanelAndClosesWithItsBlur()
    {
        world = new World(server: false);
        Load();
        // With no server, the saved profile set here is what the menu loads before the wait can
        // succeed.
        PlayerPrefs.SetString("SerializedProfile", "{\"DisplayName\":\"Saved player\",\"HasSetupUserName\":true}");
        Assert.True(Engine.RunUntil(InMainMenu, 12));
        OpenShop();
        GameObject blur = Field<GameObject>(Field<BlurController>(Popup, "blur"), "_blur");
        // One view of each kind, skin set, crown and pawn pack: each must open the popup on its
        // offline panel and, once closed, leave the blur hidden.
        foreach (Action click in new Action[] { UnityEngine.Object.FindObjectsOfType<ShopSkinSetView>()[0].OnClick, UnityEngine.Object.FindObjectsOfType<ShopItemCrownView>()[0].OnClick,
            UnityEngine.Object.FindObjectsOfType<ShopItemView>()[0].OnClick })
        {
            click();
            Assert.True(Popup.gameObject.activeSelf && Field<GameObject>(Popup, "_offlineRoot").activeSelf);
            Engine.Run(1);
            Popup.Close();
            Assert.True(Engine.RunUntil(() => !Popup.gameObject.activeSelf, 2));
            Assert.False(blur.activeSelf);
        }
    }

    [Fact]
    public void ARewardedVideoCreditsPawnsAndItsCooldownHoldsTheNextOneBack()
    {
        Launch(pawns: 5);
        OpenShop();
        ShopVideoIAP video = InShop<ShopVideoIAP>();
        video.ShowRewardedAd();
        // Starting from 5, a credit of 10 makes 15; the stored video timestamp then lies after the
        // current Unix time in milliseconds.
        Assert.True(Engine.RunUntil(() => Profile.PawnCount == 15, 5));
        Assert.True(Profile.videoAdsTimestamp > (DateTime.UtcNow - DateTime.UnixEpoch).TotalMilliseconds);
        Assert.NotNull(world.Line("movieWatched"));

        // A second request during the cooldown shows the wait message in the error popup and
        // credits nothing.
        video.ShowRewardedAd();
        Text error = Field<Text>(ErrorPopupController.Instance, "text");
        Assert.True(Engine.RunUntil(() => error.text == "txt_needtowaitrewardad".Localize(), 5));
        Engine.Run(1);
        Assert.Equal(15, Profile.PawnCount);
    }

    [Fact]
    public void TheDoubleXpOfferAfterAWonMatchShowsTheAdAndAddsTheMatchXpAgain()
    {
        Launch(xp: 100);
        Flow.OnClickOfflineTraining(Host.Assets.Training);
        Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<FlowController>() != null, 10));
        Engine.Run(8);
        var flow = UnityEngine.Object.FindObjectOfType<FlowController>();
        var objectives = UnityEngine.Object.FindObjectOfType<InGameObjectiveController>();
        flow.LocalEndGame(false);
        Engine.Run(6);
        flow.LocalEndGame(false);
        Assert.True(Engine.RunUntil(() => Field<GameObject>(objectives, "_doubleXPButton").activeSelf, 10));

        ResultHolder result = UnityEngine.Object.FindObjectOfType<ResultHolder>();
        result.XpDifference = 40; // as a match that earned 40 XP
        // The ad adds the match XP once more, 100 + 40 = 140, and the shown difference doubles to
        // 80.
        objectives.ShowDoubleXPAd();
        Assert.True(Engine.RunUntil(() => Profile.xp == 140, 5));
        Assert.Equal(80, result.XpDifference);

        // Next match, the player closes the ad before its end: no XP is added.
        Assert.True(Engine.RunUntil(() => Play.BackInMenu(SubMenu.MainMenu, SubMenu.WinResult), 20));
        Flow.OnClickOfflineTraining(Host.Assets.Training);
        Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<FlowController>() != null, 10));
        Engine.Run(8);
        flow = UnityEngine.Object.FindObjectOfType<FlowController>();
        objectives = UnityEngine.Object.FindObjectOfType<InGameObjectiveController>();
        flow.LocalEndGame(false);
        Engine.Run(6);
        flow.LocalEndGame(false);
        Assert.True(Engine.RunUntil(() => Field<GameObject>(objectives, "_outroRoot").activeSelf && Field<GameObject>(objectives, "_doubleXPButton").activeSelf, 10));
        result = UnityEngine.Object.FindObjectOfType<ResultHolder>();
        result.XpDifference = 40;
        objectives.ShowDoubleXPAd();
        // Firing the closed callback at once ends the ad before any reward: the button hides and
        // XP stays at 140.
        AppODealManager.Instance.onRewardedVideoClosed();
        Assert.True(Engine.RunUntil(() => !Field<GameObject>(objectives, "_doubleXPButton").activeSelf, 5));
        Engine.Run(2);
        Assert.Equal(140, Profile.xp);
    }
}
