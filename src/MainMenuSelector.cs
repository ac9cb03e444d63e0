/*
 * Runs the main menu's rotating carousel, where the items sit at equal angles around a root that
 * turns about its vertical axis. Drags and the previous and next buttons turn the root, snap it to
 * an item angle with a tween and turn that angle into an item index. The index picks which item's
 * animation plays and which click event fires. The class also swaps offline and online objects as
 * GameSparks authentication changes, and toggles the ranked matchmaking state and the first login
 * hints.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.EventSystems;
using GameSparks.Api.Requests;
using UnityEngine.Events;
using System.Linq;

public class MainMenuSelector : MonoBehaviour {
    [SerializeField]
    private List<Animation> _anims;
    [SerializeField]
    private List<GameObject> _items;
    [SerializeField]
    private Transform _root;
    [SerializeField]
    private List<GameObject> _activateOnOffline;
    [SerializeField]
    private List<GameObject> _deactivateOnOffline;
    [SerializeField]
    private GameObject _rankedNormal;
    [SerializeField]
    private GameObject _rankedSearching;
    [SerializeField]
    private GameObject _rankedFound;
    /// <summary>
    /// Indexed by the same item index as the animations, so entries must follow the item order
    /// around the carousel.
    /// </summary>
    [SerializeField]
    private List<UnityEvent> _onItemClick;
    [SerializeField]
    private GameObject _firstLoginTrainingArrow;
    [SerializeField]
    private GameObject _firstLoginBlocker;
    [SerializeField]
    private float _sensitivity = 150f;
    [SerializeField]
    private float _treshold = 20f;

    private UserDataManager _userDataManager;

    private bool _isOnline;

    private void Awake() {
        _firstLoginTrainingArrow.SetActive(false);
        _firstLoginBlocker.SetActive(false);
    }

    private void Start() {
        Refresh(false);
    }

    private void OnQuitMenu() {
        SetFirstLoginEnabled(false);
    }

    public void SetFirstLoginEnabled(bool enabled) {
        Debug.Log("Enable first step : " + enabled);
        _firstLoginTrainingArrow.SetActive(enabled);
        _firstLoginBlocker.SetActive(enabled);
    }

    internal void RankedMatchmaking(bool searching) {
        _rankedFound.SetActive(false);
        _rankedNormal.SetActive(!searching);
        _rankedSearching.SetActive(searching);
    }

    public void MatchFound() {
        _rankedFound.SetActive(true);
        _rankedNormal.SetActive(false);
        _rankedSearching.SetActive(false);
    }

    /// <summary>
    /// Current item index, taken from the snapped angle divided by the angle between items.
    /// </summary>
    private int _itemIndex;

    public void OnEnable() {
        _anims[_itemIndex].Play();
    }

    /// <summary>
    /// Poses the object at the clip's first frame and leaves the clip disabled, so a stopped item
    /// does not stay frozen mid animation.
    /// </summary>
    private void SampleFirstFrame(Animation anim, string clipName) {
        anim.clip = anim.GetClip(clipName);
        anim[clipName].enabled = true;
        anim[clipName].weight = 1;
        anim[clipName].normalizedTime = 0.0f;
        anim.Sample();
        anim[clipName].enabled = false;
    }

    private float _rotationValue;

    private float _startValue;

    public void OnDragBegin(object eventObject) {
        if (_itemIndex >= 0 && _itemIndex < _anims.Count) {
            _anims[_itemIndex].Stop();
            SampleFirstFrame(_anims[_itemIndex], _anims[_itemIndex].clip.name);
        }
        var pedData = eventObject as PointerEventData;
        // Marking the pointer as not eligible for a click keeps the release at the end of a drag
        // from firing a click.
        pedData.eligibleForClick = false;

        //CloseMatchmming Popup
        var popup = FindObjectOfType<MatchmakingController>();
        if (popup != null) {
            popup.Close();
        }

        _rotationValue = _root.eulerAngles.y;
        var angleDelta = 360 / _items.Count;

        // The drag starts from the root's angle rounded to the nearest item angle. With four items
        // angleDelta is 90, so a root at 100 degrees starts from 90.
        _startValue = Mathf.Round(_rotationValue / angleDelta) * angleDelta;
        if (LeanTween.isTweening(_root.gameObject)) {
            LeanTween.cancel(_root.gameObject);
        }
    }

    /// <summary>
    /// Snaps back to the start angle unless the drag moved more than _treshold degrees. Past that,
    /// it moves exactly one item in the drag's direction, however far the drag went. With four
    /// items, a start of 90 and a drag to 55 give a delta of -35, so newValue is 0.
    /// </summary>
    public void OnDragEnd(object eventObject) {
        var angleDelta = 360 / _items.Count;
        var newValue = Mathf.RoundToInt(_startValue / angleDelta) * angleDelta;

        var deltaValue = _rotationValue - _startValue;
        if (Mathf.Abs(deltaValue) > _treshold) {
            if (deltaValue > 0) {
                newValue = Mathf.RoundToInt((_startValue + angleDelta) / angleDelta) * angleDelta;
            }
            else {
                newValue = Mathf.RoundToInt((_startValue - angleDelta) / angleDelta) * angleDelta;
            }
        }

        _itemIndex = newValue;
        // Wraps the snapped angle into an index: -90 becomes 270 and then 3, while 0 and 360 both
        // become 0. The clamp keeps the index inside the animation list.
        if (_itemIndex <= 0) {
            _itemIndex += 360;
        }
        _itemIndex %= 360;
        _itemIndex = _itemIndex / angleDelta;
        _itemIndex = Mathf.Clamp(_itemIndex, 0, _anims.Count - 1);
        _anims[_itemIndex].Play();

        LeanTween.rotate(_root.gameObject, new Vector3(0, newValue, 0), .2f)
            .setEase(LeanTweenType.easeOutCirc);
    }

    public void OnDrag(object eventObject) {
        var pedData = eventObject as PointerEventData;
        pedData.eligibleForClick = false;

        // A drag across the full screen width turns the root by _sensitivity degrees; dragging
        // right lowers the angle.
        _rotationValue -= pedData.delta.x / Screen.width * _sensitivity;
        _root.localEulerAngles = new Vector3(0, _rotationValue, 0);
    }

    /// <summary>
    /// Steps one item back by the same snap and index rules as a drag end, with a slower tween that
    /// overshoots slightly.
    /// </summary>
    public void OnClickPrevious() {
        _itemIndex = Mathf.Clamp(_itemIndex, 0, _anims.Count - 1);
        _anims[_itemIndex].Stop();
        SampleFirstFrame(_anims[_itemIndex], _anims[_itemIndex].clip.name);

        _rotationValue = _root.eulerAngles.y;
        var angleDelta = 360 / _items.Count;

        _startValue = Mathf.Round(_rotationValue / angleDelta) * angleDelta;
        var newValue = Mathf.RoundToInt((_startValue - angleDelta) / angleDelta) * angleDelta;

        _itemIndex = newValue;
        if (_itemIndex <= 0) {
            _itemIndex += 360;
        }
        _itemIndex %= 360;
        _itemIndex = _itemIndex / angleDelta;
        _itemIndex = Mathf.Clamp(_itemIndex, 0, _anims.Count - 1);
        _anims[_itemIndex].Play();

        LeanTween.rotate(_root.gameObject, new Vector3(0, newValue, 0), .5f)
            .setEase(LeanTweenType.easeOutBack);
    }

    /// <summary>
    /// Mirror of OnClickPrevious, stepping one item forward.
    /// </summary>
    public void OnClickNext() {
        _itemIndex = Mathf.Clamp(_itemIndex, 0, _anims.Count - 1);
        _anims[_itemIndex].Stop();
        SampleFirstFrame(_anims[_itemIndex], _anims[_itemIndex].clip.name);

        _rotationValue = _root.eulerAngles.y;
        var angleDelta = 360 / _items.Count;

        _startValue = Mathf.Round(_rotationValue / angleDelta) * angleDelta;
        var newValue = Mathf.RoundToInt((_startValue + angleDelta) / angleDelta) * angleDelta;
        _itemIndex = newValue;
        if (_itemIndex <= 0) {
            _itemIndex += 360;
        }
        _itemIndex %= 360;
        _itemIndex = _itemIndex / angleDelta;
        _itemIndex = Mathf.Clamp(_itemIndex, 0, _anims.Count - 1);
        _anims[_itemIndex].Play();

        LeanTween.rotate(_root.gameObject, new Vector3(0, newValue, 0), .5f)
            .setEase(LeanTweenType.easeOutBack);
    }

    public void OnClickSelected() {
        _onItemClick[_itemIndex].Invoke();
    }

    /// <summary>
    /// Offline-only objects are shown while disconnected and online-only objects while connected;
    /// _isOnline records the state applied.
    /// </summary>
    private void Refresh(bool connected) {
        _isOnline = connected;
        foreach (var item in _activateOnOffline) {
            item.SetActive(!connected);
        }

        foreach (var item in _deactivateOnOffline) {
            item.SetActive(connected);
        }
    }

    /// <summary>
    /// Checks GameSparks authentication every frame but refreshes only when it differs from the
    /// state last applied. Start applies the offline state first.
    /// </summary>
    private void Update() {
        if (GameSparks.Core.GS.Authenticated != _isOnline) {
            Refresh(GameSparks.Core.GS.Authenticated);
        }
    }
}
