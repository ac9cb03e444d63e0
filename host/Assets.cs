// The game's data and prefabs, which in Unity are asset files made in the editor: piece data,
// levels, the story, crowns and skin sets, ranks, products, rewards, and the prefabs they point
// at (player, piece sets and pieces, board cell, AI, story map and nodes, list entries), each in
// its plainest working form with blank art. Prefabs loaded by name are registered in Resources.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Holds every built asset in static fields for the scene builders to wire. Each Build replaces
    /// all of them, so references kept from an earlier Build point at the old objects.
    /// </summary>
    public static class Assets
    {
        /// <summary>
        /// Maps names to assets, filled only by Data. A second asset registered under the same name
        /// replaces the first, and Build clears the whole map before refilling it.
        /// </summary>
        static readonly Dictionary<string, UnityEngine.Object> _named = new Dictionary<string, UnityEngine.Object>();

        /// <summary>
        /// Sets the order of piece types used both for the piece data list and for each colour's
        /// piece prefabs. Because Pawn comes first, Pieces[0] is always the pawn's data.
        /// </summary>
        static readonly PieceType[] Types = { PieceType.Pawn, PieceType.Tower, PieceType.Knight, PieceType.Bishop, PieceType.King, PieceType.Queen };

        public static Item DefaultCrown, Crown2, HourglassCrown, FrostCrown, HorsemanCrown, MadCrown;
        public static SkinSet DefaultSkinSet, SkinSet2;
        public static List<PieceData> Pieces;
        public static LevelData Training, Ranked, FakeRanked;
        public static StoryData Story;
        public static List<Rank> Ranks;
        public static List<Product> Products;
        public static List<StoryModeReward> Rewards;
        public static GameMode Capture, Destruction, Survive, Tutorial;
        public static TextAsset Strings;
        public static GameObject BoardCell, Ghost, GainCurrency, LoseCurrency, ShopPack, ShopCrown, ShopSkinSet, ShopVideo,
            LeaderboardEntry, LeaderboardPlayer, RewardPawns, RewardItem, ChallengeEntry, CaptureIcon, DestructionIcon, SurviveIcon;

        /// <summary>An asset by name and type (the host's typed-argument lookup).</summary>
        public static UnityEngine.Object Find(string name, Type type)
        {
            UnityEngine.Object o;
            // Returns null both when no asset has the name and when the asset found is of another
            // type. For example, asking for a Skin named "skinset_classic" gives null, since that
            // name holds a SkinSet.
            return _named.TryGetValue(name, out o) && type.IsInstanceOfType(o) ? o : null;
        }

        /// <summary>Makes every asset afresh (after Engine.Reset) and registers the Resources.</summary>
        public static void Build()
        {
            // Clearing first keeps assets left over from an earlier Build from being found
            // alongside their replacements.
            _named.Clear();
            // Reads the strings table from Strings.tsv beside the running program. If the file is
            // missing, ReadAllText throws and Build stops before any other asset exists.
            Strings = new TextAsset(System.IO.File.ReadAllText(System.IO.Path.Combine(AppContext.BaseDirectory, "Strings.tsv")));

            // Skins, skin sets and crowns. A skin set's asset name is its Id: the game looks the
            // equipped set up by asset name (GameDataManager.GetCurrentSkinSet).
            Skin white = Skin("skin_classic_home", "Classic", new Color(1f, 1f, 1f)), black = Skin("skin_classic_away", "Classic", new Color(0.2f, 0.2f, 0.2f));
            // The classic set costs 0 and is the default set. Its away skin is also every level's
            // AI skin, so it must exist before any call to Level.
            DefaultSkinSet = Data<SkinSet>("skinset_classic", "Id", "skinset_classic", "Name", "Classic", "SkinHome", white, "SkinAway", black, "Price", 0, "LongDescription", "The army everyone starts with.");
            SkinSet2 = Data<SkinSet>("skinset_royal", "Id", "skinset_royal", "Name", "Royal", "Price", 150, "LongDescription", "Gold and purple.",
                "SkinHome", Skin("skin_royal_home", "Royal", new Color(1f, 0.8f, 0.2f)), "SkinAway", Skin("skin_royal_away", "Royal", new Color(0.5f, 0.2f, 0.6f)));
            // DefaultCrown must be built before Pieces and before any Level call, since both
            // reference it.
            DefaultCrown = Data<Item>("crown_wood", "Id", "crown_wood", "Name", "Wooden crown", "KingName", "The Humble King", "ShortDescription", "No skill.",
                "LongDescription", "The crown every king starts with.", "Skill", Skill.None, "Price", 0);
            // Commander is the only crown here that sets a Value. The three crowns after it set a
            // Cooldown as well, but the two movement crowns set none.
            Crown2 = Data<Item>("crown_commander", "Id", "crown_commander", "Name", "Commander crown", "KingName", "The Commander", "ShortDescription", "Give orders while cooling down.",
                "LongDescription", "A piece that is cooling down takes one order, played when it is ready.", "Skill", Skill.Commander, "Value", 1f, "Cooldown", 20f,
                "TargetSelection", TargetSelection.EachPiece, "TargetFaction", TargetFaction.Ally, "Price", 100);
            // Crowns with a skill button (tap it, then a piece) and crowns that change how the king moves.
            HourglassCrown = Data<Item>("crown_hourglass", "Id", "crown_hourglass", "Name", "Hourglass crown", "KingName", "The Timekeeper", "ShortDescription", "Ready one piece at once.",
                "LongDescription", "Tap the crown, then one of your pieces: its cooldown is over.", "Skill", Skill.CancelCooldown, "Cooldown", 15f,
                "TargetSelection", TargetSelection.OnePiece, "TargetFaction", TargetFaction.Ally, "Price", 150);
            // Ennemy is the enum member's own spelling. This is the only crown aimed at the
            // opponent's pieces.
            FrostCrown = Data<Item>("crown_frost", "Id", "crown_frost", "Name", "Frost crown", "KingName", "The Frozen King", "ShortDescription", "Freeze one enemy piece.",
                "LongDescription", "Tap the crown, then an enemy piece: it rests for its whole cooldown.", "Skill", Skill.ForceCooldown, "Cooldown", 20f,
                "TargetSelection", TargetSelection.OnePiece, "TargetFaction", TargetFaction.Ennemy, "Price", 200);
            HorsemanCrown = Data<Item>("crown_horseman", "Id", "crown_horseman", "Name", "Horseman crown", "KingName", "The Horseman", "ShortDescription", "The king jumps like a knight.",
                "LongDescription", "Your king moves as a knight does.", "Skill", Skill.Horseman, "TargetSelection", TargetSelection.EachPiece, "TargetFaction", TargetFaction.Ally, "Price", 250);
            MadCrown = Data<Item>("crown_mad", "Id", "crown_mad", "Name", "Mad crown", "KingName", "The Mad King", "ShortDescription", "The king never moves the same way.",
                "LongDescription", "Your king moves as a piece drawn at random, drawn again after each move.", "Skill", Skill.Mad, "TargetSelection", TargetSelection.EachPiece,
                "TargetFaction", TargetFaction.Ally, "Price", 250);

            // Every type gets base speed 300 and base cooldown 4, plus three stat levels of 30
            // speed or 0.4 cooldown each. Asset names are "piece_" plus the enum name, e.g.
            // "piece_Knight". Only the King's data lists the six crowns; every other type gets an
            // empty array.
            Pieces = Types.Select(t => Data<PieceData>("piece_" + t, "Type", t, "_baseSpeed", 300f, "_baseCooldown", 4f,
                "_speed", Stats(StatType.SpeedIncrease, 30f), "_cooldown", Stats(StatType.CooldownDecrease, 0.4f),
                "_availableItems", t == PieceType.King ? new[] { DefaultCrown, Crown2, HourglassCrown, FrostCrown, HorsemanCrown, MadCrown } : new Item[0])).ToList();

            // The modes are made with new rather than through Data, so they are never registered
            // and Find cannot return them.
            Capture = new GameMode { Name = "Capture", VictoryText = "Victory", DefeatText = "Defeat" };
            Destruction = new GameMode { Name = "Destruction", VictoryText = "Victory", DefeatText = "Defeat" };
            Survive = new GameMode { Name = "Survival", VictoryText = "Victory", DefeatText = "Defeat" };
            Tutorial = new GameMode { Name = "Tutorial", VictoryText = "Victory", DefeatText = "Defeat" };

            // Prefabs the game loads by name: the player, a piece set per colour and its pieces.
            Resources.Register("Prefab_Player", Photon<Player>(Wire.Prefab("Prefab_Player")).gameObject);
            // White is built first, then Black. Each set names its six piece prefabs as strings
            // such as "Black_Knight", and these must match the names registered in the inner loop.
            foreach (bool isWhite in new[] { true, false })
            {
                string side = isWhite ? "White" : "Black";
                GameObject set = Wire.Prefab(side + "_Set");
                // The selection colour is a blue for White and a red for Black.
                Photon<PieceSet>(set, "IsWhite", isWhite, "_cellSelectionColor", isWhite ? new Color(0.3f, 0.6f, 1f) : new Color(1f, 0.3f, 0.3f),
                    "_pawnPrefab", side + "_Pawn", "_towerPrefab", side + "_Tower", "_knightPrefab", side + "_Knight",
                    "_bishopPrefab", side + "_Bishop", "_kingPrefab", side + "_King", "_queenPrefab", side + "_Queen");
                Resources.Register(side + "_Set", set);
                foreach (PieceType t in Types)
                {
                    // Registers each piece under the same name its set refers to, e.g.
                    // "White_Queen".
                    Resources.Register(side + "_" + t, Piece(side + "_" + t, t));
                }
            }

            // Image is added before BoardCell so that GetComponent can fill the cell's _image. The
            // unselected colour has alpha 0, so an unselected cell shows nothing.
            BoardCell = Wire.Prefab("BoardCell");
            Wire.Add<Image>(BoardCell);
            Wire.Add<BoardCell>(BoardCell, "_image", BoardCell.GetComponent<Image>(), "_unselectedColor", new Color(1f, 1f, 1f, 0f));
            Ghost = Wire.Prefab("Ghost");
            Wire.Add<GhostDrag>(Ghost);
            GameObject ai = Wire.Prefab("AI");
            // This single AI prefab, with decision ticks between 0.5 and 1.5, is shared by
            // training, practice ranked and every story level.
            Wire.Add<AIBehaviour>(ai, "_decisionTickMin", 0.5f, "_decisionTickMax", 1.5f, "_probabilityOfChoosingBest", 90);

            // Levels: training against the AI, ranked, practice ranked against a bot, the story.
            Training = Level("Training", ai, "Bob the bot");
            // Ranked gets no AI prefab and an empty opponent name.
            Ranked = Level("Ranked", null, "");
            FakeRanked = Level("RankedPractice", ai, "Rook the bot");
            // Only the practice level sets a back-end id for its bot.
            FakeRanked.AIBackEndId = "bot_rook";
            // The chapter's levels come from StoryAssets with the shared AI. They must exist
            // before StoryMap is built, because the map's node count is read from them.
            ChapterData chapter = Data<ChapterData>("Chapter1", "Name", "The Border", "NodePrefab", Node("StoryNode"), "BossNodePrefab", Node("StoryBossNode"),
                "Levels", StoryAssets.Levels(ai));
            // The map always has exactly one node slot per chapter level. The chapter count of 1
            // matches the one-element Chapters array.
            Story = Data<StoryData>("Story", "Name", "The Kingdom", "MenuPrefab", StoryMap(chapter.Levels.Count, 1), "Chapters", new[] { chapter });
            // The single story reward grants the Commander crown, by its Id, for the level at
            // index 3.
            Rewards = Wire.List(new StoryModeReward { LevelIndex = 3, Item = Crown2.Id });

            // Each MaxRank is the highest rating that rank covers: up to 1199 is Pawn, 1200–1399
            // Knight, 1400–1699 Bishop, and anything above is King, with int.MaxValue as the open
            // upper bound. The colour moves from (0.3, 0.5, 0.8) at i=0 to (0.9, 0.5, 0.2) at i=3.
            // Every rank uses the practice level as its fake opponent.
            Ranks = new[] { Tuple.Create(1199, "Pawn"), Tuple.Create(1399, "Knight"), Tuple.Create(1699, "Bishop"), Tuple.Create(int.MaxValue, "King") }
                .Select((r, i) => new Rank { MaxRank = r.Item1, Name = r.Item2, Icon = new Sprite { name = "Rank_" + r.Item2 }, Color = new Color(0.3f + 0.2f * i, 0.5f, 0.8f - 0.2f * i), FakeOpponent = FakeRanked,
                    LeaderboardPrefab = Entry<LeaderboardRank>("Rank_" + r.Item2) }).ToList();
            // Each product's Id is also its asset name, and Amount is the number of pawns in the
            // pack.
            Products = new[] { Tuple.Create("pawns_small", 100), Tuple.Create("pawns_big", 500) }
                .Select(p => Data<Product>(p.Item1, "Id", p.Item1, "Amount", p.Item2, "Name", p.Item2 + " pawns", "Description", "A bag of " + p.Item2 + " pawns.")).ToList();
            // The billing plugin's settings list the same packs as store products.
            VoxelBusters.NativePlugins.NPSettings.Billing.Products = Products.Select(p => new VoxelBusters.NativePlugins.BillingProduct
                { ProductIdentifier = p.Id, Price = p.Amount / 100f, LocalizedPrice = "$" + (p.Amount / 100f).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture), CurrencyCode = "USD" }).ToArray();

            // Prefabs of menu entries and floating texts.
            GainCurrency = Floating("GainCurrency");
            LoseCurrency = Floating("LoseCurrency");
            ShopPack = Entry<ShopItemView>("ShopPack");
            ShopCrown = Entry<ShopItemCrownView>("ShopCrown");
            ShopSkinSet = Entry<ShopSkinSetView>("ShopSkinSet");
            ShopVideo = Entry<ShopVideoIAP>("ShopVideo");
            LeaderboardEntry = Entry<LeaderboardEntry>("LeaderboardEntry");
            LeaderboardPlayer = Entry<LeaderboardEntry>("LeaderboardEntryPlayer");
            RewardPawns = Entry<RewardItemView>("RewardPawns");
            RewardItem = Entry<RewardItemView>("RewardItem");
            ChallengeEntry = Entry<FriendChallengeEntry>("ChallengeEntry");
            // The round icons get an Animator as well, added before the view component.
            CaptureIcon = Entry<InGameRoundCounterIcon>("CaptureRoundIcon", typeof(Animator));
            DestructionIcon = Entry<InGameRoundCounterIcon>("DestructionRoundIcon", typeof(Animator));
            SurviveIcon = Entry<InGameRoundCounterIcon>("SurviveRoundIcon", typeof(Animator));
            // GameAssets.Build runs only after every field of this class has been set.
            GameAssets.Build();
        }

        /// <summary>A ScriptableObject asset with its fields set, findable by name.</summary>
        internal static T Data<T>(string name, params object[] fieldsAndValues) where T : ScriptableObject
        {
            // Creates the instance, names it, sets the alternating field/value pairs, then
            // registers it under that name. The registration overwrites any earlier asset with the
            // same name.
            T data = ScriptableObject.CreateInstance<T>();
            data.name = name;
            Wire.Set(data, fieldsAndValues);
            _named[name] = data;
            return data;
        }

        static Skin Skin(string id, string name, Color color)
        {
            // A skin uses one colour for both its main and army colour.
            return Data<Skin>(id, "Id", id, "Name", name, "MainColor", color, "ArmyColor", color);
        }

        static Stat[] Stats(StatType type, float value)
        {
            // Produces three stats unlocked at levels 1, 2 and 3, all with the same type and
            // value. For example, Stats(SpeedIncrease, 30) gives three entries of 30.
            return Enumerable.Range(1, 3).Select(level => new Stat { UnlockLevel = level, Type = type, Value = value }).ToArray();
        }

        /// <summary>A level with the usual chess setup, White on rows 0-1 and Black on rows 6-7.</summary>
        internal static LevelData Level(string name, GameObject ai, string opponent)
        {
            // The back row from x=0 to x=7 for both colours, with the queen on column 3 and the
            // king on column 4.
            PieceType[] back = { PieceType.Tower, PieceType.Knight, PieceType.Bishop, PieceType.Queen, PieceType.King, PieceType.Bishop, PieceType.Knight, PieceType.Tower };
            var pieces = new List<PieceParameterData>();
            // For each column, adds White's back piece at row 0 and pawn at row 1, then Black's at
            // rows 7 and 6. That makes 32 entries, ordered column by column.
            for (int x = 0; x < 8; x++)
            {
                foreach (bool isWhite in new[] { true, false })
                {
                    pieces.Add(new PieceParameterData { X = x, Y = isWhite ? 0 : 7, Type = back[x], IsWhite = isWhite });
                    pieces.Add(new PieceParameterData { X = x, Y = isWhite ? 1 : 6, Type = PieceType.Pawn, IsWhite = isWhite });
                }
            }
            // Every level built here aims to take the king, needs 2 wins to finish, and gives the
            // AI the wooden crown with the classic away skin.
            return Data<LevelData>(name, "Name", name, "OpponentName", opponent, "AIPrefab", ai, "objective", GameObjective.TakeKing, "Parameters", pieces,
                "AICrown", DefaultCrown, "AISkin", DefaultSkinSet.SkinAway, "WinCountToFinish", 2);
        }

        /// <summary>A networked prefab component: Photon finds its PhotonView.</summary>
        static T Photon<T>(GameObject prefab, params object[] fieldsAndValues) where T : Component
        {
            // The PhotonView is added before the networked component, so that component's object
            // already carries it.
            Wire.Add<PhotonView>(prefab);
            return Wire.Add<T>(prefab, fieldsAndValues);
        }

        /// <summary>
        /// A piece: its icon, the cooldown timer inside its own root, sounds, and the animator whose
        /// "Fall" state (a pit trap's trigger) ends by destroying the piece.
        /// </summary>
        static GameObject Piece(string name, PieceType type)
        {
            GameObject piece = Wire.Prefab(name);
            // The timer image sits under a "TimerRoot" child inside the piece's own hierarchy.
            Image timer = Wire.Child<Image>(Wire.Go("TimerRoot", piece), "Timer");
            Animator animator = Wire.Add<Animator>(piece);
            // The "Fall" state lasts 1 second, and its DestroyPieceAfterAnim behaviour runs on
            // that state.
            animator.states.Add(new Animator.State { trigger = "Fall", length = 1f, behaviours = { ScriptableObject.CreateInstance<DestroyPieceAfterAnim>() } });
            Photon<PieceBase>(piece, "_type", type, "_timer", timer, "_animator", animator, "_sounds", Wire.Add<PieceSounds>(piece),
                "_onDeathParticle", Wire.Prefab(name + "_Death"), "_onBeingTargeted", Wire.Child<Image>(piece, "OnBeingTargeted").gameObject, "_startegicValue", type == PieceType.King ? 100f : type == PieceType.Queen ? 9f : type == PieceType.Pawn ? 1f : 3f);
            return piece;
        }

        static GameObject Node(string name)
        {
            GameObject node = Wire.Prefab(name);
            Wire.Add<StoryMapNodeView>(node);
            return node;
        }

        /// <summary>The story map: a node slot per level and a view per chapter.</summary>
        static GameObject StoryMap(int nodes, int chapters)
        {
            GameObject map = Wire.Prefab("StoryMap");
            // Node slots are children named Node0 to Node(n-1), and chapter views are children
            // named Chapter0 onward.
            Wire.Add<StoryMapView>(map,
                "_nodes", Enumerable.Range(0, nodes).Select(i => Wire.Go("Node" + i, map).transform).ToArray(),
                "_chapterSubViews", Enumerable.Range(0, chapters).Select(i => (RectTransform)Wire.Go("Chapter" + i, map).transform).ToArray());
            return map;
        }

        /// <summary>A list entry prefab holding one view component and its children.</summary>
        static GameObject Entry<T>(string name, params Type[] with) where T : Component
        {
            GameObject entry = Wire.Prefab(name);
            // Any extra component types are added first, in the order given, before the view
            // component T.
            foreach (Type type in with)
            {
                Wire.AddComponent(entry, type);
            }
            Wire.Add<T>(entry);
            return entry;
        }

        /// <summary>A floating "+N"/"-N" text that plays its animation once.</summary>
        static GameObject Floating(string name)
        {
            GameObject go = Wire.Prefab(name);
            // The floating text's animation clip has the prefab's own name, and it gets a Text
            // child named "Text".
            Wire.Anim(go, name);
            Wire.Child<Text>(go, "Text");
            return go;
        }
    }
}
