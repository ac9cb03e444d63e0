/*
 * Fills one shop item card with the item's localized name and menu icon. It shows either the buy
 * or the equip controls, depending on whether the player's inventory holds the item's id.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemView : MonoBehaviour {
    [SerializeField]
    private Text _title;
    [SerializeField]
    private Image _image;
    [SerializeField]
    private GameObject _buyItemRoot;
    [SerializeField]
    private GameObject _equipItemRoot;

    private bool _ownItem;

    public void SetItem(Item item) {
        _title.text = item.Name.Localize();
        _image.sprite = item.InMenuIcon;
        _ownItem = UserDataManager.Instance.UserProfile.Inventory.Contains(item.Id);
        _buyItemRoot.SetActive(!_ownItem);
        _equipItemRoot.SetActive(_ownItem);
    }

    public void OnClick() {

    }
}
