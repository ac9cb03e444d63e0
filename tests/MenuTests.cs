/*
 * Drives the menu scene as a player would, through the controllers' public handlers, and reads
 * their private fields through World.Field. MenuTestBase seeds one player with chosen pawns, XP,
 * rating and goods. It launches the world and signs in, and its Start quits and relaunches. Tests
 * that save army choices, crowns or purchases call Start again, so the checks see what the server
 * kept and not what was left in memory. Saves are awaited through the user data's refresh event
 * before the restart, since the restart would otherwise come before the answer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static World;

// The menus as the host builds scn_menu: a player seeded in the backend's data file signs in with
// the device, then the test works the screens as a player's touches would.
public abstract class MenuTestBase : IDisposable
{
    /// <summary>
    /// The field is null until Launch runs or a test builds its own World.
    /// </summary>
    protected World world;

    public void Dispose()
    {
        // The null check lets a test that never built a world be disposed.
        if (world != null) world.Dispose();
    }

    protected static MenuFlowController Flow { get { return MenuFlowController.Instance; } }

    protected static UserProfile Profile { get { return UserDataManager.Instance.UserProfile; } }

    /// <summary>Seeds one player, starts the servers and signs in.</summary>
    protected void Launch(long pawns = 0, long xp = 0, int rating = 1000, params string[] goods)
    {
        // The rating is appended to the seasoned player's seed as ",rating:" followed by the
        // number.
        world = new World(World.Players(World.Player("p1", "Tester", World.Seasoned + ",rating:" + rating, World.Device, pawns, xp, goods)));
        Start();
    }

    /// <summary>Quits and starts the game again (PlayerPrefs in memory are gone: the profile comes from the server).</summary>
    protected void Start()
    {
        // The engine is reset before the relaunch, so the next sign-in starts from nothing in
        // memory.
        Engine.Reset();
        world.Launch();
        // One second lets the sign-in and the menu's opening finish.
        Engine.Run(1);
    }
}

public class MenuTests : MenuTestBase
{
    [Fact]
    public void GoToSubMenuSwitchesScreensAndTellsThemTheyAreEnteredAndLeft()
    {
        Launch();
        // The string overload switches by screen name; the Shop screen logs storeOpened on entry.
        Flow.GoToSubMenu("Shop");
        Assert.NotNull(world.Line("storeOpened"));
        Assert.Equal("txt_pawnshop_caps".Localize(), Field<Text>(TopBarController.Instance, "_menuName").text);
        Assert.True(Field<GameObject>(Flow, "_backButton").activeSelf);
        Engine.Run(1);
        Assert.True(Screen("_shopMenuAnimation").activeSelf);
        Assert.False(Screen("_mainMenuAnimation").activeSelf);

        Flow.GoToSubMenu(SubMenu.Settings);
        Assert.NotNull(world.Line("storeClosed"));
        // The depth of the screen stack is taken so that a switch to the current screen can be
        // shown to push nothing.
        int switches = Field<Stack<SubMenu>>(Flow, "_menuStack").Count;
        Flow.GoToSubMenu(SubMenu.Settings);
        Assert.Equal(switches, Field<Stack<SubMenu>>(Flow, "_menuStack").Count);
        // The string overload rejects a name with no matching screen.
        Assert.Throws<ArgumentException>(() => Flow.GoToSubMenu("Nowhere"));
        Engine.Run(1);
        Assert.False(Screen("_shopMenuAnimation").activeSelf);
        Assert.True(Screen("_settingsAnimation").activeSelf);

        // Back from Settings returns straight to the main menu and logs backToLobby.
        Flow.OnBackClick();
        Assert.Equal(SubMenu.MainMenu, Flow.CurrentSubMenu);
        Assert.NotNull(world.Line("backToLobby"));
        Engine.Run(1);
        Assert.False(Field<GameObject>(Flow, "_backButton").activeSelf);

        // A second controller removes itself and leaves the first one in place.
        MenuFlowController first = Flow;
        new GameObject("MenuFlow2").AddComponent<MenuFlowController>();
        // A frame is run so the new controller can remove itself before Flow is read again.
        Engine.Run(0.1f);
        Assert.Same(first, Flow);
    }

    [Fact]
    public void WithoutAResultHolderTheMenuStillOpensAfterTheLoginAndOnTheNextLoad()
    {
        // This world has no server, so sign-in depends on local data.
        world = new World(server: false);
        Load();
        // A saved profile is put in PlayerPrefs before the ResultHolder is destroyed.
        PlayerPrefs.SetString("SerializedProfile", "{\"DisplayName\":\"Saved player\",\"HasSetupUserName\":true}");
        UnityEngine.Object.Destroy(UnityEngine.Object.FindObjectOfType<ResultHolder>());
        Assert.True(Engine.RunUntil(InMainMenu, 12));

        // The scene is loaded again, and no ResultHolder comes back with it.
        UnityEngine.SceneManagement.SceneManager.LoadScene("scn_menu");
        Assert.Null(UnityEngine.Object.FindObjectOfType<ResultHolder>());
        Assert.True(Engine.RunUntil(InMainMenu, 2));
    }

    [Fact]
    public void EscapeGoesBackThroughTheBackButtonThenQuitsFromTheIdleMainMenu()
    {
        Launch();
        Flow.GoToSubMenu(SubMenu.Army);
        Engine.Run(1);
        // Escape on the Army screen acts as the back button, so the game returns to the main menu
        // and does not quit.
        Host.Program.Handle("key Escape");
        Engine.Run(0.2f);
        Assert.Equal(SubMenu.MainMenu, Flow.CurrentSubMenu);
        Assert.False(Engine.QuitRequested);

        // The extra second leaves the main menu idle, and only then does Escape request quit.
        Engine.Run(1);
        Host.Program.Handle("key Escape");
        Engine.Run(0.2f);
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void TheCarouselTurnsByButtonsAndDragsAndOpensTheItemInFront()
    {
        Launch();
        var carousel = UnityEngine.Object.FindObjectOfType<MainMenuSelector>();
        // The previous button and the drag turn the carousel different ways: one brings Army to
        // the front, the other Training.
        carousel.OnClickPrevious();
        Engine.Run(1);
        carousel.OnClickSelected();
        Assert.Equal(SubMenu.Army, Flow.CurrentSubMenu);

        Flow.OnBackClick();
        Engine.Run(1);
        carousel.OnDragBegin(Drag(0));
        // Only the horizontal delta of 300 is set on the drag event.
        carousel.OnDrag(Drag(300));
        carousel.OnDragEnd(Drag(0));
        Engine.Run(1);
        carousel.OnClickSelected();
        Assert.Equal(SubMenu.Training, Flow.CurrentSubMenu);
    }

    [Fact]
    public void TheTopBarOpensTheSideMenuWithTheShopEntryWhenSignedInAndClosesIt()
    {
        Launch();
        TopBarController bar = TopBarController.Instance;
        bar.ToggleMenu();
        Engine.Run(1);
        Assert.True(Field<GameObject>(bar, "_onMenuOpened").activeSelf);
        Assert.True(Field<Image>(bar, "_shop").gameObject.activeSelf);
        Assert.True(PlayerPrefs.HasKey("MenuOpenedOnce"));

        bar.ToggleMenu();
        Engine.Run(1);
        Assert.False(Field<GameObject>(bar, "_onMenuOpened").activeSelf);
        Assert.True(Field<GameObject>(bar, "_onMenuClosed").activeSelf);
    }

    [Fact]
    public void ArmyPointsSpentOnAPieceAreSavedWithSaveLoadoutAndKeptOnReload()
    {
        Launch(xp: 1300); // level 4: four points
        Flow.GoToSubMenu(SubMenu.Army);
        var army = UnityEngine.Object.FindObjectOfType<ArmyController>();
        army.CallGoToNextPosition(); // the queen
        Engine.Run(1);
        // Two speed points and one cooldown point come out of the four, so "1" is left.
        army.OnSpeedPlusClick();
        army.OnSpeedPlusClick();
        army.OnCooldownPlusClick();
        Assert.Equal("1", Field<Text>(army, "_availablePoint").text);

        LeaveAndWaitForTheSave();
        Start();
        // After the restart the queen's speed of 2 and cooldown of 1 come back from the server.
        Assert.Equal(2, Profile.QueenSpeed);
        Assert.Equal(1, Profile.QueenCooldown);
        // The unassigned-point badge shows the one point left.
        var badge = UnityEngine.Object.FindObjectOfType<ArmyNotificationUnAssignedPoint>();
        Assert.Equal("1", Field<Text>(badge, "_text").text);
    }

    [Fact]
    public void ArmyRaisesOnlyWithinThePointsAndBelowThePieceMaximumAndAlwaysLowers()
    {
        Launch(xp: 1300);
        Flow.GoToSubMenu(SubMenu.Army);
        var army = UnityEngine.Object.FindObjectOfType<ArmyController>();
        army.CallGoToNextPosition();
        Engine.Run(1);
        army.OnSpeedValueChange(4); // the maximum is the stat count + 1
        Assert.Equal(0, Profile.QueenSpeed);
        // A speed of 3 takes three of the four points.
        army.OnSpeedValueChange(3);
        army.OnCooldownValueChange(2); // one point left
        Assert.Equal(0, Profile.QueenCooldown);
        army.OnCooldownValueChange(1);
        // Cooldown 1 uses the last point, so none are left and the no-point state shows.
        Assert.Equal(0, Profile.AvailablePoint);
        Assert.True(Field<GameObject>(army, "_noPointAvailable").activeSelf);
        Assert.False(Field<GameObject>(army, "_pointAvailable").activeSelf);

        Flow.OnBackClick();
        // With no point left, the unassigned-point badge goes away after leaving the screen.
        Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<ArmyNotificationUnAssignedPoint>() == null, 5));

        Flow.GoToSubMenu(SubMenu.Army);
        // Lowering is always allowed: speed 0 gives back three points, so 3 are available.
        army.OnSpeedValueChange(0);
        Assert.Equal(0, Profile.QueenSpeed);
        Assert.Equal(3, Profile.AvailablePoint);
    }

    [Fact]
    public void AnOwnedCrownAndSkinSetChosenInTheArmyAreSavedAndKeptOnReload()
    {
        // The player owns the commander crown and the royal skin set, so both can be equipped and
        // saved.
        Launch(0, 0, 1000, "crown_commander", "skinset_royal");
        Flow.GoToSubMenu(SubMenu.Army);
        UnityEngine.Object.FindObjectOfType<ArmyCrownSelectionView>().OnClickNext();
        FindArmy().SelectNextSkin();
        Engine.Run(1);
        Assert.Equal("crown_commander", Profile.KingEquippedCrown);

        LeaveAndWaitForTheSave();
        Start();
        Assert.Equal("crown_commander", Profile.KingEquippedCrown);
        Assert.Equal("skinset_royal", Profile.EquippedSkinSet);
    }

    [Fact]
    public void AnUnownedCrownIsOnlyPreviewedAndOfferedForSaleThenEquippedAndSavedOnceBoughtAndOneSkinSetCannotBeCycled()
    {
        Launch(pawns: 120);
        Flow.GoToSubMenu(SubMenu.Army);
        FindArmy().SelectNextSkin();
        // With no second skin set owned, cycling opens the error popup, which offers a way to the
        // shop.
        Assert.Equal("txt_noskingotoshop".Localize(), Field<Text>(ErrorPopupController.Instance, "text").text);
        Assert.True(Field<GameObject>(ErrorPopupController.Instance, "_shopButton").activeSelf);
        // Asked again while it slides out, then once it is gone, the popup opens again.
        PopupController error = ErrorPopupController.Instance.GetComponent<PopupController>();
        Engine.Run(1);
        // The popup is asked to close, and cycling again while it slides out does not stop it from
        // reopening once gone.
        error.Close();
        FindArmy().SelectNextSkin();
        Engine.Run(1);
        FindArmy().SelectNextSkin();
        Assert.True(error.IsOpen && error.gameObject.activeSelf);
        // The popup is closed at once so it does not cover the crown view.
        error.CloseImmediate();

        var crowns = UnityEngine.Object.FindObjectOfType<ArmyCrownSelectionView>();
        crowns.OnClickNext();
        Engine.Run(1);
        // The profile holds crown_wood while the unowned crown is only previewed, and the buy
        // control shows.
        Assert.Equal("crown_wood", Profile.KingEquippedCrown);
        Assert.True(Field<GameObject>(crowns, "_buyItemRoot").activeSelf);

        crowns.OnClick();
        Assert.True(QuickPurchaseController.Instance.gameObject.activeSelf);
        // The crown's price is 100 pawns, out of the 120 given at launch.
        Assert.Equal("100", Field<Text>(QuickPurchaseController.Instance, "_priceVirtual").text);

        Engine.Run(1);
        QuickPurchaseController.Instance.Confirm();
        Assert.True(Engine.RunUntil(() => !QuickPurchaseController.Instance.gameObject.activeSelf, 5));
        // Once bought, the crown is equipped.
        Assert.Equal("crown_commander", Profile.KingEquippedCrown);
        LeaveAndWaitForTheSave();
        Start();
        Assert.Equal("crown_commander", Profile.KingEquippedCrown);
        // 120 pawns less the price of 100 leaves 20 after the relaunch.
        Assert.Equal(20, Profile.PawnCount);
    }

    [Fact]
    public void TheProfileWidgetsShowLevelXpRankAndRatingAndTheTopBarThePawns()
    {
        Launch(pawns: 42, xp: 1300, rating: 1450); // level 4 of 1200-1500 XP, the third rank
        Flow.GoToSubMenu(SubMenu.PlayerProfile);
        Engine.Run(1);
        Rank bishop = Host.Assets.Ranks[2];
        Assert.Equal("Tester", Field<Text>(TopBarController.Instance, "_menuName").text);
        // The level widget shows 5 for the XP the launch comment calls level 4.
        Assert.Equal("5", Text<ShowPlayerLevel>());
        Assert.Equal(bishop.Name.Localize(), Text<ShowPlayerRankName>());
        Assert.Equal(bishop.Name.Localize() + ": 1450", Text<ShowPlayerRating>());
        Assert.Same(bishop.Icon, UnityEngine.Object.FindObjectOfType<ShowRankIcon>().GetComponent<Image>().sprite);
        Assert.Equal(bishop.Color, UnityEngine.Object.FindObjectOfType<UseRankColor>().GetComponent<Image>().color);
        // 1300 XP is 100 into the 300 between 1200 and 1500, which fills one third of the bar.
        Assert.Equal(1f / 3, Field<Image>(UnityEngine.Object.FindObjectOfType<XpToNextLevel>(), "_image").fillAmount, 3);

        // Spending 2 of the 42 pawns shows 40 on the top bar.
        CurrencyController.Instance.PlayModifyCurrency(-2);
        Assert.Equal("40", Field<Text>(TopBarController.Instance, "_pawnCount").text);

        PopupRankController ranks = Field<PopupRankController>(Field<RankBarController>(Flow.ResultView, "_rankBarController"), "_rankController");
        ranks.SetCurrentRank();
        // At the third rank the first three rank icons are unlocked and the fourth is locked.
        Assert.Equal(new[] { "Unlocked", "Unlocked", "Unlocked", "Locked" }, Field<System.Collections.Generic.List<Image>>(ranks, "_rankLockIcon").Select(i => i.sprite.name));
    }

    [Fact]
    public void TheRankBarFindsTheRankByRatingAndShowsTheTopRankFromTheOneBelow()
    {
        Launch();
        RankBarController bar = Field<RankBarController>(Flow.ResultView, "_rankBarController");
        // 1199 is still the lowest rank, and 1200 is the second.
        bar.Refresh(1199);
        Assert.Equal(Host.Assets.Ranks[0].Name.Localize(), Field<Text>(bar, "_currentRankName").text);
        bar.Refresh(1200);
        Assert.Equal(Host.Assets.Ranks[1].Name.Localize(), Field<Text>(bar, "_currentRankName").text);
        Assert.Equal("1400", Field<Text>(bar, "_nextRankRating").text);
        Assert.Equal(1f / 200, Field<Slider>(bar, "_slider").value, 4);
        // A rating of 5000 shows the third rank as current and the top rank as next, with the
        // slider full.
        bar.Refresh(5000);
        Assert.Equal(Host.Assets.Ranks[2].Name.Localize(), Field<Text>(bar, "_currentRankName").text);
        Assert.Equal(Host.Assets.Ranks[3].Name.Localize(), Field<Text>(bar, "_nextRankName").text);
        Assert.Equal(1f, Field<Slider>(bar, "_slider").value);
        // A top rank with a ceiling: a rating above it is still the top rank.
        Host.Assets.Ranks[3].MaxRank = 1999;
        bar.Refresh(2500);
        Assert.Equal(Host.Assets.Ranks[3].Name.Localize(), Field<Text>(bar, "_nextRankName").text);
    }

    [Fact]
    public void ANewPlayersProfileShowsTheLowestRankFrom0PartlyFilled()
    {
        Launch();
        Flow.GoToSubMenu(SubMenu.PlayerProfile);
        Engine.Run(1);
        RankBarController bar = Find("Canvas/PlayerProfile/RankBar").GetComponent<RankBarController>();
        Assert.Equal("0", Field<Text>(bar, "_currentRankRating").text);
        Assert.Equal("1200", Field<Text>(bar, "_nextRankRating").text);
        // A new player at rating 1000 sees the lowest rank's range from 0 to 1200, partly filled.
        Assert.Equal(1001f / 1200, Field<Slider>(bar, "_slider").value, 4);
    }

    /// <summary>Leaves the army screen and waits for SAVE_LOADOUT's answer.</summary>
    private static void LeaveAndWaitForTheSave()
    {
        bool answered = false;
        // The listener is added before the back click, so the save's answer cannot arrive before
        // it is watched.
        UserDataManager.Instance.OnUserDataRefreshed.AddListener(() => answered = true);
        Flow.OnBackClick();
        Assert.True(Engine.RunUntil(() => answered, 5));
    }

    private static string Text<T>() where T : Component
    {
        // The Text is read from the same object as the first component of type T.
        return UnityEngine.Object.FindObjectOfType<T>().GetComponent<Text>().text;
    }

    private static GameObject Screen(string field)
    {
        // The screen is the object that carries the named Animation field of the menu controller.
        return Field<Animation>(Flow, field).gameObject;
    }

    private static PointerEventData Drag(float dx)
    {
        // The event carries only a horizontal delta, as the carousel's drag handlers are given it.
        return new PointerEventData(EventSystem.current) { delta = new Vector2(dx, 0) };
    }

    private static ArmyController FindArmy()
    {
        return UnityEngine.Object.FindObjectOfType<ArmyController>();
    }
}
