using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Purchases through the build's store; stores the unlocks it sells and reports each attempt.
/// </summary>
public static class MoneyManager
{
	public static event Action<IAPProduct, bool, bool> ProductPurchaseAttempted;

	static IMoneyManager store;

	// USD prices
	static readonly Dictionary<IAPProduct, float> prices = new Dictionary<IAPProduct, float>()
	{
		{IAPProduct.GameUnlock,         2.99f},
		{IAPProduct.AdFree,             1.99f},
		{IAPProduct.Rampage,            0.99f},
		{IAPProduct.Puzzle,             0.99f},
		{IAPProduct.Frankenfizzy,       0.99f},
		{IAPProduct.UltimateBagger,     0.99f},
		{IAPProduct.EndlessRampage,     0.99f},
		{IAPProduct.PowerSurge,         0.99f},
		{IAPProduct.BalancedBreakfast,  0.99f},
		{IAPProduct.FoodFight,          0.99f},
		{IAPProduct.CurrencyDoubler,    1.99f},
		{IAPProduct.CurrencyTier1,      0.99f},
		{IAPProduct.CurrencyTier2,      1.99f},
		{IAPProduct.CurrencyTier3,      4.99f},
		{IAPProduct.CurrencyTier4,      9.99f},
	};

	public static void Init()
	{
		if (Application.isEditor)
			store = new MoneyManagerEditor();
		else if (BuildSettings.BuildTarget == HVBuildTarget.Amazon)
			store = new MoneyManagerAmazon();
		else if (BuildSettings.BuildTarget == HVBuildTarget.Apple)
			store = new MoneyManagerStoreKit();
		else
			store = new MoneyManagerGoogle();

		store.PurchaseSucceeded += OnPurchaseSucceeded;
		store.PurchaseFailed += OnPurchaseFailed;
		store.Init();
	}

	public static void Purchase(IAPProduct product)
	{
		store.Purchase(product);
	}

	public static float GetPrice(IAPProduct product)
	{
		float price;
		prices.TryGetValue(product, out price);
		return price;
	}

	public static void OnAppSuspend()
	{
		store.OnAppSuspend();
	}

	public static void OnAppResume()
	{
		store.OnAppResume();
	}

	public static void OnAppQuit()
	{
		store.OnAppQuit();
	}

	static void OnPurchaseSucceeded(IAPProduct product, bool wasRestore)
	{
		if (product == IAPProduct.GameUnlock)
			Managers.Profile.IAP_GameUnlock_Unlocked_Set(true);
		else if (product == IAPProduct.AdFree)
			Managers.Profile.IAP_AdFree_Set(true);

		if (ProductPurchaseAttempted != null)
			ProductPurchaseAttempted(product, true, wasRestore);
	}

	static void OnPurchaseFailed(IAPProduct product)
	{
		if (ProductPurchaseAttempted != null)
			ProductPurchaseAttempted(product, false, false);
	}
}
