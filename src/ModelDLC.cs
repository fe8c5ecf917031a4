/*
 * Wraps a downloadable model package as a product, reading its metadata through modelInfo. The
 * dlcPackage property builds the package lazily from url, version and this object's parent, and
 * subscribes AssetLoaded to it. Load and Download run the package's bundle coroutine on this
 * behaviour. When the asset arrives, its Model component is kept and the asset is parented under
 * the given object, and enabling or disabling this behaviour toggles that model.
 */
using UnityEngine;

[System.ObsoleteAttribute("ModelDLC has been marked deprecated. Use ProductDlc instead.")] // C# warning
public class ModelDLC : ProductBase
{
    public int version { get { return modelInfo.Version; } }
	public string packageName { get { return modelInfo.PackageName; } }
    public string mainAssetName { get { return modelInfo.MainAssetName; } }
    public string url { get { return DLC.GetProductUrl(GameSave.ProductIndexVersion.m_Version, modelInfo); } }
    public Model model { get; private set; }
    public ModelInfo modelInfo { get; set; }

    private DlcPackage m_DlcPackage = null;
    public override ProductInfo ProductInfo
    {
        get { return modelInfo; }
    }

    public DlcPackage dlcPackage 
    {
        get
        {
            if (m_DlcPackage == null)
            {
                // Needs modelInfo set and a parent transform; the handler is attached once, since
                // creation only happens while the field is null.
                m_DlcPackage = new DlcPackage(url, version, this.gameObject.transform.parent.gameObject);
                m_DlcPackage.AssetLoaded += AssetLoaded;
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
        // Reading dlcPackage here creates a package if none existed before releasing it.
        dlcPackage.Release(false);
        dlcPackage = null;
    }

    void OnEnable()
    {
        if (model)
            model.gameObject.SetActive(true);
    }

    void OnDisable()
    {
        if (model)
            model.gameObject.SetActive(false);
    }

    public Coroutine Load()
    {
        // An uncached package yields null and starts nothing.
        if (!dlcPackage.isCached) return null;
        return StartCoroutine(dlcPackage._DownloadAssetBundle(true, mainAssetName));
    }

    public Coroutine Download(bool instantiate)
    {
        // Unity cannot start a coroutine on an inactive object, so the object is activated first.
        if (!gameObject.activeSelf)
            gameObject.SetActive(true);
        return StartCoroutine(dlcPackage._DownloadAssetBundle(instantiate, mainAssetName));
    }

    private void AssetLoaded(GameObject parent, Object asset, string url, bool failed)
    {
        // A null or destroyed asset leaves model unchanged.
        if (!asset)
            return;

        // Retrieve the child Model script and attach it to this, save repeating this each time.
        GameObject obj = asset as GameObject;

        model = obj.GetComponent<Model>();
        obj.transform.parent = parent.transform;
    }
}
