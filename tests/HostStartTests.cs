using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

// The start: the host builds scn_menu and the game's own classes sign in, or start offline.
public class HostStartTests
{
    [Fact]
    public void FirstLaunchSignsInWithTheDeviceAndShowsTheMainMenu()
    {
        using (var world = new World())
        {
            world.Launch();
            // Waits until the backend's data file holds both default item ids, which marks the new
            // player as saved with its starting items; a false result fails the test.
            Assert.True(Engine.RunUntil(() => File.Exists(world.DataFile) && File.ReadAllText(world.DataFile).Contains(Host.Assets.DefaultCrown.Id)
                && File.ReadAllText(world.DataFile).Contains(Host.Assets.DefaultSkinSet.Id), 30));
            // The profile is read only after the wait, once the sign-in has filled it.
            UserProfile profile = UserDataManager.Instance.UserProfile;
            Assert.True(profile.HasSetupUserName);
            Assert.StartsWith("Guest", profile.DisplayName);
            Assert.True(PlayerPrefs.HasKey("autologinDevice"));
            Assert.True(PlayerPrefs.HasKey("SerializedProfile"));

            // Analytics: the login, the lobby, the tutorial's start and the starting resources.
            Assert.Equal("loginStarted {}", world.Line("loginStarted"));
            Assert.Equal("loginFinished {}", world.Line("loginFinished"));
            Assert.Equal("lobbyLoaded v1 {}", world.Line("lobbyLoaded"));
            Assert.Equal("tutorialStarted v1 {}", world.Line("tutorialStarted"));
            Assert.Equal(JObject.Parse("{flow_type:'source',item_id:'StartingPawns',flow_name:'Login',item_type:'pawns',item_amount:50}"),
                world.Params("resourceObtained", "StartingPawns"));
            Assert.Equal(JObject.Parse("{flow_type:'source',item_id:'crown_wood',flow_name:'Login',item_type:'Crown',item_amount:1}"),
                world.Params("resourceObtained", "crown_wood"));
        }
    }

    [Fact]
    public void TheDevicesPushTokenIsRegisteredWithThePlayerOnceSignedIn()
    {
        using (var world = new World())
        {
            world.Launch();
            // The launch's registration answers before the connection; every load of scn_menu (after a
            // match, say) registers again.
            UnityEngine.SceneManagement.SceneManager.LoadScene("scn_menu");
            // Only this second load's registration is awaited; the pushRegistered key marks its
            // answer.
            Assert.True(Engine.RunUntil(() => PlayerPrefs.HasKey("pushRegistered"), 10));
            // The stored token is "push-" plus the device id, as NotificationService builds it,
            // kept under the signed-in player's id.
            Assert.Equal("push-" + World.Device, (string)JObject.Parse(File.ReadAllText(world.DataFile))["players"][UserDataManager.Instance.UserProfile.Id]["pushId"]);
        }
    }

    [Fact]
    public void WithoutTheServerTheSavedProfileStartsOfflineAfterTenSeconds()
    {
        using (new World(server: false))
        {
            World.Load();
            // The saved profile goes into PlayerPrefs before any frame runs, so the offline start
            // has it to fall back on.
            var saved = new UserProfile { DisplayName = "Saved player", HasSetupUserName = true };
            PlayerPrefs.SetString("SerializedProfile", JsonConvert.SerializeObject(saved));

            // Nine seconds is under the ten-second wait, so the menu must still show Login; the
            // next three seconds cover the switch.
            Engine.Run(9);
            Assert.Equal(SubMenu.Login, MenuFlowController.Instance.CurrentSubMenu);
            Assert.True(Engine.RunUntil(World.InMainMenu, 3));
            Assert.Equal("Saved player", UserDataManager.Instance.UserProfile.DisplayName);
            Assert.False(UserDataManager.Instance.IsConnected);

            // The saved profile has no rating history: the profile's graph keeps its axis upright.
            MenuFlowController.Instance.GoToSubMenu(SubMenu.PlayerProfile);
            WMG_Axis_Graph axis = World.Find("axis", World.Find("Canvas/PlayerProfile").transform).GetComponent<WMG_Axis_Graph>();
            // An upright axis means its minimum does not exceed its maximum.
            Assert.True(axis.yAxis.AxisMinValue <= axis.yAxis.AxisMaxValue);
        }
    }

    [Fact]
    public void AFailedDeviceSignInStartsTheSavedProfileOffline()
    {
        // A record the backend can't read: it drops the connection instead of signing the device in.
        using (var world = new World(JObject.Parse("{players:{broken:5}}")))
        {
            // The action given to Launch stores the saved profile for the failed sign-in to fall
            // back on.
            world.Launch(() => PlayerPrefs.SetString("SerializedProfile", JsonConvert.SerializeObject(new UserProfile { DisplayName = "Saved player", HasSetupUserName = true })));
            Assert.Equal("Saved player", UserDataManager.Instance.UserProfile.DisplayName);
            Assert.False(UserDataManager.Instance.IsConnected);
        }
    }
}
