/*
 * Persists game options, shop state and per-model save data. Scalar settings and JSON blobs go
 * through a PlayerPrefsCrypto instance reached by the private PlayerPrefs property, and most
 * setters call Write so each change is saved straight away. Per-model saves and photo metadata
 * live in DictionaryFile stores under Models/<model>. A .saves file there tracks a current slot,
 * the highest slot "last" and one save_N string per slot. Thumbnails and photos are image files
 * under Application.persistentDataPath, and the static constructor records the storage layout
 * version before any member is used.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

using LitJson;

public static class GameSave
{
	/// <summary>
	/// Storage layout version compared with the stored "Version" key in the static constructor;
	/// raising it makes existing installs pass through Migrate once.
	/// </summary>
	private const int VERSION = 1;
	private static PlayerPrefsCrypto m_PlayerPrefsCrypto = new PlayerPrefsCrypto();

	/// <summary>
	/// Runs once, before the first access to any member of GameSave. A missing key reads as 0, so a
	/// fresh install with VERSION 1 goes through Migrate and then stores 1. The key is rewritten
	/// only when Migrate returns true.
	/// </summary>
	static GameSave()
	{
		int currentVersion = PlayerPrefs.GetInt("Version", 0);
		if (currentVersion < VERSION)
		{
			if (Migrate(currentVersion, VERSION))
			{
				PlayerPrefs.SetInt("Version", VERSION);
				PlayerPrefs.Save();
			}
		}
		else if (currentVersion > VERSION)
		{
		}
	}

	/// <summary>
	/// Inside this class the simple name PlayerPrefs resolves to this property rather than
	/// UnityEngine.PlayerPrefs, so every key read and written here goes through the shared
	/// PlayerPrefsCrypto instance.
	/// </summary>
	private static PlayerPrefsCrypto PlayerPrefs { get { return m_PlayerPrefsCrypto; } }

	// Game Settings

	public static bool SoundEnabled
	{
		// Booleans are stored as ints. Only 0 reads as false, so any other stored number is true,
		// and an unset key gives the default, here true.
		get { return PlayerPrefs.GetInt("SoundEnabled", 1) == 0 ? false : true; }
		set { PlayerPrefs.SetInt("SoundEnabled", value ? 1 : 0); Write(); }
	}

	public static bool MusicEnabled
	{
		get { return PlayerPrefs.GetInt("MusicEnabled", 1) == 0 ? false : true; }
		set { PlayerPrefs.SetInt("MusicEnabled", value ? 1 : 0); Write(); }
	}

	public static float VolumeSound
	{
		// -1f is returned when no volume has been stored, so callers see that value rather than a
		// real level.
		get { return PlayerPrefs.GetFloat("VolumeSound", -1f); }
		set { PlayerPrefs.SetFloat("VolumeSound", value); Write(); }
	}

	public static float VolumeMusic
	{
		get { return PlayerPrefs.GetFloat("VolumeMusic", -1f); }
		set { PlayerPrefs.SetFloat("VolumeMusic", value); Write(); }
	}

	public static bool InvertAxisX
	{
		get { return PlayerPrefs.GetInt("InvertAxisX", 0) == 0 ? false : true; }
		set { PlayerPrefs.SetInt("InvertAxisX", value ? 1 : 0); Write(); }
	}

	public static bool InvertAxisY
	{
		// Unlike InvertAxisX, the Y axis reads as inverted when nothing has been stored.
		get { return PlayerPrefs.GetInt("InvertAxisY", 1) == 0 ? false : true; }
		set { PlayerPrefs.SetInt("InvertAxisY", value ? 1 : 0); Write(); }
	}

	public static float SensitivityX
	{
		// As with the volumes, -1f comes back until a sensitivity has been stored.
		get { return PlayerPrefs.GetFloat("SensitivityX", -1f); }
		set { PlayerPrefs.SetFloat("SensitivityX", value); Write(); }
	}

	public static float SensitivityY
	{
		get { return PlayerPrefs.GetFloat("SensitivityY", -1f); }
		set { PlayerPrefs.SetFloat("SensitivityY", value); Write(); }
	}

	public static bool ShowWhiteGhosts
	{
		get { return PlayerPrefs.GetInt("ShowWhiteGhosts", 1) == 0 ? false : true; }
		set { PlayerPrefs.SetInt("ShowWhiteGhosts", value ? 1 : 0); Write(); }
	}

	public static bool ShowRedGhosts
	{
		get { return PlayerPrefs.GetInt("ShowRedGhosts", 1) == 0 ? false : true; }
		set { PlayerPrefs.SetInt("ShowRedGhosts", value ? 1 : 0); Write(); }
	}

	public static int ModelIndexVersion
	{
		get { return PlayerPrefs.GetInt("ModelIndexVersion", 0); }
		set { PlayerPrefs.SetInt("ModelIndexVersion", value); Write(); }
	}

	public static float TimeSinceFirstRun
	{
		get { return PlayerPrefs.GetFloat("TimeSinceFirstRun", 0); }
		set { PlayerPrefs.SetFloat("TimeSinceFirstRun", value); Write(); }
	}

	// ProductIndexVersion
	public static ProductIndexVersion ProductIndexVersion
	{
		get
		{
			// The string is empty when nothing was stored and is handed to FromJson unchanged. The
			// global:: prefix is needed because inside this class the name ProductIndexVersion
			// refers to this property, not the type.
			String jsonString = PlayerPrefs.GetString("ProductIndexVersion", String.Empty);
			return global::ProductIndexVersion.FromJson(jsonString);
		}
		set
		{
			String jsonString = value.ToJson(false);
			PlayerPrefs.SetString("ProductIndexVersion", jsonString);
			Write();
		}
	}

	// Last DLC check time
	public static long LastDlcCheckTime
	{
		get
		{
			int hi = PlayerPrefs.GetInt("LastDlcCheckTimeHI", 0);
			int lo = PlayerPrefs.GetInt("LastDlcCheckTimeLO", 0);
			// The low half is cast through uint so it is zero-extended; casting a negative lo
			// straight to long would sign-extend it and overwrite the high bits. Example: hi 1 and
			// lo -2147483648 give 0x100000000 | 0x80000000 = 0x180000000.
			return ((long)hi << 32) | ((long)(uint)lo);
		}
		set
		{
			// The long is split into two 32-bit halves because the store holds ints: 0x180000000
			// gives hi = 1 and lo = (int)0x80000000 = -2147483648. Unlike most setters here, this
			// one does not call Write.
			int hi = (int)((ulong)value >> 32);
			int lo = (int)value;
			PlayerPrefs.SetInt("LastDlcCheckTimeHI", hi);
			PlayerPrefs.SetInt("LastDlcCheckTimeLO", lo);
		}
	}

	public static string CurrentModel
	{
		// The default depends on the Tutorial singleton: its startModel when an instance exists,
		// otherwise an empty string.
		get { return PlayerPrefs.GetString("CurrentModel", (Tutorial.Instance != null) ? Tutorial.Instance.startModel : string.Empty); }
		set { PlayerPrefs.SetString("CurrentModel", value); Write(); }
	}

	/// <summary>
	/// The last user tutorial progress. The user may or may not have been at this step when the state was written!
	/// </summary>
	public static string TutorialProgress
	{
		get { return PlayerPrefs.GetString("TutorialProgress", Tutorial.E_Progress.Start.ToString()); }
		set { PlayerPrefs.SetString("TutorialProgress", value); Write(); }
	}

	public static int Language
	{
		get { return PlayerPrefs.GetInt("OptionsLanguage", 0); }
		set { PlayerPrefs.SetInt("OptionsLanguage", value); Write(); }
	}

	public static int AmazonVersion
	{
		get { return PlayerPrefs.GetInt("AmazonVersion", 8); }
		set { PlayerPrefs.SetInt("AmazonVersion", value); Write(); }
	}

	public static IAP.Transaction[] IAPTransactions
	{
		get
		{
			// Stored JSON is always read as GooglePlayTransaction objects, and the array is
			// returned as IAP.Transaction[] through array covariance. An unset key reads as "[]"
			// and gives an empty array.
			IAPShopGooglePlay.GooglePlayTransaction[] transactions = JsonMapper.ToObject<IAPShopGooglePlay.GooglePlayTransaction[]>(PlayerPrefs.GetString("IAPTransactions", "[]"));

			return transactions;
		}
		set
		{
			// null is stored as "[]" so the getter always has a JSON array to parse; this setter
			// does not call Write.
			PlayerPrefs.SetString("IAPTransactions", (value != null) ? JsonMapper.ToJson(value) : "[]");
		}
	}

	public static int ShopBubbleShown
	{
		get { return PlayerPrefs.GetInt("ShopBubbleShown", 0); }
		set { PlayerPrefs.SetInt("ShopBubbleShown", value); Write(); }
	}

	public static int ItemsPerPageShop
	{
		get { return PlayerPrefs.GetInt("ItemsPerPageShop", 2); }
		set { PlayerPrefs.SetInt("ItemsPerPageShop", value); Write(); }
	}

	public static int ItemsPerPageCollection
	{
		get { return PlayerPrefs.GetInt("ItemsPerPageCollection", 2); }
		set { PlayerPrefs.SetInt("ItemsPerPageCollection", value); Write(); }
	}

	public static bool StickerColorBubbleShown
	{
		get { return PlayerPrefs.GetInt("StickerColorBubbleShown", 0) == 0 ? false : true; }
		set { PlayerPrefs.SetInt("StickerColorBubbleShown", value ? 1 : 0); Write(); }
	}

	public static int NewsInSocialClub
	{
		get { return PlayerPrefs.GetInt("NewsInSocialClub", 0); }
		set { PlayerPrefs.SetInt("NewsInSocialClub", value); Write(); }
	}

	/// <summary>
	/// Calls Save on the PlayerPrefsCrypto instance; most setters and the product methods call it
	/// right after changing keys.
	/// </summary>
	public static void Write()
	{
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Reads the model's .saves file. current defaults to 0 and count is last + 1, so a model with
	/// no saves (last missing, read as -1) reports 0, and one whose last is 2 reports 3.
	/// </summary>
	public static void GetModelSavesInfo(string modelName, out int current, out int count)
	{
		DictionaryFile file = new DictionaryFile(ConstructModelFilePath(modelName, ".saves"));
		file.Load();

		current = file.GetInt("current", 0);

		count = file.GetInt("last", 0 - 1) + 1;
	}

	/// <summary>
	/// Only moves the current pointer and widens last; it writes no save data, so pointing at an
	/// unused slot makes LoadModel return an empty string for it.
	/// </summary>
	public static void SetCurrentModelSave(string modelName, int slot)
	{
		// -1 is the "use current" marker in the other slot methods, so it is ignored here instead
		// of being stored.
		if (slot == 0 - 1)
		{
			return;
		}

		DictionaryFile file = new DictionaryFile(ConstructModelFilePath(modelName, ".saves"));
		file.Load();

		int last = file.GetInt("last", 0 - 1);

		file.SetInt("current", slot);
		// last only grows: with last 1 and slot 4 it becomes 4, while slot 0 leaves it at 1.
		file.SetInt("last", Mathf.Max(last, slot));

		file.Save();
	}

	public static string LoadModel(string modelName)
	{
		// -1 makes the overload below use the stored current slot.
		return LoadModel(modelName, -1);
	}

	public static string LoadModel(string modelName, int slot)
	{
		DictionaryFile file = new DictionaryFile(ConstructModelFilePath(modelName, ".saves"));
		file.Load();

		// -1 is replaced by the stored current slot, or 0 if the file has none. A slot with no key
		// returns an empty string rather than null.
		if (slot == 0 - 1)
		{
			slot = file.GetInt("current", 0);
		}

		return file.GetString(ConstructModelSlotKey(slot), string.Empty);
	}

	public static void SaveModel(string modelName, string modelData)
	{
		// -1 writes into the current slot.
		SaveModel(modelName, -1, modelData);
	}

	public static void SaveModel(string modelName, int slot, string modelData)
	{
		DictionaryFile file = new DictionaryFile(ConstructModelFilePath(modelName, ".saves"));
		file.Load();

		if (slot == 0 - 1)
		{
			// current is clamped to 0 because DeleteModel can leave it at -1 after removing the
			// only save.
			slot = Mathf.Max(file.GetInt("current", 0), 0);
		}

		// Max keeps last as the highest slot ever written: last 3 with slot 1 stays 3.
		int last = file.GetInt("last", 0);

		// The data, current and last are updated together and written with a single Save.
		file.SetString(ConstructModelSlotKey(slot), modelData);
		file.SetInt("current", slot);
		file.SetInt("last", Mathf.Max(last, slot));
		file.Save();
	}

	public static void DeleteModel(string modelName)
	{
		DeleteModel(modelName, -1);
	}

	public static void DeleteModel(string modelName, int slot)
	{
		DictionaryFile file = new DictionaryFile(ConstructModelFilePath(modelName, ".saves"));
		file.Load();

		// With -1 the current slot is deleted. A stored current of -1 means nothing is left, so
		// the method returns without touching the file.
		if (slot == 0 - 1)
		{
			slot = file.GetInt("current", 0);

			if (slot == 0 - 1)
			{
				return;
			}
		}

		file.DeleteKey(ConstructModelSlotKey(slot));

		// Only deleting the highest slot shrinks the range. Last 2 with slot 2 sets current and
		// last to 1, and deleting slot 0 when last is 0 sets both to -1, so count becomes 0.
		// Deleting a lower slot leaves a gap that still counts and loads as an empty string, and
		// current is not changed.
		if (slot == file.GetInt("last", 0))
		{
			--slot;

			file.SetInt("current", slot);
			file.SetInt("last", slot);
		}

		file.Save();
	}

	public static Texture2D LoadModelThumb(string modelName, int slot)
	{
		// The thumbnail is stored as Models/<model>/Saves/save_<slot>.png under
		// persistentDataPath; null is returned when that file does not exist.
		string filePath = ConstructModelThumbFilePath(modelName, slot);

		if (!System.IO.File.Exists(filePath))
		{
			return null;
		}

		byte[] bytes = System.IO.File.ReadAllBytes(filePath);

		// The 4x4 size is a placeholder, because LoadImage resizes the texture to the decoded
		// image.
		Texture2D thumb = new Texture2D(4, 4, TextureFormat.RGB24, false);

		thumb.LoadImage(bytes);
		thumb.filterMode = FilterMode.Point;
		thumb.name = string.Format("save_{0}", slot);

		return thumb;
	}

	/// <summary>
	/// Creates the Saves folder on first use; WriteAllBytes replaces any earlier thumbnail for the
	/// same slot.
	/// </summary>
	public static void SaveModelThumb(string modelName, int slot, byte[] bytes)
	{
		string filePath = ConstructModelThumbFilePath(modelName, slot);
		string directory = System.IO.Path.GetDirectoryName(filePath);

		if (!System.IO.Directory.Exists(directory))
		{
			System.IO.Directory.CreateDirectory(directory);
		}

		System.IO.File.WriteAllBytes(filePath, bytes);
	}

	private static string ConstructModelSlotKey(int slot)
	{
		return string.Format("save_{0}", slot);
	}

	/// <summary>
	/// Builds a relative path, e.g. Models/Car/.saves for model Car. Unlike the photo and thumbnail
	/// paths it has no persistentDataPath prefix, so how it is resolved is up to DictionaryFile.
	/// </summary>
	private static string ConstructModelFilePath(string modelName, string file)
	{
		return string.Format("{0}/{1}", string.Format("Models/{0}", modelName), file);
	}

	private static string ConstructAchievementsFilePath(string fileName, string file)
	{
		return string.Format("{0}/{1}", fileName, file);
	}

	private static string ConstructModelThumbFilePath(string modelName, int slot)
	{
		// Example: model Car and slot 2 give <persistentDataPath>/Models/Car/Saves/save_2.png.
		string file = string.Format("Models/{0}/Saves/save_{1}.png", modelName, slot.ToString());

		return string.Format("{0}/{1}", Application.persistentDataPath, file);
	}

	public static Texture2D LoadPhoto(string modelName, string photoGuid)
	{
		return LoadPhoto(modelName, photoGuid, false);
	}

	public static Texture2D LoadPhotoThumbnail(string modelName, string photoGuid)
	{
		return LoadPhoto(modelName, photoGuid, true);
	}

	public static void SavePhoto(string modelName, string photoGuid, Texture2D image)
	{
		// Full-size photos are always encoded as PNG.
		byte[] bytes = image.EncodeToPNG();
		SavePhoto(modelName, photoGuid, bytes, false);
	}

	public static void SavePhotoThumbnail(string modelName, string photoGuid, Texture2D image, bool isJpeg, int jpegQuality)
	{
		// Thumbnails may be JPEG, but ConstructPhotoFilePath still ends the name in .png.
		// LoadImage decodes either format, so LoadPhotoThumbnail reads both.
		byte[] bytes = isJpeg ? image.EncodeToJPG(jpegQuality) : image.EncodeToPNG();
		SavePhoto(modelName, photoGuid, bytes, true);
	}

	/// <summary>
	/// Removes both the full image and its thumbnail and skips whichever is absent, so it also
	/// works for a photo that has only one of the two.
	/// </summary>
	public static void DeletePhoto(string modelName, string photoGuid)
	{
		string file = ConstructPhotoFilePath(modelName, photoGuid, false);

		if (System.IO.File.Exists(file))
		{
			System.IO.File.Delete(file);
		}

		file = ConstructPhotoFilePath(modelName, photoGuid, true);

		if (System.IO.File.Exists(file))
		{
			System.IO.File.Delete(file);
		}
	}

	/// <summary>
	/// Returns parallel arrays: names[i] is a model folder name under persistentDataPath/Models/
	/// and data[i] is that model's photo metadata JSON. Directory.GetDirectories throws if that
	/// folder does not exist.
	/// </summary>
	public static void LoadPhotoMetas(out string[] names, out string[] data)
	{
		string path = string.Format("{0}/{1}", Application.persistentDataPath, "Models/");

		string[] directories = System.IO.Directory.GetDirectories(path);

		names = new string[directories.Length];
		data = new string[directories.Length];

		for (int i = 0; i < directories.Length; i++)
		{
			string directory = directories[i];

			// The folder name is the text after the last '/', the separator used to build the
			// path.
			string name = directory.Substring(directory.LastIndexOf('/') + 1);

			names[i] = name;
			data[i] = LoadPhotoMeta(name);
		}
	}

	public static string LoadPhotoMeta(string modelName)
	{
		DictionaryFile file = new DictionaryFile(ConstructModelFilePath(modelName, ".photos"));
		file.Load();

		// "{}" is returned when no metadata has been saved for the model.
		return file.GetString("data", "{}");
	}

	public static void SavePhotoMeta(string modelName, string metaData)
	{
		DictionaryFile file = new DictionaryFile(ConstructModelFilePath(modelName, ".photos"));
		file.Load();

		file.SetString("data", metaData);

		file.Save();
	}

	/// <summary>
	/// Load achievements
	/// </summary>
	/// <returns>JSON of achievements</returns>
	public static string LoadAchievementsMeta(string fileName)
	{
		// Uses the same "data" key and "{}" default as the photo metadata, but the file is
		// <fileName>/.al.
		DictionaryFile file = new DictionaryFile(ConstructAchievementsFilePath(fileName, ".al"));
		file.Load();

		return file.GetString("data", "{}");
	}

	/// <summary>
	/// Save achievements
	/// </summary>
	/// <param name="fileName">File name</param>
	/// <param name="metaData">Json meta data</param>
	public static void SaveAchievementsMeta(string fileName, string metaData)
	{
		DictionaryFile file = new DictionaryFile(ConstructAchievementsFilePath(fileName, ".al"));
		file.Load();

		file.SetString("data", metaData);

		file.Save();

	}

	private static Texture2D LoadPhoto(string modelName, string photoGuid, bool thumb)
	{
		string filePath = ConstructPhotoFilePath(modelName, photoGuid, thumb);

		// Unlike LoadModelThumb, a missing file does not give null. An empty byte array goes to
		// LoadImage, and a texture is returned anyway.
		byte[] bytes = System.IO.File.Exists(filePath) ? System.IO.File.ReadAllBytes(filePath) : new byte[] { };

		Texture2D thumbnail = new Texture2D(4, 4, TextureFormat.RGB24, false);

		thumbnail.LoadImage(bytes);
		thumbnail.filterMode = FilterMode.Point;
		// Textures are named thumb-<guid> or image-<guid>.
		thumbnail.name = string.Format("{0}-{1}", thumb ? "thumb" : "image", photoGuid);

		return thumbnail;
	}

	private static void SavePhoto(string modelName, string photoGuid, byte[] bytes, bool thumb)
	{
		string filePath = ConstructPhotoFilePath(modelName, photoGuid, thumb);
		string directory = System.IO.Path.GetDirectoryName(filePath);

		if (!System.IO.Directory.Exists(directory))
		{
			System.IO.Directory.CreateDirectory(directory);
		}

		System.IO.File.WriteAllBytes(filePath, bytes);
	}

	private static string ConstructPhotoFilePath(string modelName, string file, bool thumb)
	{
		// Thumbnails go into a Thumbs subfolder: model Car, guid abc and thumb true give
		// Models/Car/Photos/Thumbs/abc.png under persistentDataPath.
		string filePath = string.Format("Models/{0}/Photos/{1}{2}.png", modelName, thumb ? "Thumbs/" : string.Empty, file);

		return string.Format("{0}/{1}", Application.persistentDataPath, filePath);
	}

	public static void SaveProductIndex(ProductIndex pi)
	{
		// Each of the four product lists is stored under its own JSON key, and all four are
		// written with one Write.
		PlayerPrefs.SetString("ProductIndex.BargainInfo", pi.BargainInfoToJson());
		PlayerPrefs.SetString("ProductIndex.ModelInfo", pi.ModelInfoToJson());
		PlayerPrefs.SetString("ProductIndex.PaintInfo", pi.PaintInfoToJson());
		PlayerPrefs.SetString("ProductIndex.StickerInfo", pi.StickerInfoToJson());
		Write();
	}

	public static bool LoadProductIndex(ProductIndex pi)
	{
		// Any one key present counts as a stored index. All four lists are then cleared and
		// refilled from the keys that exist, so a missing key leaves its list empty. With no keys
		// at all, pi is left untouched and false is returned.
		if (PlayerPrefs.HasKey("ProductIndex.BargainInfo")
			|| PlayerPrefs.HasKey("ProductIndex.ModelInfo")
			|| PlayerPrefs.HasKey("ProductIndex.PaintInfo")
			|| PlayerPrefs.HasKey("ProductIndex.StickerInfo"))
		{
			pi.bargainInfo.Clear();
			pi.modelInfo.Clear();
			pi.paintInfo.Clear();
			pi.stickerInfo.Clear();

			string jsonBargainInfo = PlayerPrefs.GetString("ProductIndex.BargainInfo", null);
			string jsonModelInfo = PlayerPrefs.GetString("ProductIndex.ModelInfo", null);
			string jsonPaintInfo = PlayerPrefs.GetString("ProductIndex.PaintInfo", null);
			string jsonStickerInfo = PlayerPrefs.GetString("ProductIndex.StickerInfo", null);

			if (jsonBargainInfo != null)
			{
				pi.bargainInfo.AddRange(JsonMapper.ToObject<List<BargainInfo>>(jsonBargainInfo));
			}

			if (jsonModelInfo != null)
			{
				pi.modelInfo.AddRange(JsonMapper.ToObject<List<ModelInfo>>(jsonModelInfo));
			}

			if (jsonPaintInfo != null)
			{
				pi.paintInfo.AddRange(JsonMapper.ToObject<List<PaintInfo>>(jsonPaintInfo));
			}

			if (jsonStickerInfo != null)
			{
				pi.stickerInfo.AddRange(JsonMapper.ToObject<List<StickerInfo>>(jsonStickerInfo));
			}

			return true;
		}
		return false;
	}

	public static void LoadProductFlagsAndCacheStatus(List<ProductDlc> products)
	{
		Dictionary<string, ProductDlc.E_NewStatus> newStatuses = new Dictionary<string, ProductDlc.E_NewStatus>();
		Dictionary<string, int> cachedVersions = new Dictionary<string, int>();
		
		// Missing or empty JSON leaves an empty map, so every product then gets no stored bits and
		// a cached version of -1.
		string jsonNewStatuses = PlayerPrefs.GetString("ProductIndex.NewStatuses", null);
		if (!String.IsNullOrEmpty(jsonNewStatuses))
		{
			newStatuses = JsonMapper.ToObject<Dictionary<string, ProductDlc.E_NewStatus>>(jsonNewStatuses);
		}

		string jsonCachedVersions = PlayerPrefs.GetString("ProductDLCs.CachedVersions", null);
		if (!String.IsNullOrEmpty(jsonCachedVersions))
		{
			cachedVersions = JsonMapper.ToObject<Dictionary<string, int>>(jsonCachedVersions);
		}

		for (int i = 0; i < products.Count; i++)
		{
			// NewStatus starts at None, takes NewInShop from the product's current flags, then ORs
			// in the stored bits. SaveNewStatuses keeps only NewInCollection, so NewInShop comes
			// from the flags on every load.
			products[i].NewStatus = ProductDlc.E_NewStatus.None;
			if ((products[i].ProductInfo.ProductFlags & ProductInfo.E_ProductFlag.NewInShop) == ProductInfo.E_ProductFlag.NewInShop)
			{
				products[i].NewStatus = ProductDlc.E_NewStatus.NewInShop;
			}
			if (newStatuses.ContainsKey(products[i].ProductInfo.ProductId))
			{
				products[i].NewStatus |= newStatuses[products[i].ProductInfo.ProductId];
			}

			// -1 marks a product with no cached DLC version.
			int cachedVersion = -1;
			if (cachedVersions.ContainsKey(products[i].ProductInfo.ProductId))
			{
				cachedVersion = cachedVersions[products[i].ProductInfo.ProductId];
			}
			products[i].dlcPackage.cachedVersion = cachedVersion;
		}
	}

	public static void SaveNewStatuses(List<ProductDlc> products)
	{
		Dictionary<string, ProductDlc.E_NewStatus> newStatuses = new Dictionary<string, ProductDlc.E_NewStatus>();
		for (int i = 0; i < products.Count; i++)
		{
			// Only the NewInCollection bit is kept for each product. If two products share an id,
			// the later one's bits win.
			newStatuses[products[i].ProductInfo.ProductId] = products[i].NewStatus & ProductDlc.E_NewStatus.NewInCollection;
		}

		PlayerPrefs.SetString("ProductIndex.NewStatuses", JsonMapper.ToJson(newStatuses));
		Write();
	}

	public static void ClearNewStatuses()
	{
		PlayerPrefs.DeleteKey("ProductIndex.NewStatuses");
		Write();
	}

	public static void SetProductCachedVersion(string productId, int cachedVersion)
	{
		// Reads the whole map, changes one entry and writes it back. A negative version removes
		// the product, matching the -1 that the readers use for "not cached".
		Dictionary<string, int> cachedVersions = new Dictionary<string, int>();
		string jsonCachedVersions = PlayerPrefs.GetString("ProductDLCs.CachedVersions", null);
		if (!String.IsNullOrEmpty(jsonCachedVersions))
		{
			cachedVersions = JsonMapper.ToObject<Dictionary<string, int>>(jsonCachedVersions);
		}
		if (cachedVersion >= 0)
		{
			cachedVersions[productId] = cachedVersion;
		}
		else
		{
			cachedVersions.Remove(productId);
		}

		PlayerPrefs.SetString("ProductDLCs.CachedVersions", JsonMapper.ToJson(cachedVersions));
		Write();
	}

	public static int GetProductCachedVersion(string productId)
	{
		Dictionary<string, int> cachedVersions = new Dictionary<string, int>();
		string jsonCachedVersions = PlayerPrefs.GetString("ProductDLCs.CachedVersions", null);
		if (!String.IsNullOrEmpty(jsonCachedVersions))
		{
			cachedVersions = JsonMapper.ToObject<Dictionary<string, int>>(jsonCachedVersions);
		}
		int cachedVersion = -1;
		if (cachedVersions.ContainsKey(productId))
		{
			cachedVersion = cachedVersions[productId];
		}

		return cachedVersion;
	}

	public static void ClearCachedVersions()
	{
		PlayerPrefs.DeleteKey("ProductDLCs.CachedVersions");
		Write();
	}

	private static bool Migrate(int currentVersion, int desiredVersion)
	{
		// The static constructor stores the new version only when this returns true, which it does
		// for every pair of versions.
		return true;
	}
}
