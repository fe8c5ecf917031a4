using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The product index: every product of the game (model kits, bundles, paint sets, sticker sets)
/// with one ProductDlc per product, their purchase, cache and "new" state, and the shop's and
/// collection's filter. Download reads the index from its cache in the save, then asks the cloud
/// for a newer one; each index taken raises ProductIndexLoaded (fromNet tells where it came from).
/// The tutorial model and the built-in products are always part of the index.
/// </summary>
public sealed class ProductIndexLoader : SingletonMonoBehaviourPersistent<ProductIndexLoader>
{
	/// <summary>
	/// The revision of the index format this build reads: an index is taken only when it lies in
	/// the index's CompatibleRevMin..CompatibleRevMax (a negative bound is open).
	/// </summary>
	private const int PRODUCT_INDEX_REVISION = 1;

	/// <summary> The category that stands for every category. </summary>
	private const string CATEGORY_ALL = "All";

	public event Action<ProductIndex, bool> ProductIndexLoaded;

	private ProductIndex m_ProductIndex;
	private ProductIndexVersion m_Version = new ProductIndexVersion(0, -1, -1);
	private List<ProductDlc> m_ProductDlcs = new List<ProductDlc>();
	private List<ProductInfo> m_ProductInfo = new List<ProductInfo>();
	private ProductInfo[] m_FilteredItems = new ProductInfo[0];
	private bool m_Downloading;

	public ProductIndex productIndex { get { return m_ProductIndex; } }
	public ProductIndexVersion version { get { return m_Version; } }
	public List<ProductDlc> productDlcs { get { return m_ProductDlcs; } }

	/// <summary> All products: the models first (in the order of modelInfo), then the bundles, paints and stickers. </summary>
	public List<ProductInfo> productInfo { get { return m_ProductInfo; } }
	public List<ModelInfo> modelInfo { get { return m_ProductIndex.modelInfo; } }
	public List<BargainInfo> bargainInfo { get { return m_ProductIndex.bargainInfo; } }
	public List<PaintInfo> paintInfo { get { return m_ProductIndex.paintInfo; } }
	public List<StickerInfo> stickerInfo { get { return m_ProductIndex.stickerInfo; } }

	public bool isLoaded { get; private set; }

	public E_ProductType currentMainCategory { get; private set; }
	public string currentCategory { get; private set; }
	public bool isCategoryBargains { get { return E_ProductType.Bargain == currentMainCategory; } }

	protected override void BaseAwake()
	{
		m_ProductIndex = gameObject.AddComponent<ProductIndex>();
		currentMainCategory = E_ProductType.Model;
		currentCategory = CATEGORY_ALL;
	}

	protected override void BaseDestroy()
	{
		DestroyProductDlcs();
	}

	//------------------------------------------------------------------------
	// Loading

	/// <summary>
	/// Loads the index from the cache (once) and then from the cloud. A call while a download runs
	/// waits for that one.
	/// </summary>
	public Coroutine Download()
	{
		return StartCoroutine(m_Downloading ? _WaitForDownload() : _Download());
	}

	IEnumerator _WaitForDownload()
	{
		while (m_Downloading)
		{
			yield return null;
		}
	}

	IEnumerator _Download()
	{
		m_Downloading = true;

		if (!isLoaded && GameSave.LoadProductIndex(m_ProductIndex))
		{
			ProductIndexVersion cachedVersion = GameSave.ProductIndexVersion;
			if (IsCompatible(cachedVersion))
			{
				m_Version = cachedVersion;
				ApplyIndex(false);
			}
		}

		int knownVersion = isLoaded ? m_Version.m_Version : 0;
		var fetch = new CloudAction.ProductIndex.Fetch(knownVersion);
		yield return fetch.SendImmediateExt();

		// The cloud answers with the version alone when the one we hold is current.
		if (fetch.IsSuccess && fetch.Version != knownVersion)
		{
			var netVersion = new ProductIndexVersion(fetch.Version, fetch.CompatibleRevMin, fetch.CompatibleRevMax);
			if (IsCompatible(netVersion))
			{
				FillIndex(fetch.ModelInfo, fetch.BargainInfo, fetch.PaintInfo, fetch.StickerInfo);
				GameSave.SaveProductIndex(m_ProductIndex);
				GameSave.ProductIndexVersion = netVersion;
				m_Version = netVersion;
				ApplyIndex(true);
			}
			else
			{
				Debug.LogWarning("ProductIndexLoader: index " + netVersion + " is not for revision " + PRODUCT_INDEX_REVISION);
			}
		}

		m_Downloading = false;
	}

	/// <summary>
	/// With no index from the cache or the cloud, the index holds only the products shipped with
	/// the game.
	/// </summary>
	public void CreateProductIndexLocally()
	{
		FillIndex(null, null, null, null);
		ApplyIndex(false);
	}

	private static bool IsCompatible(ProductIndexVersion piv)
	{
		return (piv.m_CompatibleRevMin < 0 || PRODUCT_INDEX_REVISION >= piv.m_CompatibleRevMin)
			&& (piv.m_CompatibleRevMax < 0 || PRODUCT_INDEX_REVISION <= piv.m_CompatibleRevMax);
	}

	private void FillIndex(List<ModelInfo> models, List<BargainInfo> bargains, List<PaintInfo> paints, List<StickerInfo> stickers)
	{
		m_ProductIndex.modelInfo.Clear();
		m_ProductIndex.bargainInfo.Clear();
		m_ProductIndex.paintInfo.Clear();
		m_ProductIndex.stickerInfo.Clear();

		if (null != models)
			m_ProductIndex.modelInfo.AddRange(models);
		if (null != bargains)
			m_ProductIndex.bargainInfo.AddRange(bargains);
		if (null != paints)
			m_ProductIndex.paintInfo.AddRange(paints);
		if (null != stickers)
			m_ProductIndex.stickerInfo.AddRange(stickers);
	}

	/// <summary>
	/// Adds the products shipped with the game, builds the product list and one ProductDlc per
	/// product, and tells the listeners.
	/// </summary>
	private void ApplyIndex(bool fromNet)
	{
		AddLocalProducts();

		m_ProductInfo = new List<ProductInfo>();
		m_ProductInfo.AddRange(m_ProductIndex.modelInfo.Cast<ProductInfo>());
		m_ProductInfo.AddRange(m_ProductIndex.bargainInfo.Cast<ProductInfo>());
		m_ProductInfo.AddRange(m_ProductIndex.paintInfo.Cast<ProductInfo>());
		m_ProductInfo.AddRange(m_ProductIndex.stickerInfo.Cast<ProductInfo>());

		DestroyProductDlcs();
		for (int i = 0; i < m_ProductInfo.Count; ++i)
		{
			ProductDlc dlc = TelrotroUtils.CreateProductDlc(transform, m_ProductInfo[i]);
			dlc.showInShop = !TelrotroUtils.IsTutorialModel(m_ProductInfo[i]) && !TelrotroUtils.IsBuiltInProduct(m_ProductInfo[i]);
			m_ProductDlcs.Add(dlc);
		}
		GameSave.LoadProductFlagsAndCacheStatus(m_ProductDlcs);

		isLoaded = true;
		FilterItems(currentCategory, currentMainCategory, false);

		if (null != ProductIndexLoaded)
		{
			ProductIndexLoaded(m_ProductIndex, fromNet);
		}
	}

	/// <summary>
	/// The tutorial model and the built-in products go first in their lists, unless the index
	/// already lists them.
	/// </summary>
	private void AddLocalProducts()
	{
		var local = new List<ProductInfo>();

		ModelInfo tutorialModelInfo = PersistentInfo.Instance.tutorialModelInfo;
		if (null != tutorialModelInfo)
		{
			local.Add(tutorialModelInfo);
		}

		foreach (string productName in BuiltInProducts.Instance.productNames)
		{
			ProductInfo builtIn = TelrotroUtils.LoadBuiltInProduct(productName);
			if (null != builtIn)
			{
				local.Add(builtIn);
			}
		}

		for (int i = local.Count - 1; i >= 0; --i)
		{
			ProductInfo inf = local[i];
			IList list = GetRawList(inf.ProductType);
			if (null != list && !list.Cast<ProductInfo>().Any(pi => pi.PackageName == inf.PackageName))
			{
				list.Insert(0, inf);
			}
		}
	}

	private void DestroyProductDlcs()
	{
		for (int i = 0; i < m_ProductDlcs.Count; ++i)
		{
			if (m_ProductDlcs[i])
			{
				Destroy(m_ProductDlcs[i].gameObject);
			}
		}
		m_ProductDlcs.Clear();
	}

	//------------------------------------------------------------------------
	// Filter

	/// <summary>
	/// "All" and then each category of the products of this type, in index order: the products
	/// the shop shows, or with onlyPurchased the products owned.
	/// </summary>
	public List<string> GetAvailableItemsCategories(E_ProductType cat, bool onlyPurchased = false)
	{
		var categories = new List<string>();
		categories.Add(CATEGORY_ALL);

		foreach (var inf in m_ProductInfo)
		{
			if (inf.ProductType == cat && IsListed(inf, onlyPurchased) && !string.IsNullOrEmpty(inf.Category) && !categories.Contains(inf.Category))
			{
				categories.Add(inf.Category);
			}
		}
		return categories;
	}

	/// <summary>
	/// Sets the current filter: the products of one type in one category ("All" or empty: every
	/// category) that the shop shows, or with onlyPurchased the products owned.
	/// </summary>
	public void FilterItems(string category, E_ProductType type, bool onlyPurchased)
	{
		if (string.IsNullOrEmpty(category))
		{
			category = CATEGORY_ALL;
		}

		currentCategory = category;
		currentMainCategory = type;

		m_FilteredItems = m_ProductInfo
			.Where(inf => inf.ProductType == type
				&& (CATEGORY_ALL == category || inf.Category == category)
				&& IsListed(inf, onlyPurchased))
			.ToArray();
	}

	/// <summary> The products of the current filter; a type other than None picks those of that type. </summary>
	public ProductInfo[] GetFilteredItems(E_ProductType type)
	{
		if (E_ProductType.None == type)
		{
			return m_FilteredItems;
		}
		return m_FilteredItems.Where(inf => inf.ProductType == type).ToArray();
	}

	public int GetFilteredCount(E_ProductType type)
	{
		return GetFilteredItems(type).Length;
	}

	private bool IsListed(ProductInfo inf, bool onlyPurchased)
	{
		return onlyPurchased ? IsPurchased(inf) : inf.Visible;
	}

	//------------------------------------------------------------------------
	// Raw access: a product is the index-th entry of its type's list.

	private IList GetRawList(E_ProductType type)
	{
		switch (type)
		{
			case E_ProductType.Model:
				return m_ProductIndex.modelInfo;
			case E_ProductType.Bargain:
				return m_ProductIndex.bargainInfo;
			case E_ProductType.Paint:
				return m_ProductIndex.paintInfo;
			case E_ProductType.Sticker:
				return m_ProductIndex.stickerInfo;
		}
		return null;
	}

	public int GetRawIndex(ProductInfo inf)
	{
		IList list = (null != inf) ? GetRawList(inf.ProductType) : null;
		return (null != list) ? list.IndexOf(inf) : -1;
	}

	public ProductInfo GetRawItem(int index, E_ProductType type)
	{
		IList list = GetRawList(type);
		if (null == list || index < 0 || index >= list.Count)
		{
			return null;
		}
		return (ProductInfo)list[index];
	}

	public ProductInfo[] GetRawItems(E_ProductType type)
	{
		IList list = GetRawList(type);
		return (null != list) ? list.Cast<ProductInfo>().ToArray() : new ProductInfo[0];
	}

	//------------------------------------------------------------------------
	// State

	private ProductDlc GetDlc(ProductInfo inf)
	{
		return m_ProductDlcs.FirstOrDefault(dlc => dlc.ProductInfo == inf);
	}

	private static bool IsShipped(ProductInfo inf)
	{
		return TelrotroUtils.IsTutorialModel(inf) || TelrotroUtils.IsBuiltInProduct(inf);
	}

	private static bool IsOwned(string productId)
	{
		return !string.IsNullOrEmpty(productId) && null != Shop.ownedProducts && Shop.ownedProducts.Contains(productId);
	}

	/// <summary>
	/// Owned: shipped with the game, bought (a verified purchase in the save), or an item of a
	/// bought bundle.
	/// </summary>
	public bool IsPurchased(ProductInfo inf)
	{
		if (null == inf)
		{
			return false;
		}

		if (IsShipped(inf) || IsOwned(inf.ProductId))
		{
			return true;
		}

		return m_ProductIndex.bargainInfo.Any(bargain => IsOwned(bargain.ProductId)
			&& null != bargain.BargainItemInfo
			&& bargain.BargainItemInfo.Any(item => item.PackageName == inf.PackageName));
	}

	public bool IsPurchased(ProductDlc dlc)
	{
		return null != dlc && IsPurchased(dlc.ProductInfo);
	}

	public bool IsPurchased(int index, E_ProductType type)
	{
		return IsPurchased(GetRawItem(index, type));
	}

	/// <summary> Whether every item of the bundle that the index lists is owned. </summary>
	public bool AllInBundlePurchased(BargainInfo bargain)
	{
		return BundleItems(bargain).All(IsPurchased);
	}

	public bool IsPartOfBundle(ProductInfo inf)
	{
		return m_ProductIndex.bargainInfo.Any(bargain => null != bargain.BargainItemInfo
			&& bargain.BargainItemInfo.Any(item => item.PackageName == inf.PackageName));
	}

	private IEnumerable<ProductInfo> BundleItems(BargainInfo bargain)
	{
		if (null == bargain || null == bargain.BargainItemInfo)
		{
			return new ProductInfo[0];
		}

		return bargain.BargainItemInfo
			.Select(item => m_ProductInfo.FirstOrDefault(inf => inf.PackageName == item.PackageName))
			.Where(inf => null != inf);
	}

	/// <summary>
	/// Whether the product can be used without a download: shipped with the game, or its DLC is in
	/// the cache (for a bundle, the DLC of each of its items).
	/// </summary>
	public bool IsInCache(ProductInfo inf)
	{
		if (null == inf)
		{
			return false;
		}

		if (IsShipped(inf))
		{
			return true;
		}

		if (E_ProductType.Bargain == inf.ProductType)
		{
			return BundleItems(inf as BargainInfo).All(IsInCache);
		}

		ProductDlc dlc = GetDlc(inf);
		return null != dlc && dlc.dlcPackage.isCached;
	}

	public bool IsInCache(int index, E_ProductType type, out bool downloadActive)
	{
		ProductInfo inf = GetRawItem(index, type);
		ProductDlc dlc = GetDlc(inf);

		downloadActive = null != dlc && dlc.dlcPackage.isLoadInProgress;
		return IsInCache(inf);
	}

	/// <summary> Whether an older version of the product's DLC is in the cache. </summary>
	public bool IsUpdateAvailable(ProductInfo inf)
	{
		ProductDlc dlc = GetDlc(inf);
		return null != dlc
			&& dlc.dlcPackage.cachedVersion >= 0
			&& dlc.dlcPackage.version > dlc.dlcPackage.cachedVersion
			&& !dlc.dlcPackage.isLoadInProgress;
	}

	public bool IsUpdateAvailable(int index, E_ProductType type)
	{
		return IsUpdateAvailable(GetRawItem(index, type));
	}

	public bool IsNew(ProductInfo inf, bool shop)
	{
		ProductDlc dlc = GetDlc(inf);
		return null != dlc && dlc.IsNew(shop);
	}

	/// <summary>
	/// Bytes that downloads may still take: the cache's room, or less when the storage holds less.
	/// </summary>
	public long GetCacheFreeSpace()
	{
		return Math.Min(Caching.spaceFree, NativeUtils.GetFreeDiskspace());
	}
}
