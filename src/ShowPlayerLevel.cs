/*
 * Shows the profile's VisualLevel in this object's Text, once at Start and again on each
 * UserDataManager refresh event. The listener is removed on destroy so the event keeps no
 * destroyed component.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShowPlayerLevel : MonoBehaviour {

	void Start () {
		UserDataManager.Instance.OnUserDataRefreshed.AddListener(Refresh);
		Refresh( );
	}

	void OnDestroy() {
		if ( UserDataManager.Instance != null )
			UserDataManager.Instance.OnUserDataRefreshed.RemoveListener(Refresh);
	}

	void Refresh() {
		if ( UserDataManager.Instance != null && UserDataManager.Instance.UserProfile != null ) {
			GetComponent<Text>().text = UserDataManager.Instance.UserProfile.VisualLevel.ToString();
		}
	}
}
