using UnityEngine;

 
/// <summary>
/// Creates one persistent "PunSupportLogger" object with a SupportLogging component and copies the
/// traffic-stats flag to it. If an object with that name already exists, nothing changes.
/// </summary>
public class SupportLogger : MonoBehaviour
{
    public bool LogTrafficStats = true;
    
    public void Start()
    {
        GameObject logger = GameObject.Find("PunSupportLogger");
        if (logger == null)
        {
            logger = new GameObject("PunSupportLogger");
            DontDestroyOnLoad(logger);
            SupportLogging logscript = logger.AddComponent<SupportLogging>();
            logscript.LogTrafficStats = LogTrafficStats;
        }
    }
}
