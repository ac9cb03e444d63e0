/*
 * Serializable stat value of a given type, with an unlock level.
 */
using UnityEngine;

[System.Serializable]
public class Stat
{
    [SerializeField]
    public int UnlockLevel;

    [SerializeField]
    public StatType Type;

    [SerializeField]
    public float Value;
}
