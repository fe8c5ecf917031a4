// Stand-in for the studio's native Google Play billing plugin (v3, Android): the store's listing of
// one product (SKU) with its price.

public class MFGooglePlayBillingSkuDetailsV3
{
	public string ProductId { get; set; }
	/// <summary> The price as the store shows it, with its currency, e.g. "$0.99". </summary>
	public string Price { get; set; }
	/// <summary> The price in millionths of the currency unit. </summary>
	public long PriceAmountMicros { get; set; }
}
