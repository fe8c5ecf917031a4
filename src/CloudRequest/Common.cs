namespace CloudRequest
{
	public class Common
	{
		/// <summary>
		/// Asks for the caller's region. The reply's "country" is a two-letter code, "ZZ" when the
		/// server can't tell.
		/// </summary>
		public static object RegionInfo()
		{
			return new { command = "getRegionInfo", productID = CloudTelrotro.Config.ProductID, appVersion = CloudTelrotro.Config.AppVersion, method = Cloud.Send.Method.Get };
		}
	}
}
