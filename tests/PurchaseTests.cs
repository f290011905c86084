/*
 * Checks how purchases reach the profile through MoneyManager and each store, as recorded by
 * Play.PurchaseAttempts. The store here is either the Google, Amazon or editor store, and payments
 * succeed only after AcceptPayments. Each attempt string reads as product, success flag and
 * restore flag, matching the declined, paid and restored cases below.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class PurchaseTests
{
	[Fact]
	public void LiteUpsellBuyIsDeclinedByTheUnpaidStore()
	{
		Play.Start("Lite");
		List<string> attempts = Play.PurchaseAttempts();
		Play.Events("wait 2\ntap Logo");
		Assert.Contains("Lite:Upsell:MainMenuLogo", GA.sent);
		Play.Events("tap Buy\nwait 0.1");
		// Payments were never accepted, so the store declines the buy and the free tag stays.
		Assert.Equal(new[] { "GameUnlock False False" }, attempts);
		Assert.False(Managers.Profile.IAP_GameUnlock_Unlocked_Get());
		Assert.False(GameObject.Find("Lite_Text").GetComponent<SpriteText>().IsHidden());
	}

	[Fact]
	public void PaidAdFreeIsStoredAndRemovesTheFreeTag()
	{
		Play.Start("AdUnlock");
		List<string> attempts = Play.PurchaseAttempts();
		Play.Events("wait 2");
		// Accepting payments before opening the popup lets the Buy tap succeed.
		GoogleIAB.AcceptPayments();
		PopupCatalog.Popup_AdFree();
		Play.Events("tap Buy\nwait 0.1");
		Assert.Equal(new[] { "AdFree True False" }, attempts);
		Assert.True(Managers.Profile.IAP_AdFree_Get());
		Assert.Null(GameObject.Find("Lite_Text"));
	}

	[Fact]
	public void GoogleTellsARestoreAndConsumesConsumables()
	{
		Play.Start();
		List<string> attempts = Play.PurchaseAttempts();
		// An item the store already owns at start-up is reported as a restored GameUnlock.
		GoogleIAB.AddOwned("bagit_iap_gameunlock");
		Play.Events("wait 0.5");
		Assert.Equal(new[] { "GameUnlock True True" }, attempts);
		Assert.True(Managers.Profile.IAP_GameUnlock_Unlocked_Get());

		GoogleIAB.AcceptPayments();
		MoneyManager.Purchase(IAPProduct.CurrencyTier1);
		Play.Events("wait 0.1");
		// Consumables are consumed under their managed SKU after a successful purchase.
		Assert.Equal(new[] { "bagit_iap_currency_tier1_managed" }, GoogleIAB.consumed);
		Assert.Equal("CurrencyTier1 True False", attempts[1]);
	}

	[Fact]
	public void AmazonFulfilsFromTheSavedReceiptsWithLiteIds()
	{
		Play.Start("Amazon", "Lite");
		List<string> attempts = Play.PurchaseAttempts();
		AmazonIAP.AddOwned("bagit_iap_gameunlock_lite");
		Play.Events("wait 0.5");
		// GameUnlock is already owned from the saved receipt, so buying it adds no second attempt
		// and is fulfilled with the Lite receipt.
		MoneyManager.Purchase(IAPProduct.GameUnlock);
		Play.Events("wait 0.1");
		Assert.Equal(new[] { "GameUnlock True True" }, attempts);
		Assert.Equal(new[] { "receipt-bagit_iap_gameunlock_lite" }, AmazonIAP.fulfilled);

		AmazonIAP.AcceptPayments();
		MoneyManager.Purchase(IAPProduct.AdFree);
		Play.Events("wait 0.1");
		Assert.Equal("AdFree True False", attempts[1]);
		Assert.Equal("receipt-bagit_iap_adfree_lite", AmazonIAP.fulfilled[1]);
	}

	[Theory]
	[InlineData("Google")]
	[InlineData("Amazon")]
	public void APurchaseBeforeInitialisationFails(string target)
	{
		Play.Start(target);
		List<string> attempts = Play.PurchaseAttempts();
		// A single frame is not enough to initialise the store, so the purchase fails as None.
		Host.Frame(Program.Step);
		MoneyManager.Purchase(IAPProduct.GameUnlock);
		Assert.Equal(new[] { "None False False" }, attempts);
	}

	[Fact]
	public void TheEditorStoreSellsAtOnce()
	{
		Play.Start();
		// Setting the editor platform before the first frame selects the store that completes the
		// sale immediately, without any wait.
		Host.Platform = RuntimePlatform.LinuxEditor;
		List<string> attempts = Play.PurchaseAttempts();
		Host.Frame(Program.Step);
		MoneyManager.Purchase(IAPProduct.GameUnlock);
		Assert.Equal(new[] { "GameUnlock True False" }, attempts);
		Assert.True(Managers.Profile.IAP_GameUnlock_Unlocked_Get());
	}
}
