// Stand-in for Fabric Crashlytics (crash reporting): there is no crash service here. The user id
// the game sets is logged.
using UnityEngine;

namespace Fabric.Crashlytics
{
    public static class Crashlytics
    {
        public static void SetUserIdentifier(string identifier)
        {
            Debug.Log("Crashlytics stand-in: user id " + identifier);
        }
    }
}
