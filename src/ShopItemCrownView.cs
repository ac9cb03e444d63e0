/*
 * Shop entry for a crown item. Show stores the item and fills the price, localized name and icon,
 * and OnClick raises OnShopItemClickEvent with the stored item for ShopController.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class OnShopItemCrownClick : UnityEvent<Item> { };

public class ShopItemCrownView : MonoBehaviour
{
	[SerializeField]
	private Text _price;

	[SerializeField]
	private Text _name;
	[SerializeField]
	private Image _icon;

	private Item _item;

	public OnShopItemCrownClick OnShopItemClickEvent = new OnShopItemCrownClick();

	public void Show(Item item)
	{
        _item = item;
        _price.text = item.Price.ToString();
		_name.text = item.Name.Localize();
		_icon.sprite = item.InMenuIcon;
	}

	public void OnClick()
	{
		OnShopItemClickEvent.Invoke(_item);
	}
}
