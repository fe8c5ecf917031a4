/*
 * Builds settings requests: a Get carrying the cached version and a Post carrying settings JSON,
 * each with product ID, app version (config's when null) and method.
 */
namespace CloudRequest
{
	public class Settings
	{
		public static object GetSettings(int cachedVersion, string appVersion = null)
		{
			return new { command = "getSettings", productID = CloudTelrotro.Config.ProductID, appVersion = appVersion != null ? appVersion : CloudTelrotro.Config.AppVersion, method = Cloud.Send.Method.Get, cachedVersion };
		}

		public static object UploadSettings(string settingsJson, string appVersion = null)
		{
			return new { command = "uploadSettings", productID = CloudTelrotro.Config.ProductID, appVersion = appVersion != null ? appVersion : CloudTelrotro.Config.AppVersion, method = Cloud.Send.Method.Post, settingsJson };
		}
	}
}
