// Stands in for Unity's engine: UnityEngine.Application. OpenURL only logs the address; Quit
// asks the host to stop (Engine.QuitRequested).
namespace UnityEngine
{
    public static class Application
    {
        // Stand-in: the player's bundle version; it comes from Unity's player settings.
        public static string version { get { return "1.0"; } }

        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

        public static int targetFrameRate { get; set; } = -1;

        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

        public static void Quit() { Engine.RequestQuit(); }
    }
}
