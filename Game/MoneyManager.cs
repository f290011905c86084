/*
 * Fronts one store object, chosen by Init, and relays its results to ProductPurchaseAttempted as
 * product, success and whether the purchase was a restore. Init must run before Purchase or the
 * app lifecycle calls, which all go straight to the store. A successful GameUnlock or AdFree
 * purchase is written to the profile before the event fires, so listeners already read the new
 * unlock.
 */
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
	static readonly Dictionary<IAPProduct, decimal> prices = new Dictionary<IAPProduct, decimal>()
	{
		{IAPProduct.GameUnlock,         2.99m},
		{IAPProduct.AdFree,             1.99m},
		{IAPProduct.Rampage,            0.99m},
		{IAPProduct.Puzzle,             0.99m},
		{IAPProduct.Frankenfizzy,       0.99m},
		{IAPProduct.UltimateBagger,     0.99m},
		{IAPProduct.EndlessRampage,     0.99m},
		{IAPProduct.PowerSurge,         0.99m},
		{IAPProduct.BalancedBreakfast,  0.99m},
		{IAPProduct.FoodFight,          0.99m},
		{IAPProduct.CurrencyDoubler,    1.99m},
		{IAPProduct.CurrencyTier1,      0.99m},
		{IAPProduct.CurrencyTier2,      1.99m},
		{IAPProduct.CurrencyTier3,      4.99m},
		{IAPProduct.CurrencyTier4,      9.99m},
	};

	public static void Init()
	{
		// The editor check comes first, so the editor store is used in the editor whatever the
		// build target; any target not named falls through to the last store.
		if (Application.isEditor)
			store = new MoneyManagerEditor();
		else if (BuildSettings.BuildTarget == HVBuildTarget.Amazon)
			store = new MoneyManagerAmazon();
		else if (BuildSettings.BuildTarget == HVBuildTarget.Apple)
			store = new MoneyManagerStoreKit();
		else
			store = new MoneyManagerGoogle();

		// The handlers are attached before store.Init, so a result raised during Init still
		// reaches them.
		store.PurchaseSucceeded += OnPurchaseSucceeded;
		store.PurchaseFailed += OnPurchaseFailed;
		store.Init();
	}

	public static void Purchase(IAPProduct product)
	{
		store.Purchase(product);
	}

	public static decimal GetPrice(IAPProduct product)
	{
		decimal price;
		// A product missing from the table gives 0, TryGetValue's default.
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
