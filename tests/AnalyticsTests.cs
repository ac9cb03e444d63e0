/*
 * Checks the exact lines the FireRooster SDK delivers to the world's collector, each an event
 * name, a version tag and a JSON body, and the warnings it logs for dropped or unsent events.
 * xUnit builds a new instance for every test, so the constructor and Dispose wrap each test: they
 * switch the culture to invariant and back and give the shared FireRooster instance this test's
 * TestLog. Most tests record through Sent, which brackets the calls with StartSDK and StopSDK.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DRAVETIA;
using DRAVETIA.Event;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The DRAVETIA analytics core: what FireRooster sends arrives at the collector stand-in.
public class AnalyticsTests : IDisposable
{
    private readonly World world = new World();
    private readonly TestLog log = new TestLog();
    private readonly FireRooster sdk;
    /// <summary>
    /// Field initialisers run before the constructor body, so this holds the culture from before
    /// the switch to invariant; Dispose puts it back.
    /// </summary>
    private readonly CultureInfo culture = CultureInfo.CurrentCulture;

    public AnalyticsTests()
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // Instance is shared by every test, so the handler is set again each time to route
        // warnings into this test's own log.
        sdk = FireRooster.Instance;
        sdk.SetLogHandler(log);
    }

    public void Dispose()
    {
        world.Dispose();
        CultureInfo.CurrentCulture = culture;
    }

    // Starts the SDK as the game does, records, and returns what reached the collector.
    private IReadOnlyList<string> Sent(Action record)
    {
        sdk.StartSDK("YOUR_FIREROOSTER_GAME_ID", DRAVETIA.Environment.Production, "https://api.firerooster.com");
        record();
        sdk.StopSDK();
        return world.Collector.Lines;
    }

    [Fact]
    public void TransactionsKeepPriceAsNumberAndDateAsText()
    {
        // A receipt in the device's own time, on a device whose calendar is not the Gregorian one.
        DateTime date = new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc).ToLocalTime();
        // th-TH uses the Thai Buddhist calendar by default, where 2020 is 2563. Even so, the
        // expected receipt_date keeps the Gregorian year and is given in UTC with a Z, although
        // date was converted to local time.
        CultureInfo.CurrentCulture = new CultureInfo("th-TH");
        // Each expected body lists its keys in the order the setters and AddParam were called. The
        // price 199 stays an unquoted number, and a null product id is written as JSON null.
        Assert.Equal(new[] {
            "transactionInitiated v1 {\"store\":\"googleplay\",\"product_price\":199,\"tx_id\":\"t1\"}",
            "transactionCompleted v1 {\"tx_id\":\"t1\",\"store_tx_id\":\"s1\",\"receipt_date\":\"2020-01-02T03:04:05Z\"}",
            "transactionFailed v1 {\"product_id\":null,\"tx_error\":\"cancelled\"}" },
            Sent(() =>
            {
                sdk.RecordEvent(new EventTransactionInitiated().SetStoreId("googleplay").SetProductPrice(199).SetTransactionId("t1"));
                sdk.RecordEvent(new EventTransactionCompleted().SetTransactionId("t1").AddParam("store_tx_id", "s1").SetReceiptDate(date));
                sdk.RecordEvent(new EventTransactionFailed().SetProductId(null).SetTransactionErrorCode("cancelled"));
            }));
    }

    [Fact]
    public void PuzzleProgressionNestsPowerUps()
    {
        // One dictionary serves as both the power-ups available at the start and those left at the
        // failure; in both lines it appears as a nested object.
        Dictionary<string, object> powerUps = new Dictionary<string, object> { { "Din-o-mite", 2 } };
        Assert.Equal(new[] {
            "puzzleProgressionStarted v1 {\"puzzle_id\":7,\"power_ups_available\":{\"Din-o-mite\":2}}",
            "puzzleProgressionCompleted v1 {\"puzzle_id\":7,\"player_achieved_stars\":3}",
            "puzzleProgressionFailed v1 {\"puzzle_id\":7,\"player_failed_reasons\":\"Out Of Moves\",\"power_ups_used\":{\"Din-o-mite\":2}}" },
            Sent(() =>
            {
                sdk.RecordEvent(new EventPuzzleProgressionStarted().SetLevelId(7).SetPowerUpsAvailable(powerUps));
                sdk.RecordEvent(new EventPuzzleProgressionCompleted().SetLevelId(7).SetPlayerAchievedStars(3));
                sdk.RecordEvent(new EventPuzzleProgressionFailed().SetLevelId(7).SetPlayerFailedReasons("Out Of Moves").SetRemnantPowerUps(powerUps));
            }));
    }

    [Fact]
    public void TutorialStepAndCompletionHaveTheirOwnWireNames()
    {
        Assert.Equal(new[] {
            "tutorialStarted v1 {}",
            "tutorialStepPassed v1 {\"tutorial_step\":0}",
            "tutorialCompleted v1 {}" },
            Sent(() =>
            {
                sdk.RecordEvent<EventTutorialStarted>(new EventTutorialStarted());
                sdk.RecordEvent(new EventTutorialStepPassed().SetTutorialStepNumber(0));
                sdk.RecordEvent<EventTutorialCompleted>(new EventTutorialCompleted());
            }));
    }

    [Fact]
    public void ResourcesCarryTheirFlowType()
    {
        // The test never sets flow_type: the expected lines show sink for a consumed resource and
        // source for an obtained one, and a null transaction id is kept as null.
        Assert.Equal(new[] {
            "resourceConsumed v1 {\"flow_type\":\"sink\",\"item_id\":\"Pawn\",\"item_amount\":50}",
            "resourceObtained v1 {\"flow_type\":\"source\",\"item_id\":\"Crown\",\"tx_id\":null}" },
            Sent(() =>
            {
                sdk.RecordEvent(new EventResourceConsumed().SetItemId("Pawn").SetItemAmount(50));
                sdk.RecordEvent(new EventResourceObtained().SetItemId("Crown").SetTransactionID(null));
            }));
    }

    [Fact]
    public void EventsOutsideStartAndStopAreDroppedAndRepeatStartIsHarmless()
    {
        sdk.RecordEvent(new EventStoreOpened());
        Assert.Equal(new[] { "storeClosed v1 {}" }, Sent(() =>
        {
            sdk.StartSDK("YOUR_FIREROOSTER_GAME_ID", DRAVETIA.Environment.Production, "https://api.firerooster.com");
            sdk.RecordEvent(new EventStoreClosed());
        }));
        // This comes after Sent has stopped the SDK, and the extra StopSDK below must add no line
        // either.
        sdk.RecordEvent(new EventLobbyLoaded());
        sdk.StopSDK();
        Assert.Single(world.Collector.Lines);
        // Exactly two warnings mention dropping: one for StoreOpened, recorded before any start,
        // and one for LobbyLoaded, recorded after the stop.
        Assert.Equal(2, log.Warnings.Count(w => w.Contains("dropped")));
    }

    [Fact]
    public void UnreachableCollectorIsLoggedNotThrown()
    {
        // The collector address is switched to a local port the test treats as unreachable. Sent
        // must still return normally, and the failure must show up only as a warning.
        System.Environment.SetEnvironmentVariable("FIREROOSTER_URL", "http://127.0.0.1:1/");
        Sent(() => sdk.RecordEvent(new EventMovieWatched()));
        Assert.Contains(log.Warnings, w => w.Contains("could not send"));
    }

    [Fact]
    public void DemoComponentSendsThroughTheEngineAndPulsesItsTitle()
    {
        GameObject demo = new GameObject("EventExample");
        Text title = demo.AddComponent<Text>();
        EventExample example = demo.AddComponent<EventExample>();
        example.title = title;
        Engine.Frame();
        Assert.True(FireRooster.Instance.Settings.DebugMode);
        example.SendEventTransactionFailed();
        example.SendEventAttribution();
        List<float> greens = new List<float>();
        // Samples the title's green channel once per check until there are at least 120 samples
        // and both events have reached the collector, with a limit of 600.
        Engine.RunUntil(() => { greens.Add(title.color.g); return greens.Count >= 120 && world.Collector.Lines.Count >= 2; }, 600f);

        Assert.StartsWith("transactionFailed v1 {\"scene_name\":\"PuzzleScene\"", world.Collector.Lines[0]);
        Assert.Contains("\"product_price\":10", world.Collector.Lines[0]);
        Assert.Contains("\"tx_error\":\"Error Processing Purchase DF-BPA-09\"", world.Collector.Lines[0]);
        Assert.StartsWith("networkAttribution v1 {\"clock_offset\":0,\"network\":\"Facebook\"", world.Collector.Lines[1]);
        Assert.Contains("\"is_fb\":true,\"ad\":\"Circle Sweep Facebook Ad\",\"ad_id\":6012740800279", world.Collector.Lines[1]);
        // Zip pairs each sample with the next, so [a, b, c] gives b − a and c − b. The title must
        // both brighten and dim by more than 0.04 in a single step, for example 0.50 followed by
        // 0.55.
        Assert.Contains(greens.Zip(greens.Skip(1), (a, b) => b - a), d => d > 0.04f);
        Assert.Contains(greens.Zip(greens.Skip(1), (a, b) => b - a), d => d < -0.04f);
    }

    private sealed class TestLog : UnityEngine.ILogger
    {
        public readonly List<string> Warnings = new List<string>();

        public void Log(string tag, object message) { }

        /// <summary>
        /// The lock keeps additions from more than one thread from clashing in the list; plain Log
        /// messages are discarded.
        /// </summary>
        public void LogWarning(string tag, object message)
        {
            lock (Warnings)
                Warnings.Add(message.ToString());
        }
    }
}
