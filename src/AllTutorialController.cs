/*
 * Plays a list of intro prefabs one after another and closes the popup when the list ends or is
 * cancelled. Each intro is instantiated under the intro root, played to the end as a coroutine and
 * destroyed before the next one starts. CancelAll stops the loop through a shared flag.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;

public class AllTutorialController : MonoBehaviour {
    [SerializeField]
    private List<GameObject> _intros;
    [SerializeField]
    private Transform _introRoot;
    [SerializeField]
    private PopupController _popupController;
    [SerializeField]
    private BlurController _blur;
    [SerializeField]
    private Text _index;

    private InGameIntro _currentIntro;

    /// <summary>
    /// Read before each intro, so after a cancel no further intro is created.
    /// </summary>
    private bool cancelled;

    public void OnEnterMenu() {
        cancelled = false;
        StartCoroutine(PlayAllTutorial());
    }

    private IEnumerator PlayAllTutorial() {
        for (int i = 0; i < _intros.Count && !cancelled; i++) {
            // The counter is one-based; the third of five intros reads 3/5.
            _index.text = string.Format("{0}/{1}", i + 1, _intros.Count);
            var introGo = Instantiate(_intros[i]);
            introGo.transform.SetParent(_introRoot, false);
            introGo.transform.SetAsFirstSibling();
            var intro = introGo.GetComponent<InGameIntro>();
            _currentIntro = intro;
            yield return StartCoroutine(intro.Play());
            Destroy(introGo);
        }
        _popupController.Close();
    }

    public void CancelAll() {
        cancelled = true;
        _currentIntro.Dismiss = true;
    }
}
