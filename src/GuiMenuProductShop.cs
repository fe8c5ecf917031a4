/*
 * Shop variant of the product menu, which browses all products rather than only purchased ones. On
 * top of the base behaviour, it shows one background image per main type. It switches between the
 * product area, an offline panel with a retry button, and a connecting panel, depending on the
 * index and store state. It saves its own gallery size and uses the shop new flags for badges.
 * When the menu closes, it reports to Analytics the whole seconds spent since opening and whether
 * the active page was fully loaded at the last deactivation.
 */
using System;
using System.Collections;
using UnityEngine;

public sealed class GuiMenuProductShop : GuiMenuProductBase
{
    private const string BUNDLES_BG = "/BgBundles";
    private const string MODELS_BG = "/BgModels";
    private const string PAINTS_BG = "/BgPaints";
    private const string STICKERS_BG = "/BgStickers";
    private const string MODELS = "/Models";
    private const string OFFLINE = "/Offline";
    private const string CONNECTING = "/ConnectingStore";
    private const string RETRY = "/Offline/RetryButton";

    GuiImage m_BundlesBg;
    GuiImage m_ModelsBg;
    GuiImage m_PaintsBg;
    GuiImage m_StickersBg;

    GuiImage m_Offline;
    GuiImage m_Connecting;
    GuiGroup m_Models;
    GuiButton m_Retry;

    /// <summary>
    /// Captured on deactivation and reset on activation, so it reflects the most recent exit and is
    /// reported when the menu closes.
    /// </summary>
    bool m_OnQuitFullyLoadedFlag = false;
    float m_TimeSpentInShop;

    public GuiMenuProductShop()
        : base() { }

    protected override void OnInitialize()
    {
        m_OnlyPurchased = false;

        m_BundlesBg = this.GetChild<GuiImage>(BUNDLES_BG, false);
        m_ModelsBg = this.GetChild<GuiImage>(MODELS_BG, false);
        m_PaintsBg = this.GetChild<GuiImage>(PAINTS_BG, false);
        m_StickersBg = this.GetChild<GuiImage>(STICKERS_BG, false);
        m_Offline = this.GetChild<GuiImage>(OFFLINE, false);
        m_Models = this.GetChild<GuiGroup>(MODELS, false);
        m_Connecting = this.GetChild<GuiImage>(CONNECTING, false);
        m_Retry = this.GetChild<GuiButton>(RETRY, false);

        m_Retry.Released += RetryConnection;
        // Store setup success and failure both call the same handler, which works out again which
        // panel to show.
        Shop.ShopInitialized += OnShopInitialized;
        Shop.ShopInitFailed += OnShopInitialized;

        m_TimeSpentInShop = Time.timeSinceLevelLoad;

        m_ItemsPerPage = GameSave.ItemsPerPageShop;

        base.OnInitialize();
    }

    protected override void OnDeinitialize()
    {
        Shop.ShopInitialized -= OnShopInitialized;
        Shop.ShopInitFailed -= OnShopInitialized;
        
        base.OnDeinitialize();
    }

    protected override void OnVisible()
    {
        base.OnVisible();
        Hub.Instance.OpenShop();
        Analytics.ReportShopEntered("TelrotroStoreID", ProductIndexLoader.Instance.currentMainCategory.ToString(), "TelrotroStore");
        ShowContent();
    }

    protected override void OnDeactivated()
    {
        m_OnQuitFullyLoadedFlag = m_ProductsActive.PageFullyLoaded();
        base.OnDeactivated();
    }

    protected override void OnActivated()
    {
        base.OnActivated();
        m_OnQuitFullyLoadedFlag = false;
        UpdateCategoryBadges(true);
    }

    protected override void OnOpen()
    {
        base.OnOpen();
        // Reset on every open, so the closing report covers only the latest visit. For example,
        // opening at 10.2 s and closing at 14.5 s reports 5 seconds after rounding up.
        m_TimeSpentInShop = Time.timeSinceLevelLoad;
    }

    protected override void OnClosed()
    {
        Analytics.ReportShopClosed(Mathf.CeilToInt(Time.timeSinceLevelLoad - m_TimeSpentInShop), m_OnQuitFullyLoadedFlag);
        base.OnClosed();
    }

    protected override void OnProductChanged(E_ProductType cat, bool scrollToSTart = true)
    {   
        // Shows only the background for the chosen type. Any other type leaves the backgrounds as
        // they were before the shared refresh runs.
        if (cat == E_ProductType.Model)
        {
            m_BundlesBg.IsVisible = false;
            m_ModelsBg.IsVisible = true;
            m_PaintsBg.IsVisible = false;
            m_StickersBg.IsVisible = false;
        }
        else if (cat == E_ProductType.Bargain)
        {
            m_BundlesBg.IsVisible = true;
            m_ModelsBg.IsVisible = false;
            m_PaintsBg.IsVisible = false;
            m_StickersBg.IsVisible = false;
        }
        else if (cat == E_ProductType.Sticker)
        {
            m_BundlesBg.IsVisible = false;
            m_ModelsBg.IsVisible = false;
            m_PaintsBg.IsVisible = false;
            m_StickersBg.IsVisible = true;
        }
        else if (cat == E_ProductType.Paint)
        {
            m_BundlesBg.IsVisible = false;
            m_ModelsBg.IsVisible = false;
            m_PaintsBg.IsVisible = true;
            m_StickersBg.IsVisible = false;
        }
        else
        {
        }

        base.OnProductChanged(cat, scrollToSTart);
    }

    protected override void OnCountChanged(int count)
    {
        base.OnCountChanged(count);
        GameSave.ItemsPerPageShop = m_ItemsPerPage;
    }

    void ShowContent()
    {
        // Products count as available only when the index holds more entries than the built-in
        // names plus one. With 3 built-ins, 5 entries shows products and 4 does not. An
        // initializing store shows the connecting panel, and every other case shows the offline
        // panel.
        if (ProductIndexLoader.Instance.productInfo.Count > (1 + BuiltInProducts.Instance.productNames.Count) && !Shop.initializing)
        {
            m_Models.IsVisible = true;
            m_Offline.IsVisible = false;
            m_Connecting.IsVisible = false;
  }
        else if (Shop.initializing)
        {
            m_Models.IsVisible = false;
            m_Offline.IsVisible = false;
            m_Connecting.IsVisible = true;
        }
        else
        {
            m_Models.IsVisible = false;
            m_Offline.IsVisible = true;
            m_Connecting.IsVisible = false;
        }
    }

    void RetryConnection(GuiButton b)
    {
        // Switches to the connecting panel at once, then retries in a coroutine.
        m_Offline.IsVisible = false;
        m_Connecting.IsVisible = true;

        StartCoroutine(_RetryConnection());
    }

    IEnumerator _RetryConnection()
    {
        // Waits for the index download to finish, then picks the panel again, reapplies the
        // current main type to rebuild the lists, and redraws.
        yield return ProductIndexLoader.Instance.Download();

        ShowContent();
        SetProductCategory(ProductIndexLoader.Instance.currentMainCategory);
        InvalidateScrollers();
    }

    void OnShopInitialized()
    {
        ShowContent();
        InvalidateScrollers();
    }

    protected override void ApplicationFocus()
    {
        // On refocus, runs the same refresh as when the store becomes ready.
        OnShopInitialized();
    }

    protected override void UpdateCategoryBadges()
    {
        UpdateCategoryBadges(true);
    }
};
