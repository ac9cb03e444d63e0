/// <summary>
/// A friend as the friend list knows it; the field names follow the backend's data.
/// </summary>
public class PlayerBasicInfo
{
    public string id;
    public string displayName;
    public string fbId;
}
