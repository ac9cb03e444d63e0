/*
 * Serializable pairing of a story level index with an item string.
 */
using UnityEngine;

[System.Serializable]
public class StoryModeReward
{
    public int LevelIndex;
    public string Item;
}
