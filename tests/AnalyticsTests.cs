/*
 * Checks the analytics events the game sends to GA.sent: session start and end with their level
 * counts, the Sku events each build and unlock gives, and purchase events with revenue in cents.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class AnalyticsTests
{
	[Fact]
	public void SessionsCarryTheLevelsPlayed()
	{
		Play.Start("Blitz");
		Play.Events("wait 1.1");
		// The filter keeps only session and sku events, so other events may come between them.
		Assert.Equal(new[] { "Session:Start", "Sku:Full" }, GA.sent.Where(e => e.StartsWith("Session") || e.StartsWith("Sku")));
		Play.Events("tap Play\ntap Challenge\nwait 0.1");
		Host.Quit();
		Assert.Contains("Session:End = 1", GA.sent);
		GA.sent.Clear();
		// After the quit reported 1 level, the session ended by the pause must report 0 and a new
		// one must start.
		Play.Events("pause\nresume");
		Assert.Equal(new[] { "Session:End = 0", "Session:Start" }, GA.sent);
	}

	[Theory]
	[InlineData("Full", "", "Sku:Full")]
	[InlineData("Lite", "", "Sku:Lite")]
	[InlineData("Lite Chartboost", "", "Sku:Lite Sku:Ads")]
	[InlineData("Lite Chartboost", "IAP_GameUnlock", "Sku:Full Sku:AdsFree")]
	[InlineData("AdUnlock Chartboost", "", "Sku:Ads")]
	[InlineData("AdUnlock Chartboost", "IAP_AdFree", "Sku:Full Sku:AdsFree")]
	[InlineData("Chinese Chartboost", "", "Sku:Full Sku:Ads")]
	[InlineData("Chartboost", "", "Sku:Full")]
	public void SkuEventsFollowTheBuildAndItsUnlocks(string build, string owned, string expected)
	{
		Play.Start(build.Split(' '));
		if (owned != "")
			PlayerPrefs.SetInt(owned, 1);
		Play.Events("noad OnStartUpCrossPromo\nwait 1.1");
		Assert.Equal(expected.Split(' '), GA.sent.Where(e => e.StartsWith("Sku:")));
	}

	[Fact]
	public void PurchasesSendTheirEventsAndRevenueInCents()
	{
		Play.Start("Amazon");
		// The owned puzzle pack must send no event when bought again, and Rampage fails until
		// AcceptPayments, after which revenue shows as 99 and 499 cents.
		AmazonIAP.AddOwned("bagit_iap_packunlock_puzzle");
		Play.Events("wait 1.1");
		MoneyManager.Purchase(IAPProduct.Rampage);
		MoneyManager.Purchase(IAPProduct.Puzzle);
		Play.Events("wait 0.1");
		Assert.Contains("PurchaseFailure:Rampage", GA.sent);
		Assert.DoesNotContain(GA.sent, e => e.Contains("Puzzle") || e.StartsWith("Business"));

		AmazonIAP.AcceptPayments();
		MoneyManager.Purchase(IAPProduct.Rampage);
		MoneyManager.Purchase(IAPProduct.CurrencyTier3);
		Play.Events("wait 0.1");
		Assert.Contains("PurchaseSuccess:Rampage", GA.sent);
		Assert.Contains("Business Purchase:Rampage 99 USD", GA.sent);
		Assert.Contains("Business Purchase:CurrencyTier3 499 USD", GA.sent);
	}
}
