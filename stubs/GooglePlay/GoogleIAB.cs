// Stand-in for the Google Play billing plugin's GoogleIAB: init, queryInventory, purchaseProduct, consumeProduct. Not the plugin's code.
using System.Collections.Generic;

/// <summary>
/// Billing is a service that can't be had here, so this answers unpaid, at once, through
/// GoogleIABManager's events: billing is supported, the inventory holds no purchases and no SKU
/// details, and a purchase fails as not paid, unless a test has set PurchasesSucceedForTests.
/// </summary>
public static class GoogleIAB
{
	/// <summary>
	/// Only tests set this. When true, purchaseProduct succeeds with a purchase of the product
	/// instead of failing as not paid.
	/// </summary>
	public static bool PurchasesSucceedForTests;

	// The error purchaseFailedEvent carries when a purchase is not paid.
	private const string NotPaidMessage = "Purchase not paid: billing is not available here";

	// Products bought in this run and not consumed yet.
	private static readonly Dictionary<string, GooglePurchase> unconsumed = new Dictionary<string, GooglePurchase>();

	/// <summary>
	/// Raises billingSupportedEvent.
	/// </summary>
	public static void init(string publicKey)
	{
		GoogleIABManager.RaiseBillingSupported();
	}

	/// <summary>
	/// Raises queryInventorySucceededEvent with no purchases and no SKU details.
	/// </summary>
	public static void queryInventory(string[] skus)
	{
		GoogleIABManager.RaiseQueryInventorySucceeded(new List<GooglePurchase>(), new List<GoogleSkuInfo>());
	}

	/// <summary>
	/// Raises purchaseFailedEvent (not paid), or, when PurchasesSucceedForTests is set,
	/// purchaseSucceededEvent with a purchase of sku that consumeProduct can then consume.
	/// </summary>
	public static void purchaseProduct(string sku)
	{
		if (!PurchasesSucceedForTests)
		{
			GoogleIABManager.RaisePurchaseFailed(NotPaidMessage);
			return;
		}
		GooglePurchase purchase = new GooglePurchase(sku, GooglePurchase.GooglePurchaseState.Purchased);
		unconsumed[sku] = purchase;
		GoogleIABManager.RaisePurchaseSucceeded(purchase);
	}

	/// <summary>
	/// Raises consumePurchaseSucceededEvent for a product bought in this run (and forgets the
	/// purchase), else consumePurchaseFailedEvent.
	/// </summary>
	public static void consumeProduct(string sku)
	{
		GooglePurchase purchase;
		if (sku != null && unconsumed.TryGetValue(sku, out purchase))
		{
			unconsumed.Remove(sku);
			GoogleIABManager.RaiseConsumePurchaseSucceeded(purchase);
			return;
		}
		GoogleIABManager.RaiseConsumePurchaseFailed("Consume failed: " + sku + " was not bought in this run");
	}
}
