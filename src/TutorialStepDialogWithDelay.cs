/*
 * Completes after _delay seconds of frame time. When _delay is -1, it completes only once
 * CompleteImmediate is called, and that call also cuts a timed wait short.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialStepDialogWithDelay : TutorialStepBase
{
    [SerializeField]
    float _delay;

    bool skip;

    protected override void Begin()
    {
        StartCoroutine(WaitAndComplete());
    }

    public void CompleteImmediate()
    {
        skip = true;
    }

    IEnumerator WaitAndComplete()
    {
        float time = 0;

        skip = false;
        while ((time < _delay || _delay == -1f) && skip == false)
        {
            time += Time.deltaTime;
            yield return null;
        }

        IsCompleted = true;
    }
}
