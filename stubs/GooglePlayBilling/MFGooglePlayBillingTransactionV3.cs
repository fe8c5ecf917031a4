// Stand-in for the studio's native Google Play billing plugin (v3, Android): one purchase as the
// Play Store reports it. Receipt is the store's purchase data (a JSON object with orderId,
// packageName, productId, purchaseTime, purchaseState and purchaseToken), Signature the store's
// signature of it. Plain public properties, so the game can keep it as JSON (GameSave).

public class MFGooglePlayBillingTransactionV3
{
	public string OrderId { get; set; }
	public string ProductId { get; set; }
	public string Receipt { get; set; }
	public string Signature { get; set; }

	public MFGooglePlayBillingTransactionV3()
	{
	}
}
