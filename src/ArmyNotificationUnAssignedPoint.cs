/*
 * Badge that shows the number of unassigned points and hides its own GameObject when there are
 * none. It refreshes from Start onward on each user-data refresh event.
 */
using UnityEngine;
using UnityEngine.UI;

public class ArmyNotificationUnAssignedPoint : MonoBehaviour
{
    [SerializeField] private Text _text;

    void Start()
    {
        UserDataManager.Instance.OnUserDataRefreshed.AddListener(Refresh);
        Refresh();
    }

    private void OnDestroy()
    {
        UserDataManager.Instance.OnUserDataRefreshed.RemoveListener(Refresh);
    }

    /// <summary>
    /// Does nothing if the manager or the profile is missing. The badge hides itself, so only the
    /// event can show it again.
    /// </summary>
    void Refresh()
    {
        if (UserDataManager.Instance != null && UserDataManager.Instance.UserProfile != null)
        {
            if (UserDataManager.Instance.UserProfile.AvailablePoint > 0)
            {
                this.gameObject.SetActive(true);
                _text.text = UserDataManager.Instance.UserProfile.AvailablePoint.ToString();
            }
            else
            {
                this.gameObject.SetActive(false);
            }
        }
    }
}
