/*
 * Runs the game's singletons in xunit facts. Each test builds a World from seeded player and
 * challenge data, signs Ana in on the in-process engine, then drives matchmaking, matches and
 * challenges by calling controllers directly while the other side acts over sockets or from a
 * child process. Frames advance through Engine.RunUntil and Engine.Run, or through Paced, which
 * sleeps between frames so another process gets real time. Results are checked on live scene
 * objects and on the backend's data file, which Data reads afresh after each step. Line speaks
 * request and reply JSON lines matched by requestId, and Peer scripts a second host through its
 * standard input and watches its output.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Chezz;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using static World;

// Ranked matchmaking, online matches and friend challenges, from the game's own classes to the
// backend and relay stand-ins. The other player is a second host process or a client of the test's
// own that speaks the stand-ins' wire protocols.
public class OnlineTests : IDisposable
{
    /// <summary>
    /// These device ids also serve as player ids in the seeded data and in the backend's records,
    /// such as players[Ana] and rating["by"].
    /// </summary>
    private const string Ana = "ana000000000000000000000", Ben = "ben000000000000000000000", Cara = "cara00000000000000000000";
    /// <summary>
    /// xunit builds a new OnlineTests for each fact and disposes it afterwards, so every fact
    /// starts from the seeded data below.
    /// </summary>
    private readonly World world;

    public OnlineTests()
    {
        // Ana starts with pawns: 100. That is the baseline for the entry fee: queuing leaves 100 -
        // kEntryPrice, and a refund brings her back to exactly 100.
        JObject data = World.Players(World.Player(Ana, "Ana", World.Seasoned, pawns: 100),
            World.Player(Ben, "Ben", World.Seasoned, Ben, 100), World.Player(Cara, "Cara", World.Seasoned, Cara, 100));
        // Ana waits for Cara's answer to a challenge; Cara has challenged Ana.
        data["challenges"] = new JObject
        {
            ["issued"] = Challenge("issued", Ana, Cara, "room-ana"),
            ["received"] = Challenge("received", Cara, Ana, "room-cara")
        };
        // The challenges are added to data before World is built, so they are part of its starting
        // state.
        world = new World(data);
    }

    public void Dispose()
    {
        world.Dispose();
    }

    private static JObject Challenge(string id, string from, string to, string room)
    {
        // The room name travels as a JSON string inside challengeMessage, together with the
        // message text and region.
        return new JObject
        {
            ["id"] = id, ["shortCode"] = "FRIEND", ["challenger"] = from, ["challenged"] = new JArray(to), ["state"] = "ISSUED",
            ["challengeMessage"] = JsonConvert.SerializeObject(new { roomName = room, message = "Play me", region = 0 })
        };
    }

    // Ana signs in on this engine and reaches the main menu.
    private void SignIn()
    {
        world.Launch();
        // Readiness is judged by the Photon manager's private _updatedRegion flag, read by
        // reflection through Field, not by any menu state.
        Assert.True(Engine.RunUntil(() => Field<bool>(ChezzPhotonManager.Instance, "_updatedRegion"), 60));
    }

    // Frames paced to the wall clock, as the host runs them, while another process plays.
    private static bool Paced(Func<bool> condition, float seconds)
    {
        // The limit is measured on a Stopwatch, so it counts real seconds. With 30 ms sleeps, a
        // 5-second limit runs at most about 166 frames, and fewer when frames take time.
        Stopwatch clock = Stopwatch.StartNew();
        // The condition is checked before any frame runs, so a condition that is already true
        // returns at once.
        while (!condition())
        {
            if (clock.Elapsed.TotalSeconds > seconds)
            {
                return false;
            }
            Engine.Frame();
            Thread.Sleep(30);
        }
        return true;
    }

    private JObject Data()
    {
        // The file is parsed on each call, so assertions see what the backend has written up to
        // that moment.
        return JObject.Parse(File.ReadAllText(world.DataFile));
    }

    private static int Pawns { get { return UserDataManager.Instance.UserProfile.PawnCount; } }

    /// <summary>
    /// This is the first OtherGuyView in the scene, the opponent card whose name, rating and level
    /// texts the tests read.
    /// </summary>
    private static OtherGuyView Card { get { return UnityEngine.Object.FindObjectOfType<OtherGuyView>(); } }

    private static void QuickMatch()
    {
        // Waits for the popup controller to stop being busy, so each new search starts only after
        // the previous one's popup work has settled.
        Assert.True(Engine.RunUntil(() => !Matchmaker.Instance.Controller.IsBusy, 5));
        MenuFlowController.Instance.OnClickQuickMatch();
    }

    [Fact]
    public void RankedQuickMatchBetweenTwoHostsPlaysToTheResultScreen()
    {
        // A 60-second matchmaking wait keeps Ana queued while the second process starts and signs
        // in.
        world.Backend.MatchmakingWait = TimeSpan.FromSeconds(60);
        SignIn();
        QuickMatch();
        Assert.True(Matchmaker.Instance.IsInQueue);
        // The fee is taken as soon as Ana joins the queue, before any opponent is found.
        Assert.Equal(100 - Constants.kEntryPrice, Pawns);

        using (var ben = new Peer(Ben))
        {
            // Paced is used instead of RunUntil because the peer process needs wall-clock time to
            // start while Ana's frames keep running.
            Assert.True(Paced(() => ben.Saw("Go to : MainMenu"), 30));
            // Commands are plain lines on the peer's standard input, sent in the order the peer
            // should act on them.
            ben.Send("wait 3");
            ben.Send("MenuFlowController.OnClickQuickMatch");
            Assert.True(Paced(() => Matchmaker.Instance.MatchFound && Card.PlayerName.text == "Ben", 10));
            Assert.Equal("1000", Card.Rating.text);
            // Ben is new: his stored level 0 shows as 1, as on his own card.
            Assert.Equal("1", Card.Level.text);
            Matchmaker.Instance.Controller.OnAcceptClick();
            // Ana accepts before Ben's accept is sent, so she is already waiting for the
            // opponent's confirmation when his arrives.
            ben.Send("MatchmakingController.OnAcceptClick");

            // Ana was first in the queue, so she creates the room, is the master and plays white.
            Assert.True(Paced(() => FlowController.Instance != null && FlowController.Instance.IsInit, 30));
            Assert.True(PhotonNetwork.isMasterClient);
            Assert.True(Paced(() => FlowController.Instance.RemotePlayer.DisplayName == "Ben", 5));
            // Online, the opponent's picture shows on its card.
            Assert.True(World.Find("Canvas/RemoteCard/Picture").activeSelf);
            // The remote level label is polled rather than read once. The expected 1 is Ben's
            // stored level 0, shown one-based.
            Assert.True(Paced(() => UnityEngine.Object.FindObjectOfType<ShowRemotePlayerLevel>().GetComponent<UnityEngine.UI.Text>().text == "1", 5));
            Board board = UnityEngine.Object.FindObjectOfType<Board>();
            // A move counts once any black knight stands on a cell with y == 5, whatever its
            // column, because the script cannot tell which knight it selected.
            Func<bool> knightMoved = () => UnityEngine.Object.FindObjectsOfType<PieceBase>()
                .Any(p => p.Type == PieceType.Knight && !p.IsWhite && board.GetPiecePosition(p) != null && board.GetPiecePosition(p).y == 5);
            ben.Send("wait 4");
            ben.Send("Black_Knight(Clone).OnClick");
            // Ben clicks four y == 5 cells, so the move lands whichever knight the click selected.
            foreach (string cell in new[] { "Cell_0_5", "Cell_2_5", "Cell_5_5", "Cell_7_5" })
            {
                ben.Send(cell + ".OnClick");
            }
            Assert.True(Paced(knightMoved, 20));

            // Ben abandons, which makes Ana the winner on both hosts.
            ben.Send("FlowController.AbandonGame");
            // Ana's outro has no retry: only offline play replays.
            Assert.True(Paced(() => World.Find("Canvas/Outro").activeSelf && !World.Find("Canvas/Outro/Retry").activeSelf, 15));
            Assert.True(Paced(() => Play.BackInMenu(SubMenu.WinResult), 30));
            // Ben's own log must also report his loss, so both hosts agree on the result.
            Assert.True(Paced(() => ben.Saw("lose game"), 15));
        }
        JObject data = Data();
        // Each host records its own game entry, so there are two. Sorting the results checks for
        // one win and one loss whatever order the entries are in.
        JObject[] games = ((JObject)data["games"]).Properties().Select(p => (JObject)p.Value).ToArray();
        Assert.Equal(new[] { "lose", "win" }, games.Select(g => (string)g["result"]).OrderBy(r => r));
        // Only one entry carries a rating, and Ana wrote it, so the rating is updated once.
        JObject rating = (JObject)games.Single(g => g["rating"] != null)["rating"];
        Assert.Equal(Ana, (string)rating["by"]);
        Assert.Equal("win", (string)rating["Win"]);
        // Worked numbers: both players start at 1000, so the winner's 1000 + 16 = 1016 and the
        // loser's 1000 - 16 = 984. Ana's history keeps the old value and the new one.
        Assert.Equal(1016, (int)data["players"][Ana]["playerData"]["rating"]);
        Assert.Equal(984, (int)data["players"][Ben]["playerData"]["rating"]);
        Assert.Equal(new[] { 1000, 1016 }, data["players"][Ana]["playerData"]["ratingHistory"].Select(r => (int)r));
        Assert.Equal(16, UnityEngine.Object.FindObjectOfType<ResultHolder>().RatingDifference);
        // After the win, Ana's pawns go from 100 - kEntryPrice back to 100, which matches a
        // PawnDifference of kEntryPrice.
        Assert.Equal(Constants.kEntryPrice, UnityEngine.Object.FindObjectOfType<ResultHolder>().PawnDifference);
        Assert.Equal(100, Pawns);
    }

    [Fact]
    public void ADeclinedTimedOutOrCancelledMatchUpGivesTheFeeBack()
    {
        // A short matchmaking wait makes a search that finds nobody give up quickly, which the
        // last scenario in the using block depends on.
        world.Backend.MatchmakingWait = TimeSpan.FromSeconds(0.5);
        SignIn();
        // Ben is a raw socket client here, so the test decides exactly when he queues and how he
        // answers.
        using (var ben = new Line(world.Backend.Port))
        {
            ben.SignIn(Ben);
            // Each call queues Ben for a ranked match at skill 1000. matchGroup is the application
            // version with its dots removed.
            Func<JObject> queue = () => ben.Request(".MatchmakingRequest", new JObject
            {
                ["matchShortCode"] = "RANKED_MATCH", ["matchGroup"] = Application.version.Replace(".", string.Empty), ["skill"] = 1000
            });

            // Ben declines.
            QuickMatch();
            // Ana queued first and Ben second, so the backend pairs the two.
            queue();
            Assert.True(Engine.RunUntil(() => Matchmaker.Instance.MatchFound && Card.PlayerName.text == "Ben", 5));
            Assert.Equal(100 - Constants.kEntryPrice, Pawns);
            // Ben's decline is a ReadyForRanked log event with Accept given as the string "false".
            // Ana's side answers it by refunding the fee.
            ben.Event("ReadyForRanked", new JObject { ["OpponentId"] = Ana, ["Accept"] = "false" });
            Assert.True(Engine.RunUntil(() => Pawns == 100, 5));

            // Ana accepts, Ben never answers.
            QuickMatch();
            queue();
            // The previous refund restored 100, so this waits for the fee to be taken again along
            // with the found match.
            Assert.True(Engine.RunUntil(() => Matchmaker.Instance.MatchFound && Pawns == 100 - Constants.kEntryPrice, 5));
            Matchmaker.Instance.Controller.OnAcceptClick();
            // Ana's accept reaches Ben as an OpponentAccept message before the confirmation wait
            // is measured.
            Assert.True(Engine.RunUntil(() => ben.Has(m => (string)m["extCode"] == "OpponentAccept"), 5));
            // Timer edge: one second before kWaitForOpponentConfirmationTimer the fee is still
            // held. Within two more seconds it is returned, so the refund comes from the timeout
            // and not from anything earlier.
            Engine.Run(Constants.kWaitForOpponentConfirmationTimer - 1);
            Assert.Equal(100 - Constants.kEntryPrice, Pawns);
            Assert.True(Engine.RunUntil(() => Pawns == 100, 2));

            // Ben, named with braces, is found while Ana's waiting popup slides out by itself: the
            // popup comes back with him. Ana cancels the found match and gets her fee back once.
            world.Backend.MatchmakingWait = TimeSpan.FromSeconds(30);
            // Braces in the display name check that it reaches the card and the popup text
            // unchanged.
            ben.Request(".ChangeUserDetailsRequest", new JObject { ["displayName"] = "{Ben}" });
            QuickMatch();
            MatchmakingController popup = Matchmaker.Instance.Controller;
            // Both animation and _isOpen are private. The popup is caught while MatchmakingOut
            // plays, and only then does Ben queue.
            Assert.True(Engine.RunUntil(() => Field<Animation>(popup, "animation").IsPlaying("MatchmakingOut"), 5));
            queue();
            Assert.True(Engine.RunUntil(() => Matchmaker.Instance.MatchFound && Card.PlayerName.text == "{Ben}", 5));
            Assert.Equal("{Ben} is ready!", Field<UnityEngine.UI.Text>(popup, "_matchFoundText").text);
            Assert.True(Field<bool>(popup, "_isOpen"));
            // Cancelling a found match refunds the fee at once.
            popup.OnCancelClick();
            Assert.Equal(100, Pawns);
            // Running past the confirmation timer afterwards leaves 100, so the timeout refunds
            // nothing more and the fee comes back only once.
            Engine.Run(Constants.kWaitForOpponentConfirmationTimer + 1);
            Assert.Equal(100, Pawns);
            // The script-message listener is cleared after the cancel, so no later answer from Ben
            // reaches the cancelled match.
            Assert.Null(GameSparks.Api.Messages.ScriptMessage.Listener);
            // Restores Ben's plain name and the short wait for the next scenario.
            ben.Request(".ChangeUserDetailsRequest", new JObject { ["displayName"] = "Ben" });
            world.Backend.MatchmakingWait = TimeSpan.FromSeconds(0.5);

            // Ana cancels: Ben, asking next, finds nobody waiting.
            QuickMatch();
            Assert.Equal(100 - Constants.kEntryPrice, Pawns);
            Matchmaker.Instance.Controller.OnCancelClick();
            Assert.Equal(100, Pawns);
            Assert.False(Matchmaker.Instance.IsInQueue);
            // The withdrawn request hears no more: a later search handles each message once.
            Assert.Null(GameSparks.Api.Messages.MatchFoundMessage.Listener);
            Assert.Null(GameSparks.Api.Messages.MatchNotFoundMessage.Listener);
            // Gives any messages still in flight time to reach Ben's socket, so found is a stable
            // baseline.
            Thread.Sleep(200);
            int found = ben.Count(m => (string)m["@class"] == ".MatchFoundMessage");
            queue();
            // A MatchNotFoundMessage, with the count of MatchFoundMessages unchanged, shows Ana's
            // withdrawn request paired with nobody.
            Assert.True(Paced(() => ben.Has(m => (string)m["@class"] == ".MatchNotFoundMessage"), 5));
            Assert.Equal(found, ben.Count(m => (string)m["@class"] == ".MatchFoundMessage"));
        }

        // A match with a player the backend can't describe is still shown, and its wait gives the fee back.
        QuickMatch();
        // With Ben's line closed, the MatchFoundMessage listener is called directly. Its second
        // participant, Dan, has no seeded player data.
        GameSparks.Api.Messages.MatchFoundMessage.Listener(new GameSparks.Api.Messages.MatchFoundMessage(GameSparks.Core.GSData.FromJson(
            JsonConvert.SerializeObject(new { matchId = "gone", participants = new[] { new { id = Ana, displayName = "Ana", externalIds = new { } },
                new { id = "dan000000000000000000000", displayName = "Dan", externalIds = new { } } } }))));
        Assert.True(Engine.RunUntil(() => Matchmaker.Instance.MatchFound && Card.PlayerName.text == "Dan", 5));
        Assert.Equal(100 - Constants.kEntryPrice, Pawns);
        // The limit is the confirmation timer plus 2 seconds. Nobody answers for Dan, so the
        // timeout refund restores 100.
        Assert.True(Engine.RunUntil(() => Pawns == 100, Constants.kWaitForOpponentConfirmationTimer + 2));
    }

    [Fact]
    public void WithNoOpponentTheBotMatchIsPlayedReportedAndRecorded()
    {
        world.Backend.MatchmakingWait = TimeSpan.FromSeconds(0.5);
        SignIn();
        QuickMatch();
        // The request-started event is logged with an empty parameter object.
        Assert.Equal("onlineGameRequestStarted {}", world.Line("onlineGameRequestStarted"));
        // When nobody is found, MatchFound stays false and the card shows a Guest opponent.
        // Accepting that card starts the bot match.
        Assert.True(Paced(() => Matchmaker.Instance.MatchFound == false && Card.PlayerName.text.StartsWith("Guest"), 5));
        Matchmaker.Instance.Controller.OnAcceptClick();
        Assert.True(Engine.RunUntil(() => FlowController.Instance != null && FlowController.Instance.IsInit, 20));
        // The bot match runs with Photon in offline mode and is flagged IsFakeRanked, yet it is
        // reported as Ranked below.
        Assert.True(PhotonNetwork.offlineMode);
        Assert.True(FlowController.Instance.IsFakeRanked);
        // Once the bot match starts, the fee is taken and exactly one game is recorded on the
        // backend.
        Assert.True(Engine.RunUntil(() => Pawns == 100 - Constants.kEntryPrice && Data()["games"].Count() == 1, 5));
        JObject started = world.Params("onlineGameStarted");
        Assert.Equal("Ranked", (string)started["gameType"]);
        Assert.True((bool)started["isFake"]);
        Assert.Equal("crown_wood", (string)started["equippedCrown"]);
        Assert.Equal(1000, (int)started["playerRating"]);

        FlowController.Instance.AbandonGame();
        Assert.True(Engine.RunUntil(() => Play.BackInMenu(SubMenu.WinResult), 20));
        JObject ended = world.Params("onlineGameEnded");
        // The start and end events share gameID, which pairs them.
        Assert.Equal((string)started["gameID"], (string)ended["gameID"]);
        Assert.Equal("lose", (string)ended["gameResult"]);
        JObject game = (JObject)((JObject)Data()["games"]).Properties().Single().Value;
        Assert.Equal("Ranked", (string)game["GameMode"]);
        // The recorded opponent is the bot's backend id from the host assets.
        Assert.Equal(Host.Assets.FakeRanked.AIBackEndId, (string)game["rating"]["OpponentId"]);
        Assert.Equal("lose", (string)game["rating"]["Win"]);
        Assert.Equal("lose", (string)game["result"]);
        // Losing to the bot still moves the rating by the same step as a ranked loss: 1000 - 16 =
        // 984.
        Assert.Equal(984, UserDataManager.Instance.UserProfile.rating);
    }

    [Fact]
    public void ARankedWinReportsItsAchievementsWhichTheAchievementsScreenShows()
    {
        world.Backend.MatchmakingWait = TimeSpan.FromSeconds(0.5);
        SignIn();
        QuickMatch();
        Assert.True(Paced(() => Matchmaker.Instance.MatchFound == false && Card.PlayerName.text.StartsWith("Guest"), 5));
        Matchmaker.Instance.Controller.OnAcceptClick();
        Assert.True(Engine.RunUntil(() => FlowController.Instance != null && FlowController.Instance.IsInit, 20));
        // Plays the bot match to its end, and the next line requires that the end is a win.
        Play.PlayToResult();
        Assert.Equal(GameResultStatus.win, Play.Result.GetLastResult());
        Assert.True(Engine.RunUntil(() => Play.BackInMenu(SubMenu.WinResult), 20));

        MenuFlowController.Instance.GoToSubMenu(SubMenu.Settings);
        Engine.Run(1);
        // The achievements screen reports through Console, so standard output is captured. The
        // finally restores it even if Open throws, keeping later output intact.
        TextWriter console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            World.Find("Canvas/Settings/Achievements").GetComponent<OpenNativeAchievement>().Open();
            Engine.Run(0.1f);
        }
        finally
        {
            Console.SetOut(console);
        }
        // Champion at 100% shows that the ranked win was reported, and the UI closes again within
        // the 0.1 seconds run.
        Assert.Contains("Achievement Champion: 100% completed", output.ToString());
        Assert.Contains("Closed achievements UI.", output.ToString());
    }

    [Fact]
    public void FriendChallengesAreListedAnsweredPlayedAndWithdrawn()
    {
        SignIn();
        // Of the two seeded challenges, only the one Ana received is listed. Her own issued
        // challenge has no entry.
        Assert.True(Engine.RunUntil(() => Entries().Length == 1, 5));
        Assert.Equal("Cara", Field<UnityEngine.UI.Text>(Entries()[0], "_name").text);

        // Cara challenges again: the challenge is pushed, and her room is open on the relay.
        using (var cara = new Line(world.Backend.Port))
        using (var room = new Line(world.Relay.Port))
        {
            cara.SignIn(Cara);
            // Cara's room exists on the relay before the challenge is sent, so it is there when
            // Ana accepts.
            CreateRoom(room, "room-cara-2", "Cara", Cara);
            // The challenge id comes from the backend's reply and is the key under which the data
            // file stores this challenge.
            string second = (string)cara.Request(".CreateChallengeRequest", new JObject
            {
                ["challengeShortCode"] = "FRIEND", ["usersToChallenge"] = new JArray(Ana),
                ["challengeMessage"] = JsonConvert.SerializeObject(new { roomName = "room-cara-2", message = "Again", region = 0 })
            })["challengeInstanceId"];
            // The new challenge is pushed to Ana without any request from her, so a second entry
            // appears.
            Assert.True(Engine.RunUntil(() => Entries().Length == 2, 5));

            // Declining the first removes it and tells the backend.
            Entries().Single(e => Field<string>(e, "_challengeId") == "received").OnChallengeDeclined();
            Assert.True(Engine.RunUntil(() => Entries().Length == 1 && (string)Data()["challenges"]["received"]["state"] == "DECLINED", 5));

            // Accepting the second joins Cara's room and starts the match; Cara leaving is Ana's win.
            Entries()[0].OnChallengeAccepted();
            Assert.True(Engine.RunUntil(() => FlowController.Instance != null && PhotonNetwork.otherPlayers.Length == 1, 20));
            // GameParameter carries the challenge id into the match, and the backend marks the
            // challenge RUNNING.
            Assert.Equal(second, UnityEngine.Object.FindObjectOfType<GameParameter>().ChallengeId);
            Assert.Equal("RUNNING", (string)Data()["challenges"][second]["state"]);
            // A leave on Cara's relay line takes her out of the room, which Ana's game treats as
            // Cara leaving the match.
            room.Send(new JObject { ["op"] = "leave" });
            Assert.True(Engine.RunUntil(() => Play.BackInMenu(SubMenu.MainMenu, SubMenu.WinResult), 20));
            // The result is stored under the challenge for each player, naming Cara as the
            // opponent.
            Assert.Equal("win", (string)Data()["challenges"][second]["results"][Ana]["Win"]);
            Assert.Equal(Cara, (string)Data()["challenges"][second]["results"][Ana]["OpponentId"]);
        }

        // Ana withdraws her own open challenge.
        FriendChallengeManager.Instance.CancelAllRequest();
        Assert.True(Engine.RunUntil(() => (string)Data()["challenges"]["issued"]["state"] == "WITHDRAWN", 5));
    }

    [Fact]
    public void ALoserWhoIsNotTheMasterLeavesTheRatingToTheMasterAlsoAfterABotMatch()
    {
        world.Backend.MatchmakingWait = TimeSpan.FromSeconds(30);
        // The relay can't be reached at sign-in: the region probe gives up, and a later one finds it.
        System.Environment.SetEnvironmentVariable("PHOTON_SERVER", "127.0.0.1:1");
        world.Launch();
        Engine.Run(5);
        System.Environment.SetEnvironmentVariable("PHOTON_SERVER", "127.0.0.1:" + world.Relay.Port);
        Assert.True(Engine.RunUntil(() => Field<bool>(ChezzPhotonManager.Instance, "_updatedRegion"), 60));
        // IsFake is set by hand, so this real ranked match starts with the state a bot match
        // leaves behind.
        UnityEngine.Object.FindObjectOfType<GameParameter>().IsFake = true;
        using (var ben = new Line(world.Backend.Port))
        using (var room = new Line(world.Relay.Port))
        {
            // Ben asks first, so he is the match's first participant: his room, his master client.
            ben.SignIn(Ben);
            ben.Request(".MatchmakingRequest", new JObject { ["matchShortCode"] = "RANKED_MATCH", ["matchGroup"] = Application.version.Replace(".", string.Empty) });
            QuickMatch();
            Assert.True(Paced(() => ben.Has(m => (string)m["@class"] == ".MatchFoundMessage"), 5));
            // The room is named after the match id from Ben's copy of MatchFoundMessage. Ben
            // creates it as white with the scene loaded.
            CreateRoom(room, (string)ben.First(m => (string)m["@class"] == ".MatchFoundMessage")["matchId"], "Ben", Ben);
            Assert.True(Engine.RunUntil(() => Matchmaker.Instance.MatchFound && Card.PlayerName.text == "Ben", 5));
            Matchmaker.Instance.Controller.OnAcceptClick();
            ben.Event("ReadyForRanked", new JObject { ["OpponentId"] = Ana, ["Accept"] = "true" });
            // Ana counts as joined once her own player carries the colour property.
            Assert.True(Engine.RunUntil(() => FlowController.Instance != null && PhotonNetwork.player.customProperties.ContainsKey(Constants.kIsWhiteAttribute), 20));
            // Ben created the room, so he is the master client and Ana is not.
            Assert.False(PhotonNetwork.isMasterClient);

            // Ben's networked Player arrives: Ana's copy of it plays Ben's colour, white.
            room.Send(new JObject { ["op"] = "inst", ["prefab"] = "Prefab_Player", ["ids"] = new JArray(1001), ["pos"] = new JArray(0, 0, 0), ["rot"] = new JArray(0, 0, 0, 1) });
            // Ben's copy is the Player whose PhotonPlayer is set and not local.
            Func<Player> bens = () => UnityEngine.Object.FindObjectsOfType<Player>().SingleOrDefault(p => p.PhotonPlayer != null && !p.PhotonPlayer.isLocal);
            Assert.True(Paced(() => bens() != null, 5));
            Assert.True(bens().IsWhite);

            // Ana loses by abandoning the game.
            FlowController.Instance.AbandonGame();
            Assert.True(Engine.RunUntil(() => Play.BackInMenu(SubMenu.MainMenu, SubMenu.WinResult), 20));
        }
        JObject[] games = ((JObject)Data()["games"]).Properties().Select(p => (JObject)p.Value).ToArray();
        // As a loser who is not the master, Ana records her game but no rating. Ben is only a
        // socket, so no entry carries a rating.
        Assert.Contains(games, g => (string)g["result"] == "lose");
        Assert.DoesNotContain(games, g => g["rating"] != null);
    }

    [Fact]
    public void ThePracticeOpponentGetsARatingFrom900To1099AndALevelFrom2To14()
    {
        SignIn();
        // OnMatchNotFound is private and is invoked by reflection with a null message. Each call
        // puts a fresh practice opponent on the card.
        MethodInfo notFound = typeof(Matchmaker).GetMethod("OnMatchNotFound", BindingFlags.Instance | BindingFlags.NonPublic);
        var ratings = new HashSet<int>();
        var levels = new HashSet<int>();
        // If draws were spread evenly over the 200 ratings, all 300 staying above 920 would have
        // odds of (179/200)^300, about e^-33. That makes the near-bound ranges below dependable.
        for (int i = 0; i < 300; i++)
        {
            notFound.Invoke(Matchmaker.Instance, new object[] { null });
            ratings.Add(int.Parse(Card.Rating.text));
            levels.Add(int.Parse(Card.Level.text));
        }
        Assert.InRange(ratings.Min(), 900, 920);
        Assert.InRange(ratings.Max(), 1080, 1099);
        // Stored 2 to 14, shown one-based.
        Assert.Equal(Enumerable.Range(3, 13), levels.OrderBy(l => l));
    }

    // The other player's room on the relay: private, for two, the creator white with the scene loaded.
    private static void CreateRoom(Line room, string name, string player, string userId)
    {
        // Room properties are sent as objects whose i field holds the integer. visible false keeps
        // the room out of listings, so it can only be joined by name.
        room.Send(new JObject
        {
            ["op"] = "create", ["room"] = name, ["max"] = 2, ["visible"] = false, ["name"] = player,
            ["props"] = new JObject { ["paramIndex"] = new JObject { ["i"] = 0 }, ["paramBgIndex"] = new JObject { ["i"] = -1 } },
            ["pprops"] = new JObject { [Constants.kIsWhiteAttribute] = true, [Constants.kUserId] = userId, [Constants.kSceneLoaded] = true }
        });
    }

    private static FriendChallengeEntry[] Entries()
    {
        // Searched afresh on each call, because entries appear and disappear as challenges arrive,
        // are answered or are withdrawn.
        return UnityEngine.Object.FindObjectsOfType<FriendChallengeEntry>();
    }


    // A client of the test's own: JSON lines over TCP, as the backend and the relay speak them.
    private sealed class Line : IDisposable
    {
        private readonly TcpClient tcp;
        private readonly StreamWriter writer;
        /// <summary>
        /// Every parsed line the server sent, in arrival order. The reader thread and the test
        /// thread share it, so each access locks it.
        /// </summary>
        private readonly List<JObject> received = new List<JObject>();
        /// <summary>
        /// Null until SignIn succeeds. After that it is sent as authToken with every request.
        /// </summary>
        private string token;
        /// <summary>
        /// Counts this line's requests, so each requestId is unique on it: test1, test2 and so on.
        /// </summary>
        private int next;

        public Line(int port)
        {
            tcp = new TcpClient("127.0.0.1", port);
            // AutoFlush sends each message at once, and NewLine "\n" keeps one message per line on
            // any platform.
            writer = new StreamWriter(tcp.GetStream()) { AutoFlush = true, NewLine = "\n" };
            var reader = new StreamReader(tcp.GetStream());
            // Runs as a background thread so it cannot keep the test process alive. It ends when
            // the server closes the stream or when Dispose closes the socket, whose exceptions it
            // swallows.
            new Thread(() =>
            {
                try
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        lock (received) received.Add(JObject.Parse(line));
                    }
                }
                catch (IOException) { }
                catch (ObjectDisposedException) { }
            }) { IsBackground = true }.Start();
        }

        public void Send(JObject message)
        {
            writer.WriteLine(message.ToString(Formatting.None));
        }

        public void SignIn(string deviceId)
        {
            token = (string)Request(".DeviceAuthenticationRequest", new JObject { ["deviceId"] = deviceId })["authToken"];
        }

        public JObject Request(string type, JObject request)
        {
            // The pre-increment makes the first id test1.
            string id = "test" + ++next;
            request["@class"] = type;
            request["requestId"] = id;
            request["authToken"] = token;
            Send(request);
            // Waits up to 5000 ms on the calling thread without running frames, so the reply must
            // come from the server alone, not from the game advancing.
            Assert.True(SpinWait.SpinUntil(() => Has(m => (string)m["requestId"] == id), 5000));
            // Replies and pushed messages share one list, and the matching requestId picks out the
            // reply.
            return First(m => (string)m["requestId"] == id);
        }

        public JObject First(Func<JObject, bool> match)
        {
            lock (received) return received.First(match);
        }

        public JObject Event(string key, JObject attributes)
        {
            attributes["eventKey"] = key;
            // An event is a LogEventRequest holding eventKey plus the given attributes, and its
            // reply is awaited like any other.
            return Request(".LogEventRequest", attributes);
        }

        public bool Has(Func<JObject, bool> match)
        {
            return Count(match) > 0;
        }

        /// <summary>
        /// Scans everything received so far, so older messages still count. Callers take a baseline
        /// where that matters.
        /// </summary>
        public int Count(Func<JObject, bool> match)
        {
            lock (received) return received.Count(match);
        }

        public void Dispose()
        {
            // Closing the socket also ends the reader thread.
            tcp.Close();
        }
    }

    // A second host process (the built Host.dll) with its own device id and PlayerPrefs file.
    private sealed class Peer : IDisposable
    {
        private readonly Process process;
        /// <summary>
        /// A new temp file name for each peer, so its PlayerPrefs start from nothing and never mix
        /// with Ana's.
        /// </summary>
        private readonly string prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".playerprefs.json");
        private readonly List<string> output = new List<string>();

        public Peer(string deviceId)
        {
            // Runs the assembly that holds Host.Scenes under dotnet, with its path quoted in case
            // it contains spaces.
            var start = new ProcessStartInfo("dotnet", "\"" + typeof(Host.Scenes).Assembly.Location + "\"")
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false
            };
            // DEVICE_ID sets the device the peer signs in with, so it plays as that seeded player.
            start.Environment["DEVICE_ID"] = deviceId;
            start.Environment["PLAYERPREFS_FILE"] = prefs;
            process = Process.Start(start);
            // Lines arrive on another thread and are stored under lock. The handler is attached
            // before BeginOutputReadLine, so no line is lost.
            process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (output) output.Add(e.Data); };
            process.BeginOutputReadLine();
        }

        public void Send(string line)
        {
            process.StandardInput.WriteLine(line);
            // Flushing hands the command to the process at once instead of leaving it buffered.
            process.StandardInput.Flush();
        }

        public bool Saw(string text)
        {
            // Matches a substring anywhere in the output seen so far.
            lock (output) return output.Any(l => l.Contains(text));
        }

        public void Dispose()
        {
            // quit goes only to a live process. If it has not exited within 5000 ms it is killed,
            // and the prefs file is deleted after the process is gone.
            if (!process.HasExited)
            {
                Send("quit");
            }
            if (!process.WaitForExit(5000))
            {
                process.Kill();
            }
            process.Dispose();
            File.Delete(prefs);
        }
    }
}
