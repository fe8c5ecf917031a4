/*
 * Fills the product popup for a bargain bundle. AboutProduct resolves each bundle item to its raw
 * product by type and package name, creates one scroller page per item found, and sums their
 * prices. Unless the bundle, or every item in it, is already owned, it shows the total value and
 * the saving against the bundle price. OnInitialize sets m_Initialized only after its own lookups.
 */
using System.Collections.Generic;

public sealed class GuiViewPopupProductBundle : GuiViewPopupProductBase
{
    #region Static content

    #region Constants

    private const string NAME_MODELS_VALUE = "/ModelInfo/ModelsValue";
    private const string NAME_SAVE_VALUE = "/ModelInfo/SaveValue";

    #endregion

    #endregion

    #region Private fields
    #region Gui controls

    private GuiText m_ModelsValueLabel;
    private GuiText m_SaveValueLabel;

    #endregion
    #endregion

    #region Protected content

    /// <summary>
    /// Expects a BargainInfo. Items whose package name is not found among the raw items of their
    /// type are skipped, and their price is not added to the total.
    /// </summary>
    protected override void AboutProduct(ProductInfo inf)
    {
        BargainInfo packageInf = inf as BargainInfo;
        int nItems = packageInf.BargainItemInfo.Count;
        List<ProductInfo> models = new List<ProductInfo>(20);
        float modelsSumPrice = 0f;

        for (int i = 0; i < nItems; i++)
        {
            ProductInfo[] rawArr = pil.GetRawItems(packageInf.BargainItemInfo[i].ItemType);
            ProductInfo rawInf = System.Array.Find<ProductInfo>(rawArr, item => item.PackageName == packageInf.BargainItemInfo[i].PackageName);

            if (rawInf == null)
            {
                continue;
            }

            models.Add(rawInf);
            modelsSumPrice += Shop.GetPrice(rawInf);
        }

        // One m_ToLoad entry and one page for each item found; the base OnUpdate passes them to
        // the provider.
        m_ToLoad = new ProductInfo[models.Count];
        m_DataProvider.CreatePages(models.Count);

        for (int i = 0; i < models.Count; i++)
        {
            m_ToLoad[i] = models[i];
        }

        models.Clear();

        if (pil.IsPurchased(inf))
        {
            m_ModelsValueLabel.IsVisible = false;
            m_SaveValueLabel.IsVisible = false;
        }
        else
        {
            // Read by the base ProductData after this method returns, to hide the accept button.
            m_AllPurchased = pil.AllInBundlePurchased(packageInf as BargainInfo);

            if (m_AllPurchased)
            {
                m_ModelsValueLabel.IsVisible = false;
                m_SaveValueLabel.IsVisible = false;
            }
            else
            {
                m_ModelsValueLabel.IsVisible = true;
                m_SaveValueLabel.IsVisible = true;
            }

            // Because the format uses "#", 12.5 shows as "12.5" and 0 shows as an empty string.
            if (modelsSumPrice >= 0f)
            {
                m_ModelsValueLabel.Text = TextDatabase.Localize[(int)TextId.ShopContains] + " " + modelsSumPrice.ToString("#.##");
            }
            else
            {
                m_ModelsValueLabel.Text = TextDatabase.Localize[(int)TextId.ShopContains] + " " + string.Empty;
            }

            // For example, items worth 30 in a bundle priced 20 give a saving of 10; a negative
            // saving leaves the value blank.
            float save = modelsSumPrice - Shop.GetPrice(inf);

            if (save >= 0f)
            {
                m_SaveValueLabel.Text = TextDatabase.Localize[(int)TextId.ShopSave] + " " + save.ToString("#.##");
            }
            else
            {
                m_SaveValueLabel.Text = TextDatabase.Localize[(int)TextId.ShopSave] + " " + string.Empty;
            }
        }
    }

    /// <summary>
    /// The bundle popup never shows the parts labels, even though the base shows them in shop mode.
    /// </summary>
    protected override void OnVisible()
    {
        base.OnVisible();

        m_PartsLabel.IsVisible = false;
        m_PartsCount.IsVisible = false;
    }
    #endregion
    #region Private content

    /// <summary>
    /// m_Initialized is set last so that ProductData is accepted only once both value labels are
    /// resolved.
    /// </summary>
    protected override void OnInitialize()
    {

        base.OnInitialize();

        m_ModelsValueLabel = GetChild<GuiText>(NAME_MODELS_VALUE);
        m_SaveValueLabel = GetChild<GuiText>(NAME_SAVE_VALUE);

        m_Initialized = true;
    }

    #endregion
}
