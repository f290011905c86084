/*
 * Connects the purchase interface to the Google Play billing plugin. Init wraps the SKU table,
 * subscribes to the plugin's static events and starts billing with the key for the build variant;
 * billing support triggers an inventory query, whose success sets IsInitialized and replays every
 * owned purchase through OnPurchaseSucceeded. Non-consumables are recorded and announced at once,
 * while currency tiers are consumed first and announced from OnConsumePurchaseSucceeded.
 * tryingToPurchaseProduct links a Purchase call to its callback so new purchases can be told from
 * replayed ones, and tryingToConsumeProduct names what to consume again after a failure.
 */
using UnityEngine;
using System.Collections.Generic;

public class MoneyManagerGoogle : IMoneyManager
{
    /// <summary>
    /// Init passes one of these to GoogleIAB.init, the second for Lite and AdUnlock builds.
    /// </summary>
    private const string BAGIT_BILLING_PUBLIC_KEY = "YOUR_GOOGLE_PLAY_BILLING_PUBLIC_KEY";
    private const string BAGIT_LITE_BILLING_PUBLIC_KEY = "YOUR_GOOGLE_PLAY_LITE_BILLING_PUBLIC_KEY";

    private bool isInitialized = false;
    /// <summary>
    /// ProductFromValue matches these SKUs ignoring case; the currency tiers use IDs ending in
    /// "_managed", unlike the Amazon table.
    /// </summary>
    private Dictionary<IAPProduct, string> products = new Dictionary<IAPProduct, string>()
    {
        {IAPProduct.GameUnlock,             "bagit_iap_gameunlock"},
        {IAPProduct.Rampage,                "bagit_iap_packunlock_rampage"},
        {IAPProduct.Puzzle,                 "bagit_iap_packunlock_puzzle"},
        {IAPProduct.Frankenfizzy,           "bagit_iap_packunlock_frankenfizzy"},
        {IAPProduct.UltimateBagger,         "bagit_iap_packunlock_ultimatebagger"},
        {IAPProduct.EndlessRampage,         "bagit_iap_packunlock_endlessrampage"},
        {IAPProduct.PowerSurge,             "bagit_iap_packunlock_powersurge"},
        {IAPProduct.CurrencyDoubler,        "bagit_iap_currency_doubler"},
        {IAPProduct.CurrencyTier1,          "bagit_iap_currency_tier1_managed"},
        {IAPProduct.CurrencyTier2,          "bagit_iap_currency_tier2_managed"},
        {IAPProduct.CurrencyTier3,          "bagit_iap_currency_tier3_managed"},
        {IAPProduct.CurrencyTier4,          "bagit_iap_currency_tier4_managed"},
        {IAPProduct.BalancedBreakfast,      "bagit_iap_packunlock_balancedbreakfast"},
        {IAPProduct.FoodFight,              "bagit_iap_packunlock_foodfight"},
        {IAPProduct.AdFree,                 "bagit_iap_adfree"}
    };
    /// <summary>
    /// Products listed here are consumed after purchase instead of being added to
    /// purchasedProducts, so they can be bought again.
    /// </summary>
    private List<IAPProduct> consumables = new List<IAPProduct>()
    {
        IAPProduct.CurrencyTier1,
        IAPProduct.CurrencyTier2,
        IAPProduct.CurrencyTier3,
        IAPProduct.CurrencyTier4,
    };

    private MoneyManagerProductList productList = null;
    private List<IAPProduct> purchasedProducts = new List<IAPProduct>();
    /// <summary>
    /// Set by Purchase and cleared by the next purchase callback; None means an incoming purchase
    /// was not requested in this session, such as one replayed from the inventory.
    /// </summary>
    private IAPProduct tryingToPurchaseProduct = IAPProduct.None;
    /// <summary>
    /// Holds only the most recent consumable sent for consumption; OnConsumePurchaseFailed retries
    /// with it.
    /// </summary>
    private IAPProduct tryingToConsumeProduct = IAPProduct.None;

    public event System.Action<IAPProduct, bool> PurchaseSucceeded = (a, b) => {};
    public event System.Action<IAPProduct> PurchaseFailed = (a) => {};
    /// <summary>
    /// Default empty handlers let all four events be raised without null checks.
    /// </summary>
    public event System.Action PurchasesRestoreSucceeded = () => {};
    public event System.Action PurchasesRestoreFailed = () => {};

    public void Init()
    {
        productList = new MoneyManagerProductList(products);

        // Handlers are attached before GoogleIAB.init so the billing-supported callback cannot
        // arrive unobserved.
        GoogleIABManager.billingSupportedEvent               += OnBillingSupported;
        GoogleIABManager.billingNotSupportedEvent            += OnBillingNotSupported;
        GoogleIABManager.purchaseSucceededEvent              += OnPurchaseSucceeded;
        GoogleIABManager.purchaseFailedEvent                 += OnPurchaseFailed;
        GoogleIABManager.consumePurchaseSucceededEvent       += OnConsumePurchaseSucceeded;
        GoogleIABManager.consumePurchaseFailedEvent          += OnConsumePurchaseFailed;
        GoogleIABManager.queryInventorySucceededEvent        += OnQueryInventorySucceeded;
        GoogleIABManager.queryInventoryFailedEvent           += OnQueryInventoryFailed;

        if (BuildSettings.BuildVariant == HVBuildVariant.Lite || BuildSettings.BuildVariant == HVBuildVariant.AdUnlock)
        {
            GoogleIAB.init(BAGIT_LITE_BILLING_PUBLIC_KEY); 
        }
        else
        {
            GoogleIAB.init(BAGIT_BILLING_PUBLIC_KEY);
        }
    }

    public void Dispose()
    {
        // These are static events, so without this the plugin keeps calling a replaced instance.
        GoogleIABManager.billingSupportedEvent          -= OnBillingSupported;
        GoogleIABManager.billingNotSupportedEvent       -= OnBillingNotSupported;
        GoogleIABManager.purchaseSucceededEvent         -= OnPurchaseSucceeded;
        GoogleIABManager.purchaseFailedEvent            -= OnPurchaseFailed;
        GoogleIABManager.consumePurchaseSucceededEvent  -= OnConsumePurchaseSucceeded;
        GoogleIABManager.consumePurchaseFailedEvent     -= OnConsumePurchaseFailed;
        GoogleIABManager.queryInventorySucceededEvent   -= OnQueryInventorySucceeded;
        GoogleIABManager.queryInventoryFailedEvent      -= OnQueryInventoryFailed;
    }

    public bool IsInitialized()
    {
        return isInitialized;
    }

    public List<IAPProduct> GetPurchasedProducts()
    {
        return purchasedProducts;
    }


    public void Purchase(IAPProduct product)
    {
        if (!IsInitialized())
        {
            // Goes through the failure handler, so PurchaseFailed fires with
            // tryingToPurchaseProduct, normally None at this point, and that field is reset.
            OnPurchaseFailed("IABAndroid is not initialized!", -1);
            return;
        }

        var id = productList.ValueFromProduct(product);
        if (id == null)
        {
            OnPurchaseFailed("IABAndroid found no product ID for " + product, -1);
            return;
        }

        // Remembered before the request so the callback can tell this purchase from a replayed one
        // and report which product failed.
        tryingToPurchaseProduct = product;
        GoogleIAB.purchaseProduct(id);
    }

    public void RestorePurchases()
    {
        // No restore query is made here; owned items are instead replayed by every successful
        // inventory query.
        PurchasesRestoreFailed();
    }

    private void OnBillingSupported()
    {
        Debug.Log("IABAndroid: Billing is supported!");
        // Queries every SKU; the reply in OnQueryInventorySucceeded completes startup.
        GoogleIAB.queryInventory(productList.GetProductIds().ToArray());
    }

    private void OnBillingNotSupported(string error)
    {
        // Nothing retries here: isInitialized stays false and Purchase keeps failing.
        Debug.Log("IABAndroid - Billing not supported: " + error);
    }

    private void OnQueryInventorySucceeded(List<GooglePurchase> purchasedItems, List<GoogleSkuInfo> forSaleItems)
    {
        // Ready as soon as the inventory arrives; the forSaleItems list is not used.
        isInitialized = true;

        // Check the purchased items right away.
        for (var i = 0; i < purchasedItems.Count; i++)
        {
            // Each owned item takes the normal purchase path: unconsumed currency is consumed now,
            // and other products are recorded with the flag true, because no Purchase is pending
            // during startup.
            OnPurchaseSucceeded(purchasedItems[i]);
        }
    }

    private void OnQueryInventoryFailed(string error)
    {
        Debug.Log("IABAndroid - Query Inventory failed: " + error);
    }

    private void OnPurchaseSucceeded(GooglePurchase purchase)
    {
        var product = productList.ProductFromValue(purchase.productId);
        // A purchase with an unknown SKU is ignored without raising any event.
        if (product != IAPProduct.None)
        {
            if (consumables.Contains(product))
            {
                Debug.Log("IABAndroid - Consuming the purchase of " + purchase.productId);
                // Overwritten by each consumable, so a retry after a failed consume targets the
                // most recent one.
                tryingToConsumeProduct = product;
                GoogleIAB.consumeProduct(purchase.productId);
            }
            else
            {
                // add the product to our full inventory. Fire an event for the purchase.
                if (!purchasedProducts.Contains(product))
                {
                    purchasedProducts.Add(product);
                }

                // Just for logging purposes we want to know if this purchase is new, or is downloaded from a restore,
                // 'tryingToPurchaseProduct' will be None if it's a restore.
                var shouldLogPurchase = tryingToPurchaseProduct == IAPProduct.None;
                tryingToPurchaseProduct = IAPProduct.None;
                PurchaseSucceeded(product, shouldLogPurchase);
            }
        }
    }

    private void OnPurchaseFailed(string error, int responseCode)
    {
        Debug.Log("IABAndroid: Purchase failed: " + error + " : " + responseCode);

        // Reports the product being purchased, or None when the failure did not follow a Purchase
        // call.
        PurchaseFailed(tryingToPurchaseProduct);
        tryingToPurchaseProduct = IAPProduct.None;
    }

    private void OnConsumePurchaseSucceeded(GooglePurchase purchase)
    {
        Debug.Log("IABAndroid: Product " + purchase.productId + " has been consumed.");

        var product = productList.ProductFromValue(purchase.productId);
        // Consumables are announced only here, with the flag false, and never enter
        // purchasedProducts; an unknown SKU is announced as None.
        PurchaseSucceeded(product, false);
    }

    private void OnConsumePurchaseFailed(string error)
    {
        Debug.Log("IABAndroid: Failed to consume purchase: " + error);

        // Retries with the SKU of tryingToConsumeProduct, the last consumable seen in
        // OnPurchaseSucceeded, not one taken from the failure.
        var key = productList.ValueFromProduct(tryingToConsumeProduct);
        GoogleIAB.consumeProduct(key);
    }

    public void OnAppResume()
    {
    }

    public void OnAppSuspend()
    {

    }

    public void OnAppQuit()
    {
        // Releases the billing service connection on quit; Dispose only detaches the handlers.
        GoogleIAB.unbindService();
    }
}
