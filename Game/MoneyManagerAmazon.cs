/*
 * Connects the game's purchase interface to the Amazon in-app purchasing plugin. Init creates a
 * GameObject carrying AmazonIAPManager under Managers, rewrites the SKUs for the build variant,
 * wraps them in a MoneyManagerProductList, subscribes to the plugin's static events and requests
 * product data. Startup is a chain: product data arriving triggers a purchase-updates request, and
 * only the updates reply sets IsInitialized, so Purchase fails until then. Results return through
 * OnProductPurchased, which records owned products, raises PurchaseSucceeded or PurchaseFailed and
 * sends fulfillment for the receipt. Dispose detaches the static handlers.
 */
using UnityEngine;
using System.Collections.Generic;

public class MoneyManagerAmazon : IMoneyManager
{
    /// <summary>
    /// Set only in OnPurchaseUpdatesReceived, so Purchase refuses requests until the whole startup
    /// chain has finished.
    /// </summary>
    private bool isInitialized = false;
    /// <summary>
    /// Replaced during Init by MakeProductIdsUnique before productList wraps it, so productList
    /// holds the rewritten dictionary rather than this initial one.
    /// </summary>
    private Dictionary<IAPProduct, string> products = new Dictionary<IAPProduct, string>()
    {
        {IAPProduct.Rampage,                "bagit_iap_packunlock_rampage"},
        {IAPProduct.Puzzle,                 "bagit_iap_packunlock_puzzle"},
        {IAPProduct.Frankenfizzy,           "bagit_iap_packunlock_frankenfizzy"},
        {IAPProduct.UltimateBagger,         "bagit_iap_packunlock_ultimatebagger"},
        {IAPProduct.EndlessRampage,         "bagit_iap_packunlock_endlessrampage"},
        {IAPProduct.PowerSurge,             "bagit_iap_packunlock_powersurge"},
        {IAPProduct.CurrencyDoubler,        "bagit_iap_currency_doubler"},
        {IAPProduct.CurrencyTier1,          "bagit_iap_currency_tier1"},
        {IAPProduct.CurrencyTier2,          "bagit_iap_currency_tier2"},
        {IAPProduct.CurrencyTier3,          "bagit_iap_currency_tier3"},
        {IAPProduct.CurrencyTier4,          "bagit_iap_currency_tier4"},
        {IAPProduct.BalancedBreakfast,      "bagit_iap_packunlock_balancedbreakfast"},
        {IAPProduct.FoodFight,              "bagit_iap_packunlock_foodfight"},
        {IAPProduct.GameUnlock,             "bagit_iap_gameunlock"},
        {IAPProduct.AdFree,                 "bagit_iap_adfree"}
    };

    /// <summary>
    /// Null until Init runs; Purchase and OnProductPurchased both dereference it.
    /// </summary>
    private MoneyManagerProductList productList = null;
    /// <summary>
    /// Owned products, each listed at most once; GetPurchasedProducts returns this same list, so
    /// callers see later additions.
    /// </summary>
    private List<IAPProduct> purchasedProducts = new List<IAPProduct>();
    /// <summary>
    /// OnProductPurchased searches this for a receipt when a purchase response carries none, and
    /// removes each receipt it fulfils.
    /// </summary>
    private AmazonPurchaseUpdatesResponse savedPurchaseUpdatesResponse = null;

    /// <summary>
    /// Empty default handlers let these two be raised without null checks; the restore events have
    /// no default and are checked before use.
    /// </summary>
    public event System.Action<IAPProduct, bool> PurchaseSucceeded = (a, b) => {};
    public event System.Action<IAPProduct> PurchaseFailed = (a) => {};
    public event System.Action PurchasesRestoreSucceeded;
    public event System.Action PurchasesRestoreFailed;

    public void Init()
    {
        // Setup the AmazonIAPManager gameObject
        var amazonIAPManagerObj = new GameObject("AmazonIAPManager");
        amazonIAPManagerObj.transform.parent = Managers.instance.transform;
        amazonIAPManagerObj.AddComponent<AmazonIAPManager>();

        // Must run before productList is built, because the list keeps a reference to whatever
        // dictionary products holds at that moment.
        MakeProductIdsUnique();

        productList = new MoneyManagerProductList(products);

        // Setup the events
        AmazonIAPManager.ProductDataReceived += OnProductDataReceived;
        // Handlers are attached before AmazonIAP.Init and GetProductData so no reply can arrive
        // unobserved.
        AmazonIAPManager.PurchaseUpdatesReceived += OnPurchaseUpdatesReceived;
        AmazonIAPManager.ProductPurchased += OnProductPurchased;

        AmazonIAP.Init();
        // The reply to this request starts the rest of startup in OnProductDataReceived.
        AmazonIAP.GetProductData(productList.GetProductIds().ToArray());
    }

    public void Dispose()
    {
        // These are static events, so without this they keep this instance reachable and keep
        // calling it after it is replaced.
        AmazonIAPManager.ProductDataReceived -= OnProductDataReceived;
        AmazonIAPManager.PurchaseUpdatesReceived -= OnPurchaseUpdatesReceived;
        AmazonIAPManager.ProductPurchased -= OnProductPurchased;
    }

    public bool IsInitialized()
    {
        return isInitialized;
    }

    public List<IAPProduct> GetPurchasedProducts()
    {
        return purchasedProducts;
    }


    public void Purchase(IAPProduct pProduct)
    {
        if (!IsInitialized())
        {
            // Fails with None rather than pProduct, so listeners cannot tell which product was
            // refused.
            PurchaseFailed(IAPProduct.None);
            return;
        }

        var id = productList.ValueFromProduct(pProduct);
        if (id == null)
        {
            PurchaseFailed(IAPProduct.None);
            return;
        }

        // No local state is set here; the outcome arrives later in OnProductPurchased.
        AmazonIAP.Purchase(id);
    }

    /// <summary>
    /// No request goes to the store; the failure event is raised at once whenever it has a
    /// subscriber.
    /// </summary>
    public void RestorePurchases()
    {
        if (PurchasesRestoreFailed != null)
        {
            PurchasesRestoreFailed();
        }
    }

    /// <summary>
    /// For Lite and AdUnlock builds every SKU gets a "_lite" suffix, e.g. the AdFree ID gains
    /// "_lite" at its end; other variants keep the IDs unchanged. A new dictionary is built because
    /// entries cannot be changed while enumerating the old one.
    /// </summary>
    private void MakeProductIdsUnique()
    {
        var newDict = new Dictionary<IAPProduct, string>();
        foreach (var p in products)
        {
            if (BuildSettings.BuildVariant == HVBuildVariant.Lite || BuildSettings.BuildVariant == HVBuildVariant.AdUnlock)
            {
                newDict.Add(p.Key, p.Value + "_lite");
            }
            else
            {
                newDict.Add(p.Key, p.Value);
            }
        }
        products = newDict;
    }

    /// <summary>
    /// The product data itself is ignored; its arrival only moves startup on to the
    /// purchase-updates request.
    /// </summary>
    private void OnProductDataReceived(AmazonProductDataResponse productDataResponse)
    {
        // Get the initial purchase updates we've missed
        AmazonIAP.GetPurchaseUpdates(true);
    }

    private void OnPurchaseUpdatesReceived(AmazonPurchaseUpdatesResponse purchaseUpdateResponse)
    {
        // A later updates reply replaces this, dropping any receipts left in the previous one.
        savedPurchaseUpdatesResponse = purchaseUpdateResponse;

        // The only place the flag is set, so if product data or updates never arrive, Purchase
        // keeps failing.
        isInitialized = true;
    }

    private void OnProductPurchased(AmazonPurchaseResponse purchaseResponse)
    {
        // An unknown SKU maps to IAPProduct.None, which takes the failure branch even when the
        // status is successful.
        var product = productList.ProductFromValue(purchaseResponse.productId);
        // ALREADY_PURCHASED counts as success, so owning the item already is not reported as a
        // failure.
        bool success = (purchaseResponse.requestStatus == AmazonPurchaseResponse.RequestStatus.ALREADY_PURCHASED || purchaseResponse.requestStatus == AmazonPurchaseResponse.RequestStatus.Successful);

        if (success && product != IAPProduct.None)
        {
            // Guard keeps the list free of duplicates when the same product is reported again.
            if (!purchasedProducts.Contains(product))
            {
                purchasedProducts.Add(product);
            }

            // An ALREADY_PURCHASED answer is a restore; the flag tells a restore, as the other stores pass it
            var wasRestore = purchaseResponse.requestStatus == AmazonPurchaseResponse.RequestStatus.ALREADY_PURCHASED;
            PurchaseSucceeded(product, wasRestore);

            // Acknowledge the purchase to Amazon right away if we have it,
            // or look in the saved purchase updates
            if (purchaseResponse.receipt != null)
            {
                // Fulfillment uses the receipt carried by the response when there is one.
                AmazonIAP.NotifyFulfillment(purchaseResponse.receipt.receiptId, false);
            }
            else if (savedPurchaseUpdatesResponse != null)
            {
                // Fallback: the first saved receipt whose SKU matches, ignoring case, is fulfilled
                // and removed so it is not fulfilled twice; the break keeps the removal from
                // disturbing the loop, and if nothing matches, no fulfillment is sent.
                var receipts = savedPurchaseUpdatesResponse.receipts;
                for (int i = 0; i < receipts.Count; i++)
                {
                    if (string.Compare(receipts[i].productId, purchaseResponse.productId, true) == 0)
                    {
                        AmazonIAP.NotifyFulfillment(receipts[i].receiptId, false);
                        receipts.RemoveAt(i);
                        break; 
                    }
                }
            }
        }
        else
        {
            // Also reached for a successful status with an unknown SKU, in which case product is
            // None.
            PurchaseFailed(product);
        }
    }

    /// <summary>
    /// Lifecycle hooks required by the interface; this store needs no work on resume, suspend or
    /// quit.
    /// </summary>
    public void OnAppResume()
    {
    }

    public void OnAppSuspend()
    {

    }

    public void OnAppQuit()
    {
    }
}
