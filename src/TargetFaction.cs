/// <summary>
/// Three faction filters for targets; All is zero and the default.
/// </summary>
public enum TargetFaction
{
    All,
    Ally,
    Ennemy
}
