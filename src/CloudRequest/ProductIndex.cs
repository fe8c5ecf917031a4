/*
 * Builds the anonymous request objects that fetch or upload the product index. Each one carries
 * its command, the product ID, the app version and the HTTP method, plus the call's own fields.
 */
namespace CloudRequest
{
	public class ProductIndex
	{
		/// <summary>
		/// A null appVersion falls back to Config.AppVersion. CloudTelrotro.Init must have run first,
		/// or Config is null.
		/// </summary>
		public static object GetProductIndex(
			int cachedVersion,
			string appVersion = null)
		{
			return new { command = "getProductIndex", productID = CloudTelrotro.Config.ProductID, appVersion = appVersion != null ? appVersion : CloudTelrotro.Config.AppVersion, method = Cloud.Send.Method.Get, cachedVersion };
		}

		public static object UploadProductIndex(
			int version,
			int compatibleRevMin,
			int compatibleRevMax,
			string modelInfoJson,
			string bargainInfoJson,
			string stickerInfoJson,
			string paintInfoJson,
			string appVersion = null)
		{
			// The upload is a Post carrying the version, the compatible revision range and four
			// JSON strings passed through unparsed.
			return new {
				command = "uploadProductIndex",
				productID = CloudTelrotro.Config.ProductID,
				appVersion = appVersion != null ? appVersion : CloudTelrotro.Config.AppVersion,
				method = Cloud.Send.Method.Post,
				version,
				compatibleRevMin,
				compatibleRevMax,
				modelInfoJson,
				bargainInfoJson,
				stickerInfoJson,
				paintInfoJson
			};
		}
	}
}
