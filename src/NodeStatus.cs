/// <summary>
/// Three node states; Lock is zero and so the default value.
/// </summary>
public enum NodeStatus
{
    Lock,
    Unlock,
    Completed
}
