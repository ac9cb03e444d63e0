/*
 * Copies the profile display name into this object's Text at Start and whenever UserDataManager
 * raises its refresh event; it does nothing while no profile exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShowPlayerName : MonoBehaviour {

	void Start() {
		UserDataManager.Instance.OnUserDataRefreshed.AddListener(Refresh);
		Refresh( );
	}

	void OnDestroy() {
		UserDataManager.Instance.OnUserDataRefreshed.RemoveListener(Refresh);
	}

	void Refresh() {
		if ( UserDataManager.Instance.UserProfile != null  ) {
			GetComponent<Text>().text = UserDataManager.Instance.UserProfile.DisplayName;
		}
	}
}
