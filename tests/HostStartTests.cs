using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json;
using StandInServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The start: the host builds scn_menu and the game's own classes sign in, or start offline.
public class HostStartTests : IDisposable
{
    private static readonly string[] Settings = { "GAMESPARKS_URL", "FIREROOSTER_URL", "PHOTON_SERVER", "DEVICE_ID" };
    private readonly string[] saved = Settings.Select(System.Environment.GetEnvironmentVariable).ToArray();
    private readonly string dataFile = Path.GetTempFileName();

    public HostStartTests()
    {
        Engine.Reset();
        PlayerPrefs.StoragePath = null;
        System.Environment.SetEnvironmentVariable("DEVICE_ID", "host-test-" + Guid.NewGuid());
    }

    public void Dispose()
    {
        Engine.Reset();
        for (int i = 0; i < Settings.Length; i++)
        {
            System.Environment.SetEnvironmentVariable(Settings[i], saved[i]);
        }
        File.Delete(dataFile);
    }

    private static void Launch()
    {
        Host.Scenes.Register();
        SceneManager.LoadScene(Host.Scenes.Launch);
    }

    private static bool InMainMenu()
    {
        return MenuFlowController.Instance != null && MenuFlowController.Instance.CurrentSubMenu == SubMenu.MainMenu;
    }

    [Fact]
    public void FirstLaunchSignsInWithTheDeviceAndShowsTheMainMenu()
    {
        File.Delete(dataFile);
        using (Backend backend = Backend.Start(0, dataFile))
        using (Collector collector = Collector.Start(0))
        using (Relay relay = Relay.Start(0))
        {
            System.Environment.SetEnvironmentVariable("GAMESPARKS_URL", "ws://127.0.0.1:" + backend.Port + "/");
            System.Environment.SetEnvironmentVariable("FIREROOSTER_URL", "http://127.0.0.1:" + collector.Port + "/");
            System.Environment.SetEnvironmentVariable("PHOTON_SERVER", "127.0.0.1:" + relay.Port);
            Launch();

            Assert.True(Engine.RunUntil(() => InMainMenu() && File.Exists(dataFile) && File.ReadAllText(dataFile).Contains(Host.Assets.DefaultCrown.Id)
                && File.ReadAllText(dataFile).Contains(Host.Assets.DefaultSkinSet.Id), 600));
            UserProfile profile = UserDataManager.Instance.UserProfile;
            Assert.True(profile.HasSetupUserName);
            Assert.StartsWith("Guest", profile.DisplayName);
            Assert.True(PlayerPrefs.HasKey("autologinDevice"));
            Assert.True(PlayerPrefs.HasKey("SerializedProfile"));
            Assert.True(SpinUntil(() => new[] { "loginStarted", "loginFinished", "lobbyLoaded", "resourceObtained" }
                .All(e => collector.Lines.Any(l => l.Contains(e)))));
        }
    }

    [Fact]
    public void WithoutTheServerTheSavedProfileStartsOfflineAfterTenSeconds()
    {
        System.Environment.SetEnvironmentVariable("GAMESPARKS_URL", "ws://127.0.0.1:" + FreePort() + "/");
        Launch();
        var saved = new UserProfile { DisplayName = "Saved player", HasSetupUserName = true };
        PlayerPrefs.SetString("SerializedProfile", JsonConvert.SerializeObject(saved));

        Engine.Run(9);
        Assert.Equal(SubMenu.Login, MenuFlowController.Instance.CurrentSubMenu);
        Assert.True(Engine.RunUntil(InMainMenu, 3));
        Assert.Equal("Saved player", UserDataManager.Instance.UserProfile.DisplayName);
        Assert.False(UserDataManager.Instance.IsConnected);
    }

    private static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    private static bool SpinUntil(Func<bool> condition)
    {
        return System.Threading.SpinWait.SpinUntil(condition, 5000);
    }
}
