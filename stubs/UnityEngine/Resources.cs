// Stands in for Unity's engine: UnityEngine.Resources, a registry of assets by path that the
// host fills with Register.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();

        // Stand-in: the host registers each asset that Unity would keep under a Resources folder.
        public static void Register(string path, Object asset) { s_Assets[path] = asset; }

        // null when nothing is registered under path, as in Unity.
        public static Object Load(string path)
        {
            Object asset;
            return s_Assets.TryGetValue(path, out asset) ? asset : null;
        }

        internal static void Reset() { s_Assets.Clear(); }
    }
}
