/*
 * Feeds model pages to a GuiScroller as its list data provider, marked obsolete. OnInitialize
 * binds the scroller and must run before FilterItems or OnDeinitialize, which both use it. While
 * enabled, the component listens for the product index to load and then filters by the loader's
 * current category. FilterItems drops the old pages, scrolls back to the top, has the loader
 * filter model products and rebuilds one PageData per page, then invalidates the scroller so it
 * reloads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Obsolete]
public class GuiCollectionModels : MonoBehaviour, IGuiListDataProvider
{
    /// <summary>
    /// Per-page state handed to a GuiCollectionModelRenderer; that renderer destroys m_Material and
    /// restores m_OriginalMaterial when it is given other data.
    /// </summary>
    public class PageData
    {
        public int m_PageIndex;
        public int m_ModelIndex;            // index into ModelInfo table
        public Material m_Material; 
        public Material m_OriginalMaterial;

        public PageData(int pageIndex, int modelIndex)
        {
            m_PageIndex = pageIndex;
            m_ModelIndex = modelIndex;
        }
    }

    #region data members
    
    // GUI
    private GuiScroller m_Scroller = null;
    private GuiTransform m_GuiTransform = null;

    private List<PageData> m_Pages = null;

    #endregion
    #region IGuiListDataProvider

    void IGuiListDataProvider.UpdateRenderer(int index, GuiBehaviour renderer)
    {
        GuiCollectionModelRenderer itemRenderer = renderer as GuiCollectionModelRenderer;
        // Renderers of any other type are left untouched.
        if (itemRenderer == null)
            return;

        PageData data = m_Pages[index];

        itemRenderer.Data = data;
    }

    int IGuiListDataProvider.ItemsCount
    {
        // Reports no items until pages have been built, and again after DestroyItems clears them.
        get { return m_Pages != null ? m_Pages.Count : 0; }
    }

    #endregion
    #region properties
    public GuiTransform GuiTransform { get { return m_GuiTransform; } }
    public GuiScroller scroller { get { return m_Scroller; } }
    public int modelCount { get { return 0; } }
    public int pageCount { get { return modelCount; } }

    #endregion
    #region unity methods

    private void Start()
    {
        m_GuiTransform = gameObject.GetComponent<GuiTransform>();
    }

    private void OnEnable()
    {
        ProductIndexLoader.Instance.ProductIndexLoaded += OnProductIndexLoaded;
    }

    private void OnDisable()
    {
        if (ProductIndexLoader.Instance != null)
        {
            ProductIndexLoader.Instance.ProductIndexLoaded -= OnProductIndexLoaded;
        }
    }

    private void OnDestroy()
    {
    }

    #endregion
    #region public methods

    public void OnInitialize()
    {
        if (m_Scroller == null)
        {
            m_Scroller = gameObject.GetComponent<GuiScroller>();
        }

        m_Scroller.DataProvider = this;
        m_Scroller.ItemChanged += OnItemChanged;
        m_Scroller.Selection = -1;
    }

    public void OnDeinitialize()
    {
        m_Scroller.DataProvider = null;
        m_Scroller.ItemChanged -= OnItemChanged;

        DestroyItems();
    }

    private void OnBoxArtSet(ProductInfo pi)
    {
        m_Scroller.Invalidate();
    }

    private void OnItemChanged(GuiWidget widget, int prevValue, int currValue)
    {
    }

    #endregion
    #region private methods

    private void OnProductIndexLoaded(ProductIndex productIndex, bool fromNet)
    {
        FilterItems(ProductIndexLoader.Instance.currentCategory);
    }

    private void CreateItems()
    {
        // find unique models from catalog
        List<ModelInfo> filteredModelInfo = new List<ModelInfo>();

        // pageCount returns modelCount, which is 0, so the loop body does not run and m_Pages ends
        // up an empty list.
        int pages = pageCount;
        m_Pages = new List<PageData>(pages);
        for (int i = 0; i < pages; ++i)
        {
            // hack - find original index in table of all models
            int modelIndex = ProductIndexLoader.Instance.modelInfo.FindIndex(mi => mi == filteredModelInfo[i]);
            m_Pages.Add(new PageData(i, modelIndex));
        }
        m_Scroller.Invalidate();        // reload view
    }

    private void DestroyItems()
    {
        m_Pages = null;
    }
    #endregion
    #region public methods

    public void FilterItems(string modelCategory)
    {
        if (string.IsNullOrEmpty(modelCategory))
        {
            modelCategory = "All";
        }

        DestroyItems();
        // The scroll position is reset before the rebuild, so the refreshed list starts at the top
        // rather than at an offset left from the old one.
        m_Scroller.ScrollPosition = 0.0f;

        ProductIndexLoader.Instance.FilterItems(modelCategory, E_ProductType.Model, true);

        CreateItems();
    }

    public bool OpenWorkbenchWithModelPage(int pageIndex)
    {
        // Out-of-range page indices return false without opening anything.
        if (pageIndex < 0 || pageIndex >= m_Pages.Count)
        { return false;  }

        return OpenWorkbenchWithModelIndex(m_Pages[pageIndex].m_ModelIndex);
    }

    public bool OpenWorkbenchWithModelIndex(int modelIndex)
    {
        return Hub.Instance.OpenWorkbenchWithModel(modelIndex);
    }
    #endregion
}
