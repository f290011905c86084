// Stand-ins for Google Play billing and Amazon billing, not those services: they answer unpaid. Billing
// is supported, nothing is owned and a purchase fails, unless a test's own call (AcceptPayments,
// AddOwned) says otherwise. Consuming and fulfilling succeed and are recorded. Answers come on a
// later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GooglePurchase
{
	public string productId;
	public string orderId;
}

public class GoogleSkuInfo
{
	public string productId;
}

public static class GoogleIABManager
{
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string, int> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;

	static GoogleIABManager()
	{
		Host.reset += delegate
		{
			billingSupportedEvent = null;
			billingNotSupportedEvent = consumePurchaseFailedEvent = queryInventoryFailedEvent = null;
			purchaseSucceededEvent = consumePurchaseSucceededEvent = null;
			purchaseFailedEvent = null;
			queryInventorySucceededEvent = null;
		};
	}

	internal static void Supported() { if (billingSupportedEvent != null) billingSupportedEvent(); }
	internal static void Purchased(GooglePurchase p) { if (purchaseSucceededEvent != null) purchaseSucceededEvent(p); }
	internal static void PurchaseFailed(string error, int code) { if (purchaseFailedEvent != null) purchaseFailedEvent(error, code); }
	internal static void Consumed(GooglePurchase p) { if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(p); }

	internal static void Inventory(List<GooglePurchase> owned, List<GoogleSkuInfo> forSale)
	{
		if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(owned, forSale);
	}
}

public static class GoogleIAB
{
	static bool paymentsAccepted;
	static readonly List<string> owned = new List<string>();
	public static readonly List<string> consumed = new List<string>();
	public static bool unbound;

	static GoogleIAB()
	{
		Host.reset += delegate
		{
			paymentsAccepted = false;
			owned.Clear();
			consumed.Clear();
			unbound = false;
		};
	}

	/// <summary>A test's own call: the store takes payments from now on.</summary>
	public static void AcceptPayments() { paymentsAccepted = true; }

	/// <summary>A test's own call: the user already owns this product.</summary>
	public static void AddOwned(string productId) { owned.Add(productId); }

	/// <summary>
	/// This always reports billing as supported on the next frame and ignores the key, while real
	/// Google Play billing may raise billingNotSupportedEvent when the device cannot bill.
	/// </summary>
	public static void init(string publicKey) { Host.NextFrame(GoogleIABManager.Supported); }
	public static void unbindService() { unbound = true; }

	public static void queryInventory(string[] skus)
	{
		Host.NextFrame(delegate
		{
			List<GooglePurchase> purchases = new List<GooglePurchase>();
			List<GoogleSkuInfo> forSale = new List<GoogleSkuInfo>();
			foreach (string sku in skus)
			{
				forSale.Add(new GoogleSkuInfo { productId = sku });
				if (owned.Contains(sku))
					purchases.Add(new GooglePurchase { productId = sku });
			}
			GoogleIABManager.Inventory(purchases, forSale);
		});
	}

	/// <summary>
	/// No purchase dialog shows here, so the purchase fails as declined unless AcceptPayments was
	/// called, where the real store asks the user.
	/// </summary>
	public static void purchaseProduct(string sku)
	{
		Host.NextFrame(delegate
		{
			if (!paymentsAccepted)
			{
				GoogleIABManager.PurchaseFailed("payment declined", 1);
				return;
			}
			owned.Add(sku);
			GoogleIABManager.Purchased(new GooglePurchase { productId = sku, orderId = "order-" + owned.Count });
		});
	}

	public static void consumeProduct(string sku)
	{
		Host.NextFrame(delegate
		{
			owned.Remove(sku);
			consumed.Add(sku);
			GoogleIABManager.Consumed(new GooglePurchase { productId = sku });
		});
	}
}

public class AmazonReceipt
{
	public string receiptId;
	public string productId;
}

public class AmazonProductDataResponse
{
	public List<string> skus;
}

public class AmazonPurchaseUpdatesResponse
{
	public List<AmazonReceipt> receipts;
}

public class AmazonPurchaseResponse
{
	public enum RequestStatus { Successful, FAILED, ALREADY_PURCHASED }

	public RequestStatus requestStatus;
	public string productId;
	public AmazonReceipt receipt;
}

public class AmazonIAPManager : MonoBehaviour
{
	public static event Action<AmazonProductDataResponse> ProductDataReceived;
	public static event Action<AmazonPurchaseUpdatesResponse> PurchaseUpdatesReceived;
	public static event Action<AmazonPurchaseResponse> ProductPurchased;

	static AmazonIAPManager()
	{
		Host.reset += delegate
		{
			ProductDataReceived = null;
			PurchaseUpdatesReceived = null;
			ProductPurchased = null;
		};
	}

	internal static void Data(AmazonProductDataResponse r) { if (ProductDataReceived != null) ProductDataReceived(r); }
	internal static void Updates(AmazonPurchaseUpdatesResponse r) { if (PurchaseUpdatesReceived != null) PurchaseUpdatesReceived(r); }
	internal static void Purchased(AmazonPurchaseResponse r) { if (ProductPurchased != null) ProductPurchased(r); }
}

public static class AmazonIAP
{
	static bool paymentsAccepted;
	static readonly List<AmazonReceipt> owned = new List<AmazonReceipt>();
	public static readonly List<string> fulfilled = new List<string>();

	static AmazonIAP()
	{
		Host.reset += delegate
		{
			paymentsAccepted = false;
			owned.Clear();
			fulfilled.Clear();
		};
	}

	/// <summary>A test's own call: the store takes payments from now on.</summary>
	public static void AcceptPayments() { paymentsAccepted = true; }

	/// <summary>A test's own call: the user already owns this product.</summary>
	public static void AddOwned(string productId) { owned.Add(new AmazonReceipt { productId = productId, receiptId = "receipt-" + productId }); }

	public static void Init() { }
	/// <summary>
	/// The unavailable flag is ignored and the receipt is only recorded, whereas Amazon's
	/// fulfillment notice tells the store whether the item was fulfilled or unavailable.
	/// </summary>
	public static void NotifyFulfillment(string receiptId, bool unavailable) { fulfilled.Add(receiptId); }

	public static void GetProductData(string[] skus)
	{
		Host.NextFrame(() => AmazonIAPManager.Data(new AmazonProductDataResponse { skus = new List<string>(skus) }));
	}

	/// <summary>
	/// The reset flag is ignored and every owned receipt comes back each time, where Amazon returns
	/// only updates since the last call unless reset is true.
	/// </summary>
	public static void GetPurchaseUpdates(bool reset)
	{
		Host.NextFrame(() => AmazonIAPManager.Updates(new AmazonPurchaseUpdatesResponse { receipts = new List<AmazonReceipt>(owned) }));
	}

	public static void Purchase(string sku)
	{
		Host.NextFrame(delegate
		{
			AmazonPurchaseResponse response = new AmazonPurchaseResponse { productId = sku, requestStatus = AmazonPurchaseResponse.RequestStatus.FAILED };
			if (owned.Exists(r => r.productId == sku))
				response.requestStatus = AmazonPurchaseResponse.RequestStatus.ALREADY_PURCHASED;
			else if (paymentsAccepted)
			{
				AddOwned(sku);
				response.requestStatus = AmazonPurchaseResponse.RequestStatus.Successful;
				response.receipt = owned[owned.Count - 1];
			}
			AmazonIAPManager.Purchased(response);
		});
	}
}
