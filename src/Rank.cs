/*
 * Serializable rating tier with display data and a fake opponent level.
 */
using UnityEngine;
using UnityEngine.Serialization;

[System.Serializable]
public class Rank
{
    /// <summary>
    /// Inclusive upper rating bound for GetRank; values stored under MinRank still load here.
    /// </summary>
    [SerializeField]
    [FormerlySerializedAs("MinRank")]
    public int MaxRank;

    [SerializeField]
    public string Name;

    [SerializeField]
    public GameObject LeaderboardPrefab;

    [SerializeField]
    public Sprite Icon;

    [SerializeField]
    public Color Color;

    [SerializeField]
    public LevelData FakeOpponent;
}
