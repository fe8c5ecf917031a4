/*
 * Supplies the Telrotro product's cloud settings. The constructor fixes the real service, the
 * proxy address and the product IDs, and turns compression and keep-alive off. The overrides map
 * each ServiceType to an API version and a base host.
 */
using UnityEngine;

namespace Cloud
{
	/// <summary> TalnoVio 제품 클라우드 서비스 설정을 가진 클래스입니다. </summary>
	public class ConfigTelrotro : Config
	{
		public const string API_VERSION = "v1";

		// Constructor
		public ConfigTelrotro()
		{
			ServiceType = ServiceType.Real;

			URL_Chat = string.Empty;
			URL_Proxy = "203.0.113.10:30080";
			URL_ProxyChat = string.Empty;

			ProductID = "Telrotro";
			ProductIDShort = "telrotro";

			UseCompression = false;
			SendKeepAlive = false;
		}

		public override string AppVersion
		{
			get
			{
				if (null == BuildInfo.Instance)
				{
					return string.Empty;
				}
				
				// Returns empty until a BuildInfo instance exists, so the build version is read
				// only after that.
				return BuildInfo.Version.Version();
			}
		}

		public override string ApiVersion(ServiceType service)
		{
			// Test keeps the base version and adds a dev suffix, giving v1dev; every other service
			// gets plain v1.
			if (service == ServiceType.Test)
				return API_VERSION + "dev";
			else
				return API_VERSION;
		}

		public override string URL_Base(ServiceType service)
		{
			string url = string.Empty;

			// A ServiceType with no case here leaves url empty.
			switch (service)
			{
				case ServiceType.Development:
					url = "cloud-dev.example";
					break;

				case ServiceType.Real:
					url = "cloud.example";
					break;

				case ServiceType.Test:
					url = "cloud-dev.example";
					break;

				case ServiceType.Localhost:
				url = "localhost:8888";
				break;
			}

			return url;
		}

	}
}
