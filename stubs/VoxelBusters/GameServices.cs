// Stand-in for VoxelBusters Native Plugins' GameServices (platform sign-in and achievements):
// there are no game services here, so the local user is never signed in, and sign-in, loads,
// achievement reports and the achievements screen all call back with a failure, on the main
// thread at the start of the next frame.
using System;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
    public class GameServices
    {
        public delegate void GameServiceViewClosed(string error);

        internal const string Unavailable = "Game services are not available";

        readonly LocalUser _localUser = new LocalUser();

        public LocalUser LocalUser { get { return _localUser; } }

        public void LoadAchievementDescriptions(Action<AchievementDescription[], string> onCompletion)
        {
            Engine.Post(() => onCompletion(null, Unavailable));
        }

        public void LoadAchievements(Action<Achievement[], string> onCompletion)
        {
            Engine.Post(() => onCompletion(null, Unavailable));
        }

        public void ReportProgressWithGlobalID(string globalID, double progress, Action<bool, string> onCompletion)
        {
            Engine.Post(() => onCompletion(false, Unavailable));
        }

        public void ShowAchievementsUI(GameServiceViewClosed onCompletion)
        {
            Engine.Post(() => onCompletion(Unavailable));
        }
    }

    public class LocalUser
    {
        public bool IsAuthenticated { get { return false; } }

        public string Alias { get { return null; } }

        public void Authenticate(Action<bool, string> onCompletion)
        {
            Engine.Post(() => onCompletion(false, GameServices.Unavailable));
        }
    }

    public class AchievementDescription
    {
    }

    public class Achievement
    {
    }
}
