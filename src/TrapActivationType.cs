/// <summary>
/// Four kinds of trap activation; DestroyPiece is zero and the default.
/// </summary>
public enum TrapActivationType
{
    DestroyPiece,
    PlayAnimation,
    ModifyCooldown,
    ModifySpeed
}
