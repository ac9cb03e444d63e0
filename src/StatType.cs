/// <summary>
/// Two stat kinds; SpeedIncrease is zero and so the default value.
/// </summary>
public enum StatType
{
    SpeedIncrease,
    CooldownDecrease
}
