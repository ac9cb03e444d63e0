// Stands in for Unity's engine: UnityEngine.SceneManagement. There are no scene files: the host
// registers a builder per scene name. A load happens at the end of the current frame (at once
// outside a frame): Single destroys every live object that is not DontDestroyOnLoad, then the
// builder runs with Awake/OnEnable held back, then the built objects wake and sceneLoaded fires;
// what their Awake destroyed is gone before any Start.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    // The listener type of SceneManager.sceneLoaded (the other UnityActions are in Events.cs).
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        private readonly string _name;

        internal Scene(string name) { _name = name; }

        public string name { get { return _name; } }
    }

    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();
        private static readonly List<KeyValuePair<string, LoadSceneMode>> s_Pending = new List<KeyValuePair<string, LoadSceneMode>>();
        private static string s_Active = "";
        private static bool s_Loading;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        // Stand-in: the host's code that builds the named scene.
        public static void RegisterSceneBuilder(string sceneName, Action build) { s_Builders[sceneName] = build; }

        public static Scene GetActiveScene() { return new Scene(s_Active); }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (!s_Builders.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            s_Pending.Add(new KeyValuePair<string, LoadSceneMode>(sceneName, mode));
            if (!Engine.inFrame) LoadPending();
        }

        internal static void LoadPending()
        {
            if (s_Loading) return;
            s_Loading = true;
            try
            {
                while (s_Pending.Count > 0)
                {
                    KeyValuePair<string, LoadSceneMode> load = s_Pending[0];
                    s_Pending.RemoveAt(0);
                    Load(load.Key, load.Value);
                }
                Engine.DestroyPending();
            }
            finally
            {
                s_Loading = false;
            }
        }

        static void Load(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject go in Engine.objects.ToArray())
                {
                    if (!go.destroyed && go.transform.parent == null && !go.keepOnLoad && !go.IsAsset) Lifecycle.DestroyNow(go);
                }
                s_Active = sceneName;
                Time.timeSinceLevelLoad = 0f;
            }
            Lifecycle.HoldWhile(s_Builders[sceneName]);
            UnityAction<Scene, LoadSceneMode> handler = sceneLoaded;
            if (handler != null) handler(new Scene(sceneName), mode);
        }

        internal static void Reset()
        {
            s_Builders.Clear();
            s_Pending.Clear();
            s_Active = "";
            sceneLoaded = null;
        }
    }
}
