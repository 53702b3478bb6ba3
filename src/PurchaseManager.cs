/*
 * Connects the game to Unity IAP. Start registers four non-consumable unlock ids and four
 * consumable donation ids and starts initialization with this component as the listener.
 * OnInitialized keeps the controller and fills the price arrays and currencies. Buy allows one
 * purchase at a time by remembering the product id and success callback; ProcessPurchase or
 * OnPurchaseFailed clear them again. Every step is logged and also raised through DebugMsg.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The store: per pay button one unlock product (non-consumable) and one donation product
/// (consumable), their prices, and buying them.
/// </summary>
public class PurchaseManager : MonoBehaviour, IStoreListener
{
    public static PurchaseManager Instance { get; private set; }

    /// <summary>
    /// Index i here and in productIdsC belongs to pay button i, which is the index Buy takes.
    /// </summary>
    public string[] productIdsNC = { "unlock_chapters_0", "unlock_chapters_1", "unlock_chapters_2", "unlock_chapters_3" };
    public string[] productIdsC = { "donation_0", "donation_1", "donation_2", "donation_3" };

    /// <summary>
    /// Shown until the store gives its prices: one per pay button, the ads button excluded.
    /// </summary>
    public string[] dummyNCPrices = { "0.99", "1.99", "2.99", "4.99" };

    public string currencyNC = "USD";
    public string currencyC = "USD";

    /// <summary>
    /// Both stay null until the store has initialized.
    /// </summary>
    [HideInInspector] public string[] pricesNC;
    [HideInInspector] public string[] pricesC;

    public event Action<PurchaseEventArgs> OnPurchaseConsumable;
    public event Action<string> DebugMsg;

    private IStoreController storeController;
    /// <summary>
    /// Non-null while a purchase is in flight; Buy refuses new requests until it is cleared.
    /// </summary>
    private string pendingProductId;
    private Action pendingSuccess;

    private void Awake()
    {
        if (Instance == null)
        {
            // The first instance becomes Instance; a later duplicate destroys its whole
            // GameObject.
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        foreach (var id in productIdsNC)
            builder.AddProduct(id, ProductType.NonConsumable);

        foreach (var id in productIdsC)
            builder.AddProduct(id, ProductType.Consumable);

        // The store answers later through OnInitialized or OnInitializeFailed; until then Buy
        // finds no product.
        UnityPurchasing.Initialize(this, builder);
    }

    public bool IsInitialized()
    {
        return storeController != null;
    }

    /// <summary>
    /// Buys the unlock product (or the donation product) of pay button index. onSuccess runs only
    /// when the store reports it paid.
    /// </summary>
    public void Buy(int index, bool isConsumable, Action onSuccess)
    {
        var ids = isConsumable ? productIdsC : productIdsNC;
        // An index past the end of the id list gives no product, so the request fails like any
        // other.
        Product product = IsInitialized() && index < ids.Length ? storeController.products.WithID(ids[index]) : null;

        // A second Buy while one is pending is refused and its onSuccess never runs.
        if (product == null || pendingProductId != null)
        {
            SendDebugMsg("Buy FAIL: product " + index + (isConsumable ? " (donation)" : ""));
            return;
        }

        SendDebugMsg("Purchasing product: " + product.definition.id);
        // The pending id is recorded before InitiatePurchase, so the store's answer can be matched
        // to this request.
        pendingProductId = product.definition.id;
        pendingSuccess = onSuccess;
        storeController.InitiatePurchase(product);
    }

    #region IStoreListener
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        storeController = controller;
        pricesNC = GetPrices(productIdsNC, ref currencyNC);
        pricesC = GetPrices(productIdsC, ref currencyC);
        SendDebugMsg("Store initialized");
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        SendDebugMsg("Store initialization failed: " + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        string productId = args.purchasedProduct.definition.id;
        SendDebugMsg("Purchase succeeded: " + productId);

        // Donation products raise the event even when Buy did not start the purchase.
        if (Array.IndexOf(productIdsC, productId) >= 0 && OnPurchaseConsumable != null)
            OnPurchaseConsumable(args);

        // The callback runs only when the id matches the pending one, but the pending state is
        // cleared for any purchase.
        var onSuccess = productId == pendingProductId ? pendingSuccess : null;
        pendingProductId = null;
        pendingSuccess = null;

        if (onSuccess != null)
            onSuccess();

        // Complete tells the store the purchase is fully handled, so it is not delivered again.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        SendDebugMsg("Purchase failed: " + failureReason);
        pendingProductId = null;
        pendingSuccess = null;
    }
    #endregion

    /// <summary>
    /// The store's prices, the dummy one where it gives none; the currency as the store names it.
    /// </summary>
    private string[] GetPrices(string[] productIds, ref string currency)
    {
        var prices = new string[productIds.Length];

        for (var i = 0; i < productIds.Length; i++)
        {
            ProductMetadata metadata = storeController.products.WithID(productIds[i]).metadata;
            // An empty store price falls back to dummyNCPrices by index, for donations too: an
            // empty price at i = 1 shows "1.99", and an index past the dummies shows "".
            prices[i] = metadata.localizedPriceString != "" ? metadata.localizedPriceString : i < dummyNCPrices.Length ? dummyNCPrices[i] : "";

            // Every product with a currency code overwrites it, so the last non-empty code wins.
            if (metadata.isoCurrencyCode != "")
                currency = metadata.isoCurrencyCode;
        }

        return prices;
    }

    private void SendDebugMsg(string msg)
    {
        Debug.Log(msg);

        // Subscribers get the same text that was logged.
        if (DebugMsg != null)
            DebugMsg(msg);
    }
}
