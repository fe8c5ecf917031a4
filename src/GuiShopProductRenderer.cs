/*
 * Renders one scroller page of shop products in one of three layouts: a single featured box, four
 * normal boxes or nine small boxes. OnInitialize wraps each layout's boxes in GuiProductInfo
 * objects, cloning small-box templates where needed, and keeps a copy of the featured image's
 * material. The list's data provider sets AmountOfBoxes and then Data. A new Data value releases
 * the previous page's materials and, through ReleasePage, resets the old boxes and shows the
 * layout that matches AmountOfBoxes. Each GuiProductInfo handles taps on its box, looking the
 * product up in ProductIndexLoader and then opening the workbench, loading the playground scene or
 * requesting a purchase.
 */
using System;
using System.Linq;
using UnityEngine;

[Obsolete]
public class GuiShopProductRenderer : GuiListItemRenderer
{
    private const string PAGE_FEATURED = "PageFeatured";
    private const string PAGE_NORMAL = "PageNormal";
    private const string PAGE_NINE = "PageNine";
    private const string MODEL_FEATURED = "ModelFeatured";
    private const string MODEL_SMALL = "ModelSmall_";
    private const string MODEL_IMAGE = "Box/ModelImage";
    private const string MODEL_BUTTON = "Box/Button";
    private const string MODEL_PRICE = "Price/Label";
    private const string MODEL_LOADING_IMAGE = "Box/LoadingImg";
    private const string MODEL_FEATURE = "Box/Bottom/LGroup/Bottom/Feature{0}/Text";
    private GuiShopProducts.PageData m_Data;
    private GuiScroller m_Scroller;
    private GuiGroup m_PageFeatured;
    private GuiShopProductRenderer.GuiProductInfo[] m_FeaturedProducts;
    private GuiGroup m_PageNormal;
    private GuiShopProductRenderer.GuiProductInfo[] m_NormalProducts;
    private GuiGroup m_PageNine;
    private GuiShopProductRenderer.GuiProductInfo[] m_NineProducts;
    private GuiShopProductRenderer.GuiProductInfo[] m_ActualPage;
    private Material m_DefaultMaterial;

    protected override void OnClearData()
    {
        // Materials are destroyed while m_Data still points at the old page. The setter's own
        // Release then finds those slots already null and skips them.
        ReleaseMaterials();
        Data = null;
    }

    protected override void OnInitialize()
    {
        base.OnInitialize();
        // The scroller is taken from the parent and passed to every product box, so a tap that
        // ends a drag is ignored.
        this.m_Scroller = base.Parent.GetComponent<GuiScroller>();
        this.m_PageFeatured = base.GetChild<GuiGroup>("PageFeatured", false);
        // The array is sized by featuredPageItemCount (1), and only slot 0 is filled below.
        this.m_FeaturedProducts = new GuiShopProductRenderer.GuiProductInfo[GuiShopProducts.featuredPageItemCount];
        GuiGroup child = this.m_PageFeatured.GetChild<GuiGroup>("ModelFeatured", false);
        this.m_FeaturedProducts[0] = new GuiShopProductRenderer.GuiProductInfo(child, this.m_Scroller);
        // This is a separate copy of the featured image's material. OnDeinitialize destroys it.
        this.m_DefaultMaterial = new Material(this.m_FeaturedProducts[0].m_Image.Material);
        this.m_PageNormal = base.GetChild<GuiGroup>("PageNormal", false);
        this.m_NormalProducts = new GuiShopProductRenderer.GuiProductInfo[GuiShopProducts.normalPageItemCount];
        // Only the first count slots are filled, so the array length must equal the count passed
        // in.
        this.PrepareGuiProductInfo(GuiShopProducts.normalPageItemCount, this.m_PageNormal, ref this.m_NormalProducts);
        this.m_PageNine = base.GetChild<GuiGroup>("PageNine", false);
        this.m_NineProducts = new GuiShopProductRenderer.GuiProductInfo[GuiShopProducts.ninePageItemCount];
        this.PrepareGuiProductInfo(GuiShopProducts.ninePageItemCount, this.m_PageNine, ref this.m_NineProducts);
    }

    protected override void OnDeinitialize()
    {
        this.m_Scroller = null;
        this.m_PageFeatured = null;
        this.m_FeaturedProducts = null;
        this.m_PageNormal = null;
        this.m_NormalProducts = null;
        this.m_PageNine = null;
        this.m_NineProducts = null;
        this.m_ActualPage = null;
        if (m_DefaultMaterial)
        {
            UnityEngine.Object.Destroy(m_DefaultMaterial);
            m_DefaultMaterial = null;
        }
        // The default material is destroyed first, then the materials of the current page data.
        this.ReleaseMaterials();
        base.OnDeinitialize();
    }

    private void Release()
    {
        this.ReleasePage();
        this.ReleaseMaterials();
    }

    private void ReleaseMaterials()
    {
        if (this.m_Data == null)
        {
            return;
        }
        // m_Materials has one slot per box on the page, because PageData sizes it from the page
        // item count.
        for (int i = 0; i < this.m_Data.m_Materials.Length; i++)
        {
            if (this.m_Data.m_Materials[i] != null)
            {
                UnityEngine.Object.Destroy(this.m_Data.m_Materials[i]);
                // Nulling the slot lets a later release pass skip it instead of destroying it
                // twice.
                this.m_Data.m_Materials[i] = null;
            }
        }
    }

    private void ReleasePage()
    {
        if (this.m_ActualPage != null)
        {
            // The boxes of the previously shown layout are reset before switching. m_ActualPage is
            // null on the first call, so nothing is reset then.
            for (int i = 0; i < this.m_ActualPage.Length; i++)
            {
                this.m_ActualPage[i].Reset();
            }
        }
        // The layout is chosen from AmountOfBoxes. For example, 9 shows PageNine and 4 shows
        // PageNormal, and any other value, including the default 0, falls through to the featured
        // page.
        if (this.AmountOfBoxes == GuiShopProducts.ninePageItemCount)
        {
            this.m_PageFeatured.IsVisible = false;
            this.m_PageNormal.IsVisible = false;
            this.m_PageNine.IsVisible = true;
            this.m_ActualPage = this.m_NineProducts;
        }
        else if (this.AmountOfBoxes == GuiShopProducts.normalPageItemCount)
        {
            this.m_PageFeatured.IsVisible = false;
            this.m_PageNormal.IsVisible = true;
            this.m_PageNine.IsVisible = false;
            this.m_ActualPage = this.m_NormalProducts;
        }
        else
        {
            this.m_PageFeatured.IsVisible = true;
            this.m_PageNormal.IsVisible = false;
            this.m_PageNine.IsVisible = false;
            this.m_ActualPage = this.m_FeaturedProducts;
        }
    }

    private void PrepareGuiProductInfo(int count, GuiGroup page, ref GuiShopProductRenderer.GuiProductInfo[] pInfo)
    {
        // Every clone is made from ModelSmall_0, so all slots share that box's layout. The other
        // ModelSmall_i groups only supply a parent and a position.
        GuiGroup child = page.GetChild<GuiGroup>("ModelSmall_" + 0, false);
        for (int i = 0; i < count; i++)
        {
            // For i = 2 this looks for "ModelSmall_2 (Instance)". An existing clone with that name
            // is reused, so running initialization again does not duplicate boxes.
            string text = "ModelSmall_" + i + " (Instance)";
            GuiGroup guiGroup = page.GetChild<GuiGroup>(text, false);
            if (guiGroup == null)
            {
                GuiGroup child2 = page.GetChild<GuiGroup>("ModelSmall_" + i, false);
                guiGroup = child.Instantiate().GetComponent<GuiGroup>();
                guiGroup.Name = text;
                guiGroup.GuiTransform.Parent = child2.GuiTransform.Parent;
                guiGroup.GuiTransform.LocalPosition = child2.GuiTransform.LocalPosition;
                // The placeholder is hidden so that only the clone in its place is shown.
                child2.IsVisible = false;
            }
            pInfo[i] = new GuiShopProductRenderer.GuiProductInfo(guiGroup, this.m_Scroller);
        }
    }

    private int GetFirstItemIndex()
    {
        // ItemIndex is this renderer's page index in the scroller.
        return this.GetIndexBasedUponItemPerPageCount(base.ItemIndex);
    }

    /// <summary>
    /// The page index is converted to the index of the page's first product by multiplying it by
    /// the boxes per page. For example, page 3 in the nine-box layout starts at item 27, and page 3
    /// in the featured layout starts at item 3.
    /// </summary>
    private int GetIndexBasedUponItemPerPageCount(int pageIndex)
    {
        if (this.AmountOfBoxes == GuiShopProducts.ninePageItemCount)
        {
            return pageIndex * GuiShopProducts.ninePageItemCount;
        }
        if (this.AmountOfBoxes == GuiShopProducts.normalPageItemCount)
        {
            return pageIndex * GuiShopProducts.normalPageItemCount;
        }
        return pageIndex * GuiShopProducts.featuredPageItemCount;
    }

    private void OnData()
    {
        if (SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.isCategoryBargains)
        {
            ProcessData(new ProductInfo[1]);
        }
        else
        {
            ProcessData(new ProductInfo[1]);
        }
    }

    private void ProcessData(ProductInfo[] pinfo)
    {
        // Returns at once when no page is assigned, as after OnClearData.
        if (this.m_Data == null)
        {
            return;
        }
    }

    /// <summary>
    /// This must be set before Data, because Release, through ReleasePage, reads it to choose the
    /// layout.
    /// </summary>
    public int AmountOfBoxes { get; set; }

    public GuiShopProducts.PageData Data
    {
        get
        {
            return this.m_Data;
        }
        set
        {
            // Materials are released and the layout is switched only when a different page object
            // arrives. Assigning the same page again keeps both, but still runs OnData.
            if (value != this.m_Data)
            {
                this.Release();
            }
            this.m_Data = value;
            this.OnData();
        }
    }

    /// <summary>
    /// Wraps one product box. m_ItemIndex indexes the loader's model list, or its bargain list when
    /// m_Category is "Bargains". A negative index disables taps.
    /// </summary>
    public class GuiProductInfo
    {
        public GuiGroup m_Group;
        public GuiButton m_Button;
        public GuiImage m_Image;
        public GuiImage m_LoadingImage;
        public GuiText m_Price;
        public GuiText[] m_Features;
        public int m_ItemIndex;
        public string m_Category;
        private GuiScroller m_Scroller;

        public GuiProductInfo(GuiGroup group, GuiScroller scroller)
        {
            this.m_Group = group;
            // The box stays hidden until it is filled.
            this.m_Group.IsVisible = false;
            this.m_Image = this.m_Group.GetChild<GuiImage>("Box/ModelImage", false);
            this.m_Price = this.m_Group.GetChild<GuiText>("Price/Label", false);
            this.m_Button = this.m_Group.GetChild<GuiButton>("Box/Button", false);
            this.m_Category = "All";
            this.m_Scroller = scroller;
            this.m_LoadingImage = this.m_Group.GetChild<GuiImage>("Box/LoadingImg", false);
            // Reset runs before m_Features is created, so it cannot rely on the feature labels.
            this.Reset();
            this.m_Features = new GuiText[4];
            for (int i = 0; i < this.m_Features.Length; i++)
            {
                // The child paths are Feature1 through Feature4, which is why i + 1 is used.
                string child = string.Format("Box/Bottom/LGroup/Bottom/Feature{0}/Text", i + 1);
                this.m_Features[i] = this.m_Group.GetChild<GuiText>(child, false);
            }
            this.m_Button.Released += new GuiButtonHandler(this.OnButtonReleased);
            this.m_Button.InputOpacity = E_InputOpacity.Transparent;
        }

        public void Reset()
        {
        }

        public void OnButtonReleased(GuiButton button)
        {
            // Taps are ignored while the list is dragging, when no product index is set, or while
            // the loading image is visible.
            if (this.m_Scroller.IsDragging)
            {
                return;
            }
            if (this.m_ItemIndex < 0)
            {
                return;
            }
            if (this.m_LoadingImage.IsVisible)
            {
                return;
            }
            ProductInfo productInfo;
            // The category decides which loader list m_ItemIndex reads. Any category other than
            // "Bargains" uses modelInfo.
            if (string.Equals(m_Category, "Bargains"))
            {
                productInfo = SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.bargainInfo[this.m_ItemIndex];
            }
            else
            {
                productInfo = SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.modelInfo[this.m_ItemIndex];
            }
            if (productInfo != null)
            {
                // Collects every DLC record whose packageName equals the product's PackageName.
                ProductDlc[] dlcsForProductId = SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.productDlcs.Where(dlc => dlc.packageName.Equals(productInfo.PackageName)).ToArray();
                // Products that are not downloadable are handled only when they are ModelInfo
                // instances. Tutorial models and models in BuiltInProducts open the workbench by
                // item index, and any other model loads the playground scene.
                if (!productInfo.IsDownloadable)
                {
                    ModelInfo androidModelInfo = productInfo as ModelInfo;
                    if (androidModelInfo != null)
                    {
                        if (TelrotroUtils.IsTutorialModel(androidModelInfo))
                        {
                            Hub.Instance.OpenWorkbenchWithModel(this.m_ItemIndex);
                        }
                        else if (SingletonMonoBehaviourPersistent<BuiltInProducts>.Instance.ContainsModel(androidModelInfo.MainAssetName))
                        {
                            Hub.Instance.OpenWorkbenchWithModel(this.m_ItemIndex);
                        }
                        else
                        {
                            PersistentInfo.LoadScene(SceneEnum.playground, androidModelInfo, 0.5f);
                        }
                    }
                }
                else
                {
                    // All returns true for an empty array. A downloadable product with no matching
                    // DLCs therefore takes this branch, and the Length check leaves nothing to do.
                    if (dlcsForProductId.All((dlc) => true == SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.IsPurchased(dlc)))
                    {
                        // The workbench opens with the first matching DLC only once every matching
                        // DLC is purchased.
                        if (dlcsForProductId.Length > 0)
                        {
                            Hub.Instance.OpenWorkbenchWithModel(dlcsForProductId[0]);
                        }
                    }
                    else
                    {
                        // At least one matching DLC is unpurchased here. A purchase is requested
                        // unless every matching DLC already has a load in progress.
                        if(!dlcsForProductId.All((dlc) => true == dlc.dlcPackage.isLoadInProgress))
                        {
                            Shop.GetProduct(productInfo.ProductId);
                        }
                    }
                }
            }
        }
    }
}
