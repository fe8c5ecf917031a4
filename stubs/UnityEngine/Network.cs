// Stand-in for UnityEngine.WWW, Caching and AssetBundle (the engine is not here): written from the game's callers.
// WWW does real HTTP with HttpClient. Host names resolve only through the setting TELROTRO_HOSTS
// ("cloud.example=127.0.0.1:8888,dlc-cdn.example=127.0.0.1:8888"; a key may also be "host:port"): the URL's host and port
// are replaced by the mapped ones. A name with no mapping fails as on an offline device ("Could not resolve host: NAME");
// only the loopback (localhost, 127.x.x.x, ::1) is reached without a mapping. file:// URLs read local files.
// An asset bundle is a file in the plain form of PlainAsset.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine {
	public sealed class WWW : YieldInstruction, IDisposable {
		static readonly HttpClient s_Client = new HttpClient(new SocketsHttpHandler { UseProxy = false, AllowAutoRedirect = true }) { Timeout = Timeout.InfiniteTimeSpan };

		readonly string m_Url;
		readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
		volatile bool m_IsDone;
		volatile float m_Progress;
		string m_Error;
		byte[] m_Bytes = new byte[0];
		Dictionary<string, string> m_ResponseHeaders = new Dictionary<string, string>();
		// LoadFromCacheOrDownload: the cache file the bundle is kept in, or null for a plain request.
		readonly string m_CacheFile;
		AssetBundle m_AssetBundle;
		bool m_AssetBundleMade;

		public WWW(string url) : this(url, null, null, null) { }
		public WWW(string url, byte[] postData) : this(url, postData, null, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, postData, headers, null) { }

		WWW(string url, byte[] postData, Dictionary<string, string> headers, string cacheFile) {
			m_Url = url;
			m_CacheFile = cacheFile;
			if (cacheFile != null && File.Exists(cacheFile)) {
				try { Finish(File.ReadAllBytes(cacheFile), null, null); }
				catch (IOException e) { Finish(null, null, e.Message); }
				return;
			}
			Start(postData, headers);
		}

		// Fetches the bundle from the cache folder when this url and version are there; downloads and stores it otherwise.
		public static WWW LoadFromCacheOrDownload(string url, int version) {
			return new WWW(url, null, null, Caching.enabled ? Caching.PathFor(url, version) : null);
		}

		internal override bool KeepWaiting { get { return !m_IsDone; } }

		public string url { get { return m_Url; } }
		public bool isDone { get { return m_IsDone; } }
		public float progress { get { return m_IsDone ? 1f : m_Progress; } }
		// Null until the request has failed.
		public string error { get { return m_IsDone ? m_Error : null; } }
		public byte[] bytes { get { return m_IsDone ? m_Bytes : new byte[0]; } }
		public string text {
			get {
				if (!m_IsDone) return "";
				string s = Encoding.UTF8.GetString(m_Bytes);
				return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
			}
		}
		// Header names in capitals, plus "STATUS" with the status line.
		public Dictionary<string, string> responseHeaders { get { return m_IsDone ? m_ResponseHeaders : new Dictionary<string, string>(); } }
		// A new texture of the downloaded image each time.
		public Texture2D texture {
			get {
				Texture2D t = new Texture2D(2, 2);
				if (m_IsDone) t.LoadImage(m_Bytes);
				return t;
			}
		}
		public AssetBundle assetBundle {
			get {
				if (!m_IsDone || !string.IsNullOrEmpty(m_Error)) return null;
				if (!m_AssetBundleMade) {
					m_AssetBundleMade = true;
					m_AssetBundle = AssetBundle.FromBytes(m_Bytes, m_Url);
					if (m_AssetBundle == null) Debug.LogError("The AssetBundle '" + m_Url + "' can't be loaded because it was not built with the right version or build target.");
				}
				return m_AssetBundle;
			}
		}

		public void Dispose() { m_Cancel.Cancel(); }

		void Finish(byte[] data, Dictionary<string, string> headers, string error) {
			if (data != null) m_Bytes = data;
			if (headers != null) m_ResponseHeaders = headers;
			m_Error = error;
			m_IsDone = true;
		}

		void Start(byte[] postData, Dictionary<string, string> headers) {
			Uri uri;
			if (!Uri.TryCreate(m_Url ?? "", UriKind.Absolute, out uri)) { Finish(null, null, "<url> malformed"); return; }
			if (uri.IsFile) {
				try { Finish(File.ReadAllBytes(uri.LocalPath), null, null); }
				catch (Exception) { Finish(null, null, "Couldn't open file " + uri.LocalPath); }
				return;
			}
			string fail;
			Uri target = HostMap.Resolve(uri, out fail);
			if (target == null) { Finish(null, null, fail); return; }
			Task.Run(() => Run(target, postData, headers));
		}

		async Task Run(Uri target, byte[] postData, Dictionary<string, string> headers) {
			try {
				using (HttpRequestMessage req = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, target)) {
					if (postData != null) {
						req.Content = new ByteArrayContent(postData);
						req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
					}
					if (headers != null) {
						foreach (KeyValuePair<string, string> h in headers) {
							if (req.Content != null && h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase)) {
								req.Content.Headers.Remove(h.Key);
								req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
							}
							else req.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
					}
					using (HttpResponseMessage resp = await s_Client.SendAsync(req, HttpCompletionOption.ResponseHeadersRead, m_Cancel.Token)) {
						Dictionary<string, string> rh = new Dictionary<string, string>();
						int code = (int)resp.StatusCode;
						string status = code + " " + (resp.ReasonPhrase ?? "");
						rh["STATUS"] = "HTTP/" + resp.Version.Major + "." + resp.Version.Minor + " " + status;
						foreach (KeyValuePair<string, IEnumerable<string>> h in resp.Headers) rh[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
						foreach (KeyValuePair<string, IEnumerable<string>> h in resp.Content.Headers) rh[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);

						long? total = resp.Content.Headers.ContentLength;
						MemoryStream body = new MemoryStream();
						using (Stream s = await resp.Content.ReadAsStreamAsync(m_Cancel.Token)) {
							byte[] buf = new byte[81920];
							int n;
							while ((n = await s.ReadAsync(buf, 0, buf.Length, m_Cancel.Token)) > 0) {
								body.Write(buf, 0, n);
								if (total.HasValue && total.Value > 0) m_Progress = Math.Min(0.99f, body.Length / (float)total.Value);
							}
						}
						byte[] data = body.ToArray();
						string error = code >= 400 ? status.Trim() : null;
						if (error == null && m_CacheFile != null) error = StoreInCache(data);
						Finish(data, rh, error);
					}
				}
			}
			catch (OperationCanceledException) { Finish(null, null, "Aborted"); }
			catch (HttpRequestException e) { Finish(null, null, "Failed to connect to " + target.Host + " port " + target.Port + ": " + (e.InnerException != null ? e.InnerException.Message : e.Message)); }
			catch (Exception e) { Finish(null, null, e.Message); }
		}

		// A downloaded bundle that is not one fails as the player's does; a good one is kept in the cache folder.
		string StoreInCache(byte[] data) {
			if (!AssetBundle.LooksLikeBundle(data)) return "The AssetBundle '" + m_Url + "' can't be loaded because it was not built with the right version or build target. Rebuild the AssetBundle to fix this error.";
			try {
				if (Caching.spaceOccupied + data.Length <= Caching.maximumAvailableDiskSpace) {
					Directory.CreateDirectory(Path.GetDirectoryName(m_CacheFile));
					string tmp = m_CacheFile + ".part";
					File.WriteAllBytes(tmp, data);
					File.Move(tmp, m_CacheFile, true);
				}
			}
			catch (IOException e) { Debug.LogWarning("Caching " + m_Url + " failed: " + e.Message); }
			return null;
		}
	}

	// TELROTRO_HOSTS, read at each request.
	static class HostMap {
		internal static Uri Resolve(Uri uri, out string error) {
			error = null;
			string host = uri.Host;
			string mapped = Lookup(uri.IsDefaultPort ? null : host + ":" + uri.Port) ?? Lookup(host);
			if (mapped != null) {
				UriBuilder b = new UriBuilder(uri);
				string mHost = mapped;
				int colon = mapped.LastIndexOf(':');
				if (colon > 0 && mapped.IndexOf(']') < colon && int.TryParse(mapped.Substring(colon + 1), out int port)) {
					mHost = mapped.Substring(0, colon);
					b.Port = port;
				}
				b.Host = mHost.Trim('[', ']');
				return b.Uri;
			}
			IPAddress ip;
			if (host == "localhost" || (IPAddress.TryParse(host.Trim('[', ']'), out ip) && IPAddress.IsLoopback(ip))) return uri;
			if (IPAddress.TryParse(host.Trim('[', ']'), out ip)) error = "Failed to connect to " + host + " port " + uri.Port + ": Network is unreachable";
			else error = "Could not resolve host: " + host;
			return null;
		}

		static string Lookup(string key) {
			if (key == null) return null;
			string setting = Environment.GetEnvironmentVariable("TELROTRO_HOSTS");
			if (string.IsNullOrEmpty(setting)) return null;
			foreach (string entry in setting.Split(',')) {
				int eq = entry.IndexOf('=');
				if (eq <= 0) continue;
				if (string.Equals(entry.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase)) return entry.Substring(eq + 1).Trim();
			}
			return null;
		}
	}

	// The bundle cache: a folder under Application.temporaryCachePath, one file per url (without its query) and version.
	public sealed class Caching {
		public static bool enabled { get; set; } = true;
		public static bool ready { get { return true; } }
		public static int expirationDelay { get; set; } = 150 * 24 * 3600;
		public static long maximumAvailableDiskSpace { get; set; } = 4L * 1024 * 1024 * 1024;
		public static long spaceOccupied {
			get {
				string dir = Folder;
				if (!Directory.Exists(dir)) return 0;
				long sum = 0;
				foreach (string f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories)) {
					try { sum += new FileInfo(f).Length; } catch (IOException) { }
				}
				return sum;
			}
		}
		public static long spaceFree { get { return Math.Max(0L, maximumAvailableDiskSpace - spaceOccupied); } }

		public static bool IsVersionCached(string url, int version) { return url != null && File.Exists(PathFor(url, version)); }

		public static bool CleanCache() {
			string dir = Folder;
			try {
				if (Directory.Exists(dir)) Directory.Delete(dir, true);
				return true;
			}
			catch (IOException) { return false; }
		}

		internal static string Folder { get { return Path.Combine(Application.temporaryCachePath, "UnityCache"); } }

		internal static string PathFor(string url, int version) {
			string key = url ?? "";
			int q = key.IndexOf('?');
			if (q >= 0) key = key.Substring(0, q);
			string hash = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(key))).ToLowerInvariant();
			return Path.Combine(Folder, hash, version.ToString());
		}
	}

	// A bundle of assets in the plain form read by PlainAsset: {"assets": [...], "main": "NAME"}. Each asset is made
	// the first time it is loaded and kept until Unload.
	public sealed class AssetBundle : Object {
		LitJson.JsonData m_Assets;
		string m_Main;
		readonly Dictionary<string, Object> m_Loaded = new Dictionary<string, Object>();
		readonly HashSet<string> m_Loading = new HashSet<string>();
		bool m_Unloaded;

		AssetBundle() { }

		internal static bool LooksLikeBundle(byte[] data) {
			try {
				LitJson.JsonData root = LitJson.JsonMapper.ToObject(Encoding.UTF8.GetString(data).TrimStart('\uFEFF'));
				return root != null && root.IsObject && root.ContainsKey("assets") && root["assets"] != null && root["assets"].IsArray;
			}
			catch (Exception) { return false; }
		}

		internal static AssetBundle FromBytes(byte[] data, string name) {
			if (data == null || !LooksLikeBundle(data)) return null;
			LitJson.JsonData root = LitJson.JsonMapper.ToObject(Encoding.UTF8.GetString(data).TrimStart('\uFEFF'));
			AssetBundle b = new AssetBundle();
			b.name = name ?? "";
			b.m_Assets = root["assets"];
			b.m_Main = root.ContainsKey("main") && root["main"] != null ? (string)root["main"] : null;
			if (b.m_Main == null && b.m_Assets.Count > 0) b.m_Main = PlainAsset.NameOf(b.m_Assets[0]);
			return b;
		}

		public Object mainAsset { get { return m_Main == null ? null : Load(m_Main); } }

		public bool Contains(string name) { return Entry(name) != null; }

		public Object Load(string name) { return Load(name, typeof(Object)); }
		// A component type gives that component of the named GameObject asset.
		public Object Load(string name, Type type) {
			Object asset = LoadAsset(name);
			if (asset == null || type == null) return asset;
			if (type.IsInstanceOfType(asset)) return asset;
			GameObject go = asset as GameObject;
			if (go != null && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
			return null;
		}

		LitJson.JsonData Entry(string name) {
			if (m_Unloaded || m_Assets == null || name == null) return null;
			for (int i = 0; i < m_Assets.Count; i++) if (PlainAsset.NameOf(m_Assets[i]) == name) return m_Assets[i];
			return null;
		}

		Object LoadAsset(string name) {
			Object cached;
			if (m_Loaded.TryGetValue(name, out cached) && cached != null) return cached;
			LitJson.JsonData entry = Entry(name);
			// An asset that refers back to one being made gets nothing.
			if (entry == null || !m_Loading.Add(name)) return null;
			try {
				Object asset = PlainAsset.ReadAsset(entry, LoadAsset);
				m_Loaded[name] = asset;
				return asset;
			}
			finally { m_Loading.Remove(name); }
		}

		// The bundle's data is freed; with unloadAllLoadedObjects the assets made from it are destroyed too.
		public void Unload(bool unloadAllLoadedObjects) {
			if (unloadAllLoadedObjects) foreach (Object o in m_Loaded.Values) if (o != null) DestroyImmediate(o, true);
			m_Loaded.Clear();
			m_Assets = null;
			m_Unloaded = true;
		}
	}
}
