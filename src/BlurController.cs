/*
 * Turns on an overlay camera that shows either the blur object or, when the
 * Constants.kOptimModeKey preference exists with any value, the _optimMode object. Deactivate,
 * which Awake also runs, turns all of it off.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Chezz;

public class BlurController : MonoBehaviour
{
    [SerializeField]
    private Camera _cam;

    [SerializeField]
    private GameObject _blur;

    [SerializeField]
    private GameObject _optimMode;

    [SerializeField]
    private CommandBufferBlurRefraction _blurCommand;

    public CommandBufferBlurRefraction BlurCommand { get { return _blurCommand; } }

    private void Awake()
    {
        Deactivate();
    }

    public void Activate()
    {
        _cam.enabled = true;

        if (PlayerPrefs.HasKey(Constants.kOptimModeKey))
        {
            _cam.depth = 10;
            _optimMode.SetActive(true);
        }
        else
        {
            // On the blur path the camera stays at depth -100 for one frame, and WaitAndActivate
            // raises it to 10 afterwards.
            _cam.depth = -100;
            _blur.SetActive(true);
            StartCoroutine(WaitAndActivate());
        }
    }

    public IEnumerator WaitAndActivate()
    {
        yield return null;
        // A Deactivate during that frame disabled the camera, and the blur stays off.
        if (_cam.enabled)
        {
            _cam.depth = 10;
            _blur.SetActive(true);
        }
    }

    public void Deactivate()
    {
        _cam.depth = -100;
        _cam.enabled = false;
        _blur.SetActive(false);
        _optimMode.SetActive(false);
    }
}
