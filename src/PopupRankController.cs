/*
 * Animates a rank change in a popup of rank icons. It plays a rank-up or rank-down sound, shows
 * the old rank, slides a highlight stroke to the new rank's slot, then shows the new rank and
 * closes. SetCurrentRank shows the player's present rank without animation and with the close
 * button available.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Collections;

public class PopupRankController : MonoBehaviour {
    [SerializeField]
    private Sprite _lockIcon;
    [SerializeField]
    private Sprite _unlockIcon;
    [SerializeField]
    private RectTransform _stroke;
    [SerializeField]
    private List<Image> _rankLockIcon;
    [SerializeField]
    private GameObject _closeButton;
    [SerializeField]
    private AudioClip _rankUp;
    [SerializeField]
    private AudioClip _rankDown;

    public IEnumerator GoToRank(Rank oldRank, Rank newRank) {
        // Equal MaxRank values count as a drop and play the rank-down sound.
        if (oldRank.MaxRank < newRank.MaxRank) {
            AudioManager.Instance.Play(_rankUp);
        } else {
            AudioManager.Instance.Play(_rankDown);
        }

        _closeButton.SetActive(false);
        GetComponent<PopupController>().Open();
        SetRank(oldRank);
        yield return new WaitForSeconds(0.5f);
        var rankIndex = GameDataManager.Instance.Ranks.IndexOf(newRank);

        // The stroke moves over one second to the world position of the new rank icon's
        // grandparent, the same slot that SetRank uses in local space.
        LeanTween.move(_stroke.gameObject, _rankLockIcon[rankIndex].transform.parent.parent.position, 1).setEase(LeanTweenType.easeInOutCubic);
        while (LeanTween.isTweening(_stroke.gameObject)) {
            yield return null;
        }
        SetRank(newRank);
        yield return new WaitForSeconds(1);
        GetComponent<PopupController>().Close();
    }

    public void SetCurrentRank() {
        _closeButton.SetActive(true);
        SetRank(UserDataManager.Instance.UserProfile.GetRank());
    }

    public void SetRank(Rank rank) {
        var index = GameDataManager.Instance.Ranks.IndexOf(rank);
        // Icons must follow the order of GameDataManager's ranks. Every icon up to and including
        // the rank is unlocked, so index 2 unlocks icons 0 to 2.
        for (int i = 0; i < _rankLockIcon.Count; i++) {
            _rankLockIcon[i].sprite = i <= index ? _unlockIcon : _lockIcon;
        }
        _stroke.transform.localPosition = _rankLockIcon[index].transform.parent.parent.localPosition;
    }
}
