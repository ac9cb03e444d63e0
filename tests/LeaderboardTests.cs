/*
 * Seeds the backend with players, launches the game, and reads the leaderboard popup and the
 * profile's rating graph back from the built objects, found by path with World.Find. The
 * leaderboard test expects rows sorted by rating under one header per rank, and expects the popup
 * to close when another screen opens. The error test expects the spinner to stay up when the
 * backend is gone.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The rating leaderboard around the player (with rank headers) and the rating history graph.
public class LeaderboardTests
{
    [Fact]
    public void TheLeaderboardListsPlayersAroundMeUnderTheirRankHeaders()
    {
        using (var world = new World(World.Players(World.Player("p1", "Bishop1", "rating:1500", "d1"),
            World.Player("p2", "Knight1", "rating:1300", "d2"), World.Player("p3", "Knight2", "rating:1250", "d3"))))
        {
            world.Launch();
            GameObject popup = World.Find("Canvas/LeaderboardPopup");
            popup.GetComponent<PopupController>().Open();

            Transform root = World.Find("Canvas/LeaderboardPopup/leaderboardRoot").transform;
            Assert.True(Engine.RunUntil(() => root.gameObject.activeSelf, 10));
            // Header rows, which carry LeaderboardRank, are listed by object name; player rows are
            // listed as their username and rating texts joined by a space.
            string[] rows = root.Cast<Transform>().Select(t => t.GetComponent<LeaderboardRank>() != null ? t.name
                : World.Find("username", t).GetComponent<Text>().text + " " + World.Find("rating", t).GetComponent<Text>().text).ToArray();
            string me = UserDataManager.Instance.UserProfile.DisplayName;
            // The local player, at 1000, comes last under Pawn, after the three seeded players in
            // falling rating order.
            Assert.Equal(new[] { "Rank_Bishop(Clone)", "Bishop1 1500", "Rank_Knight(Clone)", "Knight1 1300", "Knight2 1250", "Rank_Pawn(Clone)", me + " 1000" }, rows);
            Transform mine = root.GetChild(6);
            Assert.StartsWith("LeaderboardEntryPlayer", mine.name);
            Assert.Equal(GameDataManager.Instance.GetRank(1000).Color, mine.GetComponent<LeaderboardEntry>().Stroke.color);
            Assert.False(World.Find("Canvas/LeaderboardPopup/spinner").activeSelf);

            // It scrolls to the player: the 4th of 4 players is 3/4 down.
            Engine.Run(0.5f);
            Assert.Equal(0.25f, World.Find("Canvas/LeaderboardPopup/scroll").GetComponent<ScrollRect>().verticalNormalizedPosition, 3);

            // Another screen closes the popup.
            MenuFlowController.Instance.GoToSubMenu(SubMenu.Settings);
            Assert.True(Engine.RunUntil(() => !popup.activeSelf, 5));
        }
    }

    [Fact]
    public void ALeaderboardErrorKeepsTheSpinnerUp()
    {
        using (var world = new World())
        {
            world.Launch();
            // Disposing the backend before the popup opens makes the leaderboard request fail.
            world.Backend.Dispose();
            Engine.Run(0.5f);
            World.Find("Canvas/LeaderboardPopup").GetComponent<PopupController>().Open();
            Engine.Run(2);
            Assert.True(World.Find("Canvas/LeaderboardPopup/spinner").activeSelf);
            Assert.False(World.Find("Canvas/LeaderboardPopup/leaderboardRoot").activeSelf);
        }
    }

    [Fact]
    public void TheProfileGraphsTheStoredRatingHistoryOnAxesSnappedTo150()
    {
        using (var world = new World(World.Players(World.Player("me", "Me", World.Seasoned + ",rating:1100,ratingHistory:[1030,1210,1100]"))))
        {
            world.Launch();
            MenuFlowController.Instance.GoToSubMenu(SubMenu.PlayerProfile);

            GameObject profile = World.Find("Canvas/PlayerProfile");
            WMG_Series series = World.Find("series", profile.transform).GetComponent<WMG_Series>();
            WMG_Axis_Graph axis = World.Find("axis", profile.transform).GetComponent<WMG_Axis_Graph>();
            // Each stored rating becomes a point whose x is its index in the history.
            Assert.Equal(new[] { new Vector2(0, 1030), new Vector2(1, 1210), new Vector2(2, 1100) }, series.pointValues.ToArray());
            // The expected bounds are the multiples of 150 that enclose the history: 1030 lies
            // just above 900 = 6 × 150, and 1210 lies below 1350 = 9 × 150.
            Assert.Equal(900f, axis.yAxis.AxisMinValue);
            Assert.Equal(1350f, axis.yAxis.AxisMaxValue);
        }
    }
}
