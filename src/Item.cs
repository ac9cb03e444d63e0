/*
 * Data asset for one item: its names and descriptions, a Skill with a Value and a Cooldown,
 * targeting by selection and faction, a Price, piece sprites for red and black, icons for the game
 * and the menu, and a flag for the store listing.
 */
using UnityEngine;

[System.Serializable]
public class Item : ScriptableObject
{
    [SerializeField]
    public string Id;
    [SerializeField]
    public string Name;
    [SerializeField]
    public string KingName;
    [SerializeField, TextArea()]
    public string ShortDescription;
    [SerializeField, TextArea()]
    public string LongDescription;
    [SerializeField]
    public Skill Skill;
    [SerializeField]
    public float Value;
    [SerializeField]
    public float Cooldown;
    [SerializeField]
    public TargetSelection TargetSelection;
    [SerializeField]
    public TargetFaction TargetFaction;
    [SerializeField]
    public int Price;
    [SerializeField]
    public Sprite RedPieceSprite;
    [SerializeField]
    public Sprite BlackPieceSprite;
    [SerializeField]
    public Sprite InGameIcon;
    [SerializeField]
    public Sprite InMenuIcon;
    [SerializeField]
    public bool HideInStore;
}
