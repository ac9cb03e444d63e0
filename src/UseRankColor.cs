/*
 * Tints this object's Image and Text, whichever exist, with the profile's rank color. It runs at
 * Start and on every UserDataManager refresh and skips while no profile is loaded.
 */
using UnityEngine;
using UnityEngine.UI;

public class UseRankColor : MonoBehaviour {

	void Start() {
		UserDataManager.Instance.OnUserDataRefreshed.AddListener(Refresh);
		Refresh( );
	}

	void OnDestroy() {
		UserDataManager.Instance.OnUserDataRefreshed.RemoveListener(Refresh);
	}

	void Refresh() {
		if ( UserDataManager.Instance != null && UserDataManager.Instance.UserProfile != null ) {
			Image image = GetComponent<Image>();
			if ( image != null ) {
				image.color = UserDataManager.Instance.UserProfile.GetRank().Color;
			}
			Text text = GetComponent<Text>();
			if ( text != null ) {
				text.color = UserDataManager.Instance.UserProfile.GetRank().Color;
			}
		}
	}
}
