/*
 * Feeds product pages to a scrolling list. OnInitialize creates a GuiListProductProvider, gives it
 * the scroller, the default material and the items per page, and registers this object as the
 * scroller's data provider. Every frame, Update passes the filtered products to the provider. When
 * the scroller asks for a row, UpdateRenderer gets that page's PageData from the provider and
 * assigns items per page, then the data, to the renderer. FilterItems rebuilds the pages from the
 * filtered count, and subclasses supply the enable and disable hooks.
 */
using UnityEngine;

public abstract class GuiProductItemBase : MonoBehaviour, IGuiListDataProvider
{
    public const int ONE_PAGE_ITEM_COUNT = 1;
    public const int FOUR_PAGE_ITEM_COUNT = 2;
    public const int NINE_PAGE_ITEM_COUNT = 3;

    [SerializeField]
    protected Material DefaultMaterial;

    private GuiScrollingList m_Scroller;
    private GuiListProductProvider<GuiProductItemRendererBase> m_DataProvider;
    private int m_ActualPageItemCount = ONE_PAGE_ITEM_COUNT;

    protected abstract void BaseOnEnable();
    protected abstract void BaseOnDisable();

    #region IGuiListDataProvider

    void IGuiListDataProvider.UpdateRenderer(int index, GuiBehaviour renderer)
    {
        GuiProductItemRendererBase r = renderer as GuiProductItemRendererBase;
        if (r == null)
        {
            return;
        }
        if (m_DataProvider == null)
        {
            return;
        }

        PageData d = m_DataProvider.UpdateRenderer(index, r);
        // Items per page must be set before data, because the data setter runs OnData, which loops
        // over items per page.
        r.itemsPerPage = itemsPerPage;
        r.data = d;
    }

    /// <summary>
    /// Reports zero rows until OnInitialize has created the provider.
    /// </summary>
    int IGuiListDataProvider.ItemsCount { get { return m_DataProvider != null? m_DataProvider.ItemsCount : 0;} }

    #endregion

    public int itemsPerPage
    {
        private get { return m_ActualPageItemCount; }
        set
        {
            m_ActualPageItemCount = value;
            if (m_DataProvider != null)
            {
                // Before OnInitialize only the stored value changes; it is passed to the provider
                // when one is created.
                m_DataProvider.itemsPerPage = m_ActualPageItemCount;
            }
        }
    }

    void Start()
    {
        if (DefaultMaterial == null)
        {
            // Without a default material, the component removes itself.
            Destroy(this);
        }
    }

    void OnEnable()
    {
        BaseOnEnable();
    }

    void OnDisable()
    {
        if (m_DataProvider != null)
        {
            // Pages are destroyed before the subclass disable hook runs.
            m_DataProvider.DestroyPages();
        }
        BaseOnDisable();
    }

    void Update()
    {
        if (m_DataProvider == null)
        {
            return;
        }

        // Filter
        ProductInfo[] filteredItems = ProductIndexLoader.Instance.GetFilteredItems(E_ProductType.None);
        
        // Update data
        m_DataProvider.Update(filteredItems);
    }

    public virtual void OnInitialize()
    {
        if (m_Scroller == null)
        {
            // The scroller is looked up only once, on the first initialization.
            m_Scroller = GetComponent<GuiScroller>();
        }
        
        m_DataProvider = new GuiListProductProvider<GuiProductItemRendererBase>();
        m_DataProvider.scroller = m_Scroller;
        m_DataProvider.defaultMaterial = DefaultMaterial;
        m_DataProvider.itemsPerPage = m_ActualPageItemCount;

        // OnInitialize must run before FilterItems or OnDeinitialize, because both use m_Scroller
        // without a null check.
        m_Scroller.DataProvider = this;
        m_Scroller.ItemChanged += OnItemChanged;
        m_Scroller.Selection = -1;
    }

    public virtual void OnDeinitialize()
    {
        if (m_DataProvider != null)
        {
            m_DataProvider.Dispose();
        }
        m_Scroller.DataProvider = null;
        m_Scroller.ItemChanged -= OnItemChanged;
    }

    public virtual void FilterItems(bool scrollToStart = true)
    {
        // Stop scrolling
        m_Scroller.StopScrolling();

        // Clean
        DestroyItems();

        // Create all items
        CreateItems();

        // Scroll to first item
        if (scrollToStart)
        {
            m_Scroller.ScrollPosition = 0;
            m_Scroller.Selection = -1;
        }
    }

    public void DestroyPages()
    {
        if (m_DataProvider != null)
        {
            m_DataProvider.DestroyPages();
        }
    }

    public bool PageFullyLoaded()
    {
        return m_DataProvider != null ? m_DataProvider.IsPageLoaded() : false;
    }

    protected virtual void CreateItems()
    {
        m_DataProvider.CreatePages(GetPageCount());
    }

    protected virtual void DestroyItems()
    {
        m_DataProvider.DestroyPages();
    }

    int GetPageCount()
    {
        int filteredCount = ProductIndexLoader.Instance.GetFilteredCount(E_ProductType.None);

        // The item count per page is the divisor. For example, 7 filtered items with itemsPerPage
        // 2 give ceil(3.5) = 4 pages, and 0 items give 0 pages.
        return Mathf.CeilToInt((float)filteredCount / (float)itemsPerPage);
    }

    // Called when the item in a scroller list changed
    void OnItemChanged(GuiWidget widget, int prevValue, int currValue)
    {
    }
}
