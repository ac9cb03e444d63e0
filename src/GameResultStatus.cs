/// <summary>
/// Result of the last game; the default value means no result yet.
/// </summary>
public enum GameResultStatus
{
    NONE = 0,
    none = NONE,
    win,
    loose
}
