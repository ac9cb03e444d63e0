/*
 * Shop entry for a real-money pack, filled from the store's BillingProduct and the matching game
 * Product. ShowItem does nothing when the Product is null, so the entry keeps its prefab labels
 * and OnClick raises the event with a null product.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;

public class OnShopItemClick : UnityEvent<BillingProduct> { };

public class ShopItemView : MonoBehaviour
{
	[SerializeField]
	private Text _price;

    [SerializeField]
    private Text _paCount;

	[SerializeField]
	private Text _name;
	[SerializeField]
	private Image _icon;

	private BillingProduct _product;

	public OnShopItemClick OnShopItemClickEvent = new OnShopItemClick();

	public void ShowItem(BillingProduct billingProduct, Product productData)
	{
		if (productData != null)
		{
			_name.text = productData.Name.Localize();
			_paCount.text = productData.Amount.ToString();
			_price.text = billingProduct.LocalizedPrice;
			_product = billingProduct;
            _icon.sprite = productData.Icon;
		}
	}

	public void OnClick()
	{
		OnShopItemClickEvent.Invoke(_product);
	}
}
