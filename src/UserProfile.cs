/*
 * Holds a player's profile: identity, xp and level, rating, tutorial flags in PublicData,
 * per-piece speed and cooldown upgrades, inventory, equipped cosmetics, story progress and a
 * Facebook picture that is fetched on demand. A new profile gets the default crown and skin set
 * and records resource events for them. The points still available are the level minus every speed
 * and cooldown upgrade. Equipping accepts only ids found in the inventory and otherwise uses the
 * default. SerializePublic turns only the PublicData flags into JSON.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

using System.Xml.Serialization;
using Facebook.Unity;
using Chezz;

/// <summary>
/// Grouped so SerializePublic can write these flags on their own; all of them start false.
/// </summary>
public class PublicData
{
    public bool HasCompletedBeginnerTuto = false;
    public bool HasCompletedArmyTuto = false;
    public bool FirstTimeLoginSeen = false;
}

public class UserProfile
{
    public string DisplayName;
    public string Id;
    public string ExternalId;

    public int xp;
    public int prevLevelXp;
    public int nextLevelXp;
    public int level;
    public int rating = 0;
    public bool IsAdmin = false;
    public List<int> ratingHistory;

    public bool IsNewProfile;

    public int Region = 4;

    public double videoAdsTimestamp;
    public int videoCredits;

    public PublicData Public = new PublicData();

    public int PawnSpeed;
    public int TowerSpeed;
    public int BishopSpeed;
    public int KnightSpeed;
    public int QueenSpeed;
    public int KingSpeed;

    public int PawnCooldown;
    public int TowerCooldown;
    public int BishopCooldown;
    public int KnightCooldown;
    public int QueenCooldown;
    public int KingCooldown;

    /// <summary>
    /// Starts at 50, the same amount recorded as StartingPawns for a new profile.
    /// </summary>
    public int PawnCount = 50;

    /// <summary>
    /// Empty or null stands for the default crown; the getter fills it in when it is read.
    /// </summary>
    private string kingEquippedCrown;

    public List<string> Inventory;

    public bool HasSetupUserName = false;

    public int CurrentStory;
    public int CurrentLevel;
    public Dictionary<string, int> LevelAttempt = new Dictionary<string, int>();

    private string _equippedSkinSet;

    /// <summary>
    /// Starts as the default picture and is replaced by the Facebook texture when a request
    /// succeeds.
    /// </summary>
    private Texture _profilePicture;

    /// <summary>
    /// True while a Graph request is pending. _fbPicIsLoaded becomes true when any reply arrives,
    /// even a failed one, which blocks further requests until ResetPicture.
    /// </summary>
    private bool _isRequestingFBPicture;
    private bool _fbPicIsLoaded;

    /// <summary>
    /// Only true fills the inventory and records the starter events, and that path needs
    /// GameDataManager and MenuFlowController instances.
    /// </summary>
    public UserProfile(bool isNewProfile = false)
    {
        IsNewProfile = isNewProfile;
        ratingHistory = new List<int>();

        Inventory = new List<string>();

        if (IsNewProfile)
        {
            Inventory.Add(GameDataManager.Instance.DefaultCrown.Id);
            Inventory.Add(GameDataManager.Instance.DefaultSkinSet.Id);

            // Records three events: the default crown, the default skin set and 50 starting pawns.
            // Each one is tagged with the current sub-menu as its flow name.
            DRAVETIA.SingletonUnity<DRAVETIA.FireRooster>.Instance.RecordEvent<DRAVETIA.Event.EventResourceObtained>(new DRAVETIA.Event.EventResourceObtained().SetItemId(GameDataManager.Instance.DefaultCrown.Id)
                .SetFlowName(MenuFlowController.Instance.CurrentSubMenu.ToString())
                .SetItemType("Crown")
                .SetItemAmount(1));

            DRAVETIA.SingletonUnity<DRAVETIA.FireRooster>.Instance.RecordEvent<DRAVETIA.Event.EventResourceObtained>(new DRAVETIA.Event.EventResourceObtained().SetItemId(GameDataManager.Instance.DefaultSkinSet.Id)
                .SetFlowName(MenuFlowController.Instance.CurrentSubMenu.ToString())
                .SetItemType("SkinSet")
                .SetItemAmount(1));

            DRAVETIA.SingletonUnity<DRAVETIA.FireRooster>.Instance.RecordEvent<DRAVETIA.Event.EventResourceObtained>(new DRAVETIA.Event.EventResourceObtained().SetItemId("StartingPawns")
                .SetFlowName(MenuFlowController.Instance.CurrentSubMenu.ToString())
                .SetItemType(Constants.kCurrencyName)
                .SetItemAmount(50));
        }
    }

    /// <summary>
    /// level counts from zero, so level 0 is shown as 1.
    /// </summary>
    public int VisualLevel
    {
        get
        {
            return level + 1;
        }
    }

    /// <summary>
    /// Each speed or cooldown upgrade uses one point of level; for example, level 5 with PawnSpeed
    /// 2 and KingCooldown 1 leaves 2 points.
    /// </summary>
    public int AvailablePoint
    {
        get
        {
            return level - PawnSpeed - TowerSpeed - BishopSpeed - KnightSpeed - QueenSpeed - KingSpeed
                - PawnCooldown - TowerCooldown - BishopCooldown - KnightCooldown - QueenCooldown - KingCooldown;
        }
    }

    public bool IsRequestingFBPicture
    {
        get { return _isRequestingFBPicture; }
    }

    /// <summary>
    /// Callback for FB.API. It always clears the pending flag and marks the picture as loaded. When
    /// no texture came back, it keeps the previous texture and logs the error.
    /// </summary>
    void OnPictureReceived(IGraphResult result)
    {
        Debug.Log("pic received!");
        _fbPicIsLoaded = true;
        _isRequestingFBPicture = false;

        if (result.Texture != null)
        {
            _profilePicture = result.Texture;
        }
        else
        {
            Debug.LogError(result.Error);
        }
    }

    /// <summary>
    /// Clears the cached texture and both flags, so the next GetProfileTexture call starts a new
    /// request if the user is logged in.
    /// </summary>
    public void ResetPicture()
    {
        _profilePicture = null;
        _fbPicIsLoaded = false;
        _isRequestingFBPicture = false;
    }

    /// <summary>
    /// Returns the best texture available now and may start a request as a side effect. Callers
    /// poll IsRequestingFBPicture and call again to get the fetched picture.
    /// </summary>
    public Texture GetProfileTexture()
    {
        if (!_fbPicIsLoaded)
        {
            if (_profilePicture == null)
            {
                _profilePicture = GameDataManager.Instance.DefaultProfilePicture;
            }

            if (FB.IsLoggedIn && !_isRequestingFBPicture)
            {
                _isRequestingFBPicture = true;
                // Requests the user's picture at 300 by 300; the reply arrives in
                // OnPictureReceived.
                FB.API("/me/picture?width=300&height=300", HttpMethod.GET, OnPictureReceived);
            }
        }


        return _profilePicture;
    }

    /// <summary>
    /// The getter fills an empty value with the default crown id. The setter accepts only inventory
    /// ids; otherwise it logs an error and equips the default. Setting any crown other than the
    /// default completes the Crown achievement, each time it is set.
    /// </summary>
    public string KingEquippedCrown
    {
        get
        {
            if (string.IsNullOrEmpty(kingEquippedCrown))
            {
                kingEquippedCrown = GameDataManager.Instance.DefaultCrown.Id;
            }

            return kingEquippedCrown;
        }
        set
        {
            // Creates an empty inventory if there is none, so the Contains check cannot throw.
            if (Inventory == null)
            {
                Inventory = new List<string>();
            }

            if (Inventory.Contains(value))
            {
                kingEquippedCrown = value;

                if (kingEquippedCrown != GameDataManager.Instance.DefaultCrown.Id)
                {
                    AchievementsManager.Instance.CompleteAchievement("Crown");
                }
            }
            else
            {
                Debug.LogError("Could not found : " + value + " in inventory");
                kingEquippedCrown = GameDataManager.Instance.DefaultCrown.Id;
            }
        }
    }

    /// <summary>
    /// Same rules as KingEquippedCrown, applied to skin sets and without an achievement.
    /// </summary>
    public string EquippedSkinSet
    {
        get
        {
            if (string.IsNullOrEmpty(_equippedSkinSet))
            {
                _equippedSkinSet = GameDataManager.Instance.DefaultSkinSet.Id;
            }

            return _equippedSkinSet;
        }
        set
        {
            if (Inventory.Contains(value))
            {
                _equippedSkinSet = value;
            }
            else
            {
                Debug.LogError("Could not found : " + value + " in inventory");
                _equippedSkinSet = GameDataManager.Instance.DefaultSkinSet.Id;
            }
        }
    }

    /// <summary>
    /// Returns -1 for a type that has no field of its own.
    /// </summary>
    public int GetPieceSpeed(PieceType type)
    {
        switch (type)
        {
            case PieceType.King:
                return KingSpeed;
            case PieceType.Queen:
                return QueenSpeed;
            case PieceType.Knight:
                return KnightSpeed;
            case PieceType.Bishop:
                return BishopSpeed;
            case PieceType.Tower:
                return TowerSpeed;
            case PieceType.Pawn:
                return PawnSpeed;
            default:
                return -1;
        }
    }

    /// <summary>
    /// A type that has no field of its own is ignored.
    /// </summary>
    public void SetPieceSpeed(PieceType type, int level)
    {
        switch (type)
        {
            case PieceType.King:
                KingSpeed = level;
                break;
            case PieceType.Queen:
                QueenSpeed = level;
                break;
            case PieceType.Knight:
                KnightSpeed = level;
                break;
            case PieceType.Bishop:
                BishopSpeed = level;
                break;
            case PieceType.Tower:
                TowerSpeed = level;
                break;
            case PieceType.Pawn:
                PawnSpeed = level;
                break;
        }
    }

    public int GetPieceCooldown(PieceType type)
    {
        switch (type)
        {
            case PieceType.King:
                return KingCooldown;
            case PieceType.Queen:
                return QueenCooldown;
            case PieceType.Knight:
                return KnightCooldown;
            case PieceType.Bishop:
                return BishopCooldown;
            case PieceType.Tower:
                return TowerCooldown;
            case PieceType.Pawn:
                return PawnCooldown;
            default:
                return -1;
        }
    }

    public void SetPieceCooldown(PieceType type, int level)
    {
        switch (type)
        {
            case PieceType.King:
                KingCooldown = level;
                break;
            case PieceType.Queen:
                QueenCooldown = level;
                break;
            case PieceType.Knight:
                KnightCooldown = level;
                break;
            case PieceType.Bishop:
                BishopCooldown = level;
                break;
            case PieceType.Tower:
                TowerCooldown = level;
                break;
            case PieceType.Pawn:
                PawnCooldown = level;
                break;
        }
    }

    /// <summary>
    /// Sum of the cooldown and speed upgrades; for example, QueenSpeed 3 and QueenCooldown 2 give
    /// 5, and a type with no fields gives -2.
    /// </summary>
    public int GetPieceLevel(PieceType type)
    {
        return GetPieceCooldown(type) + GetPieceSpeed(type);
    }

    public Rank GetRank()
    {
        return GameDataManager.Instance.GetRank(rating);
    }

    /// <summary>
    /// Counts inventory ids that match a skin set in the game data. Ids that match no skin set are
    /// skipped, and a duplicated id counts each time it appears.
    /// </summary>
    public int GetSkinSetCount()
    {
        int amount = 0;
        for (int j = 0; j < Inventory.Count; ++j)
        {
            if (GameDataManager.Instance.SkinSets.Find(s => s.Id == Inventory[j]) != null)
            {
                ++amount;
            }
        }

        return amount;
    }

    public string SerializePublic()
    {
        return JsonUtility.ToJson(Public);
    }
}
