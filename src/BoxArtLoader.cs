/*
 * Downloads product box art as asset bundles, keeps the textures in a small cache, and hands them
 * to BoxArt requesters, raising BoxArtLoaded when art is ready. DownloadBoxArt checks in-flight
 * downloads, built-in products and the finished cache before it starts a new download, with at
 * most three running at once. OnBoxArtLoaded moves each finished entry from the in-flight list
 * into the cache. Update separately walks the product index one entry per completed download to
 * pre-download art, and ignores the asset that comes back. URLs that failed are not retried until
 * ReleaseCache, and a product index reload clears the cache and restarts the walk from the first
 * product.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public sealed class BoxArtLoader : SingletonMonoBehaviourPersistent<BoxArtLoader>
{
    /// <summary>
    /// Trimming in DeleteBoxArt(item, false) starts at this count, and only unreferenced entries
    /// are removed, so the cache can grow past it while all entries have subscribers.
    /// </summary>
    private const int CacheSize = 16;
    /// <summary>
    /// When this many downloads are in flight, DownloadBoxArt returns null without queuing, so the
    /// caller must ask again later.
    /// </summary>
    private const int MaxDownloads = 3;

    /// <summary>
    /// Gets the product index and type; built-in products report -1 and E_ProductType.None.
    /// </summary>
    public event Action<int, E_ProductType> BoxArtLoaded;
    /// <summary>
    /// Gets the uncompressed byte size; with no handler attached, every download passes this check.
    /// </summary>
    public event Func<long, bool> CheckCanDownload;
    public event Action CacheReleased;
    public event Action CacheWillBeReleased;

    private List<CachedBoxArt> m_cache;
    /// <summary>
    /// Entries whose download has started but not finished, matched back by URL in OnBoxArtLoaded.
    /// </summary>
    private List<CachedBoxArt> m_downloadCache;
    /// <summary>
    /// URLs with failed downloads or non-positive sizes; they are skipped until ReleaseCache clears
    /// the list.
    /// </summary>
    private List<string> m_wrongArts;
    /// <summary>
    /// URL of the pre-cache download in progress, so DownloadBoxArt does not fetch it twice at
    /// once.
    /// </summary>
    private List<string> m_preCachedArts;
    /// <summary>
    /// Cursor into pil.productInfo for the pre-cache walk; Int32.MaxValue stops the walk.
    /// </summary>
    private int m_downloadedPreCachedIdx = 0;
    /// <summary>
    /// Index whose pre-cache download already started, so Update does not start it again every
    /// frame while waiting for the callback.
    /// </summary>
    private int m_downloadedPreCachedIdxLast = -1;

    private ProductIndexLoader pil { get { return ProductIndexLoader.Instance; } }

    /// <summary>
    /// Returns a coroutine only when a new download starts; it returns null when the art is already
    /// available, when obj joins an in-flight download, or when the request is refused.
    /// </summary>
    public Coroutine DownloadBoxArt(BoxArt obj)
    {
        if (obj == null)
            return null;

        //check if container already have box art downloaded
        CachedBoxArt downloading = m_downloadCache.Find(item => item.getInfo.ProductType == obj.type && item.getIndex == obj.index);
        // obj joins the running download and gets its event when OnBoxArtLoaded finishes it.
        if (downloading != null)
        {
            downloading.AddSubscriber(obj);
            return null;
        }

        ProductInfo info = pil.GetRawItem(obj.index, obj.type);

        if (info == null)
            return null;

        if (IsBuiltIn(info))
        {
            OnBoxArtLoadedBuiltIn();
            return null;
        }

        //check if it's not in cache already
        CachedBoxArt cached = m_cache.Find(item => item.getInfo.ProductType == obj.type && item.getIndex == obj.index);

        if (cached != null)
        {
            // The event fires only for a new subscriber, so repeated calls with the same obj do
            // not fire it again.
            if (!cached.ConstainsSubscriber(obj))
            {
                cached.AddSubscriber(obj);
                OnBoxArtLoadedCached(cached);
            }
            return null;
        }

        //it's not in cache - download it
        if (m_downloadCache.Count >= MaxDownloads)
            return null;

        if ( CheckCanDownload == null || CheckCanDownload((long)info.BoxArtSize.Uncompressed) )
        {
            int version = pil.version.m_Version;
            string url = DLC.GetProductBoxArtUrl(version, info);
            // Non-positive sizes mark the URL as wrong, so later requests for it stop at the
            // m_wrongArts check.
            if (info.BoxArtSize.Uncompressed <= 0 || info.BoxArtSize.Compressed <= 0)
            {
                if (!m_wrongArts.Contains(url))
                    m_wrongArts.Add(url);
                return null;
            }
            if (m_wrongArts.Contains(url))
                return null;
            // While the pre-cache walk is fetching this URL the request returns null, and the
            // caller has to ask again.
            if (m_preCachedArts.Contains(url))
                return null;
            DlcPackage package = new DlcPackage(url, version, gameObject);
            package.AssetLoaded += OnBoxArtLoaded;
            // The entry is in m_downloadCache before StartCoroutine runs the coroutine's first
            // step, so OnBoxArtLoaded can match it by URL.
            CachedBoxArt downloadingArt = new CachedBoxArt(obj.index, info, url);
            downloadingArt.AddSubscriber(obj);
            m_downloadCache.Add(downloadingArt);
            return StartCoroutine(package._DownloadAssetBundle(true, info.MainAssetName));
        }
        return null;
    }

    /// <summary>
    /// Only cached entries are searched, so a BoxArt subscribed to an in-flight download stays
    /// subscribed.
    /// </summary>
    public void DeleteBoxArt(BoxArt obj)
    {
        CachedBoxArt item = m_cache.Find(cached => cached.getInfo.ProductType == obj.type && cached.getIndex == obj.index);

        if (item == null)
            return;

        // RemoveSubscriber returns true whenever obj was subscribed, even if others remain; the
        // entry itself is kept and only trimming of unreferenced entries follows.
        if (item.RemoveSubscriber(obj))
        {
            DeleteBoxArt(item, false);
        }
    }

    public void ReleaseCache()
    {
        if (m_cache == null)
            return;

        if (CacheWillBeReleased != null)
            CacheWillBeReleased();

        // Clearing in-flight entries first means downloads that finish later find no match, and
        // OnBoxArtLoaded destroys their texture.
        Interrupt();

        // delete all from cache, even they are in use
        for (int i = m_cache.Count - 1; i >= 0; --i)
            DeleteBoxArt(m_cache[i], true);

        m_cache.Clear();
        // Failed URLs get another chance after a release.
        m_wrongArts.Clear();

        if (CacheReleased != null)
            CacheReleased();
    }

    public void Interrupt()
    {
        m_downloadCache.Clear();
    }
    
    protected override void BaseAwake()
    {
        m_cache = new List<CachedBoxArt>(CacheSize);
        m_downloadCache = new List<CachedBoxArt>(MaxDownloads);
        m_wrongArts = new List<string>();
        m_preCachedArts = new List<string>();
        pil.ProductIndexLoaded += OnPilLoaded;
    }

    protected override void BaseDestroy()
    {
        // pil is checked here because at shutdown the loader may already be gone.
        if (pil != null)
            pil.ProductIndexLoaded -= OnPilLoaded;
        ReleaseCache();
    }

    /// <summary>
    /// Starts at most one pre-cache download at a time. For example, with the cursor at 4, product
    /// 4 starts, Last becomes 4, and nothing more happens until the callback moves the cursor to 5.
    /// </summary>
    private void Update()
    {
        int productsCount = pil.productInfo.Count;
        if ( productsCount > 0 && m_downloadedPreCachedIdx < productsCount)
        {
            if (m_downloadedPreCachedIdxLast != m_downloadedPreCachedIdx)
            {
                if (DownloadBoxArtPreCached(pil.productInfo[m_downloadedPreCachedIdx]))
                {
                    m_downloadedPreCachedIdxLast = m_downloadedPreCachedIdx;
                }
            }
        }
    }

    /// <summary>
    /// Every skipped product advances the cursor and returns false, so the next frame tries the
    /// next product. A return of true leaves the cursor alone until OnBoxArtLoadedPreCached
    /// advances it.
    /// </summary>
    private bool DownloadBoxArtPreCached(ProductInfo inf)
    {
        if (inf == null)
        {
            m_downloadedPreCachedIdx++;
            return false;
        }
        if (IsBuiltIn(inf))
        {
            m_downloadedPreCachedIdx++;
            return false;
        }
        // Hidden products are pre-cached only when they belong to a bundle.
        if (!inf.Visible && !pil.IsPartOfBundle(inf))
        {
            m_downloadedPreCachedIdx++;
            return false;
        }
        if (pil.IsInCache(inf))
        {
            m_downloadedPreCachedIdx++;
            return false;
        }
        if ( CheckCanDownload == null || CheckCanDownload((long)inf.BoxArtSize.Uncompressed) )
        {
            int version = pil.version.m_Version;
            string url = DLC.GetProductBoxArtUrl(version, inf);
            if (inf.BoxArtSize.Uncompressed <= 0 || inf.BoxArtSize.Compressed <= 0)
            {
                if (!m_wrongArts.Contains(url))
                    m_wrongArts.Add(url);
                m_downloadedPreCachedIdx++;
                return false;
            }
            if (m_wrongArts.Contains(url))
            {
                m_downloadedPreCachedIdx++;
                return false;
            }
            if (m_downloadCache.Exists(item => item.address == url))
            {
                m_downloadedPreCachedIdx++;
                return false;
            }
            DlcPackage package = new DlcPackage(url, version, gameObject);
            package.AssetLoaded += OnBoxArtLoadedPreCached;
            m_preCachedArts.Add(url);
            StartCoroutine(package._DownloadAssetBundle(false, inf.MainAssetName));
            return true;
        }
        // A refusal by CheckCanDownload stops the whole walk until ResetPreCachedArts.
        m_downloadedPreCachedIdx = Int32.MaxValue;
        return false;
    }

    private void ResetPreCachedArts()
    {
        m_preCachedArts.Clear();
        m_downloadedPreCachedIdx = 0;
        m_downloadedPreCachedIdxLast = -1;
    }

    /// <summary>
    /// If final is false and m_cache holds CacheSize entries, this destroys entries with no
    /// subscribers until the count drops below CacheSize. For example, 16 entries with 3
    /// unreferenced lose one and leave 15.
    /// </summary>
    private void DeleteBoxArt(CachedBoxArt item, bool final)
    {
        if (final)
        {
            PermanentDestroy(item);
        }
        else
        {
            if (m_cache.Count >= CacheSize)
            {
                // FindAll takes a snapshot, so the loop can remove from m_cache while it walks the
                // candidates.
                List<CachedBoxArt> delete_candidates = m_cache.FindAll(cached => cached.isValid == false);

                for (int i = 0; m_cache.Count >= CacheSize && i < delete_candidates.Count; ++i)
                {
                    if (delete_candidates[i] != null)
                        PermanentDestroy(delete_candidates[i]);
                }
            }
        }
    }

    private void PermanentDestroy(CachedBoxArt item)
    {
        // delete cache item
        if (item != null)
        {
            m_cache.Remove(item);
            item.DestroyItem();
        }
    }

    private void OnBoxArtLoaded(GameObject parent, UnityEngine.Object asset, string url, bool failed)
    {
        Texture2D t = asset as Texture2D;
        // A non-texture asset that did not fail is ignored, and its entry stays in
        // m_downloadCache.
        if (t == null && !failed)
            return;

        CachedBoxArt item = null;
        
        if (failed)
        {
            // A failed download drops its entry, and its subscribers get no event.
            item = m_downloadCache.Find(obj => obj.address == url);
            m_downloadCache.Remove(item);
            if (!m_wrongArts.Contains(url))
                m_wrongArts.Add(url);
            return;
        }
        else
        {
            if (t != null)
            {
                item = m_downloadCache.Find(obj => obj.address == url);
            }
        }

        if (item == null)
        {
            // No match means the entry was cleared, for example by Interrupt, so nothing owns the
            // texture and it is destroyed here.
            UnityEngine.Object.DestroyImmediate(t, true);
            return;
        }
        m_downloadCache.Remove(item);

        // update cache
        item.artTexture = t;
        m_cache.AddUnique(item);

        if (BoxArtLoaded != null)
            BoxArtLoaded(item.getIndex, item.getInfo.ProductType);
    }

    /// <summary>
    /// Only one pre-cache download is in flight at a time, so the list is cleared on every
    /// callback.
    /// </summary>
    private void OnBoxArtLoadedPreCached(GameObject parent, UnityEngine.Object asset, string url, bool failed)
    {
        if (failed)
        {
            if (!m_wrongArts.Contains(url))
                m_wrongArts.Add(url);
        }
        // After ResetPreCachedArts the list is empty, so a late callback from the old walk does
        // not move the restarted cursor.
        if (m_preCachedArts.Contains(url))
        {
            m_downloadedPreCachedIdx++;
        }
        m_preCachedArts.Clear();
    }

    private void OnBoxArtLoadedCached(CachedBoxArt cached)
    {
        if (BoxArtLoaded != null)
            BoxArtLoaded(cached.getIndex, cached.getInfo.ProductType);
    }

    private void OnBoxArtLoadedBuiltIn()
    {
        if (BoxArtLoaded != null)
            BoxArtLoaded(-1, E_ProductType.None);
    }

    // Check Built-In Products
    private bool IsBuiltIn(ProductInfo info)
    {
        if (TelrotroUtils.IsTutorialModel(info))
            return true;

        if (TelrotroUtils.IsBuiltInProduct(info))
            return true;

        return false;
    }

    /// <summary>
    /// A new product index makes the cached indices and URLs stale, so both the cache and the
    /// pre-cache walk are reset.
    /// </summary>
    void OnPilLoaded(ProductIndex productIndex, bool fromNet)
    {
        ReleaseCache();
        ResetPreCachedArts();
    }

    /// <summary>
    /// Holds one product's texture and the BoxArt objects using it, and puts the texture in
    /// info.BoxArt while any subscriber exists.
    /// </summary>
    sealed class CachedBoxArt
    {
        private Texture2D art;
        private int rawItemIndex;
        private ProductInfo info;
        private List<BoxArt> referencedObjects;
        private string url;

        public CachedBoxArt(int index, ProductInfo inf, string aurl)
        {
            rawItemIndex = index;
            info = inf;
            art = null;
            url = aurl;
            referencedObjects = new List<BoxArt>();
        }

        private CachedBoxArt() {}

        public int getIndex
        {
            get { return rawItemIndex; }
        }

        public ProductInfo getInfo
        {
            get { return info; }
        }

        public Texture2D artTexture
        {
            set { SetTexture(value); }
        }

        /// <summary>
        /// Entries with no subscribers are the ones DeleteBoxArt may destroy when the cache is
        /// full.
        /// </summary>
        public bool isValid
        {
            get { return referencedObjects.Count > 0; }
        }

        public string address
        {
            get { return url; }
        }

        public int refCount
        {
            get { return referencedObjects.Count; }
        }

        public void AddSubscriber(BoxArt obj)
        {
            referencedObjects.AddUnique(obj);
            // While the download is still running, art is null and this writes null; SetTexture
            // assigns the real texture later.
            if (referencedObjects.Count > 0 && info.BoxArt == null)
            {
                info.BoxArt = art;
            }
        }

        public bool RemoveSubscriber(BoxArt obj) // if it's no more valid, we don't destroy it yet, for something other might need it
        {
            bool res = referencedObjects.Remove(obj);
            // Clears info.BoxArt whenever no subscribers remain, even if obj was never subscribed,
            // but the texture stays in art until DestroyItem.
            if (referencedObjects.Count == 0)
            {
                // release BoxArt from ProductInfo
                info.BoxArt = null;
            }
            return res;
        }

        public bool ConstainsSubscriber(BoxArt obj)
        {
            return referencedObjects.Contains(obj);
        }

        public void DestroyItem()
        {
            // info becomes null, so getInfo and the other members that use info must not be called
            // after this.
            info.BoxArt = null;
            info = null;

            Texture2D artCached = art;
            art = null;

            UnityEngine.Object.DestroyImmediate(artCached, true);
        }

        private void SetTexture(Texture2D tex)
        {
            // A null texture is ignored and the previous art is kept.
            if (tex != null)
            {
                art = tex;
                if (isValid)
                {
                    info.BoxArt = art;
                }
                else
                {
                    info.BoxArt = null;
                }
            }
        }
    }
}
