/*
 * Loads product box art into per-page materials for a list scrolled by pages. PageData holds one
 * material and one BoxArt per item slot on a page and records which slots have a texture. The
 * generic provider keeps one PageData per page and a list of the renderers seen while active. The
 * order is: set scroller, itemsPerPage and defaultMaterial, then CreatePages; after that
 * UpdateRenderer registers renderers, and Update fills the pages they show and releases pages they
 * have scrolled away from. When BoxArtLoader says its cache will be released, every page is
 * destroyed and work pauses until the release is done.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public sealed class PageData
{
    public Material[] m_Materials;
    public BoxArt[] m_Arts;

    private bool[] m_LoadedFlags;
    /// <summary>
    /// Highest slot index that got a texture, or -1 when none has.
    /// </summary>
    private int m_MaxIndex;

    public PageData(int itemsPerPage)
    {
        m_Materials = new Material[itemsPerPage];
        m_Arts = new BoxArt[itemsPerPage];

        m_LoadedFlags = new bool[itemsPerPage];

        m_MaxIndex = -1;
    }

    private PageData()
    {
    }

    public bool loaded
    {
        get
        {
            return GetLoadedFlag();
        }
    }

    public void ReleaseMaterials()
    {
        if (m_Materials == null)
        {
            return;
        }
        for (int i = 0; i < m_Materials.Length; ++i)
        {
            if (m_Materials[i] != null)
            {
                m_Materials[i].mainTexture = null;
                // The texture is detached before the material is destroyed; box art is deleted
                // from the loader only for slots that had a material.
                UnityEngine.Object.Destroy(m_Materials[i]);
                m_Materials[i] = null;

                if (SingletonMonoBehaviourPersistent<BoxArtLoader>.Instance != null)
                {
                    SingletonMonoBehaviourPersistent<BoxArtLoader>.Instance.DeleteBoxArt(m_Arts[i]);
                }
            }
            m_Arts[i] = null;
            m_LoadedFlags[i] = false;
        }
        m_MaxIndex = -1;
    }

    public void InitializeMaterials(int index, ProductInfo who, Material defMat, GuiScrollingList toInvalidate = null)
    {
        // The first call for a slot builds its BoxArt from the product's raw index and type, plus
        // a copy of the default material.
        if (m_Materials[index] == null)
        {
            int rawIndex = SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.GetRawIndex(who);
            m_Arts[index] = new BoxArt(rawIndex, who.ProductType);
            m_Materials[index] = new Material(defMat);
        }
        // When the material's texture differs from the product's art, the slot is marked unloaded
        // and a download is requested; art that is already present is applied at once, marked
        // loaded, and the scroller is invalidated to redraw.
        if (m_Materials[index].mainTexture != who.BoxArt)
        {
            m_LoadedFlags[index] = false;
            SingletonMonoBehaviourPersistent<BoxArtLoader>.Instance.DownloadBoxArt(m_Arts[index]);
            if (who.BoxArt != null)
            {
                m_Materials[index].mainTexture = who.BoxArt;
                m_LoadedFlags[index] = true;
                
                if (m_MaxIndex < index)
                {
                    m_MaxIndex = index;
                }
                if (toInvalidate != null)
                {
                    toInvalidate.Invalidate();
                }
            }
        }
    }

    /// <summary>
    /// Counts loaded flags below m_MaxIndex and compares the count with m_MaxIndex: -1 gives false,
    /// 0 gives true, and 3 with slots 0 to 2 loaded gives true.
    /// </summary>
    private bool GetLoadedFlag()
    {
        int loadedFlags = 0;
        for (int i = 0; i < m_MaxIndex; ++i)
        {
            if (m_LoadedFlags[i])
            {
                ++loadedFlags;
            }
        }
        if (loadedFlags == m_MaxIndex)
        {
            return true;
        }
        return false;
    }
}

public sealed class GuiListProductProvider<T> : IDisposable where T : GuiListItemRenderer
{
    private sealed class PageRenderer
    {
        private T       m_Renderer;
        public PageRenderer(T rnd)
        {
            oldIndex = -1;
            m_Renderer = rnd;
        }

        private PageRenderer()
        {
        }

        public T renderer
        {
            get
            {
                return m_Renderer;
            }
        }

        /// <summary>
        /// Page index this renderer showed at the last Update, -1 before the first.
        /// </summary>
        public int oldIndex { get; set; }
    }

    private GuiScrollingList            m_Scroller;
    private PageData[]                  m_Pages;
    private List<PageRenderer>          m_RegisteredRenderers;
    private Material                    m_defMat;
    /// <summary>
    /// Slots per page, default 1; set it before CreatePages, since every PageData is sized from it.
    /// </summary>
    private int                         m_actualPageItemCount = 1;
    /// <summary>
    /// True between the cache-will-be-released and cache-released events; blocks registration and
    /// updates.
    /// </summary>
    private bool                        m_Pending;
    /// <summary>
    /// True before CreatePages and again after all pages are released.
    /// </summary>
    private bool                        m_Idle = true;
    private bool                        m_IsDisposed;

    public GuiListProductProvider()
    {
        m_RegisteredRenderers = new List<PageRenderer>();

        // Needs a BoxArtLoader instance at construction; only Dispose() removes these
        // subscriptions.
        SingletonMonoBehaviourPersistent<BoxArtLoader>.Instance.CacheWillBeReleased += OnArtsCacheWillBeReleased;
        SingletonMonoBehaviourPersistent<BoxArtLoader>.Instance.CacheReleased += OnArtsCacheReleased;
    }

    public GuiScrollingList scroller
    {
        set
        {
            m_Scroller = value;
        }
    }

    public int itemsPerPage
    {
        set
        {
            m_actualPageItemCount = value;
        }
    }

    public Material defaultMaterial
    {
        set
        {
            m_defMat = value;
        }
    }

    ~GuiListProductProvider()
    {
        // The finalizer only marks the provider disposed; unsubscribing and destroying pages
        // happen only through Dispose().
        Dispose(false);
    }

    public void Dispose()
    {
        Dispose(true);
    }

    private void Dispose(bool disposing)
    {
        if (!m_IsDisposed)
        {
            if (disposing)
            {
                if (SingletonMonoBehaviourPersistent<BoxArtLoader>.Instance != null)
                {
                    SingletonMonoBehaviourPersistent<BoxArtLoader>.Instance.CacheWillBeReleased -=
                                                        OnArtsCacheWillBeReleased;
                    SingletonMonoBehaviourPersistent<BoxArtLoader>.Instance.CacheReleased -=
                                                        OnArtsCacheReleased;
                }
                DestroyPages();
            }
            m_IsDisposed = true;
        }
    }

    public PageData UpdateRenderer(int index, GuiListItemRenderer renderer)
    {
        T rendr = renderer as T;
        if (rendr == null)
        {
            return null;
        }
        // Registers each renderer once while pages exist and no release is pending; the page is
        // returned in every case, so m_Pages must exist and index must be in range.
        if (!m_Idle && !m_Pending)
        {
            if (!m_RegisteredRenderers.Exists(item => item.renderer == rendr))
            {
                m_RegisteredRenderers.AddUnique(new PageRenderer(rendr));
            }
        }
        return m_Pages[index];
    }

    public int ItemsCount
    {
        get
        {
            return m_Pages != null ? m_Pages.Length : 0;
        }
    }

    public void Update(ProductInfo[] items)
    {
        if (m_Pages == null)
        {
            return;
        }
        if (items == null)
        {
            return;
        }
        if (m_Idle || m_Pending)
        {
            return;
        }
        for (int i = 0; i < m_RegisteredRenderers.Count; ++i)
        {
            int newIndex = m_RegisteredRenderers[i].renderer.ItemIndex;
            int oldIndex = m_RegisteredRenderers[i].oldIndex;
            if (oldIndex != newIndex)
            {
                // A renderer that now shows nothing releases its old page only if that page is
                // past the last visible one; otherwise the old page is released when it is outside
                // the visible range, and the new index is recorded.
                if (newIndex < 0)
                {
                    if (oldIndex > -1)
                    {
                        if (oldIndex > m_Scroller.LastVisible)
                        {
                            m_Pages[oldIndex].ReleaseMaterials();
                        }
                    }
                    continue;
                }
                if (oldIndex > -1)
                {
                    if (oldIndex < m_Scroller.FirstVisible || oldIndex > m_Scroller.LastVisible)
                    {
                        m_Pages[oldIndex].ReleaseMaterials();
                    }
                }
                m_RegisteredRenderers[i].oldIndex = newIndex;
            }
            var page = m_Pages[newIndex];
            // Page p starts at item p times the items per page: page 2 with 4 per page fills items
            // 8 to 11, stopping at the end of items.
            int totalIndex = newIndex * m_actualPageItemCount;
            for (int j = 0; j < page.m_Materials.Length; ++j)
            {
                if (totalIndex + j < items.Length)
                {
                    // Runs on every Update for each registered page; InitializeMaterials does real
                    // work only when a texture differs.
                    page.InitializeMaterials(j, items[totalIndex + j], m_defMat, m_Scroller);
                }
                else
                {
                    break;
                }
            }
        }
    }

    public void CreatePages(int pageCount)
    {
        m_Pages = new PageData[pageCount];
        for (int i = 0; i < m_Pages.Length; ++i)
        {
            m_Pages[i] = new PageData(m_actualPageItemCount);
        }
        // Turns the provider on and invalidates the scroller so renderers register through
        // UpdateRenderer.
        m_Idle = false;
        m_Scroller.Invalidate();
    }

    public void DestroyPages()
    {
        if (SingletonMonoBehaviourPersistent<BoxArtLoader>.Instance != null)
        {
            // Pending downloads are interrupted before the materials are released.
            SingletonMonoBehaviourPersistent<BoxArtLoader>.Instance.Interrupt();
        }
        ReleaseAllPages();
    }

    public bool IsPageLoaded()
    {
        if (m_RegisteredRenderers == null || m_RegisteredRenderers.Count <= 0)
        {
            return false;
        }

        if (m_Pages == null)
        {
            return false;
        }

        bool loaded = true;
        for (int i = 0; i < m_RegisteredRenderers.Count; ++i)
        {
            // Only visible renderers count; their pages' loaded flags are ANDed together.
            if (m_RegisteredRenderers[i].renderer.IsVisible)
            {
                loaded &= m_Pages[m_RegisteredRenderers[i].renderer.ItemIndex].loaded;
            }
        }
        
        return loaded;
    }

    private void OnArtsCacheWillBeReleased()
    {
        DestroyPages();
        // Set after the pages are destroyed, so work stays blocked until CacheReleased; pages come
        // back only through a new CreatePages.
        m_Pending = true;
    }

    private void OnArtsCacheReleased()
    {
        m_Pending = false;
    }

    private void ReleaseAllPages()
    {
        if (m_Pages == null)
        {
            return;
        }
        m_Idle = true;
        for (int i = 0; i < m_Pages.Length; ++i)
        {
            m_Pages[i].ReleaseMaterials();
        }
        m_Pages = null;
        // Cleared so renderers register again after the next CreatePages.
        m_RegisteredRenderers.Clear();
        if (m_Scroller != null)
        {
            m_Scroller.Invalidate();
        }
    }
}
