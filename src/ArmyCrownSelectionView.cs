/*
 * Shows one crown at a time from the list given to Show and lets the player page through it with
 * drags or buttons, wrapping at both ends. Each step plays an out animation, swaps the icon and
 * texts, shows the buy panel when the item is not owned, raises OnSelectItem and plays an in
 * animation. _isMoving drops further steps until that sequence ends. OnClick passes the displayed
 * item to the quick-purchase flow.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// UnityEvent subclass so listeners receive the selected Item as a typed argument.
/// </summary>
public class SelectItemEvent : UnityEvent<Item>
{
}

public class ArmyCrownSelectionView : MonoBehaviour
{
    [SerializeField] private GameObject _itemPrefab;
    [SerializeField] private Image _itemImage;
    [SerializeField] private Text _itemTitle;
    [SerializeField] private Animation _animation;

    [SerializeField] private GameObject _equipItemRoot;
    [SerializeField] private GameObject _buyItemRoot;

    [SerializeField] private Text _kingName;
    [SerializeField] private Text _shortDescription;
    [SerializeField] private Text _longDescription;
    
    public SelectItemEvent OnSelectItem = new SelectItemEvent();
    
    private List<Item> _items;
    private bool _isMoving;
    private int _currentItemIndex;
    
    /// <summary>
    /// Replaces the list and shows currentItem at once, with no animation and no OnSelectItem
    /// event. If currentItem is not in items, IndexOf gives -1, and the next step forward lands on
    /// 0.
    /// </summary>
    public void Show(List<Item> items, Item currentItem)
    {
        _items = items;
        _currentItemIndex = _items.IndexOf(currentItem);

        _itemImage.sprite = currentItem.InMenuIcon;
        _itemTitle.text = currentItem.Name.Localize();
        _kingName.text = currentItem.KingName.Localize();
        _shortDescription.text = currentItem.ShortDescription.Localize();
        _longDescription.text = currentItem.LongDescription.Localize();


        var ownItem = UserDataManager.Instance.UserProfile.Inventory.Contains(currentItem.Id);
        _buyItemRoot.SetActive(!ownItem);
    }

    /// <summary>
    /// The argument must be a PointerEventData. The threshold here is 10 units per event, half the
    /// carousel's.
    /// </summary>
    public void OnDrag(object eventObject)
    {
        var data = eventObject as PointerEventData;
        var horizontalDrag = data.delta.x;

        if (horizontalDrag < -10.0f)
        {
            StartCoroutine(GoToNextPosition());
        }
        else if (horizontalDrag > 10.0f)
        {
            StartCoroutine(GoToPrevPosition());
        }
    }

    public void OnClickPrevious()
    {
        StartCoroutine(GoToPrevPosition());
    }

    public void OnClickNext()
    {
        StartCoroutine(GoToNextPosition());
    }

    /// <summary>
    /// Runs one full item change; the caller has already moved _currentItemIndex before the out
    /// animation starts.
    /// </summary>
    private IEnumerator ShowItem()
    {
        _isMoving = true;

        _animation.Play("ItemViewOut");
        while (_animation.IsPlaying("ItemViewOut"))
        {
            yield return null;
        }

        var currentItem = _items[_currentItemIndex];

        _itemImage.sprite = currentItem.InMenuIcon;
        _itemTitle.text = currentItem.Name.Localize();
        _kingName.text = currentItem.KingName.Localize();
        _shortDescription.text = currentItem.ShortDescription.Localize();
        _longDescription.text = currentItem.LongDescription.Localize();

        var ownItem = UserDataManager.Instance.UserProfile.Inventory.Contains(currentItem.Id);
        _buyItemRoot.SetActive(!ownItem);

        // Raised after the panel texts change and before the in animation, so listeners update the
        // king preview while the panel animates back in.
        OnSelectItem.Invoke(_items[_currentItemIndex]);

        _animation.Play("ItemViewIn");
        while (_animation.IsPlaying("ItemViewIn"))
        {
            yield return null;
        }

        _isMoving = false;
    }

    private IEnumerator GoToNextPosition()
    {
        if (!_isMoving)
        {
            _currentItemIndex++;
            if (_currentItemIndex >= _items.Count)
            {
                _currentItemIndex = 0;
            }

            // Waiting on the nested coroutine keeps this one running until ShowItem ends.
            yield return StartCoroutine(ShowItem());
        }
    }

    private IEnumerator GoToPrevPosition()
    {
        if (!_isMoving)
        {
            _currentItemIndex--;

            if (_currentItemIndex < 0)
            {
                _currentItemIndex = _items.Count - 1;
            }

            yield return StartCoroutine(ShowItem());
        }
    }

    /// <summary>
    /// Opens the purchase flow for the displayed item, owned or not.
    /// </summary>
    public void OnClick()
    {
        QuickPurchaseController.Instance.Show(_items[_currentItemIndex]);
    }
}
