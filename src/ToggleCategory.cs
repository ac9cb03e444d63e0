/*
 * Expands and collapses a category by tweening its layout element's preferred height, and swaps
 * the open and closed indicators. Only Toggle changes the stored state; calling Open or Close
 * directly leaves it as it is.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ToggleCategory : MonoBehaviour {
    [SerializeField]
    private LayoutElement _layout;
    [SerializeField]
    private float _elementSize;
    [SerializeField]
    private GameObject _isOpenRoot;
    [SerializeField]
    private GameObject _isCloseRoot;
    [SerializeField]
    private float _speed;
    [SerializeField]
    private float _buffer = 10;
    [SerializeField]
    private bool _isOpen;

    public void Toggle() {
        if (_isOpen) {
            _isOpen = false;
            Close();
        } else {
            _isOpen = true;
            Open();
        }
    }

    public void Open() {
        // The open height is one element per child plus _buffer. Elements of 50 with 4 children
        // and a buffer of 10 give 210; from 50 at a _speed of 400, the tween lasts 0.4 seconds.
        var baseSize = _elementSize * transform.childCount + _buffer;
        float distance = Mathf.Abs(baseSize - _layout.preferredHeight);
        // Cancelling first keeps a running tween from fighting the new one.
        LeanTween.cancel(gameObject);
        LeanTween.value(gameObject, OnTweenHeight, _layout.preferredHeight, baseSize, distance / _speed);
        _isOpenRoot.SetActive(true);
        _isCloseRoot.SetActive(false);
    }

    private void OnTweenHeight(float value) {
        _layout.preferredHeight = value;
    }

    public void Close() {
        // The closed height is a single element.
        var baseSize = _elementSize;
        float distance = Mathf.Abs(baseSize - _layout.preferredHeight);
        LeanTween.cancel(gameObject);
        LeanTween.value(gameObject, OnTweenHeight, _layout.preferredHeight, baseSize, distance / _speed);
        _isOpenRoot.SetActive(false);
        _isCloseRoot.SetActive(true);
    }
}
