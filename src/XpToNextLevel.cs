/*
 * Fills an image with the player's progress through the current level and recomputes it on each
 * user-data refresh.
 */
using UnityEngine;
using UnityEngine.UI;

public class XpToNextLevel : MonoBehaviour
{
	[SerializeField] private Image _image = default;

	// Use this for initialization
	void Start ()
	{
		UserDataManager.Instance.OnUserDataRefreshed.AddListener(Refresh);
		Refresh();
	}

    private void OnDestroy()
    {
        if (UserDataManager.Instance != null)
            UserDataManager.Instance.OnUserDataRefreshed.RemoveListener(Refresh);
    }

    void Refresh()
	{
		if (UserDataManager.Instance != null && UserDataManager.Instance.UserProfile != null)
		{
			int totalXpInLevel = UserDataManager.Instance.UserProfile.nextLevelXp - UserDataManager.Instance.UserProfile.prevLevelXp;
			int currentXp = UserDataManager.Instance.UserProfile.xp - UserDataManager.Instance.UserProfile.prevLevelXp;
			// Gives the fraction of the level's XP span already reached. Example: with prev 100,
			// next 300 and xp 150, the fill is 50 / 200 = 0.25.
			_image.fillAmount = (float)currentXp / totalXpInLevel;
		}
	}
}
