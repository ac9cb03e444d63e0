/*
 * Runs the beginner tutorial. Once the game is no longer paused, it hides every step and then
 * plays them in order, waiting for each PlayStep coroutine to finish. A step event with the step's
 * index is recorded before each step, and a completion event after the last one. At the end it
 * marks the tutorial completed, saves the profile, sets BeginnerTutoAnim and ends the game locally
 * as a loss.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialBeginner : MonoBehaviour
{
    [SerializeField]
    List<TutorialStepBase> _dialogs;

    IEnumerator Start()
    {
        // The canvas renders through the camera tagged UICamera, which must exist in the scene.
        GetComponent<Canvas>().worldCamera = GameObject.FindGameObjectWithTag("UICamera").GetComponent<Camera>();

        while (FlowController.Instance.GamePaused)
        {
            yield return null;
        }

        StartTutorial();
    }

    public void StartTutorial()
    {
        for (int i = 0; i < _dialogs.Count; ++i)
        {
            _dialogs[i].gameObject.SetActive(false);
        }

        StartCoroutine(PlayAllSteps());
    }

    IEnumerator PlayAllSteps()
    {
        for (int i = 0; i < _dialogs.Count; ++i)
        {
			DRAVETIA.SingletonUnity<DRAVETIA.FireRooster>.Instance.RecordEvent<DRAVETIA.Event.EventTutorialStepPassed>(new DRAVETIA.Event.EventTutorialStepPassed().SetTutorialStepNumber(i));
            yield return StartCoroutine(_dialogs[i].PlayStep());
        }

		DRAVETIA.SingletonUnity<DRAVETIA.FireRooster>.Instance.RecordEvent<DRAVETIA.Event.EventTutorialCompleted>(new DRAVETIA.Event.EventTutorialCompleted());

        UserDataManager.Instance.UserProfile.Public.HasCompletedBeginnerTuto = true;
        UserDataManager.Instance.SaveArmyProfile();

        FindObjectOfType<ResultHolder>().BeginnerTutoAnim = true;
        FlowController.Instance.LocalEndGame(lose: true);
    }
}
