/*
 * Stands for a downloadable product. It creates a DlcPackage for the product's URL on first use
 * and starts download and load coroutines through it. When the package reports a loaded asset,
 * that asset's ProductBase becomes product and is parented under the package's parent object.
 * Enabling or disabling this component shows or hides that product. Separate shop and collection
 * "new" marks are kept in a bit field.
 */
using UnityEngine;

public class ProductDlc : ProductBase
{
    /// <summary>
    /// Bit flags, so one value can hold both marks at once.
    /// </summary>
    [System.Flags]
	public enum E_NewStatus
    {
		None = 0,
        NewInCollection 	= 1 << 0,
		NewInShop		= 1 << 4
    }
	private E_NewStatus m_newStatus = E_NewStatus.None;

	public int version { get { return ProductInfo.Version; } }
	public string packageName { get { return ProductInfo.PackageName; } }
    public string mainAssetName { get { return ProductInfo.MainAssetName; } }
    public string url { get { return DLC.GetProductUrl(GameSave.ProductIndexVersion.m_Version, ProductInfo); } }
	public ProductBase product { get; private set; }

	public Model model 		{ get { return product as Model; } }
	public PaintSet paintSet 	{ get { return product as PaintSet; } }
	public StickerSet stickerSet 	{ get { return product as StickerSet; } }
	public Bargain bargain  { get { return product as Bargain; } }
	public bool showInShop { get; set; }

	public E_NewStatus NewStatus { 
		get { 
			return m_newStatus; 
		}
		set { 
			m_newStatus = value;
		}
	}

	private ProductInfo m_ProductInfo;
	public override ProductInfo ProductInfo { get { return m_ProductInfo; } }

    private bool markedToDestroy = false;
    DlcPackage m_DlcPackage = null;
    public DlcPackage dlcPackage 
    { 
        // Built on first access, aimed at this object's parent and hooked to OnAssetLoaded. Once
        // destruction has begun, it stays null instead of being built again.
        get 
        { 
            if (m_DlcPackage == null && !markedToDestroy)
            {
                m_DlcPackage = new DlcPackage(url, version, transform.parent.gameObject);
                m_DlcPackage.AssetLoaded += this.OnAssetLoaded;
            }
            return m_DlcPackage; 
        } 
        private set
        {
            m_DlcPackage = value;
        } 
    }

    void OnDestroy()
    {
        // Set first so the getter below does not build a new package just to release it.
        markedToDestroy = true;
        if (dlcPackage != null)
            dlcPackage.Release();
		dlcPackage = null;
    }

    void OnEnable()
    {
        // Unity's bool test also treats a destroyed product as absent.
        if (product)
        {
            product.gameObject.SetActive(true);
        }
    }

    void OnDisable()
    {
        if (product)
        {
            product.gameObject.SetActive(false);
        }
    }

    public void SetProductInfo(ProductInfo productInfo)
    {
        m_ProductInfo = productInfo;
    }

    public Coroutine Load(bool setActive = false)
    {
        return Load(mainAssetName, setActive);
    }

    public Coroutine Load(string assetName, bool setActive = false, bool keepAssetBundle = false)
    {
        return Load(assetName, null, setActive, keepAssetBundle);
    }

    /// <summary>
    /// Returns null without starting anything unless the package reports that it is cached.
    /// </summary>
    public Coroutine Load(string assetName, System.Action<UnityEngine.Object> callback, bool setActive = false, bool keepAssetBundle = false)
    {
        if (!dlcPackage.isCached)
            return null;

        return StartCoroutine(dlcPackage._DownloadAssetBundle(true, assetName, setActive, keepAssetBundle, callback, false));
    }
    
    /// <summary>
    /// Activates this object first, because Unity cannot start a coroutine on an inactive
    /// GameObject.
    /// </summary>
    public Coroutine Download(bool instantiate, bool actualVersion = false)
    {
        if(!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        return StartCoroutine(dlcPackage._DownloadAssetBundle(instantiate, mainAssetName, false, false, null, actualVersion));
    }

	/// <summary>
	/// True only when the chosen flag is set; with only NewInShop (16) set, it gives true for the
	/// shop and false for the collection.
	/// </summary>
	public bool IsNew(bool inShop)
	{
		E_NewStatus flag = inShop ? E_NewStatus.NewInShop : E_NewStatus.NewInCollection;
		return ((m_newStatus & flag) == flag);
	}

	public void SetNew(bool inShop)
	{
		E_NewStatus flag = inShop ? E_NewStatus.NewInShop : E_NewStatus.NewInCollection;
		m_newStatus |= flag;
	}

	public void ClearNew(bool inShop)
	{
		E_NewStatus flag = inShop ? E_NewStatus.NewInCollection : E_NewStatus.NewInShop;
		m_newStatus &= flag;
	}

    /// <summary>
    /// Records the package's cached version even when loading failed or returned nothing. Only a
    /// GameObject asset is then taken; its ProductBase becomes product and may be null.
    /// </summary>
    void OnAssetLoaded(GameObject parent, UnityEngine.Object asset, string url, bool failed)
    {
        GameSave.SetProductCachedVersion(m_ProductInfo.ProductId, dlcPackage.cachedVersion);    

        if (!asset)
            return;

        GameObject assetGO = asset as GameObject;
        if (!assetGO)
            return;

        product = assetGO.GetComponent<ProductBase>();
        assetGO.transform.parent = parent.transform;
    }
}
