/*
 * Data assets for story and match content. A StoryData holds chapters, and a ChapterData holds
 * levels plus node prefabs. A LevelData describes one opponent and board: rounds to win, AI prefab
 * and level, background, modifier, objective, piece and trap placements, and intros and outros.
 * Levels refer to other levels through NextRound and FirstRound. ChezzPhotonManager picks ranked
 * levels from these assets and may write a random background into Background while running.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ChapterData : ScriptableObject
{
    [SerializeField]
    public string Name;
    [SerializeField]
    public List<LevelData> Levels;
    [SerializeField]
    public GameObject NodePrefab;
    [SerializeField]
    public GameObject BossNodePrefab;
}

[System.Serializable]
public class TrapPlacement
{
    [SerializeField]
    public int x;
    [SerializeField]
    public int y;
    [SerializeField]
    public GameObject Prefab;
}

[System.Serializable]
public class LevelData : ScriptableObject
{
	[SerializeField]
	public int WinCountToFinish = 2;
	[SerializeField]
	public string Name;
	[SerializeField]
	public string OpponentName = "Bob the bot";
	[SerializeField]
	public GameObject AIPrefab;
	[SerializeField]
	public GameObject Background;
    /// <summary>
    /// When true, ChezzPhotonManager replaces Background with a random entry from GameDataManager's
    /// list.
    /// </summary>
    [SerializeField]
    public bool UseRandomBackground;
	[SerializeField]
	public LevelModifier Modifier;
	[SerializeField]
	public GameObject ModifierPrefab;
    [SerializeField]
    public GameObjective objective;
    [SerializeField]
    public float objectiveValue;
    [SerializeField]
    public List<PieceParameterData> Parameters; 
	[SerializeField]
	public List<TrapPlacement> Traps; 
    /// <summary>
    /// Countdown reads this to show its no-regen object.
    /// </summary>
    [SerializeField]
    public bool noRegenWhiteBetweenRound;
    [SerializeField]
    public bool noRegenBlackBetweenRound;

    [SerializeField]
    public LevelData NextRound;
    [SerializeField]
    public LevelData FirstRound;
    [SerializeField]
    public Item AICrown;

    [SerializeField]
    public int AILevel;
    [SerializeField]
    public List<GameObject> Intros;
    [SerializeField]
    public List<Sprite> ObjectiveAndModifiers;
    [SerializeField]
    public List<string> ObjectiveAndModifiersText;
    [SerializeField]
    public List<GameObject> Outros;
    [SerializeField]
    public Skin AISkin;
    [SerializeField]
    public List<GameObject> InGameStaticPrefab;
    [SerializeField]
    public bool ShowTutoButton;
    [SerializeField]
    public string AIBackEndId;
}

[System.Serializable]
public class PieceParameterData
{
    [SerializeField]
    public int X;
	[SerializeField]
	public int Y;
	[SerializeField]
	public PieceType Type;
    [SerializeField]
    public bool IsWhite;
    /// <summary>
    /// Each placed piece defaults to speed 150 and cooldown 4 unless the asset sets other values.
    /// </summary>
    [SerializeField]
    public float Speed = 150;
    [SerializeField]
    public float Cooldown = 4;
}

[System.Serializable]
public class StoryData : ScriptableObject
{
	[SerializeField]
	public string Name;
    [SerializeField]
    public GameObject MenuPrefab;
    [SerializeField]
    public List<ChapterData> Chapters;
}

[System.Serializable]
public class TrapData : ScriptableObject
{
}
