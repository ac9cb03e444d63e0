using UnityEngine;

/// <summary>
/// Holds one candidate move: the piece, its origin and destination cells, and the score the AI
/// assigns.
/// </summary>
public class Move
{
    public PieceBase PieceToMove;
    public BoardCell Origin;
    public BoardCell Destination;
    public float Weight;
}
