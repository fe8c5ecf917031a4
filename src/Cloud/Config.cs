namespace Cloud
{
	/// <summary>
	/// The settings of one product's cloud service. A product derives from it, fills the fields in
	/// its constructor and says where each service lives.
	/// </summary>
	public abstract class Config
	{
		/// <summary> The service that requests are sent to. </summary>
		public ServiceType ServiceType { get; set; }

		public string URL_Chat { get; set; }
		public string URL_Proxy { get; set; }
		public string URL_ProxyChat { get; set; }

		/// <summary> Sent with every request as productID. </summary>
		public string ProductID { get; set; }
		public string ProductIDShort { get; set; }

		public bool UseCompression { get; set; }
		public bool SendKeepAlive { get; set; }

		/// <summary> Sent with every request as appVersion. </summary>
		public abstract string AppVersion { get; }

		/// <summary> The first part of the request path, e.g. "v1". </summary>
		public abstract string ApiVersion(ServiceType service);

		/// <summary> The host (and port) of the service, without the scheme. </summary>
		public abstract string URL_Base(ServiceType service);
	}
}
