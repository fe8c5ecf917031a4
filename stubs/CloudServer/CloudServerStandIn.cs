// Stands in for the studio's cloud server (the game's backend behind cloud.example) and its DLC
// download host (dlc-cdn.example): a small HttpListener on 127.0.0.1 that answers the commands of
// the game's cloud client from the JSON data files shipped in Data/, and serves the DLC bundle and
// box-art files kept under Data/dlc/. The game reaches it through the engine stand-in's WWW, with
// TELROTRO_HOSTS mapping those host names to 127.0.0.1:<port>.
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using LitJson;

namespace CloudServer
{
	public class CloudServerStandIn
	{
		/// <summary> The root of the DLC download links that fetchProductLinks hands out. </summary>
		public const string DlcUrlRoot = "http://dlc-cdn.example/dlc/public/";

		// The product index lists, and the DLC folder of each (the game's DLC.GetProductDirectory).
		static readonly string[] s_Lists = { "ModelInfo", "BargainInfo", "PaintInfo", "StickerInfo" };
		static readonly string[] s_Folders = { "Models", "Bargains", "PaintSets", "StickerSets" };

		HttpListener m_Listener;

		/// <summary>
		/// The folder of the data files: settings.json, regioninfo.json, productindex.json,
		/// translations/&lt;kind&gt;.json and dlc/. By default the Data folder shipped with the stand-in.
		/// </summary>
		public string DataFolder = Path.Combine(AppContext.BaseDirectory, "CloudServer", "Data");

		/// <summary>
		/// Whether the billing stand-in recorded a purchase with this receipt. Unset, nothing was
		/// bought, and fetchProductLinks answers 403 Forbidden.
		/// </summary>
		public Func<string, bool> IsPurchaseRecorded;

		public int Port { get; private set; }

		/// <summary> Listens on 127.0.0.1:port (0: any free port) and returns the port. </summary>
		public int Start(int port = 0)
		{
			if (port == 0)
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}

			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			m_Listener = listener;
			Port = port;
			Task.Run(() => Serve(listener));
			return port;
		}

		public void Stop()
		{
			if (m_Listener != null)
			{
				m_Listener.Close();
				m_Listener = null;
			}
		}

		async Task Serve(HttpListener listener)
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = await listener.GetContextAsync();
				}
				catch (Exception)
				{
					return; // stopped
				}
				_ = Task.Run(() => Answer(context));
			}
		}

		void Answer(HttpListenerContext context)
		{
			int status;
			byte[] body;
			try
			{
				string path = context.Request.Url.AbsolutePath;
				if (path.StartsWith("/dlc/"))
				{
					status = ServeFile(path, out body);
				}
				else
				{
					string reply;
					status = Command(ReadRequest(context.Request), out reply);
					body = Encoding.UTF8.GetBytes(reply);
				}
			}
			catch (Exception e)
			{
				status = 500;
				body = Encoding.UTF8.GetBytes(e.Message);
			}

			try
			{
				context.Response.StatusCode = status;
				context.Response.ContentLength64 = body.Length;
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			}
			catch (Exception)
			{
				// the client went away
			}
		}

		/// <summary> The request's JSON: the query's data=... for a GET, the body for a POST. </summary>
		static JsonData ReadRequest(HttpListenerRequest request)
		{
			string json;
			if (request.HttpMethod == "GET")
			{
				json = request.QueryString["data"];
			}
			else
			{
				using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
				{
					json = reader.ReadToEnd();
				}
			}
			return string.IsNullOrEmpty(json) ? null : JsonMapper.ToObject(json);
		}

		int Command(JsonData request, out string reply)
		{
			reply = "{}";
			switch (request != null && request.IsObject && request.ContainsKey("command") ? (string)request["command"] : null)
			{
				case "getSettings":
					return Versioned(ReadData("settings.json"), request, out reply);
				case "getProductIndex":
					return Versioned(ReadData("productindex.json"), request, out reply);
				case "getRegionInfo":
					// The server would place the caller by its address; on loopback it is the file's country.
					reply = ReadData("regioninfo.json").ToJson();
					return 200;
				case "getTranslation":
					return Translation(request, out reply);
				case "fetchProductLinks":
					return ProductLinks(request, out reply);
				case "uploadSettings":
				case "uploadProductIndex":
				case "uploadTranslation":
					// The studio's tools upload with credentials; the stand-in takes no uploads.
					return 403;
				default:
					return 400;
			}
		}

		/// <summary> A client that already has the current version gets the version alone. </summary>
		static int Versioned(JsonData data, JsonData request, out string reply)
		{
			int version = (int)data["Version"];
			if (request.ContainsKey("cachedVersion") && (int)request["cachedVersion"] == version)
			{
				JsonData current = new JsonData();
				current["Version"] = version;
				reply = current.ToJson();
			}
			else
			{
				reply = data.ToJson();
			}
			return 200;
		}

		/// <summary>
		/// translations/&lt;kind&gt;.json is {"id": "text", ...}; its CRC-32 is the translation's CRC.
		/// A client whose crc is current gets the CRC alone, else the CRC and the Texts.
		/// </summary>
		int Translation(JsonData request, out string reply)
		{
			reply = "{}";
			string kind = (string)request["kind"];
			string file = Path.Combine(DataFolder, "translations", kind + ".json");
			if (kind.Length == 0 || Path.GetFileName(kind) != kind || !File.Exists(file))
			{
				return 404;
			}

			byte[] bytes = File.ReadAllBytes(file);
			long crc = Crc32(bytes);
			JsonData answer = new JsonData();
			answer["CRC"] = crc;
			if ((long)request["crc"] != crc)
			{
				answer["Texts"] = JsonMapper.ToObject(Encoding.UTF8.GetString(bytes));
			}
			reply = answer.ToJson();
			return 200;
		}

		/// <summary>
		/// purchaseData is the JSON of the pair (receipt, signature), {"First": receipt, "Second":
		/// signature}; the receipt is Google Play's purchase data, a JSON object with "productId". A
		/// purchase the billing stand-in did not record is refused (403); a recorded one of a product
		/// not in the index can't be served (417). Otherwise the reply links the product's DLC, and for
		/// a bundle the DLC of each of its items, each link valid for a day.
		/// </summary>
		int ProductLinks(JsonData request, out string reply)
		{
			reply = "{}";
			JsonData purchase = JsonMapper.ToObject((string)request["purchaseData"]);
			string receipt = (string)purchase["First"];
			if (IsPurchaseRecorded == null || !IsPurchaseRecorded(receipt))
			{
				return 403;
			}

			JsonData receiptData = JsonMapper.ToObject(receipt);
			string productId = receiptData.ContainsKey("productId") ? (string)receiptData["productId"] : null;
			JsonData index = ReadData("productindex.json");
			int list;
			JsonData product = FindProduct(index, "ProductIdGooglePlay", productId, out list);
			if (product == null)
			{
				return 417;
			}

			JsonData resources = new JsonData();
			resources.SetJsonType(JsonType.Array);
			resources.Add(Resource(index, product, list));
			if (product.ContainsKey("BargainItemInfo"))
			{
				foreach (JsonData item in product["BargainItemInfo"])
				{
					JsonData itemProduct = FindProduct(index, "PackageName", (string)item["PackageName"], out list);
					if (itemProduct != null)
					{
						resources.Add(Resource(index, itemProduct, list));
					}
				}
			}

			JsonData answer = new JsonData();
			answer["resources"] = resources;
			reply = answer.ToJson();
			return 200;
		}

		static JsonData FindProduct(JsonData index, string key, string value, out int list)
		{
			for (list = 0; list < s_Lists.Length; ++list)
			{
				if (!index.ContainsKey(s_Lists[list]))
				{
					continue;
				}
				foreach (JsonData product in index[s_Lists[list]])
				{
					if (product.ContainsKey(key) && (string)product[key] == value)
					{
						return product;
					}
				}
			}
			return null;
		}

		/// <summary> The link is the DLC path of the product under the index's version (the game's DLC.GetProductUrl). </summary>
		static JsonData Resource(JsonData index, JsonData product, int list)
		{
			string packageName = (string)product["PackageName"];
			JsonData resource = new JsonData();
			resource["Url"] = DlcUrlRoot + (int)index["Version"] + "/Android/" + s_Folders[list] + "/" + packageName + ".unity3d";
			resource["PackageName"] = packageName;
			resource["ValidUntil"] = DateTime.UtcNow.AddDays(1).ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
			return resource;
		}

		/// <summary> /dlc/... is the file of that path under the data folder's dlc/. </summary>
		int ServeFile(string path, out byte[] body)
		{
			body = new byte[0];
			string root = Path.GetFullPath(Path.Combine(DataFolder, "dlc")) + Path.DirectorySeparatorChar;
			string file = Path.GetFullPath(Path.Combine(DataFolder, Uri.UnescapeDataString(path).Substring(1)));
			if (!file.StartsWith(root) || !File.Exists(file))
			{
				return 404;
			}
			body = File.ReadAllBytes(file);
			return 200;
		}

		JsonData ReadData(string name)
		{
			return JsonMapper.ToObject(File.ReadAllText(Path.Combine(DataFolder, name)));
		}

		static long Crc32(byte[] bytes)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in bytes)
			{
				crc ^= b;
				for (int i = 0; i < 8; ++i)
				{
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
				}
			}
			return ~crc;
		}
	}
}
