/*
 * Shows the army tutorial once, when the main menu opens, to a player with unspent points. The
 * object starts hidden and is shown only for the run. It plays each intro prefab in order, then
 * hides itself and opens the army sub-menu.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class ArmyTutoController : MonoBehaviour {
    [SerializeField]
    private List<GameObject> _intros;

    private void Awake() {
        gameObject.SetActive(false);

    }

    public void OnOpenMainMenu() {
        if(UserDataManager.Instance.UserProfile != null && UserDataManager.Instance.UserProfile.AvailablePoint > 0 && !UserDataManager.Instance.UserProfile.Public.HasCompletedArmyTuto) {
            // Activated before StartCoroutine, since Unity cannot start a coroutine on an inactive
            // object.
            gameObject.SetActive(true);
            // Marked and saved before playing, so a later menu opening does not offer the tutorial
            // again.
            UserDataManager.Instance.UserProfile.Public.HasCompletedArmyTuto = true;
            UserDataManager.Instance.SaveArmyProfile();
            StartCoroutine(PlayTuto());
        }
    }

    private IEnumerator PlayTuto() {
        for (int i = 0; i < _intros.Count; i++) {
            var introGo = Instantiate(_intros[i]);
            introGo.transform.SetParent(transform, false);
            introGo.transform.SetAsLastSibling();
            var intro = introGo.GetComponent<InGameIntro>();
            yield return StartCoroutine(intro.Play());
            Destroy(introGo);
        }
        gameObject.SetActive(false);
        MenuFlowController.Instance.GoToSubMenu(SubMenu.Army, false);
    }
}
