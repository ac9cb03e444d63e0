// Stand-in for VoxelBusters Native Plugins' NotificationService (push notifications): there is no
// push service here. Clearing and the notification types are accepted; registration completes at
// the start of the next frame, on the main thread, with a device token made from the device id.
using System;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
    [Flags]
    public enum NotificationType
    {
        Alert = 1
    }

    public class NotificationService
    {
        public delegate void RegisterForRemoteNotificationCompletion(string deviceToken, string error);

        public static event RegisterForRemoteNotificationCompletion DidFinishRegisterForRemoteNotificationEvent;

        static NotificationService()
        {
            // A reset world starts with no listeners, as a new process would.
            Engine.Resetting += () => DidFinishRegisterForRemoteNotificationEvent = null;
        }

        public void ClearNotifications()
        {
        }

        public void RegisterNotificationTypes(NotificationType types)
        {
        }

        public void RegisterForRemoteNotifications()
        {
            string token = "push-" + SystemInfo.deviceUniqueIdentifier;
            Engine.Post(() =>
            {
                if (DidFinishRegisterForRemoteNotificationEvent != null)
                {
                    DidFinishRegisterForRemoteNotificationEvent(token, null);
                }
            });
        }
    }
}
