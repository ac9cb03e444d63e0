using System;
using System.IO;
using System.Linq;
using StandInServer;
using UnityEngine;
using UnityEngine.SceneManagement;

// The game as the host starts it, against the stand-in servers on free ports: the menu, leaderboard,
// settings, support and analytics tests run their jobs from the main menu it reaches.
internal sealed class ExtrasWorld : IDisposable
{
    private static readonly string[] Settings = { "GAMESPARKS_URL", "FIREROOSTER_URL", "PHOTON_SERVER", "DEVICE_ID" };
    private readonly string[] saved = Settings.Select(System.Environment.GetEnvironmentVariable).ToArray();
    private readonly string dataFile = Path.GetTempFileName();
    public readonly string DeviceId = "extras-" + Guid.NewGuid();
    public readonly Backend Backend;
    public readonly Collector Collector;
    private readonly Relay relay;

    /// <summary>Servers started; players may be seeded as backend records ("{device}" is this test's device).</summary>
    public ExtrasWorld(string players = null)
    {
        Engine.Reset();
        PlayerPrefs.StoragePath = null;
        File.WriteAllText(dataFile, players == null ? "{}" : "{\"players\":{" + players.Replace("{device}", DeviceId) + "}}");
        Backend = Backend.Start(0, dataFile);
        Collector = Collector.Start(0);
        relay = Relay.Start(0);
        System.Environment.SetEnvironmentVariable("GAMESPARKS_URL", "ws://127.0.0.1:" + Backend.Port + "/");
        System.Environment.SetEnvironmentVariable("FIREROOSTER_URL", "http://127.0.0.1:" + Collector.Port + "/");
        System.Environment.SetEnvironmentVariable("PHOTON_SERVER", "127.0.0.1:" + relay.Port);
        System.Environment.SetEnvironmentVariable("DEVICE_ID", DeviceId);
    }

    /// <summary>A seeded backend record with the given player data.</summary>
    public static string Player(string id, string device, string name, string playerData)
    {
        return "\"" + id + "\":{\"id\":\"" + id + "\",\"deviceId\":\"" + device + "\",\"displayName\":\"" + name + "\",\"currency1\":50,"
            + "\"virtualGoods\":{\"crown_wood\":1,\"skinset_classic\":1},\"externalIds\":{},\"xp\":0,\"playerData\":{" + playerData + "}}";
    }

    /// <summary>Builds scn_menu as the host does and runs until sign-in reaches the main menu.</summary>
    public void Launch(Action beforeLoad = null)
    {
        Host.Scenes.Register();
        if (beforeLoad != null)
        {
            beforeLoad();
        }
        SceneManager.LoadScene(Host.Scenes.Launch);
        if (!Engine.RunUntil(InMainMenu, 600))
        {
            throw new TimeoutException("sign-in did not reach the main menu");
        }
    }

    public static bool InMainMenu()
    {
        return MenuFlowController.Instance != null && MenuFlowController.Instance.CurrentSubMenu == SubMenu.MainMenu && !LoginManager.Instance.IsLoggingIn;
    }

    /// <summary>An object of the live scene by its path ("Canvas/Settings/logout"), shown or hidden.</summary>
    public static GameObject Find(string path, Transform from = null)
    {
        string[] names = path.Split('/');
        Transform t = from ?? GameObject.Find(names[0]).transform;
        foreach (string name in names.Skip(from == null ? 1 : 0))
        {
            t = t.Cast<Transform>().First(c => c.name == name);
        }
        return t.gameObject;
    }

    /// <summary>The collector's line for an event, running frames until it has arrived (or 5 s have passed).</summary>
    public string Line(string start, string contains = "")
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        string line;
        while ((line = Collector.Lines.FirstOrDefault(l => l.StartsWith(start + " ") && l.Contains(contains))) == null && clock.ElapsedMilliseconds < 5000)
        {
            Engine.Frame();
            System.Threading.Thread.Sleep(5);
        }
        return line;
    }

    public void Dispose()
    {
        Engine.Reset();
        Backend.Dispose();
        Collector.Dispose();
        relay.Dispose();
        for (int i = 0; i < Settings.Length; i++)
        {
            System.Environment.SetEnvironmentVariable(Settings[i], saved[i]);
        }
        File.Delete(dataFile);
    }
}
