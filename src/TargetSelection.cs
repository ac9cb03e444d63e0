/// <summary>
/// Two ways of picking targets; EachPiece is zero and the default.
/// </summary>
public enum TargetSelection
{
    EachPiece,
    OnePiece
}
