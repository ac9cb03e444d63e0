/*
 * Scriptable asset giving one army's colours and a sprite for each piece type, picked through
 * GetSprite.
 */
using UnityEngine;

[System.Serializable]
public class Skin : ScriptableObject
{
    /// <summary>
    /// GameDataManager.GetSkin finds skins by this Id across every skin set.
    /// </summary>
    [SerializeField]
    public string Id;

    [SerializeField]
    public string Name;

    [SerializeField]
    public Color MainColor;
    [SerializeField]
    public Color ArmyColor;

    [SerializeField]
    public Sprite KingSprite;

    [SerializeField]
    public Sprite QueenSprite;

    [SerializeField]
    public Sprite BishopSprite;

    [SerializeField]
    public Sprite KnightSprite;

    [SerializeField]
    public Sprite RookSprite;

    [SerializeField]
    public Sprite PawnSprite;

    public Sprite GetSprite(PieceType type)
    {
        // Tower maps to the rook sprite; any type not listed here returns null.
        switch (type)
        {
            case PieceType.King:
                return KingSprite;
            case PieceType.Bishop:
                return BishopSprite;
            case PieceType.Knight:
                return KnightSprite;
            case PieceType.Pawn:
                return PawnSprite;
            case PieceType.Queen:
                return QueenSprite;
            case PieceType.Tower:
                return RookSprite;
        }

        return null;
    }
}
