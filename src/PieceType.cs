/// <summary>
/// The six piece kinds; the name is part of each piece's logic id ("King0white").
/// </summary>
public enum PieceType
{
    King,
    Queen,
    Knight,
    Bishop,
    Tower,
    Pawn
}
