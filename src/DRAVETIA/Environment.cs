namespace DRAVETIA
{
    /// <summary>
    /// The environment the SDK reports to. It is sent with every event.
    /// </summary>
    public enum Environment
    {
        SANDBOX,
        Production
    }
}
