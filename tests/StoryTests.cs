/*
 * Checks story mode by reading each map node's visible state and by playing levels from their
 * nodes, online against the world's data file and offline against the profile saved in
 * PlayerPrefs. Map and WinLevel are the shared steps: WinLevel opens the map, starts a node's
 * level, waits for the match to be ready and plays it to a win.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

// Story mode: the map from the profile, a level played from its node, the progression saved.
public class StoryTests
{
    /// <summary>The state each node of the map shows: unlocked, locked or completed.</summary>
    private static string Map()
    {
        // Nodes sort by their parent's name, Node0 first, and each must show exactly one active
        // state child; a name ending in locked covers both locked and unlocked.
        return string.Join(" ", UnityEngine.Object.FindObjectsOfType<StoryMapNodeView>().OrderBy(n => n.transform.parent.name)
            .Select(n => n.transform.Cast<Transform>().Single(c => c.gameObject.activeSelf && c.name.EndsWith("locked") || c.gameObject.activeSelf && c.name == "completed").name));
    }

    /// <summary>Opens the map, starts the level of the node and wins it.</summary>
    private static void WinLevel(int node)
    {
        MenuFlowController.Instance.GoToSubMenu(SubMenu.StoryMode);
        Engine.Run(1);
        UnityEngine.Object.FindObjectsOfType<StoryMapNodeView>().Single(n => n.transform.parent.name == "Node" + node).OnClickStartLevel();
        // The start waits up to 60 for the flow to exist, finish init and leave pause.
        Assert.True(Engine.RunUntil(() => FlowController.Instance != null && FlowController.Instance.IsInit && !FlowController.Instance.GamePaused, 60));
        Play.PlayToResult();
        Assert.Equal(GameResultStatus.win, Play.Result.GetLastResult());
    }

    [Fact]
    public void WinningTheCurrentLevelUnlocksTheNextAndSavesTheProgression()
    {
        using (var world = new World())
        {
            world.Launch();
            MenuFlowController.Instance.GoToSubMenu(SubMenu.StoryMode);
            Engine.Run(1);
            Assert.Equal("unlocked locked locked locked locked", Map());
            // The last node, Node4, holds the boss node rather than a plain one.
            Assert.Equal("StoryBossNode(Clone)", World.Find("Node4", UnityEngine.Object.FindObjectOfType<StoryMapView>().transform).transform.GetChild(0).name);

            UserProfile profile = UserDataManager.Instance.UserProfile;
            int xp = profile.xp, pawns = profile.PawnCount;

            WinLevel(0);
            Play.QuitOutro(SubMenu.WinResult);
            Assert.Equal(1, UserDataManager.Instance.UserProfile.CurrentLevel);
            Assert.Equal(xp + Chezz.Constants.kXpReward, UserDataManager.Instance.UserProfile.xp);
            Assert.Equal(pawns + Chezz.Constants.kPawnReward, UserDataManager.Instance.UserProfile.PawnCount);
            MenuFlowController.Instance.GoToSubMenu(SubMenu.StoryMode);
            Engine.Run(1);
            Assert.Equal("completed unlocked locked locked locked", Map());
            Assert.False(PlayerPrefs.HasKey("UseLocalProfile"));
            // Searching the whole data file for currentLevel, Single also checks it is stored
            // once.
            Assert.Equal(1, (int)JObject.Parse(File.ReadAllText(world.DataFile)).SelectTokens("$..currentLevel").Single());
        }
    }

    [Fact]
    public void OfflineAWinSavesTheLocalProfileAndGivesTheLocalRewards()
    {
        using (var world = new World(server: false))
        {
            // Saved offline at level 2, so node 2 is the current level to win.
            PlayerPrefs.SetString("SerializedProfile", "{\"DisplayName\":\"Saved player\",\"HasSetupUserName\":true,\"CurrentLevel\":2}");
            world.Launch();
            UserProfile profile = UserDataManager.Instance.UserProfile;
            int xp = profile.xp, pawns = profile.PawnCount;

            WinLevel(2);
            Assert.Equal(3, profile.CurrentLevel);
            Assert.Equal(3, (int)JObject.Parse(PlayerPrefs.GetString("SerializedProfile"))["CurrentLevel"]);
            Assert.True(PlayerPrefs.HasKey("UseLocalProfile"));
            Assert.Equal(xp + Chezz.Constants.kXpReward, profile.xp);
            Assert.Equal(pawns + Chezz.Constants.kPawnReward, profile.PawnCount);
            // The win also grants Crown2, reported as the only new item.
            Assert.Contains(Host.Assets.Crown2.Id, profile.Inventory);
            Assert.Equal(new[] { Host.Assets.Crown2.Id }, Play.Result.NewItems);

            // A map with more nodes than the story has levels, the player past its last level: the map still scrolls to the player's node.
            Play.QuitOutro(SubMenu.WinResult);
            // Removing two levels from index 3 leaves three, so the player at level 3 is past the
            // last one; the scroll starts at the top and must settle at 0.5.
            Host.Assets.Story.Chapters[0].Levels.RemoveRange(3, 2);
            MenuFlowController.Instance.GoToSubMenu(SubMenu.StoryMode);
            UnityEngine.UI.ScrollRect scroll = World.Field<UnityEngine.UI.ScrollRect>(UnityEngine.Object.FindObjectOfType<StoryModeController>(), "_scrollRect");
            scroll.verticalNormalizedPosition = 1;
            Engine.Run(1);
            Assert.Equal(0.5f, scroll.verticalNormalizedPosition);
        }
    }
}
