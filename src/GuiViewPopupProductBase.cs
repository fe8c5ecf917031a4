/*
 * Shows a product detail popup and, for shop products, up to three similar products to browse.
 * ProductData reads a ProductInfo, fills the caption, description, type header, price and accept
 * button, and calls the subclass's AboutProduct to fill m_ToLoad and create the scroller pages.
 * OnUpdate passes m_ToLoad to the list provider every frame and keeps requesting box art for
 * similar slots that still have the default material. OnBoxArtLoaded swaps a slot's loading image
 * for a textured material. OnInitialize must run before ProductData, and ProductData before
 * OnVisible, which reads the stored main product. Hiding or closing destroys the pages and slot
 * materials and releases the similars' box art.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class GuiViewPopupProductBase : GuiView, IGuiListDataProvider
{
    //-- Static
    #region Static content

    #region Constants

    private const int NUMBER_OF_SIMILARS = 3;
    /// <summary>
    /// Passed to the list provider; each scroller page holds one product.
    /// </summary>
    private const int NUMBER_OF_ITEMS_PER_PAGE = 1;

    /// <summary>
    /// Child paths resolved with GetChild in OnInitialize, relative to this view.
    /// </summary>
    private const string NAME_CAPTION_LABEL = "/CaptionLabel";
    private const string NAME_AMAZON_BT_LABEL = "/AmazonButton/Label";
    private const string NAME_SCROLLER = "/GroupBox";
    private const string NAME_ITEM_RENDERER = "/GroupBox/ItemRenderer";

    /// <summary>
    /// Protected so subclasses can resolve controls under the same model info group.
    /// </summary>
    protected const string NAME_MODEL_INF = "/ModelInfo";
    protected const string NAME_ACCEPT_BT = "/ModelInfo/AcceptButton";

    private const string NAME_OWNED_LABEL = "/ModelInfo/Owned";
    private const string NAME_PRICE = "/ModelInfo/AcceptButton/Price";
    private const string NAME_AMAZON_BT = "/AmazonButton";
    private const string NAME_MAIN_LABEL = "/ModelInfo/Label";
    private const string NAME_MAIN_TEXT = "/ModelInfo/TextLabel";
    private const string NAME_PARTS_LABEL = "/ModelInfo/PartsLabel";
    private const string NAME_PARTS_COUNT = "/ModelInfo/PartsCount";

    private const string NAME_SIMILAR_GROUP = "/GroupSimilarProducts";
    private const string NAME_SIMILAR_LABEL = "/GroupSimilarProducts/Label";
    private const string NAME_SIMILAR_FIRST_PRODUCT = "/GroupSimilarProducts/Product_0";
    private const string NAME_SIMILAR_SECOND_PRODUCT = "/GroupSimilarProducts/Product_1";
    private const string NAME_SIMILAR_THIRD_PRODUCT = "/GroupSimilarProducts/Product_2";
    private const string NAME_SIMILAR_BOX_BT = "/Box/Button";
    private const string NAME_SIMILAR_FIRST_BT = "/GroupSimilarProducts/Product_0/Box/Button";
    private const string NAME_SIMILAR_SECOND_BT = "/GroupSimilarProducts/Product_1/Box/Button";
    private const string NAME_SIMILAR_THIRD_BT = "/GroupSimilarProducts/Product_2/Box/Button";
    private const string NAME_SIMILAR_BOX_IMG = "/Box/ModelImage";
    private const string NAME_SIMILAR_FIRST_IMG = "/GroupSimilarProducts/Product_0/Box/ModelImage";
    private const string NAME_SIMILAR_SECOND_IMG = "/GroupSimilarProducts/Product_1/Box/ModelImage";
    private const string NAME_SIMILAR_THIRD_IMG = "/GroupSimilarProducts/Product_2/Box/ModelImage";

    private const string NAME_SIMILAR_BOX_IMG_NON_MODEL = "/Box/StickersImage";
    private const string NAME_SIMILAR_FIRST_IMG_NON_MODEL = "/GroupSimilarProducts/Product_0/Box/StickersImage";
    private const string NAME_SIMILAR_SECOND_IMG_NON_MODEL = "/GroupSimilarProducts/Product_1/Box/StickersImage";
    private const string NAME_SIMILAR_THIRD_IMG_NON_MODEL = "/GroupSimilarProducts/Product_2/Box/StickersImage";

    private const string NAME_SIMILAR_BOX_IMG_LOAD = "/Box/LoadingImg";
    private const string NAME_SIMILAR_FIRST_IMG_LOAD = "/GroupSimilarProducts/Product_0/Box/LoadingImg";
    private const string NAME_SIMILAR_SECOND_IMG_LOAD = "/GroupSimilarProducts/Product_1/Box/LoadingImg";
    private const string NAME_SIMILAR_THIRD_IMG_LOAD = "/GroupSimilarProducts/Product_2/Box/LoadingImg";

    #endregion

    #endregion

    /// <summary>
    /// Called when the accept button is released; returning true closes the popup. It is cleared
    /// after every press and on close, so it must be set again for each use.
    /// </summary>
    public Func<bool> AcceptHit;

    #region Private fields
    #region Gui controls

    /// <summary>
    /// Shared material read from the third model slot image. It also marks an image as "no art
    /// loaded": OnUpdate re-requests art while an image still holds it, and DestroyMaterial
    /// destroys only materials that differ from it.
    /// </summary>
    private Material m_BoxArtDefaultMaterial;
    private GuiText m_CaptionLabel;
    private GuiText m_Price;
    protected GuiText m_MainLabel;
    protected GuiText m_MainText;
    protected GuiText m_PartsLabel;
    protected GuiText m_PartsCount;
    private GuiText m_SimilarMainLabel;
    private GuiText m_AmazonLabel;
    private GuiButton m_AmazonButton;
    private GuiButton[] m_SimilarSubButtons;
    private GuiButton m_AcceptButtonBase;
    private GuiGroup m_SimilarMainGroup;
    private GuiGroup[] m_SimilarSubGroups;
    private GuiImage[] m_SimilarSubImagesModel;
    private GuiImage[] m_SimilarSubImagesNonModel;
    /// <summary>
    /// Visible while a slot's art is pending; OnSimilarButton ignores presses on a slot whose
    /// loading image is still showing.
    /// </summary>
    private GuiImage[] m_SimilarSubLoadImages;
    private GuiGroup m_OwnedLabel;

    #endregion

    private ShopButtonAction m_AmazonButtonAction;

    /// <summary>
    /// Raw index of the shown product from pil.GetRawIndex, -1 until ProductData runs; together
    /// with m_mainBundleType it lets OnVisible fetch the reference product again.
    /// </summary>
    private int m_mainBundleIndex = -1;
    private E_ProductType m_mainBundleType;
    /// <summary>
    /// Copied from ProductData's shopStuff; gates the similar products section, the parts labels
    /// and the box art requests in OnUpdate.
    /// </summary>
    private bool m_ShopStuffInUse = false;

    #region Similar objects support

    /// <summary>
    /// Holds at most three entries, and an entry's position in the list equals its slot index
    /// (mainIdx).
    /// </summary>
    private List<Similars> m_Similars;

    /// <summary>
    /// Pairs the BoxArt key (raw index and product type) used with the box art loader with the slot
    /// the product occupies.
    /// </summary>
    private sealed class Similars
    {
        public Similars(int idx, E_ProductType tp, int mindex)
        {
            artData = new BoxArt(idx, tp);
            // FillInSimilars passes the list count at insertion, so for the first entry mainIdx is
            // 0, for the second 1, and so on.
            mainIdx = mindex;
        }

        #region Main

        public BoxArt artData
        {
            get;
            private set;
        }

        public int mainIdx
        {
            get;
            private set;
        }

        #endregion
    }

    #endregion

    #endregion

    #region Protected fields

    protected GuiScroller m_Scroller;
    /// <summary>
    /// Products shown in the scroller pages; set by AboutProduct, passed to the provider each
    /// frame, and set to null on a new ProductData and on release.
    /// </summary>
    protected ProductInfo[] m_ToLoad;
    protected GuiListProductProvider<GuiProductBundleRenderer> m_DataProvider;
    /// <summary>
    /// Set to true only by the subclasses at the end of their OnInitialize; ProductData closes the
    /// popup while it is false.
    /// </summary>
    protected bool m_Initialized = false;
    /// <summary>
    /// Reset by ProductData before AboutProduct; the bundle subclass sets it when every item is
    /// already owned, which hides the accept button for an unpurchased bargain.
    /// </summary>
    protected bool m_AllPurchased = false;

    #endregion

    #region Protected properties

    /// <summary>
    /// Shortcut to the persistent ProductIndexLoader singleton used for raw indices, purchase and
    /// cache state.
    /// </summary>
    protected ProductIndexLoader pil
    {
        get { return SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance; }
    }

    #endregion

    #region Interface realization

    /// <summary>
    /// Called by the scroller for each item it renders; renderers of any other type are ignored,
    /// and the provider fills the renderer and returns the data stored on it.
    /// </summary>
    void IGuiListDataProvider.UpdateRenderer(int index, GuiBehaviour renderer)
    {
        GuiProductBundleRenderer gpbRenderer = renderer as GuiProductBundleRenderer;

        if (gpbRenderer == null)
        {
            return;
        }

        gpbRenderer.data = m_DataProvider.UpdateRenderer(index, gpbRenderer);
    }

    /// <summary>
    /// Reports 0 before OnInitialize has created the provider.
    /// </summary>
    int IGuiListDataProvider.ItemsCount
    {
        get { return (m_DataProvider != null) ? m_DataProvider.ItemsCount : 0; }
    }

    #endregion

    #region Public content

    /// <summary>
    /// Entry point that fills the popup for one product. A null product, or a view that is not yet
    /// initialized, closes it at once. AboutProduct runs before the accept button logic, so that
    /// logic sees the m_AllPurchased value the subclass sets.
    /// </summary>
    public void ProductData(ProductInfo inf, bool shopStuff)
    {
        if (inf == null || m_DataProvider == null || m_Scroller == null || !m_Initialized)
        {
            Close(true);
            return;
        }

        m_AllPurchased = false;
        m_ShopStuffInUse = shopStuff;

        // Stored so OnVisible can look up the reference product for the similar searches.
        m_mainBundleIndex = pil.GetRawIndex(inf);
        m_mainBundleType = inf.ProductType;

        m_ToLoad = null;
        // Drops the previous product's pages before AboutProduct creates new ones.
        m_DataProvider.DestroyPages();

        AboutProduct(inf);

        m_CaptionLabel.TextID = inf.DisplayNameId;
        m_MainText.TextID = inf.DescriptionId;
        // Only ModelInfo products carry an Amazon ID; the empty string makes OnVisible hide the
        // Amazon button.
        m_AmazonButtonAction.AmazonProductID = ((inf as ModelInfo) != null) ? (inf as ModelInfo).AmazonASIN : string.Empty;

        // Maps the product type to the header text; any other type gets NoTranslation.
        m_MainLabel.TextID =
        (inf.ProductType == E_ProductType.Model) ? (int)TextId.ShopPopupModel :
        (inf.ProductType == E_ProductType.Bargain) ? (int)TextId.ShopPopupBargain :
        (inf.ProductType == E_ProductType.Paint) ? (int)TextId.ShopPopupPaint :
        (inf.ProductType == E_ProductType.Sticker) ? (int)TextId.ShopPopupSticker :
        (int)TextId.NoTranslation;

        // For an owned product, a bargain always shows the owned label; other types decide from
        // the cache state computed below.
        if (pil.IsPurchased(inf))
        {
            if (inf.ProductType == E_ProductType.Bargain)
            {
                m_AcceptButtonBase.IsVisible = false;
                m_OwnedLabel.IsVisible = true;
            }
            else
            {
                // An owned product in the cache shows ShopUnpublish if it is a Model, or
                // NoTranslation otherwise; an owned product not in the cache shows ShopModel. For
                // example, an owned paint in the cache yields NoTranslation.
                m_Price.TextID = (pil.IsInCache(inf)) ? ((inf.ProductType == E_ProductType.Model) ? (int)TextId.ShopUnpublish : (int)TextId.NoTranslation) : (int)TextId.ShopModel;

                // NoTranslation here means there is no action to offer, so the owned label
                // replaces the button.
                if (m_Price.TextID == (int)TextId.NoTranslation)
                {
                    m_AcceptButtonBase.IsVisible = false;
                    m_OwnedLabel.IsVisible = true;
                }
                else
                {
                    m_AcceptButtonBase.IsVisible = true;
                    m_OwnedLabel.IsVisible = false;
                }
            }
        }
        else
        {
            // An unpurchased bargain whose items are all owned has no accept button;
            // m_AllPurchased was just set by AboutProduct.
            if (inf.ProductType == E_ProductType.Bargain && m_AllPurchased)
            {
                m_AcceptButtonBase.IsVisible = false;
            }
            else
            {
                m_AcceptButtonBase.IsVisible = true;
            }

            m_OwnedLabel.IsVisible = false;
            // For example, the text is the localized ShopPrice prefix, a space, and Shop's
            // formatted price.
            m_Price.Text = TextDatabase.Localize[(int)TextId.ShopPrice] + " " + Shop.GetFormattedPrice(inf);
        }
    }

    #endregion

    #region Protected content

    /// <summary>
    /// Subclasses fill their product-specific labels here and must set m_ToLoad and create the
    /// provider pages; it is called from ProductData before the accept state is computed.
    /// </summary>
    protected abstract void AboutProduct(ProductInfo inf);

    /// <summary>
    /// Resolves every child control, wires the scroller and buttons, builds the list provider and
    /// subscribes to the box art loader. It does not set m_Initialized; subclasses do that after
    /// their own lookups.
    /// </summary>
    protected override void OnInitialize()
    {
        base.OnInitialize();

        m_Scroller = GetChild<GuiScroller>(NAME_SCROLLER);
        m_Scroller.DataProvider = this;
        m_Scroller.ItemChanged += OnItemChanged;
        // -1 means that no item is selected.
        m_Scroller.Selection = -1;

        m_CaptionLabel = GetChild<GuiText>(NAME_CAPTION_LABEL);
        m_Price = GetChild<GuiText>(NAME_PRICE);
        m_SimilarMainLabel = GetChild<GuiText>(NAME_SIMILAR_LABEL);
        m_AmazonLabel = GetChild<GuiText>(NAME_AMAZON_BT_LABEL);
        m_MainLabel = GetChild<GuiText>(NAME_MAIN_LABEL);
        m_MainText = GetChild<GuiText>(NAME_MAIN_TEXT);
        m_PartsLabel = GetChild<GuiText>(NAME_PARTS_LABEL);
        m_PartsCount = GetChild<GuiText>(NAME_PARTS_COUNT);
        m_AmazonButton = GetChild<GuiButton>(NAME_AMAZON_BT);
        m_AcceptButtonBase = GetChild<GuiButton>(NAME_ACCEPT_BT);
        m_AcceptButtonBase.Released += OnAcceptReleased;
        m_SimilarSubButtons = new GuiButton[NUMBER_OF_SIMILARS]
        {
            GetChild<GuiButton>(NAME_SIMILAR_FIRST_BT),
            GetChild<GuiButton>(NAME_SIMILAR_SECOND_BT),
            GetChild<GuiButton>(NAME_SIMILAR_THIRD_BT)
        };
        // Each handler passes its own slot number, so OnSimilarButton knows which Similars entry
        // was pressed.
        m_SimilarSubButtons[2].Released = (GuiButton button) =>
        {
            OnSimilarButton(button, 2);
        };
        m_SimilarSubButtons[1].Released = (GuiButton button) =>
        {
            OnSimilarButton(button, 1);
        };
        m_SimilarSubButtons[0].Released = (GuiButton button) =>
        {
            OnSimilarButton(button, 0);
        };

        m_SimilarMainGroup = GetChild<GuiGroup>(NAME_SIMILAR_GROUP);
        m_SimilarSubGroups = new GuiGroup[NUMBER_OF_SIMILARS]
        {
            GetChild<GuiGroup>(NAME_SIMILAR_FIRST_PRODUCT),
            GetChild<GuiGroup>(NAME_SIMILAR_SECOND_PRODUCT),
            GetChild<GuiGroup>(NAME_SIMILAR_THIRD_PRODUCT)
        };
        m_SimilarSubImagesModel = new GuiImage[NUMBER_OF_SIMILARS]
        {
            GetChild<GuiImage>(NAME_SIMILAR_FIRST_IMG),
            GetChild<GuiImage>(NAME_SIMILAR_SECOND_IMG),
            GetChild<GuiImage>(NAME_SIMILAR_THIRD_IMG)
        };
        // All six slot images get the same material instance, so that comparing references against
        // m_BoxArtDefaultMaterial works as the "no art" test.
        m_BoxArtDefaultMaterial = m_SimilarSubImagesModel[2].Material;
        m_SimilarSubImagesModel[0].Material = m_BoxArtDefaultMaterial;
        m_SimilarSubImagesModel[1].Material = m_BoxArtDefaultMaterial;
        m_SimilarSubImagesModel[2].Material = m_BoxArtDefaultMaterial;

        m_SimilarSubImagesNonModel = new GuiImage[NUMBER_OF_SIMILARS]
        {
            GetChild<GuiImage>(NAME_SIMILAR_FIRST_IMG_NON_MODEL),
            GetChild<GuiImage>(NAME_SIMILAR_SECOND_IMG_NON_MODEL),
            GetChild<GuiImage>(NAME_SIMILAR_THIRD_IMG_NON_MODEL)
        };
        m_SimilarSubImagesNonModel[0].Material = m_BoxArtDefaultMaterial;
        m_SimilarSubImagesNonModel[1].Material = m_BoxArtDefaultMaterial;
        m_SimilarSubImagesNonModel[2].Material = m_BoxArtDefaultMaterial;

        m_SimilarSubLoadImages = new GuiImage[NUMBER_OF_SIMILARS]
        {
            GetChild<GuiImage>(NAME_SIMILAR_FIRST_IMG_LOAD),
            GetChild<GuiImage>(NAME_SIMILAR_SECOND_IMG_LOAD),
            GetChild<GuiImage>(NAME_SIMILAR_THIRD_IMG_LOAD)
        };

        m_OwnedLabel = GetChild<GuiGroup>(NAME_OWNED_LABEL);

        // The provider shares the scroller and the default material and shows one product per
        // page.
        m_DataProvider = new GuiListProductProvider<GuiProductBundleRenderer>();
        m_DataProvider.scroller = m_Scroller;
        m_DataProvider.defaultMaterial = m_BoxArtDefaultMaterial;
        m_DataProvider.itemsPerPage = NUMBER_OF_ITEMS_PER_PAGE;
        m_AmazonButtonAction = m_AmazonButton.GetComponent<ShopButtonAction>();

        m_Similars = new List<Similars>(NUMBER_OF_SIMILARS);

        // Subscribes to events of the persistent singleton; OnDeinitialize removes both handlers.
        SingletonMonoBehaviourPersistent<BoxArtLoader>.Instance.BoxArtLoaded += OnBoxArtLoaded;
        SingletonMonoBehaviourPersistent<BoxArtLoader>.Instance.CacheWillBeReleased += OnArtsCacheWillBeReleased;
    }

    /// <summary>
    /// Clears m_Initialized first so that ProductData rejects calls made during teardown; the null
    /// checks cover a loader singleton that no longer exists.
    /// </summary>
    protected override void OnDeinitialize()
    {
        m_Initialized = false;

        if (SingletonMonoBehaviourPersistent<BoxArtLoader>.Instance != null)
        {
            SingletonMonoBehaviourPersistent<BoxArtLoader>.Instance.BoxArtLoaded -= OnBoxArtLoaded;
            SingletonMonoBehaviourPersistent<BoxArtLoader>.Instance.CacheWillBeReleased -= OnArtsCacheWillBeReleased;
        }

        if (m_DataProvider != null)
        {
            m_DataProvider.Dispose();
        }

        ReleaseMaterials();

        if (m_Scroller != null)
        {
            m_Scroller.DataProvider = null;
            m_Scroller.ItemChanged -= OnItemChanged;
        }

        if (m_AcceptButtonBase != null)
        {
            m_AcceptButtonBase.Released -= OnAcceptReleased;
        }

        base.OnDeinitialize();
    }

    /// <summary>
    /// Passes m_ToLoad to the provider every frame. In shop mode it then calls DownloadBoxArt,
    /// every frame, for each similar whose image still holds the default material, until
    /// OnBoxArtLoaded assigns a new one.
    /// </summary>
    protected override void OnUpdate()
    {
        base.OnUpdate();

        if (m_DataProvider == null)
        {
            return;
        }

        m_DataProvider.Update(m_ToLoad);

        if (m_ShopStuffInUse)
        {
            for (int i = 0; i < m_Similars.Count; i++)
            {
                // Model products use the model image array and all other types the non-model
                // array, matching the choice in OnBoxArtLoaded.
                if (m_Similars[i].artData.type == E_ProductType.Model)
                {
                    if (m_SimilarSubImagesModel[i].Material == m_BoxArtDefaultMaterial)
                    {
                        SingletonMonoBehaviourPersistent<BoxArtLoader>.Instance.DownloadBoxArt(m_Similars[i].artData);
                    }
                }
                else
                {
                    if (m_SimilarSubImagesNonModel[i].Material == m_BoxArtDefaultMaterial)
                    {
                        SingletonMonoBehaviourPersistent<BoxArtLoader>.Instance.DownloadBoxArt(m_Similars[i].artData);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Resets the scroller to the top with no selection. Outside shop mode it hides the similar
    /// section and the parts labels; in shop mode it fills the similar slots in three priority
    /// passes and shows loading images.
    /// </summary>
    protected override void OnVisible()
    {
        base.OnVisible();

        m_Scroller.StopScrolling();
        m_Scroller.ScrollPosition = 0f;
        m_Scroller.Selection = -1;

        // Relies on the Amazon ID set by ProductData.
        m_AmazonButton.IsVisible = !(string.IsNullOrEmpty(m_AmazonButtonAction.AmazonProductID));

        if (!m_ShopStuffInUse)
        {
            m_SimilarMainGroup.IsVisible = m_ShopStuffInUse;
            m_SimilarMainLabel.IsVisible = m_ShopStuffInUse;
            m_PartsLabel.IsVisible = false;
            m_PartsCount.IsVisible = false;

            return;
        }

        m_PartsLabel.IsVisible = true;
        m_PartsCount.IsVisible = true;

        var sourceList = pil.productInfo;
        // Reference product that the three searches compare against.
        var ethalon = pil.GetRawItem(m_mainBundleIndex, m_mainBundleType);

        // Pass 1 finds items of the same category and type. Every pass also excludes invisible
        // items, the product itself, tutorial models, built-in products and owned products.
        List<ProductInfo> matchesPrio1 = sourceList.FindAll(item =>
            item.Visible &&
            item.Category == ethalon.Category &&
            item.ProductType == ethalon.ProductType &&
            item.ProductId != ethalon.ProductId &&
            !TelrotroUtils.IsTutorialModel(item) &&
            !TelrotroUtils.IsBuiltInProduct(item) &&
            !SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.IsPurchased(item));

        // Takes random picks until three slots are filled; later passes only add to whatever is
        // still free.
        FillInSimilars(ref matchesPrio1);

        // Pass 2 finds items of the same type in another category. For example, if pass 1 found
        // two items, one of these fills the third slot.
        List<ProductInfo> matchesPrio2 = sourceList.FindAll(item =>
            item.Visible &&
            item.Category != ethalon.Category &&
            item.ProductType == ethalon.ProductType &&
            item.ProductId != ethalon.ProductId &&
            !TelrotroUtils.IsTutorialModel(item) &&
            !TelrotroUtils.IsBuiltInProduct(item) &&
            !SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.IsPurchased(item));

        FillInSimilars(ref matchesPrio2);

        // Pass 3 finds items of another type in another category; items of the same category but
        // another type match no pass.
        List<ProductInfo> matchesPrio3 = sourceList.FindAll(item =>
            item.Visible &&
            item.Category != ethalon.Category &&
            item.ProductType != ethalon.ProductType &&
            item.ProductId != ethalon.ProductId &&
            !TelrotroUtils.IsTutorialModel(item) &&
            !TelrotroUtils.IsBuiltInProduct(item) &&
            !SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.IsPurchased(item));

        FillInSimilars(ref matchesPrio3);

        // If no similar product is found, the whole section and its label are hidden.
        if (m_Similars.Count <= 0)
        {
            m_SimilarMainGroup.IsVisible = false;
            m_SimilarMainLabel.IsVisible = false;

            return;
        }

        m_SimilarMainGroup.IsVisible = true;
        m_SimilarMainLabel.IsVisible = true;

        // Slots with a similar product show only the loading image until the art arrives; the
        // remaining slots are hidden. For example, with two similars, slots 0 and 1 show loading
        // images and slot 2 is hidden.
        for (int i = 0; i < NUMBER_OF_SIMILARS; i++)
        {
            if (i < m_Similars.Count)
            {
                m_SimilarSubGroups[i].IsVisible = true;
                m_SimilarSubImagesModel[i].IsVisible = false;
                m_SimilarSubImagesNonModel[i].IsVisible = false;
                m_SimilarSubLoadImages[i].IsVisible = true;
            }
            else
            {
                m_SimilarSubGroups[i].IsVisible = false;
            }
        }
    }

    /// <summary>
    /// Releases pages, slot materials and similar box art whenever the popup is hidden, and hides
    /// the owned label for the next product.
    /// </summary>
    protected override void OnHidden()
    {
        DestroyAndRelease();
        m_OwnedLabel.IsVisible = false;

        base.OnHidden();
    }

    /// <summary>
    /// Also drops the accept callback, so a later open cannot call a stale one.
    /// </summary>
    protected override void OnClosed()
    {
        AcceptHit = null;
        DestroyAndRelease();

        base.OnClosed();
    }

    #endregion

    #region Private content

    #region Functional

    /// <summary>
    /// Replaces any open product popup with the detail popup for a similar product. Its accept
    /// callback returns false to keep the popup open and true to close it. For a cached Model it
    /// opens the workbench with the DLC found by package name. For a product not in the cache it
    /// requests it from the shop when the shop is ready, or otherwise shows an error.
    /// </summary>
    private void OpenPopupProduct(ProductInfo inf)
    {
        GuiFrontendTelrotro.HideScreen<GuiViewPopupProductBundle>();
        GuiFrontendTelrotro.HideScreen<GuiViewPopupProductStandard>();

        Func<bool> accept = () =>
        {
            if (SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.IsInCache(inf))
            {
                if (inf.ProductType == E_ProductType.Model)
                {
                    ProductDlc dlc = SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.productDlcs.Find(x => { return x.packageName.Equals(inf.PackageName); });
                    Hub.Instance.OpenWorkbenchWithModel(dlc);
                }

                return false;
            }
            else
            {
                if (Shop.initialized)
                {
                    ProductDlc dlc = SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.productDlcs.Find(x => { return x.packageName.Equals(inf.PackageName); });

                    // The shop request is made only when a matching DLC package exists and is not
                    // loading, but the callback returns true either way.
                    if (dlc != null && dlc.dlcPackage != null && !dlc.dlcPackage.isLoadInProgress)
                    {
                        Shop.GetProduct(inf.ProductId);
                    }

                    return true;
                }
                else
                {
                    GuiFrontendTelrotro.ShowError(E_Error.ShopNotInitializedYet);
                    return false;
                }
            }
        };

        GuiFrontendTelrotro.DisplayProductDetailPopup(inf, accept, true);
    }

    /// <summary>
    /// The loader raises this event for art it has loaded; a notification that matches no similar
    /// entry by index and type is ignored.
    /// </summary>
    private void OnBoxArtLoaded(int index, E_ProductType type)
    {
        Similars rightOne = m_Similars.Find(item => { return item.artData.index == index && item.artData.type == type; });

        if (rightOne != null)
        {
            if (type == E_ProductType.Model)
            {
                AssignSubMaterial(m_SimilarSubImagesModel, rightOne);
            }
            else
            {
                AssignSubMaterial(m_SimilarSubImagesNonModel, rightOne);
            }
        }
    }

    /// <summary>
    /// Destroys each slot's created material and restores the default material on every model and
    /// non-model image.
    /// </summary>
    private void ReleaseMaterials()
    {
        for (int i = 0; i < m_SimilarSubImagesModel.Length; i++)
        {
            DestroyMaterial(m_SimilarSubImagesModel[i]);
        }
        for (int i = 0; i < m_SimilarSubImagesNonModel.Length; i++)
        {
            DestroyMaterial(m_SimilarSubImagesNonModel[i]);
        }
    }

    /// <summary>
    /// Ignores presses while there are no similars or while the slot is still loading. Otherwise it
    /// opens the small similar product popup at the slot, and when that popup closes with true it
    /// opens the full detail popup for that product.
    /// </summary>
    private void OnSimilarButton(GuiButton btn, int index)
    {
        if (m_Similars.Count <= 0)
        {
            return;
        }

        if (m_SimilarSubLoadImages[index].IsVisible)
        {
            return;
        }

        ProductInfo simProduct = SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.GetRawItem
        (
            m_Similars[index].artData.index,
            m_Similars[index].artData.type
        );

        GuiViewPopupSimilarProduct gvPopup = GuiFrontendTelrotro.ShowScreen<GuiViewPopupSimilarProduct>();
        // The button sits under Product_N/Box, so two parents up is the Product_N slot group.
        gvPopup.MoveTo(btn.Parent.Parent.GuiTransform);
        gvPopup.ProductData(simProduct);

        gvPopup.HasClosed += (bool result) =>
        {
            if (result)
            {
                OpenPopupProduct(simProduct);
            }
        };
    }

    /// <summary>
    /// Only materials created by AssignSubMaterial are destroyed; the shared default is kept and
    /// put back, so the slot again reads as "no art loaded".
    /// </summary>
    private void DestroyMaterial(GuiImage img)
    {
        if (img == null)
        {
            return;
        }

        if (img.Material != m_BoxArtDefaultMaterial)
        {
            UnityEngine.Object.Destroy(img.Material);
            img.Material = m_BoxArtDefaultMaterial;
        }
    }

    /// <summary>
    /// Gives the slot its own copy of the default material so that each slot can hold a different
    /// texture. Hiding the loading image also makes the slot respond to presses in OnSimilarButton.
    /// </summary>
    private void AssignSubMaterial(GuiImage[] imgs, Similars sim)
    {
        imgs[sim.mainIdx].Material = new Material(m_BoxArtDefaultMaterial);
        imgs[sim.mainIdx].Material.mainTexture = SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.GetRawItem(sim.artData.index, sim.artData.type).BoxArt;

        m_SimilarSubLoadImages[sim.mainIdx].IsVisible = false;
        imgs[sim.mainIdx].IsVisible = true;
    }

    #endregion

    #region Events-Messages

    private void OnItemChanged(GuiWidget widget, int prevValue, int currValue) { }

    /// <summary>
    /// Without a callback the result is false and the popup stays open; the callback is cleared so
    /// a second press does nothing until it is set again.
    /// </summary>
    private void OnAcceptReleased(GuiButton button)
    {
        bool result = false;

        if (AcceptHit != null)
        {
            result = AcceptHit();
        }

        AcceptHit = null;

        if (result)
        {
            Close();
        }
    }

    #endregion

    /// <summary>
    /// Used by hide, close and the loader's cache release. Box art is deleted per similar entry
    /// before m_Similars is cleared, because the entries hold the keys the loader needs.
    /// </summary>
    private void DestroyAndRelease()
    {
        if (m_DataProvider != null)
        {
            m_DataProvider.DestroyPages();
        }

        ReleaseMaterials();

        if (SingletonMonoBehaviourPersistent<BoxArtLoader>.Instance != null)
        {
            for (int i = 0; i < m_Similars.Count; i++)
            {
                SingletonMonoBehaviourPersistent<BoxArtLoader>.Instance.DeleteBoxArt(m_Similars[i].artData);
            }
        }

        m_Similars.Clear();
        m_ToLoad = null;
    }

    /// <summary>
    /// The loader is about to release its art cache, so pages, slot materials and similar entries
    /// are dropped first.
    /// </summary>
    private void OnArtsCacheWillBeReleased()
    {
        DestroyAndRelease();
    }

    /// <summary>
    /// Shuffles the candidates and pops from the end until three slots are filled or the list is
    /// empty, so the picks are random. Each entry's slot index is the current count, and the
    /// candidate list is cleared afterwards.
    /// </summary>
    private void FillInSimilars(ref List<ProductInfo> products)
    {
        ContainersUtils.Shuffle(products);
        while (m_Similars.Count < NUMBER_OF_SIMILARS && products.Count > 0)
        {
            ProductInfo similar = ContainersUtils.PopLast(products);
            m_Similars.Add(new Similars(pil.GetRawIndex(similar), similar.ProductType, m_Similars.Count));
        }

        products.Clear();
    }

    #endregion
}
