using System;
using Newtonsoft.Json.Linq;
using UnityEngine;
using VoxelBusters.NativePlugins;
using Xunit;

// The FireRooster events the game records on its own paths, as the collector receives them.
public class GameAnalyticsTests
{
    private static JObject Params(string line)
    {
        Assert.NotNull(line);
        return JObject.Parse(line.Substring(line.IndexOf('{')));
    }

    [Fact]
    public void SigningInRecordsTheLoginTheStartingResourcesTheLobbyAndTheTutorialStart()
    {
        using (var world = new ExtrasWorld())
        {
            world.Launch();
            Assert.Equal("loginStarted {}", world.Line("loginStarted"));
            Assert.Equal("loginFinished {}", world.Line("loginFinished"));
            Assert.Equal("lobbyLoaded v1 {}", world.Line("lobbyLoaded"));
            Assert.Equal("tutorialStarted v1 {}", world.Line("tutorialStarted"));
            Assert.Equal(JObject.Parse("{flow_type:'source',item_id:'StartingPawns',flow_name:'Login',item_type:'pawns',item_amount:50}"),
                Params(world.Line("resourceObtained", "StartingPawns")));
            Assert.Equal(JObject.Parse("{flow_type:'source',item_id:'crown_wood',flow_name:'Login',item_type:'Crown',item_amount:1}"),
                Params(world.Line("resourceObtained", "crown_wood")));
        }
    }

    [Fact]
    public void APawnPackPurchaseIsRecordedFromStartToFailureUnderOneTransactionIdWithinTheStoreVisit()
    {
        using (var world = new ExtrasWorld())
        {
            world.Launch();
            MenuFlowController.Instance.GoToSubMenu(SubMenu.Shop);
            Engine.Run(1);
            Assert.NotNull(world.Line("storeOpened"));

            // The store charges (a test's own call), then the backend can't verify the receipt.
            BillingStandIn.CompleteNextPurchase("pawns_small");
            Array.Find(UnityEngine.Object.FindObjectsOfType<ShopItemView>(), v => ExtrasWorld.Find("paCount", v.transform).GetComponent<UnityEngine.UI.Text>().text == "100").OnClick();
            Engine.Run(1);
            QuickPurchaseController.Instance.Confirm();
            JObject failed = Params(world.Line("transactionFailed"));
            JObject started = Params(world.Line("transactionInitiated"));
            Assert.Equal("Shop", (string)started["flow_name"]);
            Assert.Equal("googleplay", (string)started["store"]);
            Assert.Equal(100, (int)started["product_price"]);
            Assert.Equal("USD", (string)started["currency_type"]);
            Assert.Equal((string)started["product_id"], (string)failed["product_id"]);
            Assert.Equal((string)started["tx_id"], (string)failed["tx_id"]);
            Assert.False(string.IsNullOrEmpty((string)failed["store_tx_id"]));
            Assert.Contains("UNPAID", (string)failed["tx_error"]);

            MenuFlowController.Instance.GoToSubMenu(SubMenu.MainMenu);
            Assert.Equal("storeClosed v1 {}", world.Line("storeClosed"));
            Assert.Equal("backToLobby {}", world.Line("backToLobby"));
        }
    }

    [Fact]
    public void ExtraXpRecordsTheLevelUpWithOneBasedLevels()
    {
        using (var world = new ExtrasWorld())
        {
            world.Launch();
            UserDataManager.Instance.AddXP(400);
            Assert.True(Engine.RunUntil(() => UserDataManager.Instance.RequestDone, 5));
            Assert.Equal("levelUp v1 {\"previous_level_id\":1,\"current_level_id\":2}", world.Line("levelUp"));
        }
    }

    [Fact]
    public void ARankedRequestThatEndsInABotMatchRecordsTheOnlineGameFromRequestToEnd()
    {
        using (var world = new ExtrasWorld(ExtrasWorld.Player("me", "{device}", "Me", "\"HasUserNameSetup\":\"True\",\"rating\":1000,"
            + "\"PublicData\":\"{\\\"FirstTimeLoginSeen\\\":true,\\\"HasCompletedBeginnerTuto\\\":true}\"")))
        {
            world.Backend.MatchmakingWait = TimeSpan.FromSeconds(0.5);
            world.Launch();
            MenuFlowController.Instance.OnClickQuickMatch();
            Assert.Equal("onlineGameRequestStarted {}", world.Line("onlineGameRequestStarted"));
            // The bot stands in once the backend's wait (wall-clock) is over.
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (UnityEngine.Object.FindObjectOfType<OtherGuyView>() == null || !UnityEngine.Object.FindObjectOfType<OtherGuyView>().PlayerName.text.StartsWith("Guest"))
            {
                Assert.True(clock.Elapsed.TotalSeconds < 10);
                Engine.Frame();
                System.Threading.Thread.Sleep(30);
            }
            Matchmaker.Instance.Controller.OnAcceptClick();
            Assert.True(Engine.RunUntil(() => FlowController.Instance != null && FlowController.Instance.IsInit, 20));

            JObject started = Params(world.Line("onlineGameStarted"));
            Assert.Equal("Ranked", (string)started["gameType"]);
            Assert.True((bool)started["isFake"]);
            Assert.Equal("crown_wood", (string)started["equippedCrown"]);
            Assert.Equal(1000, (int)started["playerRating"]);
            FlowController.Instance.AbandonGame();
            JObject ended = Params(world.Line("onlineGameEnded"));
            Assert.Equal((string)started["gameID"], (string)ended["gameID"]);
            Assert.Equal("lose", (string)ended["gameResult"]);
        }
    }
}
