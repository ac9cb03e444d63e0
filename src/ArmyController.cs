/*
 * Drives the army customisation menu: a carousel of piece views placed on five anchor transforms,
 * with point allocation for speed and cooldown, skin cycling and king crown selection. OnEnterMenu
 * places the centre view and its two neighbours, subscribes to purchase and crown-selection
 * events, then refreshes the stats, the king and the skins. OnQuitMenu removes those listeners and
 * saves the profile. Drag or button input starts a coroutine that shifts the index by one,
 * wrapping around, and tweens four views; _isMoving makes a move requested during another move do
 * nothing. Slider changes raise or lower profile stats within the available points, and
 * RefreshStatView rewrites the panel from the profile afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ArmyController : MonoBehaviour
{
    [SerializeField] private Text _availablePoint;
    [SerializeField] private List<ArmyPieceView> _armyViews;

    /// <summary>
    /// Five anchors form the carousel track. In and out flank the centre slot; far-in and far-out
    /// are the points views come from or go to during a move.
    /// </summary>
    [SerializeField] private Transform _farInNode;
    [SerializeField] private Transform _inNode;
    [SerializeField] private Transform _centerNode;
    [SerializeField] private Transform _outNode;
    [SerializeField] private Transform _farOutNode;

    [SerializeField] private Text _currentPieceName;
    [SerializeField] private Text _currentPieceLevel;
    [SerializeField] private Slider _speedSlider;
    [SerializeField] private Slider _cooldownSlider;
    [SerializeField] private GameObject _statsView;
    [SerializeField] private GameObject _itemView;
    [SerializeField] private ArmyCrownSelectionView _crownView;
    [SerializeField] private GameObject _pointAvailable;
    [SerializeField] private GameObject _noPointAvailable;
    [SerializeField] private Image _skinBtnImage;

    [SerializeField] private AudioClip _onAddPoint;
    [SerializeField] private AudioClip _onRemovePoint;

    [SerializeField] private Animator _noPointAnimator;


    private int _assignedPoint;

    /// <summary>
    /// Index into _armyViews of the view at the centre anchor, kept in 0..Count-1 by wrapping at
    /// both ends.
    /// </summary>
    private int _currentPieceIndex = 0;
    /// <summary>
    /// Set while a carousel move's tweens run, so overlapping move requests are dropped.
    /// </summary>
    private bool _isMoving = false;
    
    /// <summary>
    /// Chooses the home or away skin of the current set. RefreshSkin applies it to all views, and
    /// RefreshKingView then puts the king back on the home skin.
    /// </summary>
    private bool _useHome = true;
    private GameDataManager _gameDataManager;

    private float _oldSpeedValue;

    /// <summary>
    /// Crown previewed on the king, which may be one the player does not own. Null means
    /// RefreshKingView falls back to the equipped item.
    /// </summary>
    private Item _currentItem;

    private void Start()
    {
    }

    private void OnDestroy()
    {
    }

    public void OnEnterMenu()
    {
        QuickPurchaseController.Instance.OnPurchaseOver.AddListener(OnPurchaseOver);

        // Cleared on entry so the king starts from the equipped crown, not a preview left from the
        // last visit.
        _currentItem = null;
        
        _gameDataManager = FindObjectOfType<GameDataManager>();

        // Only three views are placed here; the rest keep their old positions. With four views and
        // index 0, view 0 goes to centre, view 1 to in and view 3 to out.
        _armyViews[_currentPieceIndex].gameObject.transform.position = _centerNode.transform.position;

        var nextIndex = _currentPieceIndex + 1 < _armyViews.Count ? _currentPieceIndex + 1 : 0;
        _armyViews[nextIndex].transform.position = _inNode.transform.position;

        var prevIndex = _currentPieceIndex - 1 >= 0 ? _currentPieceIndex - 1 : _armyViews.Count - 1;
        _armyViews[prevIndex].transform.position = _outNode.transform.position;

        _crownView.OnSelectItem.AddListener(OnCrownSelected);
        
        RefreshStatView();
        RefreshKingView(true);
        RefreshSkin();
    }


    /// <summary>
    /// Needs the profile to report more than one skin set; otherwise a localized error is shown and
    /// the equipped set is kept.
    /// </summary>
    public void SelectNextSkin()
    {
        if (UserDataManager.Instance.UserProfile.GetSkinSetCount() <= 1)
        {
            ErrorPopupController.Instance.ShowError("txt_noskingotoshop".Localize(), true);
            return;
        }

        var skinSets = GameDataManager.Instance.SkinSets;

        int index = skinSets.IndexOf(GameDataManager.Instance.GetCurrentSkinSet());

        // Walks forward from the current set, wrapping at the end, until it finds a set in the
        // inventory. With sets A, B, C, current B and only A and B owned, it checks C, skips it,
        // wraps to A and equips A.
        do
        {
            index++;
            if (index >= skinSets.Count)
            {
                index = 0;
            }
        } while (!UserDataManager.Instance.UserProfile.Inventory.Contains(skinSets[index].Id));

        UserDataManager.Instance.UserProfile.EquippedSkinSet = skinSets[index].Id;
        RefreshSkin();
    }

    public void ToggleSkinMode()
    {
        _useHome = !_useHome;
        RefreshSkin();
    }

    /// <summary>
    /// Sets the skin button to the current set's image and applies that set's home or away skin,
    /// chosen by _useHome, to each view in _armyViews.
    /// </summary>
    void RefreshSkin()
    {
        _skinBtnImage.sprite = GameDataManager.Instance.GetCurrentSkinSet().BtnImage;
        
        for (int i = 0; i < _armyViews.Count; i++)
        {
            var skinSet = GameDataManager.Instance.GetCurrentSkinSet();
            
            var view = _armyViews[i];
            view.SetSkin(_useHome ? skinSet.SkinHome : skinSet.SkinAway);
        }
    }

    /// <summary>
    /// Fills the crown selector and shows the previewed crown on the king. noAnim is true on menu
    /// entry so the equip animation does not play then.
    /// </summary>
    void RefreshKingView(bool noAnim = false)
    {
        // Find returns null when no view has the King type, so _armyViews must contain a king
        // view.
        var kingView = _armyViews.Find((v) => v.Type == PieceType.King);

        if (_currentItem == null)
        {
            _currentItem = GameDataManager.Instance.GetEquippedItem();
        }

        var pieceData = GameDataManager.Instance.GetPieceData(PieceType.King);
        var items = new List<Item>(pieceData.AvailableItems);
        // Hidden store items stay listed only when owned. An owned hidden crown still appears,
        // while an unowned hidden one is dropped.
        items.RemoveAll(i => i.HideInStore && !UserDataManager.Instance.UserProfile.Inventory.Contains(i.Id));

        _crownView.Show(items, _currentItem);

        kingView.SetSkin(GameDataManager.Instance.GetCurrentSkinSet().SkinHome);
        kingView.SetItem(_currentItem, noAnim);
    }

    /// <summary>
    /// Any selected crown is previewed on the king, but it is written to the profile as equipped
    /// only if the player owns it. An unowned crown stays a preview.
    /// </summary>
    void OnCrownSelected(Item item)
    {
        var hasItem = UserDataManager.Instance.UserProfile.Inventory.Contains(item.Id);
        _currentItem = item;

        RefreshKingView();

        if (hasItem)
        {
            UserDataManager.Instance.UserProfile.KingEquippedCrown = item.Id;
        }
    }

    /// <summary>
    /// Equips the purchased item if it is in the inventory afterwards; otherwise the king view is
    /// only refreshed and keeps the current preview.
    /// </summary>
    void OnPurchaseOver(string itemId)
    {
        if (UserDataManager.Instance.UserProfile.Inventory.Contains(itemId))
        {
            UserDataManager.Instance.UserProfile.KingEquippedCrown = itemId;
        }

        RefreshKingView();
    }

    /// <summary>
    /// Removes the listeners that OnEnterMenu added, so repeated visits don't stack purchase or
    /// crown callbacks.
    /// </summary>
    public void OnQuitMenu()
    {
        QuickPurchaseController.Instance.OnPurchaseOver.RemoveListener(OnPurchaseOver);
        _crownView.OnSelectItem.RemoveListener(OnCrownSelected);
        // Profile changes made in the menu are saved here on leaving.
        FindObjectOfType<UserDataManager>().SaveArmyProfile();
    }

    /// <summary>
    /// Moves the carousel one step forward. The new centre view tweens to centre, its successor is
    /// snapped to far-in and tweened to in, the old centre goes to out, and the one before it goes
    /// to far-out. With 4 views and index 3, the index wraps to 0, next is 1, prev is 3 and
    /// prevPrev is 2. The four indices differ only with at least four views.
    /// </summary>
    IEnumerator GoToNextPosition()
    {
        if (!_isMoving)
        {
            _currentPieceIndex = _currentPieceIndex + 1 < _armyViews.Count ? _currentPieceIndex + 1 : 0;

            float transitionDuration = 0.25f;

            _isMoving = true;

            LeanTween.move(_armyViews[_currentPieceIndex].gameObject, _centerNode.transform.position,
                transitionDuration);

            var nextIndex = _currentPieceIndex + 1 < _armyViews.Count ? _currentPieceIndex + 1 : 0;

            _armyViews[nextIndex].transform.position = _farInNode.transform.position;
            LeanTween.move(_armyViews[nextIndex].gameObject, _inNode.transform.position,
                transitionDuration);

            var prevIndex = _currentPieceIndex - 1 >= 0 ? _currentPieceIndex - 1 : _armyViews.Count - 1;
            LeanTween.move(_armyViews[prevIndex].gameObject, _outNode.transform.position, transitionDuration);

            var prevPrevIndex = prevIndex - 1 >= 0 ? prevIndex - 1 : _armyViews.Count - 1;
            LeanTween.move(_armyViews[prevPrevIndex].gameObject, _farOutNode.transform.position, transitionDuration);
            
            // The stats change at the start of the move, before the tweens finish.
            RefreshStatView();

            // Only the centre view's tween is awaited. All four tweens share the same 0.25 s
            // duration.
            while (LeanTween.isTweening(_armyViews[_currentPieceIndex].gameObject))
            {
                yield return null;
            }

            _isMoving = false;
        }
    }

    /// <summary>
    /// Mirror of GoToNextPosition: nextIndex is the out-side neighbour, snapped to far-out and
    /// tweened to out, and prevIndex and prevPrevIndex are on the in side. With 4 views and index
    /// 0, the index becomes 3, nextIndex is 2, prevIndex is 0 and prevPrevIndex is 1.
    /// </summary>
    IEnumerator GoToPrevPosition()
    {
        if (!_isMoving)
        {
            _currentPieceIndex = _currentPieceIndex - 1 >= 0 ? _currentPieceIndex - 1 : _armyViews.Count - 1;

            float transitionDuration = 0.25f;

            _isMoving = true;

            LeanTween.move(_armyViews[_currentPieceIndex].gameObject, _centerNode.transform.position,
                transitionDuration);

            var nextIndex = _currentPieceIndex - 1 >= 0 ? _currentPieceIndex - 1 : _armyViews.Count - 1;

            _armyViews[nextIndex].transform.position = _farOutNode.transform.position;
            LeanTween.move(_armyViews[nextIndex].gameObject, _outNode.transform.position,
                transitionDuration);

            var prevIndex = _currentPieceIndex + 1 < _armyViews.Count ? _currentPieceIndex + 1 : 0;
            LeanTween.move(_armyViews[prevIndex].gameObject, _inNode.transform.position, transitionDuration);

            var prevPrevIndex = prevIndex + 1 < _armyViews.Count ? prevIndex + 1 : 0;
            LeanTween.move(_armyViews[prevPrevIndex].gameObject, _farInNode.transform.position, transitionDuration);
            
            RefreshStatView();

            while (LeanTween.isTweening(_armyViews[_currentPieceIndex].gameObject))
            {
                yield return null;
            }

            _isMoving = false;
        }
    }

    /// <summary>
    /// Public wrappers so UI events can start the move coroutines.
    /// </summary>
    public void CallGoToNextPosition()
    {
        StartCoroutine(GoToNextPosition());
    }

    public void CallGoToPrevPosition()
    {
        StartCoroutine(GoToPrevPosition());
    }

    /// <summary>
    /// The argument must be a PointerEventData, or data is null. A per-event horizontal delta of
    /// -25 moves next, +25 moves previous, and anything between -20 and 20 does nothing.
    /// </summary>
    public void OnDrag(object eventObject)
    {
        var data = eventObject as PointerEventData;
        var horizontalDrag = data.delta.x;

        if (horizontalDrag < -20.0f)
        {
            CallGoToNextPosition();
        }
        else if (horizontalDrag > 20.0f)
        {
            CallGoToPrevPosition();
        }
    }

    /// <summary>
    /// Compares the slider value with the stored cooldown. A value at or above the piece maximum is
    /// ignored. A rise from 2 to 5 is stored only if at least 3 points are available; otherwise the
    /// no-point animation plays. A drop is stored down to 0. The (int) cast truncates fractional
    /// values.
    /// </summary>
    public void OnCooldownValueChange(float value)
    {
        var view = _armyViews[_currentPieceIndex];
        var maxCooldown = _gameDataManager.GetPieceMaxCooldown(view.Type);
        if (value < maxCooldown)
        {
            var oldCooldownValue = UserDataManager.Instance.UserProfile.GetPieceCooldown(view.Type);
            if (oldCooldownValue < value)
            {
                if (value - oldCooldownValue <= UserDataManager.Instance.UserProfile.AvailablePoint)
                {
                    AudioManager.Instance.Play(_onAddPoint);
                    UserDataManager.Instance.UserProfile.SetPieceCooldown(view.Type, (int) value);
                }
                else
                {
                    _noPointAnimator.SetTrigger("NoPoint");
                }
            }
            else if (oldCooldownValue > value && value >= 0.0f)
            {
                AudioManager.Instance.Play(_onRemovePoint);
                UserDataManager.Instance.UserProfile.SetPieceCooldown(view.Type, (int) value);
            }
        }

        // RefreshStatView writes the stored value back into the slider, so an ignored or rejected
        // value does not stay on it.
        RefreshStatView();
    }
    
    /// <summary>
    /// Changes the slider by one step; no point check happens here.
    /// </summary>
    public void OnCooldownPlusClick()
    {
        _cooldownSlider.value++;
    }
    
    public void OnCooldownMinusClick()
    {
        _cooldownSlider.value--;
    }

    /// <summary>
    /// Follows the same rules as OnCooldownValueChange, using the piece's speed and maximum speed.
    /// </summary>
    public void OnSpeedValueChange(float value)
    {
        var view = _armyViews[_currentPieceIndex];
        var maxSpeed = _gameDataManager.GetPieceMaxSpeed(view.Type);
        if (value < maxSpeed)
        {
            var oldSpeedValue = UserDataManager.Instance.UserProfile.GetPieceSpeed(view.Type);
            if (oldSpeedValue < value)
            {
                if (value - oldSpeedValue <= UserDataManager.Instance.UserProfile.AvailablePoint)
                {
                    AudioManager.Instance.Play(_onAddPoint);
                    UserDataManager.Instance.UserProfile.SetPieceSpeed(view.Type, (int) value);
                }
                else
                {
                    _noPointAnimator.SetTrigger("NoPoint");
                }
            }
            else if (oldSpeedValue > value && value >= 0.0f)
            {
                AudioManager.Instance.Play(_onRemovePoint);
                UserDataManager.Instance.UserProfile.SetPieceSpeed(view.Type, (int) value);
            }
        }

        RefreshStatView();
    }
    
    public void OnSpeedPlusClick()
    {
        _speedSlider.value++;
    }

    public void OnSpeedMinusClick()
    {
        _speedSlider.value--;
    }

    /// <summary>
    /// Rebuilds the panel for the centre view. A king shows the item panel instead of the stats
    /// panel, and the name, level, slider positions and point counter come from the profile.
    /// </summary>
    private void RefreshStatView()
    {
        var view = _armyViews[_currentPieceIndex];

        _statsView.SetActive(view.Type != PieceType.King);
        _itemView.SetActive(view.Type == PieceType.King);

        _currentPieceName.text = view.Name.Localize();
        _speedSlider.value = UserDataManager.Instance.UserProfile.GetPieceSpeed(view.Type);
        _cooldownSlider.value = UserDataManager.Instance.UserProfile.GetPieceCooldown(view.Type);

        var level = UserDataManager.Instance.UserProfile.GetPieceLevel(view.Type);
        _currentPieceLevel.text = string.Format("txt_lvlnbr".Localize(level.ToString()));

        // With zero points the counter text is left unchanged; only the no-point indicator is
        // switched on, and only if it is not already active.
        if (UserDataManager.Instance.UserProfile.AvailablePoint == 0)
        {
            _pointAvailable.SetActive(false);
            if (!_noPointAvailable.activeSelf)
            {
                _noPointAvailable.SetActive(true);
            }
        }
        else
        {
            _pointAvailable.SetActive(true);
            _noPointAvailable.SetActive(false);
            _availablePoint.text = UserDataManager.Instance.UserProfile.AvailablePoint.ToString();
        }
    }
}
