/*
 * Builds each of the game's popups from Popup.Create and chained buttons, logging analytics or
 * playing a sound first where needed. A buy button closes its popup before starting the purchase.
 */
using UnityEngine;
using System;

/// <summary>
/// The game's popups.
/// </summary>
public static class PopupCatalog
{
	public static void Popup_Quit()
	{
		Popup.Create("Popup_Quit", "Popup.Quit")
			.AddButton("Yes", p => Application.Quit())
			.AddButton("No", p => p.Close());
	}

	public static void Popup_Merch(AudioClip appearSound)
	{
		// A null clip only logs an error in PlaySound, and the popup still opens.
		Managers.Audio.PlaySound(appearSound);
		Popup.Create("Popup_Merch", "Popup.Merch")
			.AddButton("Close", p => p.Close());
	}

	public static void Popup_Lite_Upsell(AnalyticsManager.AnalyticsLite source)
	{
		AnalyticsManager.Lite_Upsell(source);
		Popup.Create("Popup_Lite_Upsell", "Popup.Lite.Upsell")
			.AddButton("Buy", p => Buy(p, IAPProduct.GameUnlock))
			.AddButton("Close", p => p.Close());
	}

	public static void Popup_AdFree()
	{
		Popup.Create("Popup_AdFree", "Popup.AdFree")
			.AddButton("Buy", p => Buy(p, IAPProduct.AdFree))
			.AddButton("Close", p => p.Close());
	}

	public static void Popup_Facebook_CantConnect_Retry(Action<Popup> onRetry)
	{
		Popup.Create("Popup_Facebook_CantConnect_Retry", "Popup.Facebook.CantConnect")
			.AddButton("Retry", p => { p.Close(); onRetry(p); })
			.AddButton("Cancel", p => p.Close());
	}

	static void Buy(Popup popup, IAPProduct product)
	{
		popup.Close();
		MoneyManager.Purchase(product);
	}
}
