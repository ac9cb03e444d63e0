/*
 * Drives the settings screen inside a World that launches the game, running the engine between
 * steps so menu changes and sign-ins can finish. Most tests open the screen through OpenSettings,
 * act on one control, then check PlayerPrefs, the live menu objects or the world's data file.
 * PlayerPrefs carries state between steps and across a logout or language reload, so its keys show
 * what survives. The last test builds its own string database from the tab-separated table instead
 * of launching.
 */
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The Settings screen: audio toggles, language, Facebook connect, logout and contact support.
public class SettingsTests
{
    /// <summary>
    /// Tab-separated table: the header names the key column and one column per language, and each
    /// later row gives a key and its text in every column. The second row holds a backslash
    /// followed by n, which Localize must turn into a real line break.
    /// </summary>
    private const string Strings = "key\tenglish\tfrench\titalian\tspanish\tgerman\trussian\tchineseTraditional\tchineseSimplified\n"
        + "txt_hello\tHello\tBonjour\tCiao\tHola\tHallo\tPrivet\tNi hao\tNi hao!\n"
        + "txt_lines\tOne\\nTwo\tUne\tUna\tUna\tEins\tOdin\tYi\tYi!";

    private static SettingsController OpenSettings()
    {
        // Running the engine after the switch lets the settings screen become active, since
        // FindObjectOfType only returns active objects.
        MenuFlowController.Instance.GoToSubMenu(SubMenu.Settings);
        Engine.Run(1);
        return Object.FindObjectOfType<SettingsController>();
    }

    [Fact]
    public void AudioTogglesAreKeptInPlayerPrefsAndShownOnTheNextVisit()
    {
        using (var world = new World())
        {
            world.Launch();
            AudioSource music = World.Find("Canvas/MainMusic").GetComponent<AudioSource>();
            Assert.True(music.isPlaying);
            OpenSettings();
            // Signed in with the device only: Facebook can be connected, there is nothing to log out of.
            Assert.True(World.Find("Canvas/Settings/facebookLoginButton").activeSelf);
            Assert.False(World.Find("Canvas/Settings/logout").activeSelf);

            // Setting isOn fires the toggle's change handler, and true means muted: the pref
            // becomes 1 and the main music stops.
            World.Find("Canvas/Settings/musicToggle").GetComponent<Toggle>().isOn = true;
            World.Find("Canvas/Settings/sfxToggle").GetComponent<Toggle>().isOn = true;
            Assert.Equal(1, PlayerPrefs.GetInt("MuteMusic"));
            Assert.Equal(1, PlayerPrefs.GetInt("MuteSFX"));
            Assert.False(music.isPlaying);

            MenuFlowController.Instance.GoToSubMenu(SubMenu.MainMenu);
            Engine.Run(1);
            Assert.False(music.isPlaying);
            // Changing the pref directly shows the toggles are read from PlayerPrefs each time the
            // screen opens, not kept from the last visit.
            PlayerPrefs.SetInt("MuteSFX", 0);
            OpenSettings();
            Assert.True(World.Find("Canvas/Settings/musicToggle").GetComponent<Toggle>().isOn);
            Assert.False(World.Find("Canvas/Settings/sfxToggle").GetComponent<Toggle>().isOn);

            World.Find("Canvas/Settings/musicToggle").GetComponent<Toggle>().isOn = false;
            Assert.True(music.isPlaying);
            // Story mode plays the secondary track instead, so the main music stops there without
            // any toggle change.
            MenuFlowController.Instance.GoToSubMenu(SubMenu.StoryMode);
            Assert.False(music.isPlaying);
            Assert.True(World.Find("Canvas/SecondaryMusic").GetComponent<AudioSource>().isPlaying);
        }
    }

    [Fact]
    public void ChoosingALanguageReloadsTheMenuInThatColumn()
    {
        using (var world = new World())
        {
            world.Launch();
            Assert.Equal("SETTINGS", "txt_settings_caps".Localize());
            // Changing language builds a new MenuFlowController, so a different instance tells
            // when the reload is done.
            MenuFlowController before = MenuFlowController.Instance;

            SettingsController settings = OpenSettings();
            // The list opened and closed again at once ends at its closed height.
            LayoutElement languages = World.Find("Canvas/Settings/Languages").GetComponent<LayoutElement>();
            World.Find("Canvas/Settings/Languages").GetComponent<ToggleCategory>().Toggle();
            World.Find("Canvas/Settings/Languages").GetComponent<ToggleCategory>().Toggle();
            // Running the engine lets the height animation settle; after an open then a close it
            // must rest at 80.
            Engine.Run(2);
            Assert.Equal(80f, languages.preferredHeight);

            settings.SetLanguage((int)Language.french);

            Assert.True(Engine.RunUntil(() => MenuFlowController.Instance != before && World.InMainMenu(), 10));
            Assert.Equal("PARAMÈTRES", "txt_settings_caps".Localize());
            Assert.Equal(Language.french, StringDatabase.Instance.GetLanguage());
            // A static label's LocalizeText reads its key in the new language.
            Engine.Run(0.1f);
            Assert.Equal("CLASSÉ", World.Find("Canvas/MainMenu/Carousel/Ranked/Label").GetComponent<Text>().text);
        }
    }

    [Fact]
    public void LogoutClearsPlayerPrefsAndSignsInAgainWithTheDevice()
    {
        using (var world = new World())
        {
            world.Launch();
            string id = UserDataManager.Instance.UserProfile.Id;
            // Muting music writes MuteMusic, giving the logout a key to clear.
            OpenSettings().ToggleMusic(true);

            World.Find("Canvas/Settings/logout").GetComponent<Logout>().OnLogoutClick();
            Assert.False(PlayerPrefs.HasKey("MuteMusic"));
            Assert.False(PlayerPrefs.HasKey("SerializedProfile"));
            Assert.False(UserDataManager.Instance.ProfileLoaded);

            // The game signs in again with the device and finds the same profile id, and the
            // cleared settings stay unset.
            Assert.True(Engine.RunUntil(World.InMainMenu, 30));
            Assert.Equal(id, UserDataManager.Instance.UserProfile.Id);
            Assert.False(PlayerPrefs.HasKey("MuteMusic"));
            Assert.True(PlayerPrefs.HasKey("autologinDevice"));
        }
    }

    [Fact]
    public void ConnectingFacebookFallsBackToTheDeviceWhenTheLoginIsCancelled()
    {
        using (var world = new World())
        {
            world.Launch();
            string id = UserDataManager.Instance.UserProfile.Id;

            // This login ends cancelled: the game keeps the device sign-in with the same profile
            // id and stores no Facebook autologin key.
            OpenSettings().OnLoginFacebook();

            Assert.True(Engine.RunUntil(() => UserDataManager.Instance.ProfileLoaded && World.InMainMenu(), 30));
            Assert.Equal(id, UserDataManager.Instance.UserProfile.Id);
            Assert.False(PlayerPrefs.HasKey("autologinFB"));
            Assert.True(PlayerPrefs.HasKey("autologinDevice"));
        }
    }

    [Fact]
    public void ConnectingFacebookLinksTheAccountAndItsLogoutGoesBackToTheDevice()
    {
        // The variable is restored in finally so this test's Facebook account does not carry into
        // other tests, even when an assertion fails.
        string account = System.Environment.GetEnvironmentVariable("FACEBOOK_USER");
        System.Environment.SetEnvironmentVariable("FACEBOOK_USER", "fb-7");
        try
        {
            using (var world = new World())
            {
                world.Launch();
                string id = UserDataManager.Instance.UserProfile.Id;

                OpenSettings().OnLoginFacebook();

                Assert.True(Engine.RunUntil(() => PlayerPrefs.HasKey("autologinFB") && World.InMainMenu(), 30));
                Assert.Equal(id, UserDataManager.Instance.UserProfile.Id);
                // The account is linked to the existing profile in the world's data file under
                // externalIds.FB, not made into a new player.
                Assert.Equal("fb-7", (string)JObject.Parse(File.ReadAllText(world.DataFile))["players"][id]["externalIds"]["FB"]);
                OpenSettings();
                GameObject logout = World.Find("Canvas/Settings/logout");
                Assert.True(logout.activeSelf);
                logout.GetComponent<Logout>().OnLogoutClick();

                Assert.False(Facebook.Unity.FB.IsLoggedIn);
                Assert.True(Engine.RunUntil(World.InMainMenu, 30));
                Assert.Equal(id, UserDataManager.Instance.UserProfile.Id);
                Assert.True(PlayerPrefs.HasKey("autologinDevice"));
            }
        }
        finally
        {
            System.Environment.SetEnvironmentVariable("FACEBOOK_USER", account);
        }
    }

    [Fact]
    public void ContactSupportWritesAMailWithTheVersionAndThePlayersIds()
    {
        using (var world = new World())
        {
            world.Launch();
            PlayerPrefs.SetString("OLD_DEVICE_ID", "old-7");
            OpenSettings();
            // The mail link is written to the console, so output is captured; the old writer is
            // restored in finally so a throwing Send does not leave it redirected.
            TextWriter console = System.Console.Out;
            var output = new StringWriter();
            System.Console.SetOut(output);
            try
            {
                World.Find("Canvas/Settings/ContactSupport").GetComponent<MailTo>().Send();
            }
            finally
            {
                System.Console.SetOut(console);
            }
            // The body joins the app version, the profile id after GS-, the current device id
            // after NdId- and the OLD_DEVICE_ID pref after OdId-.
            Assert.Contains("mailto:support@example.com?subject=Support&body=(" + Application.version + ")(GS-" + UserDataManager.Instance.UserProfile.Id
                + ")(NdId-" + World.Device + ") (OdId-old-7)", output.ToString());
        }
    }

    [Fact]
    public void StringsComeFromTheChosenLanguagesColumnAndMissingKeysShowTheKey()
    {
        using (new World())
        {
            GameObject asset = Engine.CreateAsset("Strings");
            // The private strings field is set by reflection before the asset is instantiated, so
            // the new database reads this table; the extra newline checks that a trailing line
            // break adds no broken row.
            typeof(StringDatabase).GetField("_stringsFile", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(asset.AddComponent<StringDatabase>(), new TextAsset(Strings + "\n"));
            Object.Instantiate(asset);

            // The system language (English here) is the first run's choice, also from a file ending in a newline.
            Assert.Equal((int)Language.english, PlayerPrefs.GetInt("language", -1));
            Assert.Equal("One\nTwo", "txt_lines".Localize());
            // Chinese Simplified is the last column, so its cell sits just before the line break
            // and differs from the Traditional one by its final mark.
            StringDatabase.Instance.SetLanguage(Language.chineseSimplified);
            Assert.Equal("Ni hao!", "txt_hello".Localize());
            // A key with no row comes back as itself, with the format arguments still applied.
            Assert.Equal("txt_missing 3", "txt_missing {0}".Localize(3));
        }
    }
}
