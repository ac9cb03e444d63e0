// Stand-in for VoxelBusters Native Plugins' NotificationService (push notifications): there is no
// push service here. The calls are accepted and registration never completes, so its event is
// never raised.
using System;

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

        public void ClearNotifications()
        {
        }

        public void RegisterNotificationTypes(NotificationType types)
        {
        }

        public void RegisterForRemoteNotifications()
        {
        }
    }
}
