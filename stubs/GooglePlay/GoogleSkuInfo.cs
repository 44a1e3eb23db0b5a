// Stand-in for the Google Play billing plugin's GoogleSkuInfo: productId and price only. Not the plugin's code.

/// <summary>
/// The store's details of one product. The billing stand-in never has any (no prices are known
/// here).
/// </summary>
public class GoogleSkuInfo
{
	public string productId { get; private set; }

	/// <summary>
	/// The localized price text, e.g. "0,89 €".
	/// </summary>
	public string price { get; private set; }
}
