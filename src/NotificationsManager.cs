/*
 * Registers the device for alert-type remote notifications when enabled and passes the returned
 * device token to GameSparks in a push registration request, storing a pushRegistered flag in
 * PlayerPrefs on success; notifications already delivered are cleared in Awake.
 */
using UnityEngine;
using VoxelBusters.NativePlugins;

using GameSparks.Api.Requests;
using GameSparks.Api.Messages;
using GameSparks.Core;
using GameSparks.Api.Responses;

public class NotificationsManager : MonoBehaviour {
    private void Awake()
	{
        NPBinding.NotificationService.ClearNotifications();
    }

    private void OnEnable() {
		// The handler is attached before registration starts so the completion event reaches it;
		// OnDisable detaches it.
		NotificationService.DidFinishRegisterForRemoteNotificationEvent += DidFinishRegisterForRemoteNotificationEvent;
        NPBinding.NotificationService.RegisterNotificationTypes( NotificationType.Alert );

		NPBinding.NotificationService.RegisterForRemoteNotifications();
    }

    private void OnDisable() {
		NotificationService.DidFinishRegisterForRemoteNotificationEvent -= DidFinishRegisterForRemoteNotificationEvent;
    }

	private void DidFinishRegisterForRemoteNotificationEvent(string deviceToken, string error)
	{
		if (!string.IsNullOrEmpty(error))
		{
			Debug.LogError(error);
		}

		new PushRegistrationRequest().SetPushId(deviceToken).Send((response) => {
			if (!response.HasErrors)
			{
				PlayerPrefs.SetInt("pushRegistered", 1);
			}
			else
			{
				Debug.LogError("Error registering push notification : " + response.Errors.JSON);
			}
		});
	}
}
