/*
 * Shared logic for a product-browsing menu that is also the data source for its own sub-category
 * scroller. Top navigation toggles pick a main product type, and gallery-size toggles pick which
 * of three product scrollers is shown. Each toggle action updates the toggle states and then
 * raises ProductChanged or CountChanged, which the menu subscribes to itself in OnInitialize.
 * Those handlers rebuild the sub-category list, filter items through ProductIndexLoader via
 * RepaintPage, and invalidate the visible scroller, which refreshes the new-item badges through
 * the abstract UpdateCategoryBadges. Subclasses set m_OnlyPurchased and m_ItemsPerPage before
 * calling base OnInitialize, and they supply the badge and focus behaviour.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class GuiMenuProductBase : GuiMenu, IGuiListDataProvider
{
    /// <summary>
    /// Badge counts above this value are shown as the cap followed by a plus sign, so 150 new items
    /// display as "99+".
    /// </summary>
    const int MAX_NEWS_BADGE_COUNT = 99;
    const string SCROLLER_NAME = "scroller_ModelCategory";

    /// <summary>
    /// Paths of the gallery-size toggles, which map to item counts 1, 2 and 3 in SetProductCount
    /// and OnCountChanged.
    /// </summary>
    const string TG_ONE_NAME = "/GallerySize/Border/OneBoxPage_Toggle";
    const string TG_FOUR_NAME = "/GallerySize/Border/FourBoxPage_Toggle";
    const string TG_NINE_NAME = "/GallerySize/Border/NineBoxPage_Toggle";

    /// <summary>
    /// Paths of the top navigation toggles. Each label path and news badge path is built by
    /// appending COMMON_LABEL_NAME or NEWS_LABEL_NAME to one of these.
    /// </summary>
    const string TG_MODELS_NAME = "/TopNavigation/Border/Models_Toggle";
    const string TG_BUNDLES_NAME = "/TopNavigation/Border/Bundles_Toggle";
    const string TG_PAINTS_NAME = "/TopNavigation/Border/Paints_Toggle";
    const string TG_STICKERS_NAME = "/TopNavigation/Border/Stickers_Toggle";
    const string COMMON_LABEL_NAME = "/Label";

    const string GUI_PRODUCT_NAME_ONE = "/Models/scroller_ProductsOne";
    const string GUI_PRODUCT_NAME_TWO = "/Models/scroller_ProductsTwo";
    const string GUI_PRODUCT_NAME_THREE = "/Models/scroller_ProductsThree";

    const string NEWS_LABEL_NAME = "/News/Label";
    const string BT_RESTORE_IAPS = "/RestoreIAP";

    GuiScroller m_ItemCatScroller;

    GuiToggle m_ToggleOneBox;
    GuiToggle m_ToggleFourBox;
    GuiToggle m_ToggleNineBox;

    GuiToggle m_ToggleBundles;
    GuiToggle m_TogglePaints;
    GuiToggle m_ToggleModels;
    GuiToggle m_ToggleStickers;

    GuiButton m_ButtonRestoreIAPs;

    GuiText m_LabelBundles;
    GuiText m_LabelPaints;
    GuiText m_LabelModels;
    GuiText m_LabelStickers;

    GuiText m_NewBundles;
    GuiText m_NewPaints;
    GuiText m_NewModels;
    GuiText m_NewStickers;

    /// <summary>
    /// Sub-category names for the category scroller. It is filled only for the Model type, is an
    /// empty list for every other type, and is replaced as a whole on each product change.
    /// </summary>
    List<string> m_FilterCategories;
    /// <summary>
    /// Size mode 1, 2 or 3, which selects the product scroller to show. Subclasses overwrite it
    /// from saved settings before base OnInitialize, and OnOpen reapplies it each time the menu
    /// opens.
    /// </summary>
    protected int m_ItemsPerPage = 2;
    /// <summary>
    /// Item component of whichever product scroller is currently visible. OnCountChanged
    /// deinitializes it and replaces it, and OnDeinitialize and OnClosed release it.
    /// </summary>
    protected GuiProductItemBase m_ProductsActive;
    protected GuiScrollingList m_ScrollerProductsOne;
    protected GuiScrollingList m_ScrollerProductsTwo;
    protected GuiScrollingList m_ScrollerProductsThree;
    /// <summary>
    /// When true, filtering and category lists are limited to purchased products. Subclasses set it
    /// before base initialization so the first list already uses it.
    /// </summary>
    protected bool m_OnlyPurchased = false;
    /// <summary>
    /// Main type that is replayed on each open. RepaintPage updates it, and a pending shop request
    /// in OnActivated also updates it.
    /// </summary>
    E_ProductType m_lastMainCategory;

    /// <summary>
    /// Raised only by the toggle actions. The menu subscribes its own handlers to these in
    /// OnInitialize, so any outside listener runs alongside them.
    /// </summary>
    public event Action<int> CountChanged;
    public event Action<E_ProductType> ProductChanged;

    /// <summary>
    /// Fills one category renderer. An index past the list gets "All", and renderers of any other
    /// type are left untouched.
    /// </summary>
    void IGuiListDataProvider.UpdateRenderer(int index, GuiBehaviour renderer)
    {
        var item = renderer as GuiProductCategoryRendererBase;
        if (item == null)
            return;

        item.data = (index < m_FilterCategories.Count) ? m_FilterCategories[index] : "All";
    }

    /// <summary>
    /// The scroller length equals the category list, so for types other than Model the category
    /// scroller has no entries.
    /// </summary>
    int IGuiListDataProvider.ItemsCount
    {
        get
        {
            return m_FilterCategories.Count;
        }
    }

    /// <summary>
    /// Routes a type to its toggle action, which also raises ProductChanged and so refilters the
    /// page. Types without a toggle, such as None or All, fall back to Model.
    /// </summary>
    public void SetProductCategory(E_ProductType pcategory)
    {
        switch (pcategory)
        {
            case E_ProductType.Model: ToggleModelsAction();      break;
            case E_ProductType.Bargain:    ToggleBundlesAction();     break;
            case E_ProductType.Paint:  TogglePaintsAction();   break;
            case E_ProductType.Sticker:ToggleStickersAction(); break;
            default: ToggleModelsAction(); break;
        }   
    }

    /// <summary>
    /// Routes counts 1, 2 and 3 to a size toggle. Any other count, for example 0 or 4, selects the
    /// two-box layout.
    /// </summary>
    public void SetProductCount(int count)
    {
        switch (count)
        {
            case 1: ToggleOneAction(); break;
            case 2: ToggleFourAction(); break;
            case 3: ToggleNineAction(); break;
            default: ToggleFourAction(); break;
        }
    }

    protected override void OnInitialize()
    {
        base.OnInitialize();

        // The two-box scroller starts visible and active, matching the default m_ItemsPerPage of
        // 2, before any toggle has fired.
        m_ScrollerProductsOne = this.GetChild<GuiScroller>(GUI_PRODUCT_NAME_ONE, false);
        m_ScrollerProductsTwo = this.GetChild<GuiScroller>(GUI_PRODUCT_NAME_TWO,false);
        m_ScrollerProductsThree = this.GetChild<GuiScroller>(GUI_PRODUCT_NAME_THREE, false);
        m_ScrollerProductsOne.IsVisible = false;
        m_ScrollerProductsTwo.IsVisible = true;
        m_ScrollerProductsThree.IsVisible = false;
        m_ProductsActive= m_ScrollerProductsTwo.GetComponent<GuiProductItemBase>();
        m_ProductsActive.OnInitialize();

        m_ItemCatScroller = this.GetChild<GuiScroller>(SCROLLER_NAME,false);
        // A Selection of -1 means no sub-category is chosen, and OnItemChanged treats that as
        // "All".
        m_ItemCatScroller.DataProvider = this;
        m_ItemCatScroller.ItemChanged += OnItemChanged;
        m_ItemCatScroller.Selection = -1;

        m_ToggleOneBox = this.GetChild<GuiToggle>(TG_ONE_NAME,false);
        m_ToggleFourBox = this.GetChild<GuiToggle>(TG_FOUR_NAME,false);
        m_ToggleNineBox = this.GetChild<GuiToggle>(TG_NINE_NAME,false);

        m_ToggleOneBox.Released = (GuiButton button) => { ToggleOneAction(); };
        m_ToggleFourBox.Released = (GuiButton button) => { ToggleFourAction(); };
        m_ToggleNineBox.Released = (GuiButton button) => { ToggleNineAction(); };


        m_ToggleBundles = this.GetChild<GuiToggle>(TG_BUNDLES_NAME, false);
        m_TogglePaints = this.GetChild<GuiToggle>(TG_PAINTS_NAME, false);
        m_ToggleModels = this.GetChild<GuiToggle>(TG_MODELS_NAME, false);
        m_ToggleStickers = this.GetChild<GuiToggle>(TG_STICKERS_NAME, false);
        
        // The bundles toggle is checked with Unity's object truth test here and in
        // ToggleProductType. The bundles label gets the same check below, while the other toggles
        // and labels are used without one.
        if (m_ToggleBundles)
        {
            m_ToggleBundles.Released = (GuiButton button) => { ToggleBundlesAction(); };
        }
        m_TogglePaints.Released = (GuiButton button) => { TogglePaintsAction(); };
        m_ToggleModels.Released = (GuiButton button) => { ToggleModelsAction(); };
        m_ToggleStickers.Released = (GuiButton button) => { ToggleStickersAction(); };

        m_ButtonRestoreIAPs = this.GetChild<GuiButton>(BT_RESTORE_IAPS, false);
        m_ButtonRestoreIAPs.Released = (GuiButton button) => { ShouldRestoreIAPs(); };
        // The restore button starts hidden. Pressing it asks for confirmation in
        // ShouldRestoreIAPs.
        m_ButtonRestoreIAPs.IsVisible = false;

        m_LabelBundles = this.GetChild<GuiText>(TG_BUNDLES_NAME + COMMON_LABEL_NAME, false);
        m_LabelPaints = this.GetChild<GuiText>(TG_PAINTS_NAME +  COMMON_LABEL_NAME, false);
        m_LabelModels = this.GetChild<GuiText>(TG_MODELS_NAME +  COMMON_LABEL_NAME, false);
        m_LabelStickers = this.GetChild<GuiText>(TG_STICKERS_NAME +  COMMON_LABEL_NAME, false);

        m_NewBundles = this.GetChild<GuiText>(TG_BUNDLES_NAME +  NEWS_LABEL_NAME, false);
        m_NewPaints = this.GetChild<GuiText>(TG_PAINTS_NAME +  NEWS_LABEL_NAME, false);
        m_NewModels = this.GetChild<GuiText>(TG_MODELS_NAME +  NEWS_LABEL_NAME, false);
        m_NewStickers = this.GetChild<GuiText>(TG_STICKERS_NAME +  NEWS_LABEL_NAME, false);

        if (m_LabelBundles)
        {
            m_LabelBundles.TextID = 4021;
        }

        m_LabelPaints.TextID = 4022;
        m_LabelModels.TextID = 4020;
        m_LabelStickers.TextID = 4023;

        // The menu listens to its own events, so every toggle action reaches OnProductChanged or
        // OnCountChanged, including any subclass overrides.
        ProductChanged += OnProductChanged;
        CountChanged += OnCountChanged;

        // Starts empty so that ItemsCount and UpdateRenderer have a list to read before the first
        // product change.
        m_FilterCategories = new List<string>(1);
        m_lastMainCategory = E_ProductType.Model;
    }

    /// <summary>
    /// When a download ends, the visible scroller and the badges are refreshed straight away.
    /// </summary>
    protected virtual void HandleDownloadEnd(ProductDlc obj)
    {
        InvalidateScrollers();
    }

    /// <summary>
    /// When a download starts, the redraw is delayed by two frames through _InvalidateContent.
    /// </summary>
    protected virtual void HandleDownloadStart(ProductDlc obj)
    {
        StartCoroutine(_InvalidateContent());
    }

    protected override void OnDeinitialize()
    {
        // Releases the active item component and removes the self-subscriptions made in
        // OnInitialize, so a later initialization does not add the handlers twice.
        if (m_ProductsActive != null)
        {
            m_ProductsActive.OnDeinitialize();
            m_ProductsActive = null;
        }

        ProductChanged -= OnProductChanged;
        CountChanged -= OnCountChanged;

        m_ItemCatScroller.DataProvider = null;
        m_ItemCatScroller.ItemChanged -= OnItemChanged;

        base.OnDeinitialize();
    }

    protected override void OnActivated()
    {
        base.OnActivated();

        // A pending request in PersistentInfo overrides the remembered type once. The flag is
        // cleared so that later activations keep the user's current choice.
        if (PersistentInfo.Instance.openShopAfterLoad)
        {
            PersistentInfo.Instance.openShopAfterLoad = false;
            m_lastMainCategory = PersistentInfo.Instance.shopCategory;
            SetProductCategory(m_lastMainCategory);
        }
    }

    protected override void OnDeactivated()
    {
        // Stops any scroll motion in the visible product scroller before the base deactivation
        // runs.
        StopScrollers();
        base.OnDeactivated();
    }

    protected override bool OnEscape()
    {
        return false;
    }

    protected override void OnOpen()
    {
        base.OnOpen();

        // Replays the last main type and the current size, which raises both events and rebuilds
        // the page on every open. The category scroller is then reset to the top with no
        // selection.
        SetProductCategory(m_lastMainCategory);
        SetProductCount(m_ItemsPerPage);

        m_ItemCatScroller.ScrollPosition = 0;
        m_ItemCatScroller.Selection = -1;
        
        // Download handlers are attached only while the menu is open, and OnClosed removes them.
        Shop.ProductDownloadEnd += HandleDownloadEnd;
        Shop.ProductDownloadStart += HandleDownloadStart;
    }

    protected override void OnClosed()
    {
        Shop.ProductDownloadEnd -= HandleDownloadEnd;
        Shop.ProductDownloadStart -= HandleDownloadStart;

        if (m_ProductsActive != null)
        {
            // Frees the product pages before the hub is reopened.
            m_ProductsActive.DestroyPages();
        }

        Hub.Instance.OpenHub();
        base.OnClosed();
    }

    protected abstract void UpdateCategoryBadges();

    // The ProductChanged event hands on the category alone.
    void OnProductChanged(E_ProductType cat)
    {
        OnProductChanged(cat, true);
    }

    /// <summary>
    /// Rebuilds the sub-category list, filled only for Model, and then repaints with "All". When
    /// scrollToSTart is false, the category scroller keeps its position and selection.
    /// </summary>
    protected virtual void OnProductChanged(E_ProductType cat, bool scrollToSTart = true)
    {
        if (cat == E_ProductType.Model)
        {
            m_FilterCategories = ProductIndexLoader.Instance.GetAvailableItemsCategories(cat, m_OnlyPurchased);
        }
        else
        {
            m_FilterCategories = new List<string>(1);
        }

        // Invalidates after the list is replaced so the scroller rereads ItemsCount and refills
        // its renderers.
        m_ItemCatScroller.Invalidate();

        if (scrollToSTart)
        {
            m_ItemCatScroller.ScrollPosition = 0;
            m_ItemCatScroller.Selection = -1;
        }

        RepaintPage("All", cat, scrollToSTart);
    }
    
    /// <summary>
    /// Deinitializes the current item component, shows only the scroller for a count of 1, 2 or 3,
    /// and initializes that scroller's component with the count as itemsPerPage.
    /// </summary>
    protected virtual void OnCountChanged(int count)
    {
        if (m_ProductsActive != null)
        {
            m_ProductsActive.OnDeinitialize();
        }

        if (count == 1)
        {
            m_ScrollerProductsOne.IsVisible = true;
            m_ScrollerProductsTwo.IsVisible = false;
            m_ScrollerProductsThree.IsVisible = false;
            m_ProductsActive= m_ScrollerProductsOne.GetComponent<GuiProductItemBase>();
        }
        else if (count == 2)
        {
            m_ScrollerProductsOne.IsVisible = false;
            m_ScrollerProductsTwo.IsVisible = true;
            m_ScrollerProductsThree.IsVisible = false;
            m_ProductsActive= m_ScrollerProductsTwo.GetComponent<GuiProductItemBase>();
        }
        else if (count == 3)
        {
            m_ScrollerProductsOne.IsVisible = false;
            m_ScrollerProductsTwo.IsVisible = false;
            m_ScrollerProductsThree.IsVisible = true;
            m_ProductsActive= m_ScrollerProductsThree.GetComponent<GuiProductItemBase>();
        }

        m_ProductsActive.OnInitialize();
        m_ProductsActive.itemsPerPage = count;
        // Passing true makes the newly chosen layout filter from its start.
        m_ProductsActive.FilterItems(true);

        InvalidateScrollers();
    }

    /// <summary>
    /// Applies the filter in ProductIndexLoader first, and then the active item component refilters
    /// from it. pcat is recorded as the type to replay on the next open.
    /// </summary>
    protected void RepaintPage(string icat, E_ProductType pcat, bool scrollToStart = true)
    {        
        ProductIndexLoader.Instance.FilterItems(icat, pcat, m_OnlyPurchased);

        m_lastMainCategory = pcat;

        if (m_ProductsActive != null)
        {
            m_ProductsActive.FilterItems(scrollToStart);
        }
        
        InvalidateScrollers();
    }

    protected void UpdateCategoryBadges(bool shop)
    {
        // Every enum value is seeded with zero, so types with no new products still get their
        // badge set to 0 and hidden.
        var map = new Dictionary<E_ProductType, int>();

        foreach (var pType in (E_ProductType[])Enum.GetValues(typeof(E_ProductType)))
        {
            map[pType] = 0;
        }

        if (ProductIndexLoader.Instance.productDlcs != null)
        {
            var cont = ProductIndexLoader.Instance.productDlcs;

            for (int i = 0; i < cont.Count; i++)
            {
                // Shop mode counts a product only if it is new, shown in the shop and visible.
                // Collection mode counts it if it is new, or if its package has a cached version
                // of 0 or more that is older than the current version while no load is in
                // progress, for example cached 2 with version 3.
                if (shop)
                {
                    if (cont[i].IsNew(shop) && cont[i].showInShop && cont[i].ProductInfo.Visible)
                    {
                        map[cont[i].ProductInfo.ProductType]++;
                    }
                }
                else if (cont[i].IsNew(shop) || 
                        (cont[i].dlcPackage.cachedVersion >= 0 && cont[i].dlcPackage.version > cont[i].dlcPackage.cachedVersion && !cont[i].dlcPackage.isLoadInProgress))
                {
                    map[cont[i].ProductInfo.ProductType]++;
                }
            }
        }

        foreach (var pair in map)
        {
            GuiText toUpdate = null ;
            switch (pair.Key)
            {
                // None and All have no badge.
                case E_ProductType.None:
                case E_ProductType.All:
                    break;
                case E_ProductType.Model:
                    toUpdate = m_NewModels;
                    break;
                case E_ProductType.Bargain:
                    toUpdate = m_NewBundles;
                    break;
                case E_ProductType.Paint:
                    toUpdate = m_NewPaints;
                    break;
                case E_ProductType.Sticker:
                    toUpdate = m_NewStickers;
                    break;
                default:
                    break;
            }
            
            if (toUpdate != null)
            {
                // For example, 5 shows "5" and 120 shows "99+". The badge's parent is hidden when
                // the count is zero.
                toUpdate.Text = pair.Value > MAX_NEWS_BADGE_COUNT ? string.Format("{0}+", MAX_NEWS_BADGE_COUNT) : string.Format("{0}", pair.Value);
                toUpdate.Parent.IsVisible = pair.Value > 0;
            }
        }
    }

    protected void ClearNewsBadges(bool shop)
    {
        // Clears the new flags for the given mode on every product and persists them through
        // GameSave. It does nothing if the loader or its list is absent.
        if (ProductIndexLoader.Instance != null && ProductIndexLoader.Instance.productDlcs != null)
        {
            var cont = ProductIndexLoader.Instance.productDlcs;

            for (int i = 0; i < cont.Count; i++)
            {
                cont[i].ClearNew(shop);
            }

            GameSave.SaveNewStatuses(ProductIndexLoader.Instance.productDlcs);
        }
    }

    void OnItemChanged(GuiWidget widget, int prevValue, int currValue)
    {
        // A selection outside the list, including -1, maps to "All". The main type comes from the
        // loader's current main category, not from m_lastMainCategory.
        string icat = (currValue >= 0 && currValue < m_FilterCategories.Count) ? m_FilterCategories[currValue] : "All";
        RepaintPage( icat, ProductIndexLoader.Instance.currentMainCategory, true);
    }

    void ToggleOneAction()
    {
        // Each size action marks its own toggle pressed and disabled and the other two released
        // and enabled, then stores the size and raises CountChanged.
        ToggleProductCount(true, false, false);

        m_ItemsPerPage = 1;

        if (CountChanged != null)
        {
            CountChanged(m_ItemsPerPage);
        }
    }

    void ToggleFourAction()
    {
        ToggleProductCount(false, true, false);
       
        m_ItemsPerPage = 2;
        
        if (CountChanged != null)
        {
            CountChanged(m_ItemsPerPage);
        }
    }

    void ToggleNineAction()
    {
        ToggleProductCount(false, false, true);
       
        m_ItemsPerPage = 3;
        
        if (CountChanged != null)
        {
            CountChanged(m_ItemsPerPage);
        }
    }

    void ToggleBundlesAction()
    {
        // Each type action does the same for the navigation toggles and then raises ProductChanged
        // with its own type.
        ToggleProductType(true, false, false, false);
        E_ProductType pcat = E_ProductType.Bargain;

        if (ProductChanged != null)
        {
            ProductChanged(pcat);
        }
    }

    void ToggleModelsAction()
    {
        ToggleProductType(false, false, true, false);
        E_ProductType pcat = E_ProductType.Model;

        if (ProductChanged != null)
        {
            ProductChanged(pcat);
        }
    }

    void TogglePaintsAction()
    {
        ToggleProductType(false, true, false, false);
        E_ProductType pcat = E_ProductType.Paint;

        if (ProductChanged != null)
        {
            ProductChanged(pcat);
        }
    }

    void ToggleStickersAction()
    {
        ToggleProductType(false, false, false, true);
        E_ProductType pcat = E_ProductType.Sticker;

        if (ProductChanged != null)
        {
            ProductChanged(pcat);
        }
    }

    /// <summary>
    /// Arguments map to bundles, paints, models and stickers in that order. The selected toggle is
    /// disabled so it cannot be pressed again, and the others are enabled.
    /// </summary>
    void ToggleProductType(bool t1, bool t2, bool t3, bool t4)
    {
        if (m_ToggleBundles)
        {
            m_ToggleBundles.Value = t1;
        }

        m_TogglePaints.Value= t2;
        m_ToggleModels.Value = t3;
        m_ToggleStickers.Value = t4;

        if (m_ToggleBundles)
        {
            m_ToggleBundles.IsEnabled = !t1;
        }

        m_TogglePaints.IsEnabled = !t2;
        m_ToggleModels.IsEnabled = !t3;
        m_ToggleStickers.IsEnabled=!t4;
    }

    void ToggleProductCount(bool t1, bool t2, bool t3)
    {
        m_ToggleOneBox.Value = t1;
        m_ToggleFourBox.Value = t2;
        m_ToggleNineBox.Value = t3;

        m_ToggleOneBox.IsEnabled = !t1;
        m_ToggleFourBox.IsEnabled = !t2;
        m_ToggleNineBox.IsEnabled = !t3;
    }

    IEnumerator _InvalidateContent()
    {
        // Waits two frames before redrawing the visible scroller and the badges.
        yield return null;
        yield return null;

        InvalidateScrollers();
    }

    IEnumerator OnApplicationFocus(bool focus)
    {
        // Losing focus does nothing. On regaining focus it waits a frame, repaints with the
        // loader's current category and main type without scrolling, and then calls the subclass
        // hook.
        if (!focus)
        {
            yield break;
        }

        yield return null;

        RepaintPage(ProductIndexLoader.Instance.currentCategory,
                    ProductIndexLoader.Instance.currentMainCategory,
                    false);

        ApplicationFocus();
    }
    
    protected abstract void ApplicationFocus();

    protected void InvalidateScrollers()
    {
        // Only visible scrollers are redrawn, and the badges are then refreshed through the
        // subclass's UpdateCategoryBadges.
        if (m_ScrollerProductsOne.IsVisible)
        {
            m_ScrollerProductsOne.Invalidate();
        }

        if (m_ScrollerProductsTwo.IsVisible)
        {
            m_ScrollerProductsTwo.Invalidate();
        }

        if (m_ScrollerProductsThree.IsVisible)
        {
            m_ScrollerProductsThree.Invalidate();
        }

        UpdateCategoryBadges();
    }

    protected void StopScrollers()
    {
        if (m_ScrollerProductsOne.IsVisible)
        {
            m_ScrollerProductsOne.StopScrolling();
        }

        if (m_ScrollerProductsTwo.IsVisible)
        {
            m_ScrollerProductsTwo.StopScrolling();
        }

        if (m_ScrollerProductsThree.IsVisible)
        {
            m_ScrollerProductsThree.StopScrolling();
        }
    }

    void ShouldRestoreIAPs()
    {
        // Returns early if the popup could not be pushed. Purchases are restored only when the
        // user answers yes.
        var view = Frontend.PushView<GuiViewPopupYesNo>();
        if (view.FastIsNull())
        {
            return;
        }

        view.Caption.TextID = 106;
        view.Text.TextID = 1027;
        view.HasClosed += (bool result) =>
        {
            if (result)
            {
                Shop.RestorePurchases();
            }
        };
    }
};
