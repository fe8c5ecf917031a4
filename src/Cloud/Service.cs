namespace Cloud
{
	/// <summary>
	/// The cloud service of one product. Creating it enables CloudActionManager, which sends every
	/// action through the latest service.
	/// </summary>
	public class Service
	{
		public Config Config { get; private set; }

		public Service(Config config)
		{
			Config = config;

			CloudActionManager.Service = this;
		}

		/// <summary> http://URL_Base/ApiVersion/command for the config's service type. </summary>
		internal string GetUrl(string command)
		{
			ServiceType service = Config.ServiceType;

			return "http://" + Config.URL_Base(service) + "/" + Config.ApiVersion(service) + "/" + command;
		}
	}
}
