// Stand-in for Prime31's GoogleIAB (Google Play billing): unpaid. Billing is reported supported after init;
// an inventory query is answered as the store does, with the details (title, price) of each product asked
// for that the stand-in's own small catalogue sells, and nothing bought; a purchase fails through
// GoogleIABManager.purchaseFailedEvent once the store's purchase sheet has been up a while, and nothing is
// ever consumed.
using System.Collections.Generic;
using PluginStandIns;

public static class GoogleIAB
{
	/// <summary>Google Play's "billing unavailable" response code.</summary>
	private const int k_billingUnavailable = 3;

	public static void init(string publicKey)
	{
		PluginsRunner.Post(GoogleIABManager.RaiseBillingSupported);
	}

	public static void setAutoVerifySignatures(bool shouldVerify)
	{
	}

	/// <summary>The products the store sells: id, title, price in micros of US dollars.</summary>
	private static readonly GoogleSkuInfo[] s_catalogue =
	{
		new GoogleSkuInfo("w40kgold_small", "Small Gold Pack", 990000),
		new GoogleSkuInfo("w40kgold_large", "Large Gold Pack", 4990000),
		new GoogleSkuInfo("w40kscrap_small", "Small Scrap Pack", 990000),
		new GoogleSkuInfo("w40kdeal_starter", "Starter Deal", 1990000),
		new GoogleSkuInfo("w40kdeal_starter_full", "Starter Deal", 3990000),
		new GoogleSkuInfo("w40kboost_deal", "Boost Deal", 1990000),
	};

	/// <summary>Answers with nothing bought and the details of each product asked for that the store sells.</summary>
	public static void queryInventory(string[] skus)
	{
		List<GooglePurchase> purchases = new List<GooglePurchase>();
		List<GoogleSkuInfo> skuInfos = new List<GoogleSkuInfo>();
		foreach (string sku in skus)
		{
			foreach (GoogleSkuInfo product in s_catalogue)
			{
				if (product.productId == sku)
				{
					skuInfos.Add(product);
				}
			}
		}
		PluginsRunner.Post(() => GoogleIABManager.RaiseQueryInventorySucceeded(purchases, skuInfos));
	}

	/// <summary>The seconds of real time the store's purchase sheet is up before it answers: the game's own
	/// in-game purchases (PTIAPs) answer after two waits of a second.</summary>
	private const float k_purchaseSheetSeconds = 2f;

	public static void purchaseProduct(string sku)
	{
		PluginsRunner.PostAfter(k_purchaseSheetSeconds, () => GoogleIABManager.RaisePurchaseFailed("Billing unavailable: there is no store on this device", k_billingUnavailable));
	}

	/// <summary>Fails: the inventory holds nothing.</summary>
	public static void consumeProduct(string sku)
	{
		PluginsRunner.Post(() => GoogleIABManager.RaiseConsumePurchaseFailed("The inventory holds no such item: " + sku));
	}
}

public static class GoogleIABManager
{
	public static event System.Action billingSupportedEvent;
	public static event System.Action<string> billingNotSupportedEvent;
	public static event System.Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event System.Action<string, string> purchaseCompleteAwaitingVerificationEvent;
	public static event System.Action<GooglePurchase> purchaseSucceededEvent;
	public static event System.Action<string, int> purchaseFailedEvent;
	public static event System.Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event System.Action<string> consumePurchaseFailedEvent;

	internal static void RaiseBillingSupported()
	{
		if (billingSupportedEvent != null)
		{
			billingSupportedEvent();
		}
	}

	internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		if (queryInventorySucceededEvent != null)
		{
			queryInventorySucceededEvent(purchases, skus);
		}
	}

	internal static void RaisePurchaseFailed(string error, int response)
	{
		if (purchaseFailedEvent != null)
		{
			purchaseFailedEvent(error, response);
		}
	}

	internal static void RaiseConsumePurchaseSucceeded(GooglePurchase purchase)
	{
		if (consumePurchaseSucceededEvent != null)
		{
			consumePurchaseSucceededEvent(purchase);
		}
	}

	internal static void RaiseConsumePurchaseFailed(string error)
	{
		if (consumePurchaseFailedEvent != null)
		{
			consumePurchaseFailedEvent(error);
		}
	}
}

/// <summary>A purchase the inventory holds.</summary>
public class GooglePurchase
{
	public string productId { get; private set; }

	public override string ToString()
	{
		return string.Format("<GooglePurchase> productId: {0}", productId);
	}
}

/// <summary>A product's store details: its price as the store shows it, and in micros of its currency.</summary>
public class GoogleSkuInfo
{
	internal GoogleSkuInfo(string id, string productTitle, long micros)
	{
		productId = id;
		title = productTitle;
		priceAmountMicros = micros;
		priceCurrencyCode = "USD";
		price = "$" + (micros / 1000000m).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
	}

	public string productId { get; private set; }
	public string title { get; private set; }
	public string price { get; private set; }
	public long priceAmountMicros { get; private set; }
	public string priceCurrencyCode { get; private set; }
}
