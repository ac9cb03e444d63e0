/*
 * Holds the game's shared named values: string keys for profile, army, settings, match and scene
 * entries, plus numeric settings for entry price, rewards, timers and a drag snap radius. All
 * members are static readonly fields, so code that uses them reads the current value at run time
 * rather than having it copied in at compile time as a const would be. Nothing in this file
 * changes them.
 */
namespace Chezz
{
    public static class Constants
    {
            /// <summary>
            /// Each key is matched by its exact text, so changing a string changes which entry
            /// every reader and writer uses.
            /// </summary>
            public static readonly string kDisplayName = "DisplayName";
            public static readonly string kUserId = "UserId";
            public static readonly string kOpponentId = "OpponentId";
            public static readonly string kWin = "Win";

            public static readonly string kFBId = "FaceebookId";
            public static readonly string kUserNameSetup = "HasUserNameSetup";

            public static readonly string kXp = "xp";
            public static readonly string kNextLevelXp = "nextLevelXp";
            public static readonly string kPrevLevelXp = "prevLevelXp";
            public static readonly string kLevel = "level";
            public static readonly string kRating = "rating";
            public static readonly string kCurrencyName = "pawns";

            public static readonly string kRegion = "region";

            /// <summary>
            /// One key per piece kind for level, speed and cooldown; the tower entries correspond
            /// to PieceType.Tower.
            /// </summary>
            public static readonly string kArmyKnightLevel = "KnightLevel";
            public static readonly string kArmyBishopLevel = "BishopLevel";
            public static readonly string kArmyTowerLevel = "TowerLevel";
            public static readonly string kArmyQueenLevel = "QueenLevel";
            public static readonly string kArmyKingLevel = "KingLevel";
            public static readonly string kArmyPawnLevel = "PawnLevel";

            public static readonly string kArmyKnightSpeed = "KnightSpeed";
            public static readonly string kArmyBishopSpeed = "BishopSpeed";
            public static readonly string kArmyTowerSpeed = "TowerSpeed";
            public static readonly string kArmyQueenSpeed = "QueenSpeed";
            public static readonly string kArmyKingSpeed = "KingSpeed";
            public static readonly string kArmyPawnSpeed = "PawnSpeed";

            public static readonly string kArmyKnightCooldown = "KnightCooldown";
            public static readonly string kArmyBishopCooldown = "BishopCooldown";
            public static readonly string kArmyTowerCooldown = "TowerCooldown";
            public static readonly string kArmyQueenCooldown = "QueenCooldown";
            public static readonly string kArmyKingCooldown = "KingCooldown";
            public static readonly string kArmyPawnCooldown = "PawnCooldown";

            public static readonly string kKingEquippedCrown = "KingEquippedCrown";

            public static readonly string kEquippedSkin = "EquippedSkin";

            public static readonly string kPublic = "PublicData";
            public static readonly string kInventory = "Inventory";

            public static readonly string kCurrentLevel = "currentLevel";
            public static readonly string kCurrentStory = "currentStory";

            public static readonly string kRatingHistory = "ratingHistory";

            public static readonly string kIsNewProfile = "isNewProfile";

            /// <summary>
            /// Plain numbers; their units are not set here and depend on the code that reads them.
            /// </summary>
            public static readonly int kEntryPrice = 8;
            public static readonly int kPawnReward = 10;
            public static readonly int kXpReward = 75;

            public static readonly string kGameMode = "GameMode";

            public static readonly string kGameId = "GameId";
            /// <summary>
            /// Both timers share the same value and are kept separate so each can be changed on its
            /// own.
            /// </summary>
            public static readonly float kFriendChallengeRefreshTimer = 30.0f;
            public static readonly float kWaitForOpponentConfirmationTimer = 30.0f;

            public static readonly float kDragCellSnapRadius = 8.0f; 

            public static readonly string kEveryplayKey = "useEveryplay";

            public static readonly string kOptimModeKey = "optimizedMode";

            public static readonly string kLanguageKey = "language";

            public static readonly double kVideoTimer = 2.88e+07;

            public static readonly string kSceneLoaded = "sceneLoaded";
            public static readonly string kIsWhiteAttribute = "isWhite";
    }
}
