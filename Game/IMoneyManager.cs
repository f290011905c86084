using System.Collections.Generic;

/// <summary>
/// A store. The bool of PurchaseSucceeded tells a restore (true) from a purchase just made (false).
/// </summary>
public interface IMoneyManager
{
	event System.Action<IAPProduct, bool> PurchaseSucceeded;
	event System.Action<IAPProduct> PurchaseFailed;
	event System.Action PurchasesRestoreSucceeded;
	event System.Action PurchasesRestoreFailed;

	void Init();
	void Dispose();
	bool IsInitialized();
	List<IAPProduct> GetPurchasedProducts();
	void Purchase(IAPProduct pProduct);
	void RestorePurchases();
	void OnAppResume();
	void OnAppSuspend();
	void OnAppQuit();
}
