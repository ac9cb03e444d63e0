/*
 * Plays through the launched game and checks the analytics events the game itself records on its
 * own paths. Each test disposes its World at the end, drives the menus and managers directly, and
 * reads what reached the collector through world.Line and world.Params.
 */
using System;
using Newtonsoft.Json.Linq;
using UnityEngine;
using VoxelBusters.NativePlugins;
using Xunit;

// The FireRooster events the game records on its own paths, as the collector receives them.
public class GameAnalyticsTests
{
    [Fact]
    public void APawnPackPurchaseIsRecordedFromStartToFailureUnderOneTransactionIdWithinTheStoreVisit()
    {
        using (var world = new World())
        {
            world.Launch();
            MenuFlowController.Instance.GoToSubMenu(SubMenu.Shop);
            Engine.Run(1);
            Assert.NotNull(world.Line("storeOpened"));

            // The store charges (a test's own call), then the backend can't verify the receipt.
            BillingStandIn.CompleteNextPurchase("pawns_small");
            // Picks the shop item whose paCount label reads 100 and clicks it; if no item matches,
            // Array.Find gives null and the test fails with a null reference.
            Array.Find(UnityEngine.Object.FindObjectsOfType<ShopItemView>(), v => World.Find("paCount", v.transform).GetComponent<UnityEngine.UI.Text>().text == "100").OnClick();
            Engine.Run(1);
            QuickPurchaseController.Instance.Confirm();
            JObject failed = world.Params("transactionFailed");
            JObject started = world.Params("transactionInitiated");
            Assert.Equal("Shop", (string)started["flow_name"]);
            Assert.Equal("googleplay", (string)started["store"]);
            Assert.Equal(100, (int)started["product_price"]);
            Assert.Equal("USD", (string)started["currency_type"]);
            // The start and the failure must share the product and transaction ids, while only the
            // failure carries the store's own transaction id.
            Assert.Equal((string)started["product_id"], (string)failed["product_id"]);
            Assert.Equal((string)started["tx_id"], (string)failed["tx_id"]);
            Assert.False(string.IsNullOrEmpty((string)failed["store_tx_id"]));
            Assert.Contains("UNPAID", (string)failed["tx_error"]);

            MenuFlowController.Instance.GoToSubMenu(SubMenu.MainMenu);
            Assert.Equal("storeClosed v1 {}", world.Line("storeClosed"));
            // Unlike the other expected lines, this one has no version tag after the event name.
            Assert.Equal("backToLobby {}", world.Line("backToLobby"));
        }
    }

    [Fact]
    public void ExtraXpRecordsTheLevelUpWithOneBasedLevels()
    {
        using (var world = new World())
        {
            world.Launch();
            // 400 XP takes the player from the first level to the second, and the expected levelUp
            // counts levels from 1, not 0.
            UserDataManager.Instance.AddXP(400);
            Assert.True(Engine.RunUntil(() => UserDataManager.Instance.RequestDone, 5));
            Assert.Equal("levelUp v1 {\"previous_level_id\":1,\"current_level_id\":2}", world.Line("levelUp"));
        }
    }
}
