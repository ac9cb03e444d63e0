/*
 * Shows the profile rating, by default prefixed with the localized rank name from GameDataManager,
 * and updates it on every UserDataManager refresh.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShowPlayerRating : MonoBehaviour {

	[SerializeField]
	private bool _showClassName = true;

	void Start() {
		UserDataManager.Instance.OnUserDataRefreshed.AddListener(Refresh);
		Refresh( );
	}

	void OnDestroy() {
		UserDataManager.Instance.OnUserDataRefreshed.RemoveListener(Refresh);
	}

	void Refresh() {
		if ( UserDataManager.Instance != null && UserDataManager.Instance.UserProfile != null ) {
			int rating = UserDataManager.Instance.UserProfile.rating;
			Rank rank = GameDataManager.Instance.GetRank(rating);
			string text;
            if (_showClassName)
            {
                text = string.Format("{0}: {1}", rank.Name.Localize(), rating);
            }
			else
            {
				text = rating.ToString();
            }
            GetComponent<Text>().text = text;
		}
	}
}
