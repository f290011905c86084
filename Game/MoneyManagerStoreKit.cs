/*
 * Implements IMoneyManager by keeping a table that maps in-app products to store product
 * identifiers. The table starts with currency entries, and Init adds game-unlock and ad-free
 * entries only for the Lite and AdUnlock build variants, then every content pack, before prefixing
 * the suffix-style ids with the bundle ID. The purchase, restore and lifecycle methods have empty
 * bodies, and no code here raises the declared events.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MoneyManagerStoreKit : IMoneyManager
{
    private bool isInitialized = false;
    /// <summary>
    /// Values starting with a dot are suffixes, completed with the bundle ID by
    /// MakeProductIdsUnique.
    /// </summary>
    private Dictionary<IAPProduct, string> products = new Dictionary<IAPProduct, string>()
    {
        // Currency
        {IAPProduct.CurrencyDoubler,    ".currency.doubler"},
        {IAPProduct.CurrencyTier1,      ".currency.tier1"},
        {IAPProduct.CurrencyTier2,      ".currency.tier2"},
        {IAPProduct.CurrencyTier3,      ".currency.tier3"},
        {IAPProduct.CurrencyTier4,      ".currency.tier4"},
    };
    private MoneyManagerProductList productList;
    private List<IAPProduct> purchasedProducts;

    /// <summary>
    /// Each event starts with an empty delegate, so it can be raised without a null check.
    /// </summary>
    public event Action<IAPProduct, bool> PurchaseSucceeded = delegate{};
    public event Action<IAPProduct>       PurchaseFailed =    delegate{};
    public event Action                   PurchasesRestoreSucceeded = delegate { };
    public event Action                   PurchasesRestoreFailed = delegate { };

    public void Init()
    {
        // Init must run at most once per instance, since Dictionary.Add throws on a key that is
        // already present.
        if (BuildSettings.BuildVariant == HVBuildVariant.Lite || BuildSettings.BuildVariant == HVBuildVariant.AdUnlock)
        {
            products.Add(IAPProduct.GameUnlock, ".gameunlock");
            products.Add(IAPProduct.AdFree, ".adfree");
        }

        // Content packs
        products.Add(IAPProduct.Rampage,           ".packunlock.rampage");
        products.Add(IAPProduct.Puzzle,            ".packunlock.puzzle");
        products.Add(IAPProduct.Frankenfizzy,      ".packunlock.frankenfizzy");
        products.Add(IAPProduct.EndlessRampage,    ".packunlock.endlessrampage");
        products.Add(IAPProduct.PowerSurge,    ".packunlock.powersurge");
        products.Add(IAPProduct.BalancedBreakfast,    ".packunlock.bb");
        products.Add(IAPProduct.FoodFight,    ".packunlock.foodfight");

        // Runs after every Add so that each suffix gets the prefix, e.g. ".adfree" becomes the
        // bundle ID followed by ".adfree".
        MakeProductIdsUnique();

    }

    public void Dispose()
    {
    }

    public bool IsInitialized()
    {
        return isInitialized;
    }

    public List<IAPProduct> GetPurchasedProducts()
    {
        // Returns a new empty list on each call and does not read purchasedProducts.
        return new List<IAPProduct>();
    }

    public void Purchase(IAPProduct pProduct)
    {
    }

    public void RestorePurchases()
    {
    }

    private void MakeProductIdsUnique()
    {
        var tmpDict = new Dictionary<IAPProduct, string>();
        foreach (var kvp in products)
        {
            // Only dot-prefixed values are prefixed, and any other id is copied unchanged.
            if (kvp.Value[0] == '.')
            {
                tmpDict.Add(kvp.Key, Settings.Debug.bundleID + kvp.Value);
            }
            else
            {
                tmpDict.Add(kvp.Key, kvp.Value);
            }
        }
        products = tmpDict;
    }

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
