/// <summary>
/// Four game objectives; TakeKing, the first, is zero and the default.
/// </summary>
public enum GameObjective
{
    TakeKing,
    Survival,
    Destruction,
    Tutorial
}
