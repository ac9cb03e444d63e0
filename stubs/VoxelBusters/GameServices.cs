// Stand-in for VoxelBusters Native Plugins' GameServices (platform sign-in and achievements): there
// is no platform service here, so the device's game services are this process. The local user
// signs in (with no alias), reported progress is kept per achievement id, the loads answer from
// what was reported and the achievements screen prints it and closes. Callbacks arrive on the main
// thread at the start of the next frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
    public class GameServices
    {
        public delegate void GameServiceViewClosed(string error);

        readonly LocalUser _localUser = new LocalUser();
        readonly Dictionary<string, double> _progress = new Dictionary<string, double>();

        public GameServices()
        {
            // A reset world starts signed out with nothing reported, as a new process would.
            Engine.Resetting += () =>
            {
                _localUser.IsAuthenticated = false;
                _progress.Clear();
            };
        }

        public LocalUser LocalUser { get { return _localUser; } }

        public void LoadAchievementDescriptions(Action<AchievementDescription[], string> onCompletion)
        {
            Engine.Post(() => onCompletion(_progress.Keys.Select(id => new AchievementDescription { GlobalIdentifier = id }).ToArray(), null));
        }

        public void LoadAchievements(Action<Achievement[], string> onCompletion)
        {
            Engine.Post(() => onCompletion(Achievements(), null));
        }

        public void ReportProgressWithGlobalID(string globalID, double progress, Action<bool, string> onCompletion)
        {
            Engine.Post(() =>
            {
                _progress[globalID] = progress;
                onCompletion(true, null);
            });
        }

        public void ShowAchievementsUI(GameServiceViewClosed onCompletion)
        {
            Engine.Post(() =>
            {
                foreach (Achievement achievement in Achievements())
                {
                    Debug.Log(achievement);
                }
                onCompletion(null);
            });
        }

        Achievement[] Achievements()
        {
            return _progress.Select(p => new Achievement { GlobalIdentifier = p.Key, PercentageCompleted = p.Value }).ToArray();
        }
    }

    public class LocalUser
    {
        public bool IsAuthenticated { get; internal set; }

        public string Alias { get { return null; } }

        public void Authenticate(Action<bool, string> onCompletion)
        {
            Engine.Post(() =>
            {
                IsAuthenticated = true;
                onCompletion(true, null);
            });
        }
    }

    public class AchievementDescription
    {
        internal string GlobalIdentifier;

        public override string ToString()
        {
            return "Achievement description " + GlobalIdentifier;
        }
    }

    public class Achievement
    {
        internal string GlobalIdentifier;
        internal double PercentageCompleted;

        public override string ToString()
        {
            return string.Format("Achievement {0}: {1}% completed", GlobalIdentifier, PercentageCompleted);
        }
    }
}
