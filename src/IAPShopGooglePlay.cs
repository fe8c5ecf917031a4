using System;
using System.Linq;

/// <summary>
/// The Google Play side of IAP, over the native billing plugin (MFGooglePlayBillingV3).
/// </summary>
public class IAPShopGooglePlay
{
	/// <summary>
	/// A Google Play purchase: the store's own record (its receipt and signature go to the backend
	/// for verification) under the order id and product id.
	/// </summary>
	public class GooglePlayTransaction : IAP.Transaction
	{
		public MFGooglePlayBillingTransactionV3 Native;

		public GooglePlayTransaction()
		{
		}

		public GooglePlayTransaction(MFGooglePlayBillingTransactionV3 native)
		{
			Native = native;
			Id = native.OrderId;
			ProductId = native.ProductId;
		}
	}

	private string[] m_ProductIds = new string[0];

	/// <summary>
	/// Connects to the billing service and asks for the products' listing and the owned purchases.
	/// </summary>
	public void Init(IAP.Product[] products, Action<bool, IAP.Product[], IAP.Transaction[]> callback)
	{
		m_ProductIds = products.Select(product => product.Id).ToArray();

		MFGooglePlayBillingV3.Init(delegate(MFGooglePlayBillingV3.E_Response response) {

			if (MFGooglePlayBillingV3.E_Response.OK != response)
			{
				callback(false, new IAP.Product[0], new IAP.Transaction[0]);
				return;
			}

			MFGooglePlayBillingV3.QueryInventory(m_ProductIds, delegate(MFGooglePlayBillingV3.E_Response queryResponse, MFGooglePlayBillingSkuDetailsV3[] details, MFGooglePlayBillingTransactionV3[] owned) {

				if (MFGooglePlayBillingV3.E_Response.OK != queryResponse)
				{
					callback(false, new IAP.Product[0], new IAP.Transaction[0]);
					return;
				}

				// Only the products the store lists can be bought.
				var available = products
					.Where(product => details.Any(detail => detail.ProductId == product.Id))
					.ToArray();
				foreach (var product in available)
				{
					var detail = details.First(d => d.ProductId == product.Id);
					product.Price = detail.PriceAmountMicros / 1000000f;
					product.FormattedPrice = detail.Price;
				}

				callback(true, available, ToTransactions(owned));
			});
		});
	}

	public void Buy(IAP.Product product, Action<IAP.E_Buy, IAP.Transaction> callback)
	{
		MFGooglePlayBillingV3.Purchase(product.Id, delegate(MFGooglePlayBillingV3.E_Response response, MFGooglePlayBillingTransactionV3 native) {

			switch (response)
			{
				case MFGooglePlayBillingV3.E_Response.OK:
					callback(IAP.E_Buy.SUCCESS, new GooglePlayTransaction(native));
					break;

				case MFGooglePlayBillingV3.E_Response.USER_CANCELED:
					callback(IAP.E_Buy.CANCEL, null);
					break;

				default:
					callback(IAP.E_Buy.FAIL, null);
					break;
			}
		});
	}

	public void Restore(Action<bool, IAP.Transaction[]> callback)
	{
		MFGooglePlayBillingV3.QueryInventory(m_ProductIds, delegate(MFGooglePlayBillingV3.E_Response response, MFGooglePlayBillingSkuDetailsV3[] details, MFGooglePlayBillingTransactionV3[] owned) {

			if (MFGooglePlayBillingV3.E_Response.OK != response)
			{
				callback(false, new IAP.Transaction[0]);
				return;
			}

			callback(true, ToTransactions(owned));
		});
	}

	private static IAP.Transaction[] ToTransactions(MFGooglePlayBillingTransactionV3[] natives)
	{
		return natives.Select(native => (IAP.Transaction)new GooglePlayTransaction(native)).ToArray();
	}
}
