/*
 * Builds the fetchProductLinks Post request; passwordHash defaults to empty and the app version
 * always comes from config.
 */
namespace CloudRequest
{
	public class Products
	{
		public static object FetchProductLinks(
			string storeId,
			string purchaseData,
			string deviceId,
			string ddnaEvent,
			string passwordHash = "")
		{
			return new { command = "fetchProductLinks", productID = CloudTelrotro.Config.ProductID, appVersion = CloudTelrotro.Config.AppVersion, method = Cloud.Send.Method.Post,
				passwordHash,
				storeId,
				purchaseData,
				deviceId,
				ddnaEvent
			};
		}
	}
}
