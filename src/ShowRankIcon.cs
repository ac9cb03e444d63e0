/*
 * Sets this object's Image sprite to the icon of the profile's current rank. This happens at Start
 * and on every UserDataManager refresh event while a profile exists.
 */
using UnityEngine;

public class ShowRankIcon : MonoBehaviour {

	void Start() {
		UserDataManager.Instance.OnUserDataRefreshed.AddListener(Refresh);
		Refresh( );
	}

	void OnDestroy() {
		if ( UserDataManager.Instance != null )
			UserDataManager.Instance.OnUserDataRefreshed.RemoveListener(Refresh);
	}

	void Refresh() {
		if ( UserDataManager.Instance != null && UserDataManager.Instance.UserProfile != null ) {
            GetComponent<UnityEngine.UI.Image>().sprite = UserDataManager.Instance.UserProfile.GetRank().Icon;
		}
	}
}
