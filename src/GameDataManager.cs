/*
 * Holds the game's inspector-configured data (XP thresholds, piece data, ranks, skins, levels,
 * game modes) behind a static Instance and answers lookups against it. Awake sets Instance and
 * caches a sibling UserDataManager, which the piece speed and cooldown getters read for the
 * player's upgrade levels, while other profile lookups go through UserDataManager.Instance
 * instead. The three XP methods share one scan that counts how many thresholds the given XP has
 * reached.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameDataManager : MonoBehaviour
{
    /// <summary>
    /// Total XP thresholds in ascending order; a level is the number of entries reached, so it runs
    /// from 0 to 20.
    /// </summary>
    private int[] _xpPerLevel =  { 300,600,900,1200,1500,1850,2150,2500,2900,3300,3800,4400,5250,6400,8100,10750,14950,21600,32400,50050 };
    [SerializeField]
    private Item _defaultCrown;

    [SerializeField]
    private List<PieceData> _piecesData;

    [SerializeField]
    private List<Rank> _ranks;

    [SerializeField]
    private List<Product> _products;

    [SerializeField]
    private List<LevelData> _rankedLevels;

    [SerializeField]
    private List<LevelData> _fakeRankedLevels;

    [SerializeField]
    private List<GameObject> _randomBackgroundList;

    [SerializeField]
    private List<SkinSet> _skinSets;

    [SerializeField]
    private SkinSet _defaultSkinSet;

    [SerializeField]
    private GameMode _captureMode;
    [SerializeField]
    private GameMode _destructionMode;
    [SerializeField]
    private GameMode _surviveMode;
    [SerializeField]
    private GameMode _tutorialMode;

    [SerializeField]
    private List<StoryModeReward> _rewards;

    [SerializeField]
    private Texture _defaultProfilePicture;

    public List<StoryModeReward> Rewards { get { return _rewards; } }
    public int[] XpPerLevel { get { return _xpPerLevel; } }
    public List<SkinSet> SkinSets { get { return _skinSets; } }
    public Item DefaultCrown { get { return _defaultCrown; } }
    public SkinSet DefaultSkinSet { get { return _defaultSkinSet; } }
    public List<Product> Products { get { return _products; } }
    public List<Rank> Ranks { get { return _ranks; } }
    public List<LevelData> RankedLevels { get { return _rankedLevels; } }
    public List<LevelData> FakeRankedLevels { get { return _fakeRankedLevels; } }
    public List<GameObject> RandomBackgroundList { get { return _randomBackgroundList; } }
    public Texture DefaultProfilePicture { get { return _defaultProfilePicture; } }
    UserDataManager _userDataManager;

    public static GameDataManager Instance;

    void Awake()
    {
        // A later manager leaves Instance unchanged and never caches its own UserDataManager.
        if (Instance == null)
        {
            Instance = this;
            _userDataManager = GetComponent<UserDataManager>();
        }
    }

    public float GetLevelXpForXp(float xp)
    {
        int level = 0;
        while(level < _xpPerLevel.Length && _xpPerLevel[level] <= xp)
        {
            level += 1;
        }

        // Returns the threshold of the current level: xp 1000 reaches 300, 600 and 900, so level
        // is 3 and 900 is returned; xp below 300 gives 0.
        if(level > 0)
        {
            return _xpPerLevel[level - 1];
        }
        else
        {
            return 0;
        }
    }

    public float GetNextLevelXpForXp(float xp)
    {
        int level = 0;
        while (level < _xpPerLevel.Length && _xpPerLevel[level] <= xp)
        {
            level += 1;
        }

        // -1 marks the top level: xp of 50050 or more reaches every entry, so there is no next
        // threshold. For xp 1000 this returns 1200.
        if(level >= _xpPerLevel.Length)
        {
            return -1;
        }
        else
        {
            return _xpPerLevel[level];
        }
    }

    public int GetLevelForXp(float xp)
    {
        int level = 0;
        while(level < _xpPerLevel.Length && _xpPerLevel[level] <= xp)
        {
            level += 1;
        }
        // Level 0 below 300 xp, level 20 at 50050 or more.
        return level;
    }

    public LevelData GetRandomRankedLevel()
    {
        // Random.Range with ints excludes the upper bound, so every index from 0 to Count-1 can be
        // picked; the list must not be empty.
        return _rankedLevels[UnityEngine.Random.Range(0, _rankedLevels.Count)];
    }

    public GameObject GetRandomBackground()
    {
        return _randomBackgroundList[UnityEngine.Random.Range(0, _randomBackgroundList.Count)];
    }

    public int GetPieceMaxSpeed(PieceType type)
    {
        // A missing piece type logs a warning and yields 0 instead of throwing.
        var data = _piecesData.Find(p => p.Type == type);
        if(data == null)
        {
            Debug.LogWarning("Missing Data for piece type : " + type);
            return 0;
        }
        return data.GetSpeedCount() + 1;
    }

    public int GetPieceMaxCooldown(PieceType type)
    {
        var data = _piecesData.Find(p => p.Type == type);
        if (data == null)
        {
            Debug.LogWarning("Missing Data for piece type : " + type);
            return 0;
        }
        return data.GetCooldownCount() + 1;
    }

    public float GetPieceSpeed(PieceType type)
    {
        var data = _piecesData.Find(p => p.Type == type);
        if (data == null)
        {
            Debug.LogWarning("Missing Data for piece type : " + type);
            return 0;
        }
        // The player's upgrade level comes from the UserDataManager cached in Awake, so Awake must
        // have run on this instance first.
        int level = _userDataManager.UserProfile.GetPieceSpeed(type);
        return data.GetSpeedForLevel(level);
    }

    public float GetPieceCooldown(PieceType type)
    {
        var data = _piecesData.Find(p => p.Type == type);
        if (data == null)
        {
            Debug.LogWarning("Missing Data for piece type : " + type);
            return 0;
        }
        int level = _userDataManager.UserProfile.GetPieceCooldown(type);
        return data.GetCooldownForLevel(level);
    }

    internal PieceData GetPieceData(PieceType type)
    {
        return _piecesData.Find(p => p.Type == type);
    }

    internal Item GetEquippedItem()
    {
        PieceData data = GetPieceData(PieceType.King);
        // Crowns are looked up only among the King's available items; null when none has the
        // equipped id.
        return data.AvailableItems.Find(i => i.Id == UserDataManager.Instance.UserProfile.KingEquippedCrown);
    }

    internal Item GetItem(string itemId)
    {
        PieceData data = GetPieceData(PieceType.King);
        return data.AvailableItems.Find(i => i.Id == itemId);
    }

    /// <summary>
    /// Ranks must be ordered by ascending MaxRank; the first rank whose MaxRank is at least rating
    /// wins. A rating above the last one gets the last rank.
    /// </summary>
    public Rank GetRank(int rating)
    {
        // With MaxRank values 1000, 1500, 2000: rating 1200 passes 1000 and stops at index 1, and
        // rating 1500 stops there too because the bound is inclusive. An empty list makes the
        // index below throw.
        int index = 0;
        while(index < _ranks.Count - 1 && rating > _ranks[index].MaxRank)
        {
            index += 1;
        }

        return _ranks[index];
    }

    public SkinSet GetCurrentSkinSet()
    {
        string currentSkinSet = UserDataManager.Instance.UserProfile.EquippedSkinSet;
        if (string.IsNullOrEmpty(currentSkinSet))
        {
            // Both the fallback and the search match the Unity object name, not SkinSet.Id; null
            // if no set in the list has that name.
            currentSkinSet = _defaultSkinSet.name;
        }
        return _skinSets.Find(set => set.name == currentSkinSet);
    }

    public Skin GetSkin(string id)
    {
        // Home is checked before away within each set and sets go in list order, so the first
        // match wins; an unknown id gets the default set's home skin.
        for (int i = 0; i < _skinSets.Count; ++i)
        {
            if(_skinSets[i].SkinHome.Id == id)
            {
                return _skinSets[i].SkinHome;
            }
            if(_skinSets[i].SkinAway.Id == id)
            {
                return _skinSets[i].SkinAway;
            }
        }
        return _defaultSkinSet.SkinHome;
    }

    public GameMode GetGameMode(GameObjective objective)
    {
        switch (objective)
        {
            case GameObjective.TakeKing:
                return _captureMode;
            case GameObjective.Survival:
                return _surviveMode;
            case GameObjective.Destruction:
                return _destructionMode;
            case GameObjective.Tutorial:
                return _tutorialMode;
        }

        // Unlisted objectives get a fresh GameMode named Tutorial, not the configured
        // _tutorialMode.
        return new GameMode() { Name = "Tutorial" };
    }
}
