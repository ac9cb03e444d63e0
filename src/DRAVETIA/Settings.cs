namespace DRAVETIA
{
    /// <summary>
    /// FireRooster's settings. They may be set before StartSDK.
    /// </summary>
    public class Settings
    {
        /// <summary>
        /// When on, every event is logged as it is sent.
        /// </summary>
        public bool DebugMode { get; set; }

        public string SettingsServerURL { get; set; }
    }
}
