/*
 * Shop entry for a skin set. Show stores the set and fills the price, localized name and shop
 * icon. OnClick passes the stored set to OnShopSkinSetClickEvent, which ShopController uses to
 * open the purchase popup.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class OnShopSkinSetClick : UnityEvent<SkinSet> { };

public class ShopSkinSetView : MonoBehaviour
{
    [SerializeField]
    private Text _price;

    [SerializeField]
    private Text _name;
    [SerializeField]
    private Image _icon;

    private SkinSet _item;

    public OnShopSkinSetClick OnShopSkinSetClickEvent = new OnShopSkinSetClick();

    public void Show(SkinSet skinSet)
    {
        _item = skinSet;
        _price.text = skinSet.Price.ToString();
        _name.text = skinSet.Name.Localize();
        _icon.sprite = skinSet.ShopIcon;
    }

    public void OnClick()
    {
        OnShopSkinSetClickEvent.Invoke(_item);
    }
}
