// The game's scenes, which in Unity are scene files made in the editor: each builder makes the
// scene's GameObjects from the game's own components, wired as their code expects. Unity then
// wakes them (SceneManager runs a builder when the scene is loaded).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using GameSparks.Platforms;

namespace Host
{
    /// <summary>
    /// Builds each scene's objects when SceneManager loads it. Every builder reads fields of
    /// Assets, so Register must run before any scene is loaded.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// The first scene to load; it must be one of the names registered below.
        /// </summary>
        public const string Launch = "scn_menu";

        /// <summary>Makes the assets and registers a builder per scene.</summary>
        public static void Register()
        {
            // The assets are built before any builder is registered, so each builder sees fully
            // built assets.
            Assets.Build();
            Backend.RegisterPrices();
            SceneManager.RegisterSceneBuilder("scn_menu", BuildMenu);
            SceneManager.RegisterSceneBuilder("scn_game", BuildGame);
            SceneManager.RegisterSceneBuilder("scn_matchmaking", BuildMatchmaking);
            SceneManager.RegisterSceneBuilder("EventExample", BuildEventExample);
        }

        /// <summary>The analytics SDK's demo scene: EventExample and its title.</summary>
        static void BuildEventExample()
        {
            GameObject canvas = Wire.Go("Canvas");
            Text title = Wire.Child<Text>(canvas, "Title");
            // The demo title is shown in red.
            title.text = "DRAVETIA events";
            title.color = new Color(1f, 0f, 0f);
            Wire.Add<EventExample>(Wire.Go("EventExample", canvas), "title", title);
        }

        /// <summary>Camera, canvas, event system and the blur overlay every scene has.</summary>
        static GameObject Frame(out BlurController blurController)
        {
            GameObject camera = Wire.Go("Main Camera");
            // Both cameras are tagged so that code can find them by tag.
            camera.tag = "MainCamera";
            Wire.Add<Camera>(camera);
            GameObject uiCamera = Wire.Go("UICamera");
            uiCamera.tag = "UICamera";
            Camera cam = Wire.Add<Camera>(uiCamera);
            Wire.Add<EventSystem>(Wire.Go("EventSystem"));
            GameObject canvas = Wire.Go("Canvas");
            canvas.tag = "MainCanvas";
            // The canvas uses the UI camera, not the main camera, as its world camera.
            Wire.Add<Canvas>(canvas).worldCamera = cam;
            GameObject blur = Wire.Go("Blur", canvas);
            // The blur root is tagged "blurRoot", and its controller is handed back through the
            // out parameter for popups to share.
            blur.tag = "blurRoot";
            blurController = Wire.Add<BlurController>(blur);
            // The music sources loop a blank clip with a track's length, standing in for the missing music.
            Wire.Child<AudioManager>(canvas, "Audio", "_sources", new[] { Wire.Child<AudioSource>(canvas, "Sfx1"), Wire.Child<AudioSource>(canvas, "Sfx2") },
                "_mainMusicSource", Wire.Child<AudioSource>(canvas, "MainMusic", "m_Clip", new AudioClip { name = "MainMusic", length = 180f }, "m_Loop", true),
                "_secondaryMusicSource", Wire.Child<AudioSource>(canvas, "SecondaryMusic", "m_Clip", new AudioClip { name = "SecondaryMusic", length = 180f }, "m_Loop", true));
            // Returns the canvas, under which each scene builds the rest of its interface.
            return canvas;
        }

        static PopupController Popup(GameObject parent, string name)
        {
            GameObject go = Wire.Go(name, parent);
            // Each popup's clips are named after it, e.g. "ErrorPopupIn" and "ErrorPopupOut".
            return Wire.Add<PopupController>(go, "animation", Wire.Anim(go), "animIn", name + "In", "animOut", name + "Out");
        }

        /// <summary>A menu screen: its object, with the Animation whose In/Out clips MenuFlowController plays.</summary>
        static Animation Screen(GameObject parent, string name)
        {
            return Wire.Anim(Wire.Go(name, parent));
        }

        static UnityEvent Click(UnityAction action)
        {
            // Wraps a single action in a UnityEvent for the fields that expect events.
            var e = new UnityEvent();
            e.AddListener(action);
            return e;
        }

        /// <summary>A static label showing a strings key, which its LocalizeText turns into the chosen language's text.</summary>
        static void Label(GameObject parent, string name, string key)
        {
            Text text = Wire.Child<Text>(parent, name);
            // The text holds a key such as "txt_adventure_caps" until LocalizeText replaces it.
            text.text = key;
            Wire.Add<LocalizeText>(text.gameObject);
        }

        /// <summary>A button with a sound: its PlaySfx plays the clip on each click, after the button's action.</summary>
        static void ClickSound(GameObject button, string clip)
        {
            PlaySfx sfx = Wire.Add<PlaySfx>(button, "_sfx", new[] { new AudioClip { name = clip, length = 0.3f } });
            // The object must already have a Button when this is called, or GetComponent returns
            // null and AddListener throws. Both callers add or obtain the Button first.
            button.GetComponent<Button>().onClick.AddListener(() => sfx.PlayButtonSfx(0));
        }

        static void BuildMenu()
        {
            // The managers: one GameObject that UserDataManager keeps across scene loads.
            GameObject managers = Wire.Go("Managers");
            Wire.Add<UserDataManager>(managers);
            // GameDataManager receives every asset list. A blank 300×300 texture serves as the
            // default profile picture.
            Wire.Add<GameDataManager>(managers, "_defaultCrown", Assets.DefaultCrown, "_piecesData", Assets.Pieces, "_ranks", Assets.Ranks,
                "_products", Assets.Products, "_rankedLevels", new[] { Assets.Ranked }, "_fakeRankedLevels", new[] { Assets.FakeRanked },
                "_skinSets", new[] { Assets.DefaultSkinSet, Assets.SkinSet2 }, "_defaultSkinSet", Assets.DefaultSkinSet,
                "_captureMode", Assets.Capture, "_destructionMode", Assets.Destruction, "_surviveMode", Assets.Survive, "_tutorialMode", Assets.Tutorial,
                "_rewards", Assets.Rewards, "_defaultProfilePicture", new Texture2D(300, 300));
            Wire.Add<StringDatabase>(managers, "_stringsFile", Assets.Strings);
            // The login manager is kept so the login screen's controller can be given to it once
            // that screen exists.
            LoginManager login = Wire.Add<LoginManager>(managers);
            Wire.Add<GameParameter>(managers);
            Wire.Add<ChezzPhotonManager>(managers);
            Wire.Add<ResultHolder>(managers);
            Wire.Add<Matchmaker>(managers);
            Wire.Add<AchievementsManager>(managers);
            Wire.Add<AppODealManager>(managers);
            Wire.Add<EveryplayManager>(managers);
            Wire.Add<NotificationsManager>(managers);
            Wire.Add<GameSparksUnity>(managers);
            Wire.Add<FriendChallengeManager>(managers);
            Wire.Add<FriendListController>(managers);

            BlurController blur;
            GameObject canvas = Frame(out blur);

            // Popups.
            PopupController errorPopup = Popup(canvas, "ErrorPopup");
            ErrorPopupController error = Wire.Add<ErrorPopupController>(errorPopup.gameObject, "_popupController", errorPopup);
            PopupController help = Popup(canvas, "HelpPopup");
            // The help popup plays the how-to-play intros from GameAssets and shares the frame's
            // blur.
            Wire.Add<AllTutorialController>(help.gameObject, "_popupController", help, "_blur", blur, "_intros", GameAssets.HowToPlay);
            PopupController leaderboard = Popup(canvas, "LeaderboardPopup");
            // The leaderboard uses the first rank's (Pawn's) prefab for rank rows and shows 50
            // entries.
            Wire.Add<LeaderboardController>(leaderboard.gameObject, "_leaderboardEntryPrefab", Assets.LeaderboardEntry,
                "_leaderboardEntryPrefabPlayer", Assets.LeaderboardPlayer, "_leaderboardRank", Assets.Ranks[0].LeaderboardPrefab, "nbEntry", 50);
            PopupController rankPopup = Popup(canvas, "RankPopup");
            // Builds one lock image per rank, at Rank_<Name>/Slot/Lock. The array follows the
            // order of Ranks, so index i belongs to rank i.
            Image[] lockIcons = Assets.Ranks.Select(r => Wire.Child<Image>(Wire.Go("Slot", Wire.Go("Rank_" + r.Name, rankPopup.gameObject)), "Lock")).ToArray();
            PopupRankController ranks = Wire.Add<PopupRankController>(rankPopup.gameObject, "_rankLockIcon", lockIcons,
                "_lockIcon", new Sprite { name = "Locked" }, "_unlockIcon", new Sprite { name = "Unlocked" });
            PopupController waitingFriend = Popup(canvas, "WaitingFriendPopup");
            GameObject invite = Wire.Go("InviteCreatorPopup", canvas);
            Wire.Add<InviteCreatorController>(invite);
            // The invite popup starts hidden.
            invite.SetActive(false);
            GameObject purchase = Wire.Go("QuickPurchase", canvas);
            Wire.Add<QuickPurchaseController>(purchase, "_animation", Wire.Anim(purchase), "blur", blur);
            PopupController declined = Popup(canvas, "ChallengeDeclinedPopup");
            // The declined popup's view is passed to the friend challenge controller built next.
            ChallengeDeclinedPopup declinedView = Wire.Add<ChallengeDeclinedPopup>(declined.gameObject, "_popupController", declined);
            GameObject challenges = Wire.Go("FriendChallenges", canvas);
            Wire.Add<FriendChallengeController>(challenges, "_animation", Wire.Anim(challenges), "_challengeDeclinedPopup", declinedView,
                "_prefabChallengeEntry", Assets.ChallengeEntry, "blur", blur);
            Wire.Add<CurrencyController>(Wire.Go("Currency", canvas), "_gainCurrencyPrefab", Assets.GainCurrency, "_loseCurrencyPrefab", Assets.LoseCurrency);

            // The top bar with its side menu.
            GameObject top = Wire.Go("TopBar", canvas);
            TopBarController topBar = Wire.Add<TopBarController>(top, "_unselected", new Color(1f, 1f, 1f), "_selected", new Color(1f, 0.8f, 0.2f), "timeToMoveMenu", 0.3f);
            // Collects the six per-menu images already on the top bar into _allMenus, in the order
            // main, adventure, army, shop, leaderboard, settings.
            Wire.Set(topBar, "_allMenus", new[] { "_mainMenu", "_adventure", "_army", "_shop", "_leaderboard", "_settings" }.Select(f => (Image)Wire.Get(topBar, f)).ToArray());
            Wire.Add<ShowPlayerName>(Wire.Child<Text>(top, "PlayerName").gameObject);

            // The screens MenuFlowController switches between.
            Animation loginScreen = Screen(canvas, "Login");
            Wire.Add<LoginMenuController>(loginScreen.gameObject);
            // Gives the login manager the controller just added to the login screen.
            Wire.Set(login, "_controller", loginScreen.GetComponent<LoginMenuController>());

            Animation mainScreen = Screen(canvas, "MainMenu");
            // A one-element array lets the click lambdas reach the MenuFlowController, which is
            // only created at the end of BuildMenu. A click before that point would find null.
            var menuFlow = new MenuFlowController[1];
            string[] items = { "Adventure", "Ranked", "Training", "Army" };
            // The actions line up with items by index: Adventure opens story mode, Ranked starts a
            // quick match, and Training and Army open their own sub-menus.
            UnityAction[] actions = { () => menuFlow[0].GoToSubMenu(SubMenu.StoryMode), () => menuFlow[0].OnClickQuickMatch(),
                () => menuFlow[0].GoToSubMenu(SubMenu.Training), () => menuFlow[0].GoToSubMenu(SubMenu.Army) };
            GameObject carousel = Wire.Go("Carousel", mainScreen.gameObject);
            // Each carousel item gets an idle clip named after it, e.g. "AdventureIdle".
            Animation[] anims = items.Select(i => Wire.Anim(Wire.Go(i, carousel), i + "Idle")).ToArray();
            string[] labels = { "txt_adventure_caps", "txt_ranked_caps", "txt_training_caps", "txt_armyupgrades_caps" };
            for (int i = 0; i < items.Length; i++)
            {
                Label(anims[i].gameObject, "Label", labels[i]);
            }
            // When offline, the selector shows the offline banner and hides the ranked-online
            // object.
            Wire.Add<MainMenuSelector>(mainScreen.gameObject, "_anims", anims, "_items", anims.Select(a => a.gameObject).ToArray(), "_root", carousel.transform,
                "_onItemClick", actions.Select(Click).ToArray(),
                "_activateOnOffline", new[] { Wire.Go("OfflineBanner", mainScreen.gameObject) }, "_deactivateOnOffline", new[] { Wire.Go("RankedOnline", mainScreen.gameObject) });
            Wire.Add<ArmyNotificationUnAssignedPoint>(Wire.Go("UnassignedPoints", mainScreen.gameObject));

            Animation armyScreen = Screen(canvas, "Army");
            GameObject crowns = Wire.Go("CrownSelection", armyScreen.gameObject);
            // The army views run from King down to Pawn, each a child named after its type, e.g.
            // "ArmyQueen".
            Wire.Add<ArmyController>(armyScreen.gameObject,
                "_armyViews", new[] { PieceType.King, PieceType.Queen, PieceType.Bishop, PieceType.Knight, PieceType.Tower, PieceType.Pawn }
                    .Select(t => Wire.Child<ArmyPieceView>(armyScreen.gameObject, "Army" + t, "_type", t, "Name", t.ToString())).ToArray(),
                "_crownView", Wire.Add<ArmyCrownSelectionView>(crowns, "_animation", Wire.Anim(crowns)), "_noPointAnimator", Wire.Child<Animator>(armyScreen.gameObject, "NoPoint"));
            // The stat sliders: whole steps from 0 to a piece's stat count, reported to the army.
            ArmyController army = armyScreen.GetComponent<ArmyController>();
            // Reads the two sliders back from the army controller and routes their changes to it.
            var statSliders = new[] { (Slider)Wire.Get(army, "_speedSlider"), (Slider)Wire.Get(army, "_cooldownSlider") };
            statSliders[0].onValueChanged.AddListener(army.OnSpeedValueChange);
            statSliders[1].onValueChanged.AddListener(army.OnCooldownValueChange);
            foreach (Slider slider in statSliders)
            {
                // Both sliders use the speed count of Pieces[0], the pawn's data. Every piece was
                // given three speed and three cooldown stats, so one count suits both sliders.
                slider.maxValue = Assets.Pieces[0].GetSpeedCount();
            }
            GameObject armyTuto = Wire.Go("ArmyTutorial", canvas);
            ArmyTutoController armyTutoController = Wire.Add<ArmyTutoController>(armyTuto, "_intros", GameAssets.ArmyIntros);

            Animation resultScreen = Screen(canvas, "WinResult");
            // The result screen's rank bar reads ranks through the rank popup's controller.
            RankBarController rankBar = Wire.Child<RankBarController>(resultScreen.gameObject, "RankBar", "_rankController", ranks);
            ResultScreenView result = Wire.Add<ResultScreenView>(resultScreen.gameObject, "_rankBarController", rankBar,
                "_rewardPrefab", Assets.RewardPawns, "_rewardPrefabItem", Assets.RewardItem);

            Animation shopScreen = Screen(canvas, "Shop");
            // Both shop tabs get their own Animation, and the selected tab is tinted the same gold
            // as the top bar.
            Wire.Add<ShopController>(shopScreen.gameObject, "_packPrefab", Assets.ShopPack, "_itemPrefab", Assets.ShopCrown, "_skinSetPrefab", Assets.ShopSkinSet,
                "_videoIap", Assets.ShopVideo, "_iapTab", Wire.Anim(Wire.Go("IapTab", shopScreen.gameObject)).gameObject,
                "_itemTab", Wire.Anim(Wire.Go("ItemTab", shopScreen.gameObject)).gameObject, "_selectedTab", new Color(1f, 0.8f, 0.2f), "_unselectedTab", new Color(1f, 1f, 1f));

            ShopController shop = shopScreen.GetComponent<ShopController>();
            foreach (string tab in new[] { "_iapButton", "_itemButton" })
            {
                // Each tab button gets a new Image as its target graphic.
                Button button = (Button)Wire.Get(shop, tab);
                button.targetGraphic = button.gameObject.AddComponent<Image>();
            }

            // The challenge screen has an Animation and no controller of its own.
            Animation challengeScreen = Screen(canvas, "Challenge");

            Animation profileScreen = Screen(canvas, "PlayerProfile");
            Wire.Add<RatingHistoryController>(profileScreen.gameObject);
            // The profile's rank bar also uses the rank popup's controller.
            Wire.Child<RankBarController>(profileScreen.gameObject, "RankBar", "_rankController", ranks);
            Wire.Add<ShowPlayerName>(Wire.Child<Text>(profileScreen.gameObject, "Name").gameObject);
            Wire.Add<ShowPlayerLevel>(Wire.Child<Text>(profileScreen.gameObject, "Level").gameObject);
            Wire.Add<ShowPlayerRankName>(Wire.Child<Text>(profileScreen.gameObject, "RankName").gameObject);
            Wire.Add<ShowPlayerRating>(Wire.Child<Text>(profileScreen.gameObject, "Rating").gameObject);
            Wire.Add<ShowRankIcon>(Wire.Child<Image>(profileScreen.gameObject, "RankIcon").gameObject);
            Wire.Add<UseRankColor>(Wire.Child<Image>(profileScreen.gameObject, "RankFrame").gameObject);
            Wire.Child<XpToNextLevel>(profileScreen.gameObject, "Xp");
            Wire.Add<FacebookPic>(Wire.Child<RawImage>(profileScreen.gameObject, "Picture").gameObject);

            Animation settingsScreen = Screen(canvas, "Settings");
            // The language list folds under its header: closed one row high, open a row per language.
            GameObject languages = Wire.Go("Languages", settingsScreen.gameObject);
            GameObject header = Wire.Go("Header", languages), opened = Wire.Go("Opened", header);
            // "Opened" starts hidden so the list starts closed, matching its 80-unit height.
            opened.SetActive(false);
            LayoutElement languagesLayout = Wire.Add<LayoutElement>(languages);
            languagesLayout.preferredHeight = 80f;
            // Clicking the header calls Toggle, which resizes the list at a speed of 1000.
            Wire.Add<Button>(header).onClick.AddListener(Wire.Add<ToggleCategory>(languages, "_layout", languagesLayout, "_elementSize", 80f,
                "_isOpenRoot", opened, "_isCloseRoot", Wire.Go("Closed", header), "_speed", 1000f).Toggle);
            // Creates one image per Language value, as children named Language_<value>, in the
            // enum's order.
            SettingsController settings = Wire.Add<SettingsController>(settingsScreen.gameObject,
                "_languageImages", System.Enum.GetValues(typeof(Language)).Cast<Language>().Select(l => Wire.Child<Image>(languages, "Language_" + l)).ToArray());
            ((Toggle)Wire.Get(settings, "_musicToggle")).onValueChanged.AddListener(settings.ToggleMusic);
            ((Toggle)Wire.Get(settings, "_sfxToggle")).onValueChanged.AddListener(settings.ToggleSFX);
            ((Toggle)Wire.Get(settings, "_perfToggle")).onValueChanged.AddListener(settings.ToggleOptmizedPerfomance);
            Wire.Add<Logout>(((Button)Wire.Get(settings, "_logout")).gameObject);
            // The support mail adds the version and user id to the message.
            Wire.Child<MailTo>(settingsScreen.gameObject, "ContactSupport", "_to", "support@example.com", "_subject", "Support", "_addVersion", true, "_addUserId", true);
            Wire.Child<OpenNativeAchievement>(settingsScreen.gameObject, "Achievements");
            Wire.Child<OpenURL>(settingsScreen.gameObject, "Website", "url", "https://example.com/");

            // The training screen is the "Difficulty" screen and has only its Animation.
            Animation trainingScreen = Screen(canvas, "Difficulty");

            Animation storyScreen = Screen(canvas, "StoryMode");
            Wire.Add<StoryModeController>(storyScreen.gameObject, "_stories", new[] { Assets.Story });

            GameObject backButton = Wire.Go("BackButton", canvas);
            Wire.Anim(backButton);
            // Both the Android back key handler and the button's clicks lead to OnBackClick
            // through the menuFlow array.
            Wire.Add<AndroidBackButton>(backButton).GetComponent<Button>().onClick.AddListener(() => menuFlow[0].OnBackClick());
            ClickSound(backButton, "Back");
            GameObject loading = Wire.Go("Loading", canvas);
            // Created last, once every screen, popup and controller it refers to exists. Storing
            // it in menuFlow[0] is what lets the earlier lambdas work.
            menuFlow[0] = Wire.Add<MenuFlowController>(Wire.Go("MenuFlow", canvas), "_resultView", result, "_backButton", backButton,
                "_loading", Wire.Add<LoadingBase>(loading), "_loginMenuAnimation", loginScreen, "_mainMenuAnimation", mainScreen, "_armyMenuAnimation", armyScreen,
                "_winMenuAnimation", resultScreen, "_shopMenuAnimation", shopScreen, "_challengeMenuAnimation", challengeScreen,
                "_playerProfileMenuAnimation", profileScreen, "_settingsAnimation", settingsScreen, "_trainingAnimation", trainingScreen,
                "_storyMenuAnimation", storyScreen, "_errorPopup", error, "_helpPopup", help, "_leaderboardPopup", leaderboard,
                "_waitingFriendPopup", waitingFriend, "_inviteCreatorPopup", invite.GetComponent<InviteCreatorController>(),
                "_topBarController", topBar, "_armyTutoController", armyTutoController);
        }

        static void BuildMatchmaking()
        {
            GameObject root = Wire.Go("Matchmaking");
            PopupController waiting = Popup(root, "WaitingForOpponent");
            Label(waiting.gameObject, "Label", "txt_waitingforopponent");
            // The matchmaking root plays clips named "MatchmakingIn" and "MatchmakingOut".
            Wire.Add<MatchmakingController>(root, "animation", Wire.Anim(root), "animIn", "MatchmakingIn", "animOut", "MatchmakingOut",
                "_waitingForOpponent", waiting, "_opponentDecline", Popup(root, "OpponentDecline"),
                "_otherGuy", Wire.Child<OtherGuyView>(root, "OtherGuy"));
        }

        static void BuildGame()
        {
            BlurController blur;
            GameObject canvas = Frame(out blur);
            GameObject loading = Wire.Go("Loading", canvas);
            LoadingBase loadingBase = Wire.Add<LoadingBase>(loading);

            GameObject boardGo = Wire.Go("Board", canvas);
            Wire.Add<PhotonView>(boardGo);
            ((RectTransform)boardGo.transform).SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 800f);
            // The board refers to the set prefabs by their registered names "White_Set" and
            // "Black_Set", which Assets.Build registers. The board is 8×8 cells and 800 units
            // wide.
            Board board = Wire.Add<Board>(boardGo, "_boardCellPrefab", Assets.BoardCell, "_whiteSetPrefab", "White_Set", "_blackSetPrefab", "Black_Set",
                "_xCellCount", 8, "_yCellCount", 8);

            GameObject countdownGo = Wire.Go("Countdown", canvas);
            // The countdown and the flow object carry their own PhotonViews, as the board does.
            Wire.Add<PhotonView>(countdownGo);
            Countdown countdown = Wire.Add<Countdown>(countdownGo);
            Wire.Child<SkillController>(canvas, "Skill");
            GameObject intercept = Wire.Prefab("Intercept");
            Wire.Anim(intercept, "Intercept");
            Wire.Child<EffectController>(canvas, "Effects", "_intercept", intercept);
            // The next-round object plays "NextRoundWin" or "NextRoundLose".
            NextRoundAnimation nextRound = Wire.Child<NextRoundAnimation>(canvas, "NextRound", "_animWinName", "NextRoundWin", "_animLoseName", "NextRoundLose");
            Wire.Anim(nextRound.gameObject);
            PopupController connectionLost = Popup(canvas, "ConnectionLostPopup");

            GameObject flow = Wire.Go("Flow", canvas);
            Wire.Add<PhotonView>(flow);
            // The counters follow the order PveLocal, PveRemote, PvpLocal, PvpRemote, matching the
            // four fields they are assigned to.
            InGameRoundCounter[] counters = new[] { "PveLocal", "PveRemote", "PvpLocal", "PvpRemote" }.Select(n => Wire.Child<InGameRoundCounter>(canvas, n)).ToArray();
            Wire.Add<InGameObjectiveController>(flow, "_loading", loadingBase, "_blur", blur, "_pveLocal", counters[0], "_pveRemote", counters[1],
                "_pvpLocal", counters[2], "_pvpRemote", counters[3], "_captureRoundIcon", Assets.CaptureIcon, "_destructionRoundIcon", Assets.DestructionIcon,
                "_surviveRoundIcon", Assets.SurviveIcon, "_gameGoalText", new[] { Wire.Child<Text>(canvas, "Goal") },
                "_pveTopBar", Wire.Child<Animator>(canvas, "PveTopBar").gameObject, "_pvpTopBar", Wire.Child<Animator>(canvas, "PvpTopBar").gameObject,
                "_outroRoot", Wire.Child<Animator>(canvas, "Outro").gameObject, "_objectivesIntro", Wire.Anim(Wire.Go("ObjectivesIntro", canvas)), "_bottomInitAnimation", Wire.Anim(Wire.Go("BottomInit", canvas)));
            // The flow controller uses the ghost prefab for dragging and moves pieces back into
            // place at speed 400. The commander colour turns gold once an order is given.
            Wire.Add<FlowController>(flow, "_ghostPrefabRed", Assets.Ghost, "_loading", loadingBase, "_countdown", countdown, "_nextRoundAnimator", nextRound,
                "_connectionLostPopup", connectionLost, "_replacementSpeed", 400f, "_boardRoot", boardGo.transform,
                "_commanderNormalColor", new Color(1f, 1f, 1f), "_commanderOrderGivenColor", new Color(1f, 0.8f, 0.2f));
            // The outro's retry: only offline play replays a match (FlowController.RetryGame).
            GameObject retry = Wire.Go("Retry", (GameObject)Wire.Get(flow.GetComponent<InGameObjectiveController>(), "_outroRoot"));
            Wire.Add<OfflineOnly>(retry);
            Wire.Add<Button>(retry).onClick.AddListener(flow.GetComponent<FlowController>().RetryGame);
            ClickSound(retry, "Retry");

            // The player cards: the frame and level take the player's rank colour, the banner and
            // name the skin's. The opponent's level, rank and picture come from the room's other
            // player, so they show only online.
            foreach (bool local in new[] { true, false })
            {
                GameObject card = Wire.Go(local ? "LocalCard" : "RemoteCard", canvas);
                Text name = Wire.Child<Text>(card, "Name"), level = Wire.Child<Text>(card, "Level");
                Wire.Add<ColorWithPlayerRank>(card, "_localPlayer", local, "_image", Wire.Child<Image>(card, "Frame"), "_text", level);
                Wire.Add<ColorWithPlayerSkin>(card, "_localPlayer", local, "_image", Wire.Child<Image>(card, "Banner"), "_text", name);
                if (local)
                {
                    Wire.Add<ShowPlayerName>(name.gameObject);
                    Wire.Add<ShowPlayerLevel>(level.gameObject);
                    // The local card only shows the player's own name and level, so the
                    // remote-only parts below are skipped.
                    continue;
                }
                Wire.Add<ShowRemotePlayerName>(name.gameObject);
                Wire.Add<ShowRemotePlayerLevel>(level.gameObject);
                // The remote level, rank and picture are each disabled when offline.
                Wire.Add<DisableOnOffline>(level.gameObject);
                Wire.Add<DisableOnOffline>(Wire.Add<ShowRemotePlayerRank>(Wire.Child<Text>(card, "Rank").gameObject).gameObject);
                Wire.Add<DisableOnOffline>(Wire.Add<RemotePlayerPic>(Wire.Child<RawImage>(card, "Picture").gameObject).gameObject);
            }
        }
    }
}
