/// <summary>
/// Five skills plus None, which is zero and the default value.
/// </summary>
public enum Skill
{
    None,
    CancelCooldown,
    ForceCooldown,
    Commander,
    Horseman,
    Mad
}
