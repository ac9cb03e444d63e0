/// <summary>
/// Two level modifiers; None is zero, so an unset value means None.
/// </summary>
public enum LevelModifier
{
    None,
    Tutorial
}
