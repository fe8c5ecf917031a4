// Stand-in for the studio's native Google Play billing plugin (v3, Android), called by the game's
// IAPShopGooglePlay. There is no Play Store here, so nothing is ever paid for: the service
// connects, lists every product asked for at a placeholder price, a purchase always fails and the
// inventory holds nothing. Only a test's own call (RecordPurchaseForTest) records a purchase, as
// if the player had bought it on another device; the cloud server stand-in asks IsPurchaseRecorded
// whether a receipt it is shown is one of these. Answers come at once, on the caller's thread.
using System;
using System.Collections.Generic;
using System.Linq;

public static class MFGooglePlayBillingV3
{
	/// <summary> The Play Billing response codes used here. </summary>
	public enum E_Response
	{
		OK = 0,
		USER_CANCELED = 1,
		BILLING_UNAVAILABLE = 3,
		ITEM_UNAVAILABLE = 4,
		ERROR = 6,
		ITEM_ALREADY_OWNED = 7
	}

	const long PlaceholderPriceMicros = 990000;
	const string PlaceholderPrice = "$0.99";

	static readonly List<MFGooglePlayBillingTransactionV3> s_Recorded = new List<MFGooglePlayBillingTransactionV3>();
	static int s_OrderNumber;

	/// <summary> Connects to the billing service. </summary>
	public static void Init(Action<E_Response> callback)
	{
		callback(E_Response.OK);
	}

	/// <summary>
	/// The store listing of the given products and the purchases the player owns.
	/// </summary>
	public static void QueryInventory(string[] productIds, Action<E_Response, MFGooglePlayBillingSkuDetailsV3[], MFGooglePlayBillingTransactionV3[]> callback)
	{
		MFGooglePlayBillingSkuDetailsV3[] details = productIds
			.Select(id => new MFGooglePlayBillingSkuDetailsV3 { ProductId = id, Price = PlaceholderPrice, PriceAmountMicros = PlaceholderPriceMicros })
			.ToArray();
		MFGooglePlayBillingTransactionV3[] owned;
		lock (s_Recorded)
		{
			owned = s_Recorded.Where(txn => productIds.Contains(txn.ProductId)).ToArray();
		}
		callback(E_Response.OK, details, owned);
	}

	/// <summary>
	/// Starts the store's purchase flow. There is no store to pay in: the purchase fails, or the
	/// product is already owned when a test recorded it.
	/// </summary>
	public static void Purchase(string productId, Action<E_Response, MFGooglePlayBillingTransactionV3> callback)
	{
		lock (s_Recorded)
		{
			if (s_Recorded.Any(txn => txn.ProductId == productId))
			{
				callback(E_Response.ITEM_ALREADY_OWNED, null);
				return;
			}
		}
		callback(E_Response.BILLING_UNAVAILABLE, null);
	}

	/// <summary> Gives up ownership of a purchase, so the product can be bought again. </summary>
	public static void ConsumePurchase(MFGooglePlayBillingTransactionV3 transaction)
	{
		if (transaction == null)
		{
			return;
		}
		lock (s_Recorded)
		{
			s_Recorded.RemoveAll(txn => txn.Receipt == transaction.Receipt);
		}
	}

	/// <summary>
	/// For tests only: records that the player owns the product, as the store would after a
	/// purchase, and returns the purchase.
	/// </summary>
	public static MFGooglePlayBillingTransactionV3 RecordPurchaseForTest(string productId)
	{
		lock (s_Recorded)
		{
			++s_OrderNumber;
			string orderId = "GPA.0000-0000-0000-" + s_OrderNumber.ToString("00000");
			string token = "token-" + Guid.NewGuid().ToString("N");
			MFGooglePlayBillingTransactionV3 txn = new MFGooglePlayBillingTransactionV3
			{
				OrderId = orderId,
				ProductId = productId,
				Receipt = "{\"orderId\":\"" + orderId + "\",\"packageName\":\"com.example.telrotro\",\"productId\":\"" + productId
					+ "\",\"purchaseTime\":" + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + ",\"purchaseState\":0,\"purchaseToken\":\"" + token + "\"}",
				Signature = "stand-in:" + token
			};
			s_Recorded.Add(txn);
			return txn;
		}
	}

	/// <summary> Whether this receipt is the purchase data of a recorded purchase. </summary>
	public static bool IsPurchaseRecorded(string receipt)
	{
		lock (s_Recorded)
		{
			return s_Recorded.Any(txn => txn.Receipt == receipt);
		}
	}
}
