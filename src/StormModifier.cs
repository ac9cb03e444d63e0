/*
 * Simulates lightning: the scene normally renders through the storm camera, and at random
 * intervals the main camera takes over for a short flash, with the canvas and the blur command
 * following whichever camera is active. Update counts the timer down by the logic time scale and
 * starts PlayFlash; once a game result exists, the storm camera and rain are switched off and the
 * main camera restored.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StormModifier : MonoBehaviour {

    [SerializeField]
    private float _intervalMin = 2f;

    [SerializeField]
    private float _intervalMax = 8f;

    [SerializeField]
    private float _flashDurationMin = 0.25f;

    [SerializeField]
    private float _flashDurationMax = 0.75f;

    [SerializeField]
    private GameObject _rainFX;

    [SerializeField]
    private Camera _stormCamera;

    private float _timer;

    private Camera _mainCamera;

    private Canvas _canvas;
    private bool _isSecondFlash;

    private CommandBufferBlurRefraction _blur;

    private ResultHolder _resHolder;

	// Use this for initialization
	void Start () {
        _timer = GetNextTick();
        _mainCamera = Camera.main;
        _canvas = GameObject.FindGameObjectWithTag("MainCanvas").GetComponent<Canvas>();
        _canvas.worldCamera = _stormCamera;
        _mainCamera.enabled = false;
        _blur = FindObjectOfType<BlurController>().BlurCommand;
        if(_blur != null){
            _blur.Cam = _stormCamera;
        }
	}

	float GetNextTick(){
        return Random.Range(_intervalMin, _intervalMax);
	}

    IEnumerator PlayFlash(){
        _mainCamera.enabled = true;
        _canvas.worldCamera = _mainCamera;
        _stormCamera.enabled = false;
        if (_blur != null)
        {
            _blur.Cam = _mainCamera;
        }
        yield return new WaitForSeconds(Random.Range(_flashDurationMin, _flashDurationMax));
        if (_blur != null)
        {
            _blur.Cam = _stormCamera;
        }
        _mainCamera.enabled = false;
        _canvas.worldCamera = _stormCamera;
        _stormCamera.enabled = true;

        // Integer Random.Range(0,100) returns 0 to 99, so below 50 is an even chance of a
        // follow-up flash 0.15 s later; the flag prevents a third in a row.
        if(!_isSecondFlash && Random.Range(0,100) < 50f){
            _isSecondFlash = true;
            _timer = 0.15f;
        }else{
            _isSecondFlash = false;
            _timer = GetNextTick();
        }
    }

	// Update is called once per frame
	void Update () {
        if (_resHolder == null)
        {
            _resHolder = FindObjectOfType<ResultHolder>();
        }
        
        if(_resHolder != null && _resHolder.GetLastResult() != GameResultStatus.NONE && _stormCamera.enabled){
            _stormCamera.enabled = false;
            _rainFX.SetActive(false);
            _canvas.worldCamera = _mainCamera;
            _mainCamera.enabled = true;
            if (_blur != null)
            {
                _blur.Cam = _mainCamera;
            }
        }else if(_intervalMax > 0f){
            // A LogicTimeScale of 0 freezes the timer and so pauses the storm.
            _timer -= Time.deltaTime * FlowController.Instance.LogicTimeScale;
            if (_timer <= 0)
            {
                // The flash sets the next tick when it ends.
                _timer = float.MaxValue;
                StartCoroutine(PlayFlash());
            }
        }
	}
}
