/*
 * Drives a single purchase popup that opens either for a real-money billing product or for a crown
 * or skin set paid with in-game currency. Buy and the two Show overloads fill the same widgets and
 * record which kind of purchase is pending: a product in _billingItem, or an item id and type.
 * Confirm then branches on whichever is set. While disconnected, the openers show only the offline
 * panel. _isTransitioning gates opening and closing: it is raised when an in or out animation
 * starts and cleared by Update once neither clip plays, so calls made mid-animation are ignored. A
 * successful virtual purchase waits for a profile refresh before raising OnPurchaseOver and
 * closing.
 */
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;

public class QuickPurchaseController : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake and left unchanged by later ones; ShopController reaches
    /// the popup through this field.
    /// </summary>
    public static QuickPurchaseController Instance;

    [SerializeField]
    private GameObject _spinner;

    [SerializeField]
    private GameObject _itemRoot;

    [SerializeField]
    private GameObject _offlineRoot;

    [SerializeField]
    private Image _itemImage;

    [SerializeField]
    private Text _itemName;

    [SerializeField]
    private Text _itemLongDescription;

    [SerializeField]
    private Text _errorText;

    [SerializeField]
    private Animation _animation;

    [SerializeField]
    private Text _priceReal;

    [SerializeField]
    private Text _priceVirtual;

    [SerializeField]
    private Transform _confirmButton;

    [SerializeField]
    private Text _currencyValue;

    [SerializeField]
    private BlurController blur;

    /// <summary>
    /// True from the start of an in or out animation until Update sees neither clip playing. Buy,
    /// Show and Close do nothing while it is true, and DoCloseMenu polls it to learn when the out
    /// clip has ended.
    /// </summary>
    private bool _isTransitioning = false;

    /// <summary>
    /// Set only for virtual goods. A non-null value sends Confirm down the virtual-goods path, and
    /// Buy clears it so a billing product takes the other path.
    /// </summary>
    private string _currentItemId;
    /// <summary>
    /// Item type sent with the analytics event: "SkinSet" or "Crown", depending on which Show
    /// overload set it.
    /// </summary>
    private string _currentItemType;
    /// <summary>
    /// Signed currency change for the pending purchase. It holds the pack amount for billing
    /// products and the negated price for virtual goods, so a price of 250 is stored as -250.
    /// </summary>
    private int _virtualPrice;

    /// <summary>
    /// Pending real-money product. Show clears it so Confirm cannot fall through to a billing
    /// purchase after a virtual item was shown.
    /// </summary>
    private BillingProduct _billingItem;

    public int VirtualPrice { get { return _virtualPrice; } }

    /// <summary>
    /// Raised with the bought item id after the profile refresh that follows a virtual purchase;
    /// ShopController rebuilds its lists from it.
    /// </summary>
    public OnPurchaseOverEvent OnPurchaseOver = new OnPurchaseOverEvent();

    private void Awake()
    {
        // A second instance does not replace the first.
        if (Instance == null)
        {
            Instance = this;
        }
    }

    private void Start()
    {
        // The popup starts hidden, and Buy or Show reactivate it.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Opens the popup for a real-money pack. It is ignored while animating or when either argument
    /// is null, for example when ShopController finds no Product whose id matches the store
    /// identifier.
    /// </summary>
    public void Buy(BillingProduct product, Product productData)
    {
        if (!_isTransitioning && product != null && productData != null)
        {
            if (blur != null)
            {
                blur.Activate();
            }
            // Offline shows the popup with the offline panel in place of the item.
            if (UserDataManager.Instance.IsConnected)
            {
                _virtualPrice = productData.Amount;
                _errorText.text = string.Empty;
                // Clearing the id keeps Confirm from taking the virtual-goods branch for this
                // product.
                _currentItemId = null;
                _currentItemType = null;
                _billingItem = product;
                _itemImage.sprite = productData.Icon;
                _itemName.text = productData.Name.Localize();
                // Only the real-price row is shown; the virtual-price row is hidden two lines
                // below.
                _priceReal.transform.parent.gameObject.SetActive(true);
                _priceReal.text = product.LocalizedPrice;
                _priceVirtual.transform.parent.gameObject.SetActive(false);
                _itemLongDescription.text = productData.Description.Localize();
                // Shows how much currency the pack grants.
                _currencyValue.text = productData.Amount.ToString();
                _currencyValue.gameObject.SetActive(true);
                _offlineRoot.SetActive(false);
                _itemRoot.SetActive(true);
                _spinner.SetActive(false);
                _confirmButton.gameObject.SetActive(true);
                // Raised before activation so a second click during the in animation is ignored;
                // Update clears it when the clip ends.
                _isTransitioning = true;
                gameObject.SetActive(true);
                _animation.Play(animIn);
            }
            else
            {
                // Offline, only the panels are swapped, with the same in animation and the same
                // gating as the online path.
                _offlineRoot.SetActive(true);
                _itemRoot.SetActive(false);
                _spinner.SetActive(false);
                _isTransitioning = true;
                gameObject.SetActive(true);
                _animation.Play(animIn);
            }
        }
    }

    /// <summary>
    /// Opens the popup for a skin set paid with virtual currency, recording its id and the type
    /// "SkinSet" for Confirm.
    /// </summary>
    internal void Show(SkinSet item)
    {
        if (!_isTransitioning)
        {
            if (blur != null)
            {
                blur.Activate();
            }
            if (UserDataManager.Instance.IsConnected)
            {
                // Stored as a negative so PlayModifyCurrency subtracts the price: a price of 300
                // becomes -300.
                _virtualPrice = -1 * item.Price;
                _errorText.text = string.Empty;
                // Clearing the billing product makes Confirm treat this as a virtual-goods
                // purchase.
                _billingItem = null;
                _currentItemId = item.Id;
                _currentItemType = "SkinSet";
                _itemImage.sprite = item.ShopIcon;
                _itemName.text = item.Name.Localize();
                _priceVirtual.text = item.Price.ToString();
                _priceVirtual.transform.parent.gameObject.SetActive(true);
                _priceReal.transform.parent.gameObject.SetActive(false);
                _itemLongDescription.text = item.LongDescription.Localize();
                // The granted-amount label only applies to packs.
                _currencyValue.gameObject.SetActive(false);
                _offlineRoot.SetActive(false);
                _itemRoot.SetActive(true);
                _spinner.SetActive(false);
                _isTransitioning = true;
                _confirmButton.gameObject.SetActive(true);
                gameObject.SetActive(true);
                _animation.Play(animIn);
            }
            else
            {
                _offlineRoot.SetActive(true);
                _itemRoot.SetActive(false);
                _spinner.SetActive(false);
                _isTransitioning = true;
                gameObject.SetActive(true);
                _animation.Play(animIn);
            }
        }
    }

    /// <summary>
    /// Same flow as the SkinSet overload, applied to a crown item with the type "Crown" and the
    /// item's in-menu icon.
    /// </summary>
    internal void Show(Item item)
    {
        if (!_isTransitioning)
        {
            if (blur != null)
            {
                blur.Activate();
            }
            if (UserDataManager.Instance.IsConnected)
            {
                _virtualPrice = -1 * item.Price;
                _errorText.text = string.Empty;
                _billingItem = null;
                _currentItemId = item.Id;
                _currentItemType = "Crown";
                _itemImage.sprite = item.InMenuIcon;
                _itemName.text = item.Name.Localize();
                _priceVirtual.transform.parent.gameObject.SetActive(true);
                _priceVirtual.text = item.Price.ToString();
                _priceReal.transform.parent.gameObject.SetActive(false);
                _itemLongDescription.text = item.LongDescription.Localize();
                _currencyValue.gameObject.SetActive(false);
                _offlineRoot.SetActive(false);
                _itemRoot.SetActive(true);
                _spinner.SetActive(false);
                _isTransitioning = true;
                _confirmButton.gameObject.SetActive(true);
                gameObject.SetActive(true);
                _animation.Play(animIn);
            }
            else
            {
                _offlineRoot.SetActive(true);
                _itemRoot.SetActive(false);
                _spinner.SetActive(false);
                _isTransitioning = true;
                gameObject.SetActive(true);
                _animation.Play(animIn);
            }
        }
    }

    /// <summary>
    /// Waits until the refresh started in Confirm has answered to the end (its profile load raises
    /// OnUserDataRefreshed, with the item bought in the inventory) before notifying and closing, so
    /// that the loaded profile does not undo what listeners set, such as the crown equipped.
    /// </summary>
    private IEnumerator DoWaitForProfileUpdate(string itemId)
    {
        bool refreshed = false;
        // Kept in a variable so the exact same delegate can be removed once the refresh arrives.
        UnityEngine.Events.UnityAction onRefreshed = () => refreshed = true;
        UserDataManager.Instance.OnUserDataRefreshed.AddListener(onRefreshed);
        while (!refreshed)
        {
            yield return null;
        }
        // Removed after the flag flips so later refreshes no longer reach this finished coroutine.
        UserDataManager.Instance.OnUserDataRefreshed.RemoveListener(onRefreshed);
        // Listeners are notified before Close starts, so ShopController rebuilds its lists while
        // the popup plays its out animation.
        OnPurchaseOver.Invoke(itemId);
        Close();
    }

    /// <summary>
    /// Sends the pending purchase: a GameSparks BuyVirtualGoodsRequest when an item id is set,
    /// otherwise a native billing purchase for _billingItem. The confirm button is hidden and the
    /// spinner shown first so the player cannot send twice. In this method, only the virtual path's
    /// error branch brings them back.
    /// </summary>
    public void Confirm()
    {
        _errorText.text = string.Empty;
        _confirmButton.gameObject.SetActive(false);
        _spinner.SetActive(true);

        if (_currentItemId != null)
        {
            // Buys one unit with currency type 1 and the item id as short code; the response
            // callback runs asynchronously.
            new BuyVirtualGoodsRequest().SetCurrencyType(1L)
                                        .SetQuantity(1L)
                                        .SetShortCode(_currentItemId)
                                        .Send((response) =>
                                        {
                                            if (!response.HasErrors)
                                            {
                                                Debug.Log("## BUY VIRUTAL GOODS");

                                                // Two analytics events record the currency spent as
                                                // an absolute amount (-300 is logged as 300) and the
                                                // single item obtained.
                                                DRAVETIA.SingletonUnity<DRAVETIA.FireRooster>.Instance.RecordEvent(
                                                            new DRAVETIA.Event.EventResourceConsumed()
                                                            .SetItemId("Pawn")
                                                            .SetItemType(Chezz.Constants.kCurrencyName)
                                                            .SetFlowName(MenuFlowController.Instance.CurrentSubMenu.ToString() + "_BuyVirtualGoods")
                                                            .SetItemAmount(Mathf.Abs(_virtualPrice))
                                                        );
                                                DRAVETIA.SingletonUnity<DRAVETIA.FireRooster>.Instance.RecordEvent(
                                                            new DRAVETIA.Event.EventResourceObtained()
                                                            .SetItemId(_currentItemId)
                                                            .SetItemType(_currentItemType)
                                                            .SetFlowName(MenuFlowController.Instance.CurrentSubMenu.ToString() + "_BuyVirtualGoods")
                                                            .SetItemAmount(1)
                                                        );

                                                // Plays the currency change locally, then asks for a
                                                // fresh profile; the coroutine waits for that
                                                // refresh before notifying listeners and closing.
                                                CurrencyController.Instance.PlayModifyCurrency(_virtualPrice);
                                                UserDataManager.Instance.UpdateInformation(UserDataManager.Instance.UserProfile.Id);
                                                StartCoroutine(DoWaitForProfileUpdate(_currentItemId));
                                            }
                                            else
                                            {
                                                Debug.LogError("Error Buying Item :" + response.Errors.JSON);

                                                // On failure the raw error JSON is shown to the
                                                // player, and the button returns so they can retry.
                                                _errorText.text = response.Errors.JSON;
                                                _confirmButton.gameObject.SetActive(true);
                                                _spinner.SetActive(false);
                                            }
                                        });
        }
        else if (_billingItem != null)
        {
            // A new GUID is stored on the billing product and sent as the transaction id of the
            // start event.
            string txid = System.Guid.NewGuid().ToString();
            Debug.Log("DRAVETIA START - _tx_id:" + txid);
            _billingItem.FireRoosterTx = txid;

            DRAVETIA.SingletonUnity<DRAVETIA.FireRooster>.Instance.RecordEvent(
                        new DRAVETIA.Event.EventTransactionInitiated()
                        .SetFlowName(MenuFlowController.Instance.CurrentSubMenu.ToString())
                        .SetStoreId("googleplay")
                        .SetProductId(_billingItem.ProductIdentifier)
                        .SetProductPrice((int)(_billingItem.Price*100))
                        .SetCurrencyType(_billingItem.CurrencyCode)
                        .SetTransactionId(_billingItem.FireRoosterTx)
                    );

            // The result arrives through the Billing purchase event that ShopController handles,
            // which also closes this popup.
            NPBinding.Billing.BuyProduct(_billingItem);
        }
    }

    /// <summary>
    /// Ignored while any animation runs, including a close already in progress.
    /// </summary>
    public void Close()
    {
        if (!_isTransitioning)
        {
            StartCoroutine(DoCloseMenu());
        }
    }

    /// <summary>
    /// Plays the out clip and waits until Update reports it finished, then removes the blur and
    /// hides the popup.
    /// </summary>
    private IEnumerator DoCloseMenu()
    {
        _animation.Play(animOut);
        // Raising the flag blocks further Close, Buy and Show calls until Update sees the out clip
        // end.
        _isTransitioning = true;
        while (_isTransitioning) 
        {
            yield return null;
        }
        if (blur != null)
        {
            blur.Deactivate();
        }
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Clip names used by the openers, DoCloseMenu and Update; they must match clips on _animation.
    /// </summary>
    private string animIn = "QuickPurchaseIn";
    private string animOut = "QuickPurchaseOut";

    /// <summary>
    /// This is the only place _isTransitioning is cleared. It happens on the first frame where
    /// neither clip is playing.
    /// </summary>
    private void Update()
    {
        if (_isTransitioning)
        {
            if (!_animation.IsPlaying(animIn) && !_animation.IsPlaying(animOut))
            {
                _isTransitioning = false;
            }
        }
    }
}
