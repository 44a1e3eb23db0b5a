// Stand-in for the Google Play billing plugin's GooglePurchase: productId and purchaseState only. Not the plugin's code.

/// <summary>
/// A purchase of one product.
/// </summary>
public class GooglePurchase
{
	public enum GooglePurchaseState
	{
		Purchased = 0
	}

	internal GooglePurchase(string productId, GooglePurchaseState purchaseState)
	{
		this.productId = productId;
		this.purchaseState = purchaseState;
	}

	public string productId { get; private set; }

	public GooglePurchaseState purchaseState { get; private set; }
}
