/*
 * Implements the purchase interface without any store: Init marks it ready at once, every Purchase
 * succeeds immediately and purchased products live only in memory, while restore reports failure.
 */
using UnityEngine;
using System.Collections.Generic;

public class MoneyManagerEditor : IMoneyManager
{
    private bool isInitialized = false;

    //These "events" are here to implement IMoneyManager
    public event System.Action<IAPProduct, bool> PurchaseSucceeded = (a, b) => {};
    public event System.Action<IAPProduct> PurchaseFailed = (a) => {};
    public event System.Action PurchasesRestoreSucceeded;
    public event System.Action PurchasesRestoreFailed;
   
    private List<IAPProduct> purchasedProducts = new List<IAPProduct>();

    public void Init()
    {
        isInitialized = true;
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
        return purchasedProducts;
    }


    public void Purchase(IAPProduct pProduct)
    {
        Debug.Log("Purchasing product: " + pProduct);
        // Each call appends, so buying one product twice lists it twice; the false flag marks it
        // as not a restore.
        purchasedProducts.Add(pProduct);
        PurchaseSucceeded(pProduct, false);
    }

    public void RestorePurchases()
    {
        // Checked for null because, unlike the two purchase events, the restore events have no
        // default handler.
        if (PurchasesRestoreFailed != null)
        {
            PurchasesRestoreFailed();
        }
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
