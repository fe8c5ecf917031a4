/*
 * Supplies the shop scroller with a list of PageData entries, one per scroller page, each holding
 * one material slot per box. OnInitialize registers this object as the scroller's data provider,
 * and UpdateRenderer passes each GuiShopProductRenderer the current boxes-per-page count and then
 * its page. A product index load or a FilterItems call clears the pages, scrolls back to the
 * start, asks ProductIndexLoader to filter and then rebuilds the pages. ChangeAmountOfBoxes
 * rebuilds the pages for a new layout size.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Obsolete]
public class GuiShopProducts : MonoBehaviour, IGuiListDataProvider
{
    public static readonly int featuredPageItemCount = 1;
    public static readonly int normalPageItemCount = 4;
    public static readonly int ninePageItemCount = 9;
    private GuiScroller m_Scroller;
    private GuiTransform m_GuiTransform;
    private List<PageData> m_Pages;
    /// <summary>
    /// Starts at the one-box featured layout.
    /// </summary>
    private int m_actualPageItemCount = featuredPageItemCount;
    private E_ProductType m_activeMainCategory = E_ProductType.Model;

    private void Start()
    {
        m_GuiTransform = GetComponent<GuiTransform>();
    }

    private void OnEnable()
    {
        // Both subscriptions are made on enable and removed on disable. The menu subscription is
        // skipped when no GuiMenuProductShop screen is returned.
        SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.ProductIndexLoaded += OnProductIndexLoaded;
        var guiMenuProduct = GuiFrontendTelrotro.GetScreen<GuiMenuProductShop>();
        if (guiMenuProduct)
        {
            guiMenuProduct.ProductChanged += OnMainCategoryChanged;
        }
    }

    private void OnDisable()
    {
        // Unsubscribing is skipped when no loader instance exists.
        if (SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance != null)
        {
            SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.ProductIndexLoaded -= OnProductIndexLoaded;
        }
        var guiMenuProduct = GuiFrontendTelrotro.GetScreen<GuiMenuProductShop>();
        if (guiMenuProduct)
        {
            guiMenuProduct.ProductChanged -= OnMainCategoryChanged;
        }
    }

    public void OnInitialize()
    {
        if (this.m_Scroller == null)
        {
            this.m_Scroller = base.GetComponent<GuiScroller>();
        }
        this.m_Scroller.DataProvider = this;
        this.m_Scroller.ItemChanged += this.OnItemChanged;
        // A selection of -1 leaves no page selected.
        this.m_Scroller.Selection = -1;
    }

    public void OnDeinitialize()
    {
        this.m_Scroller.DataProvider = null;
        this.m_Scroller.ItemChanged -= this.OnItemChanged;
        // force is true here, so the scroller is not invalidated after it has been detached from
        // this provider.
        this.DestroyItems(true);
    }

    private void OnBoxArtSet(ProductInfo pi)
    {
        this.m_Scroller.Invalidate();
    }

    private void OnItemChanged(GuiWidget widget, int prevValue, int currValue)
    {
    }

    private void OnProductIndexLoaded(ProductIndex productIndex, bool fromNet)
    {
        // Every index load, whether or not it came from the network, resets the filter to "All".
        FilterItems("All", E_ProductType.Model, false);
    }


    private void CreateItems()
    {
        // With count at zero, the list is created empty and ItemsCount reports 0.
        int count = 0;
        this.m_Pages = new List<PageData>(count);
        for (int i = 0; i < count; i++)
        {
            this.m_Pages.Add(new PageData(i, m_actualPageItemCount));
        }
        this.m_Scroller.Invalidate();
    }

    private void DestroyItems(bool force = false)
    {
        // After this, ItemsCount reports 0 until CreateItems runs.
        m_Pages = null;
        if (!force)
        {
            this.m_Scroller.Invalidate();
        }
    }

    void IGuiListDataProvider.UpdateRenderer(int index, GuiBehaviour renderer)
    {
        GuiShopProductRenderer guiShopProductRenderer = renderer as GuiShopProductRenderer;
        if (guiShopProductRenderer == null)
        {
            return;
        }
        // The count is set before Data, because the renderer's Data setter picks the layout from
        // it.
        guiShopProductRenderer.AmountOfBoxes = m_actualPageItemCount;
        guiShopProductRenderer.Data = m_Pages[index];
    }

    public void FilterItems(string filterCategory, E_ProductType mainCategory = E_ProductType.Model, bool onlyPurchased = false)
    {
        if (string.IsNullOrEmpty(filterCategory))
        {
            filterCategory = "All";
        }
       
        DestroyItems(false);
        m_Scroller.ScrollPosition = 0;	// re-position as this quick scroller item count collapse will likely leave it mid-scroll otherwise
        // The main category is read from m_activeMainCategory, which the menu's ProductChanged
        // event keeps updated, and false is always passed for the purchased-only flag.
        SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.FilterItems(filterCategory, m_activeMainCategory, false);
        CreateItems();
    }

    public void ChangeAmountOfBoxes(int amount)
    {
        // An unchanged count returns early, so the pages are not rebuilt and the selection is not
        // reset to 0.
        if (amount == m_actualPageItemCount)
        {
            return;
        }
        m_actualPageItemCount = amount;

        DestroyItems(false);
        CreateItems();
        m_Scroller.StopScrolling();
        // After a rebuild, scrolling stops and the selection moves to the first page.
        m_Scroller.SetSelection(0, true);
    }

    private void OnMainCategoryChanged(E_ProductType cat)
    {
        m_activeMainCategory = cat;
    }

    int IGuiListDataProvider.ItemsCount
    {
        get
        {
            // Null pages, as after DestroyItems, count as an empty list.
            return (this.m_Pages != null) ? this.m_Pages.Count : 0;
        }
    }

    public GuiTransform GuiTransform
    {
        get
        {
            return this.m_GuiTransform;
        }
    }

    public GuiScroller scroller
    {
        get
        {
            return this.m_Scroller;
        }
    }

    public int modelCount {
        get {
            return 0;
        }
    }

    public int bargainCount
    {
        get
        {
            return 0;
        }
    }


    /// <summary>
    /// A page's materials are destroyed by the renderer that shows the page, not by this class.
    /// </summary>
    public class PageData
    {
        public int m_Index;
        public Material[] m_Materials;

        public PageData(int index, int amountOfItemsPerPage)
        {
            this.m_Index = index;
            this.m_Materials = new Material[amountOfItemsPerPage];
        }
    }
}
