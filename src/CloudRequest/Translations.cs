/*
 * Builds translation requests: a Get keyed by kind and CRC, which the Download action sends, and a
 * Post uploading a kind's texts as JSON; a null appVersion falls back to config.
 */
namespace CloudRequest
{
	public class Translations
	{
		public static object GetTranslation(string kind, long crc, string appVersion = null)
		{
			return new { command = "getTranslation", productID = CloudTelrotro.Config.ProductID, appVersion = appVersion != null ? appVersion : CloudTelrotro.Config.AppVersion, method = Cloud.Send.Method.Get, crc, kind };
		}

		public static object UploadTranslation(string kind, string textsJson, string appVersion = null)
		{
			return new { command = "uploadTranslation", productID = CloudTelrotro.Config.ProductID, appVersion = appVersion != null ? appVersion : CloudTelrotro.Config.AppVersion, method = Cloud.Send.Method.Post, kind, textsJson };
		}
	}
}
