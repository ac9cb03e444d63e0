/*
 * Shows the localized name of the rank that GameDataManager maps from the profile rating. The text
 * is updated at Start and on every UserDataManager refresh event until the object is destroyed.
 */
using UnityEngine;

public class ShowPlayerRankName : MonoBehaviour {

	void Start() {
		UserDataManager.Instance.OnUserDataRefreshed.AddListener(Refresh);
		Refresh( );
	}

	void OnDestroy() {
		if ( UserDataManager.Instance != null ) {
			UserDataManager.Instance.OnUserDataRefreshed.RemoveListener(Refresh);
		}
	}

	void Refresh() {
		if ( UserDataManager.Instance.UserProfile != null ) {
            GetComponent<UnityEngine.UI.Text>().text = GameDataManager.Instance.GetRank(UserDataManager.Instance.UserProfile.rating).Name.Localize();
		}
	}
}
