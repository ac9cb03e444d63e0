/*
 * Builds the shop screen's two tabs and routes purchases to QuickPurchaseController. OnEnterMenu
 * subscribes to the native Billing events and asks the store for billing products until one answer
 * is non-empty. It then fills the lists at once, and the store's answer rebuilds them.
 * ShopProducts destroys and recreates every entry: a pack per billing product plus the video
 * reward entry in the IAP tab, and unowned crowns and skin sets in the item tab. OnQuitMenu
 * unsubscribes, so enter and quit calls must come in pairs.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;

public class ShopController : MonoBehaviour
{
    [SerializeField]
    private GameObject _packPrefab;

    [SerializeField]
    private GameObject _itemPrefab;

    [SerializeField]
    private GameObject _skinSetPrefab;

    [SerializeField]
    private GameObject _videoIap;

    [SerializeField]
    private Transform _iapRoot;

    [SerializeField]
    private Transform _itemRoot;

    [SerializeField]
    private GameObject _iapTab;

    [SerializeField]
    private GameObject _itemTab;

    [SerializeField]
    private Color _selectedTab;

    [SerializeField]
    private Color _unselectedTab;

    [SerializeField]
    private Button _iapButton;

    [SerializeField]
    private Button _itemButton;


    /// <summary>
    /// Highlights the IAP tab button, shows its panel and replays the panel's default animation.
    /// </summary>
    public void ShowIAP()
    {
        _iapButton.targetGraphic.color = _selectedTab;
        _itemButton.targetGraphic.color = _unselectedTab;
        _iapTab.SetActive(true);
        _itemTab.SetActive(false);
        _iapTab.GetComponent<Animation>().Play();
    }

    /// <summary>
    /// Mirror of ShowIAP for the item tab.
    /// </summary>
    public void ShowItem()
    {
        _iapButton.targetGraphic.color = _unselectedTab;
        _itemButton.targetGraphic.color = _selectedTab;
        _iapTab.SetActive(false);
        _itemTab.SetActive(true);
        _itemTab.GetComponent<Animation>().Play();
    }

    /// <summary>
    /// Set only once a request returns a non-empty list, so each menu entry repeats the request
    /// until then.
    /// </summary>
    private bool _productRequested = false;
    /// <summary>
    /// Products last shown. It starts as the configured list and is replaced by the store's answer
    /// when that answer is non-empty.
    /// </summary>
    private BillingProduct[] _regProductsList = null;

    public void OnEnterMenu()
    {
        Billing.DidFinishRequestForBillingProductsEvent += DidFinishRequestForBillingProductsEvent;
        Billing.DidFinishProductPurchaseEvent += DidFinishProductPurchaseEvent;

        DRAVETIA.SingletonUnity<DRAVETIA.FireRooster>.Instance.RecordEvent(new DRAVETIA.Event.EventStoreOpened());
        Debug.Log("#DRAVETIA: STORE OPENED");

        if (!_productRequested)
        {
            // Asynchronous; the answer comes through DidFinishRequestForBillingProductsEvent,
            // which rebuilds the lists.
            NPBinding.Billing.RequestForBillingProducts(NPSettings.Billing.Products);
        }
        // Built at once from whatever list is available, so the tabs are filled while the request
        // is pending.
        ShowProducts();
    }

    private void ShowProducts()
    {
        // Falls back to the configured products until the store answers with a non-empty list.
        if (_regProductsList == null || _regProductsList.Length == 0)
        {
            _regProductsList = NPSettings.Billing.Products;
        }

        // Every child of both roots is destroyed so repeated rebuilds do not duplicate entries;
        // Destroy takes effect at the end of the frame.
        foreach (Transform t in _iapRoot)
        {
            Destroy(t.gameObject);
        }

        foreach (Transform t in _itemRoot)
        {
            Destroy(t.gameObject);
        }

        if (_regProductsList != null)
        {
            foreach (BillingProduct product in _regProductsList)
            {
                GameObject go = Instantiate(_packPrefab);
                go.transform.SetParent(_iapRoot, false);
                ShopItemView view = go.GetComponent<ShopItemView>();
                // Matches the store product to game data by identifier. A null result makes
                // ShowItem leave that entry unfilled.
                Product productData = GameDataManager.Instance.Products.Find((p) => p.Id == product.ProductIdentifier);
                view.ShowItem(product, productData);
                view.OnShopItemClickEvent.AddListener(OnClickPurchase);
            }
        }

        // The video reward entry is always appended after the packs.
        GameObject videoIapGO = Instantiate(_videoIap);
        videoIapGO.transform.SetParent(_iapRoot, false);

        // Only king-piece items are offered, skipping hidden ones and those already in the
        // inventory.
        foreach (Item item in GameDataManager.Instance.GetPieceData(PieceType.King).AvailableItems)
        {
            if (!item.HideInStore && !UserDataManager.Instance.UserProfile.Inventory.Contains(item.Id))
            {
                GameObject itemGO = Instantiate(_itemPrefab);
                itemGO.transform.SetParent(_itemRoot, false);
                ShopItemCrownView view = itemGO.GetComponent<ShopItemCrownView>();
                view.Show(item);
                view.OnShopItemClickEvent.AddListener(OnClickItemPurchase);
            }
        }

        foreach (SkinSet skinSet in GameDataManager.Instance.SkinSets)
        {
            // Owned skin sets are left out, so the rebuild after a purchase drops the bought one.
            if (!UserDataManager.Instance.UserProfile.Inventory.Contains(skinSet.Id))
            {
                GameObject skinsetGO = Instantiate(_skinSetPrefab);
                skinsetGO.transform.SetParent(_itemRoot, false);
                ShopSkinSetView view = skinsetGO.GetComponent<ShopSkinSetView>();
                view.Show(skinSet);
                view.OnShopSkinSetClickEvent.AddListener(OnClickSkinSetPurchase);
            }
        }
    }

    /// <summary>
    /// Opens the popup for the skin set, then makes sure this shop hears when the purchase is over.
    /// </summary>
    private void OnClickSkinSetPurchase(SkinSet skinSet)
    {
        QuickPurchaseController.Instance.Show(skinSet);
        // Removed first so that repeated clicks keep a single listener.
        QuickPurchaseController.Instance.OnPurchaseOver.RemoveListener(OnPurchaseOver);
        QuickPurchaseController.Instance.OnPurchaseOver.AddListener(OnPurchaseOver);
    }

    private void OnClickItemPurchase(Item item)
    {
        QuickPurchaseController.Instance.Show(item);
        QuickPurchaseController.Instance.OnPurchaseOver.RemoveListener(OnPurchaseOver);
        QuickPurchaseController.Instance.OnPurchaseOver.AddListener(OnPurchaseOver);
    }

    /// <summary>
    /// Rebuilds both tabs so the newly owned item disappears from the item tab.
    /// </summary>
    private void OnPurchaseOver(string itemId)
    {
        ShowProducts();
    }

    /// <summary>
    /// A null or empty answer keeps the previous list and leaves _productRequested false, so the
    /// next menu entry asks again; the lists are rebuilt either way.
    /// </summary>
    private void DidFinishRequestForBillingProductsEvent(BillingProduct[] regProductsList, string _error)
    {
        if (regProductsList != null && regProductsList.Length > 0)
        {
            _regProductsList = regProductsList;
            _productRequested = true;
        }
        Debug.Log(string.Format("Billing products request finished. Error = {0}.", _error));
        ShowProducts();
    }

    /// <summary>
    /// Closes the popup first, then hands the transaction and its matching product to
    /// UserDataManager; a transaction whose identifier matches no product is skipped.
    /// </summary>
    private void DidFinishProductPurchaseEvent(BillingTransaction _finishedTransaction)
    {
        QuickPurchaseController.Instance.Close();

        if (_finishedTransaction != null && _regProductsList != null)
        {
            var billingProduct = _regProductsList.FirstOrDefault((p) => p.ProductIdentifier == _finishedTransaction.ProductIdentifier);
            if (billingProduct != null)
            {
                UserDataManager.Instance.VerifiedPurchaseItem(_finishedTransaction, billingProduct);
            }
        }
    }

    /// <summary>
    /// Removes the handlers added by OnEnterMenu; without it, each entry would add another handler.
    /// </summary>
    public void OnQuitMenu()
    {
        Billing.DidFinishRequestForBillingProductsEvent -= DidFinishRequestForBillingProductsEvent;
        Billing.DidFinishProductPurchaseEvent -= DidFinishProductPurchaseEvent;

        DRAVETIA.SingletonUnity<DRAVETIA.FireRooster>.Instance.RecordEvent(new DRAVETIA.Event.EventStoreClosed());
        Debug.Log("#DRAVETIA: STORE CLOSED");
    }

    /// <summary>
    /// Called by pack entries. Buy ignores the click if no Product data matches the identifier.
    /// </summary>
    public void OnClickPurchase(BillingProduct product)
    {
        if (product != null)
        {
            Product productData = GameDataManager.Instance.Products.Find((p) => p.Id == product.ProductIdentifier);
            QuickPurchaseController.Instance.Buy(product, productData);
        }
    }
}
