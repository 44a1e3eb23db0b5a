// Stand-in for the Google Play billing plugin's GoogleIABManager: the eight billing events only. Not the plugin's code.
using System;
using System.Collections.Generic;

/// <summary>
/// The billing events. GoogleIAB raises them at once (synchronously) from its calls.
/// </summary>
public static class GoogleIABManager
{
	public static event Action billingSupportedEvent;

	// Never raised here: the stand-in always reports billing supported and its inventory query
	// never fails. Declared because BillingBasicStuff subscribes to them.
#pragma warning disable 0067, 0414
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<string> queryInventoryFailedEvent;
#pragma warning restore 0067, 0414

	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;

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

	internal static void RaisePurchaseSucceeded(GooglePurchase purchase)
	{
		if (purchaseSucceededEvent != null)
		{
			purchaseSucceededEvent(purchase);
		}
	}

	internal static void RaisePurchaseFailed(string error)
	{
		if (purchaseFailedEvent != null)
		{
			purchaseFailedEvent(error);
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
