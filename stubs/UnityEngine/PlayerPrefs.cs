// Stand-in for UnityEngine.PlayerPrefs and UnityEngine.Resources (the engine is not here): written from the game's callers.
// Prefs are kept in the file "prefs.json" of the data folder (Application.persistentDataPath); Save writes it.
// Resources read the folder "Resources/" copied beside the program: a TextAsset is a file's text, a prefab the stand-in's
// plain JSON form (PlainAsset); any other asset is a blank placeholder of the requested type.
using System;
using System.Collections.Generic;
using System.IO;
using LitJson;

namespace UnityEngine {
	public class PlayerPrefsException : Exception { public PlayerPrefsException(string error) : base(error) { } }

	public static class PlayerPrefs {
		static Dictionary<string, object> s_Values;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "prefs.json"); } }
		static Dictionary<string, object> Values {
			get {
				if (s_Values == null) {
					s_Values = new Dictionary<string, object>();
					if (File.Exists(FilePath)) {
						JsonData root = JsonMapper.ToObject(File.ReadAllText(FilePath));
						foreach (string key in root.Keys) {
							JsonData v = root[key];
							if (v.IsInt) s_Values[key] = (int)v;
							else if (v.IsDouble) s_Values[key] = (float)(double)v;
							else if (v.IsLong) s_Values[key] = (int)(long)v;
							else s_Values[key] = (string)v;
						}
					}
				}
				return s_Values;
			}
		}
		internal static void Reload() { s_Values = null; }

		public static void SetInt(string key, int value) { Values[key] = value; }
		public static void SetFloat(string key, float value) { Values[key] = value; }
		public static void SetString(string key, string value) { Values[key] = value ?? ""; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { return Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); }
		public static void DeleteAll() { Values.Clear(); }
		/// <summary>
		/// Unity also writes the prefs when the application quits; here a value set without a later
		/// Save is not written to the file.
		/// </summary>
		public static void Save() {
			JsonWriter w = new JsonWriter();
			w.WriteObjectStart();
			foreach (KeyValuePair<string, object> kv in Values) {
				w.WritePropertyName(kv.Key);
				if (kv.Value is int i) w.Write(i);
				else if (kv.Value is float f) w.Write((double)f);
				else w.Write((string)kv.Value);
			}
			w.WriteObjectEnd();
			File.WriteAllText(FilePath, w.ToString());
		}
	}

	public static class Resources {
		static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

		/// <summary>The folder of resources: "Resources" beside the program.</summary>
		public static string Folder { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type type) {
			string file = FindFile(path);
			if (typeof(TextAsset).IsAssignableFrom(type) || (type == typeof(Object) && file != null && !file.EndsWith(".prefab"))) {
				return file == null ? null : new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(path) };
			}
			if (file != null && file.EndsWith(".prefab")) {
				if (!s_Loaded.TryGetValue(file, out Object asset) || !asset) {
					asset = PlainAsset.ReadObject(File.ReadAllText(file));
					s_Loaded[file] = asset;
				}
				GameObject go = (GameObject)asset;
				if (type == typeof(Object) || type == typeof(GameObject)) return go;
				if (typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
			}
			// Unity returns null for a path with no asset; this stub returns a placeholder
			// instead, so a null check never sees a missing resource.
			return Placeholder(path, type);
		}
		public static T[] LoadAll<T>(string path) where T : Object {
			List<T> res = new List<T>();
			string dir = Path.Combine(Folder, path);
			if (Directory.Exists(dir)) {
				foreach (string f in Directory.GetFiles(dir)) {
					T o = Load<T>(Path.Combine(path, Path.GetFileNameWithoutExtension(f)));
					if (o != null) res.Add(o);
				}
			}
			return res.ToArray();
		}

		static string FindFile(string path) {
			string baseName = Path.Combine(Folder, path);
			if (File.Exists(baseName)) return baseName;
			string dir = Path.GetDirectoryName(baseName);
			if (!Directory.Exists(dir)) return null;
			foreach (string f in Directory.GetFiles(dir, Path.GetFileName(baseName) + ".*")) return f;
			return null;
		}

		// A blank placeholder of the requested type (art is not rebuilt).
		static Object Placeholder(string path, Type type) {
			string key = path + "|" + type.FullName;
			if (s_Loaded.TryGetValue(key, out Object cached) && cached) return cached;
			Object o;
			if (type == typeof(Object) || type == typeof(GameObject)) o = GameObject.CreateAsset(Path.GetFileName(path));
			else if (typeof(Component).IsAssignableFrom(type)) {
				GameObject go = GameObject.CreateAsset(Path.GetFileName(path));
				o = go.AddComponent(type);
			} else {
				o = (Object)Activator.CreateInstance(type, true);
				o.name = Path.GetFileName(path);
			}
			s_Loaded[key] = o;
			return o;
		}

		/// <summary>
		/// The body is empty: Unity frees the asset's memory, but this stub keeps it.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload) { }
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true, progress = 1f }; }
	}
}
