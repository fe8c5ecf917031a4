/// <summary>
/// Fills the product popup for a single product: a parts label chosen by type, the item count, and
/// one scroller page holding the product itself. The scroller is suspended and disabled, and an
/// Update button appears only for an owned product that has an update available; pressing it
/// requests the product from the shop and closes the popup.
/// </summary>
public sealed class GuiViewPopupProductStandard : GuiViewPopupProductBase
{
    private const string NAME_UPDATE_BT = "/ModelInfo/UpdateButton";

    private GuiButton m_UpdateButton;

    protected override void AboutProduct(ProductInfo inf)
    {
        // Model gives TrainsModels, Bargain gives TrainsLocomotives, and every other type gives
        // TrainsItems.
        m_PartsLabel.Text = TextDatabase.Localize[(int)(inf.ProductType == E_ProductType.Model ? TextId.TrainsModels : inf.ProductType == E_ProductType.Bargain ? TextId.TrainsLocomotives : TextId.TrainsItems)];
        m_PartsCount.Text = inf.NumberOfItems.ToString();
        int toLoadCount = 1;
        m_ToLoad = new ProductInfo[toLoadCount];
        // The single page shows the product itself at index 0, which OnUpdateReleased reads later.
        m_ToLoad[toLoadCount - 1] = inf;
        m_DataProvider.CreatePages(toLoadCount);

        // Hidden by default and shown only when an owned product has an update available.
        m_UpdateButton.IsVisible = false;

        if (pil.IsPurchased(inf))
        {
            m_UpdateButton.IsVisible = pil.IsUpdateAvailable(inf);
        }
    }

    protected override void OnInitialize()
    {
        base.OnInitialize();

        m_UpdateButton = GetChild<GuiButton>(NAME_UPDATE_BT);
        m_UpdateButton.Released += OnUpdateReleased;

        // Only one item is ever shown, so the scroller is kept from moving or taking input.
        m_Scroller.IsSuspended = true;
        m_Scroller.IsEnabled = false;

        m_Initialized = true;
    }

    protected override void OnDeinitialize()
    {
        if (m_UpdateButton != null)
        {
            m_UpdateButton.Released -= OnUpdateReleased;
        }

        base.OnDeinitialize();
    }

    /// <summary>
    /// Uses the product that AboutProduct stored in m_ToLoad[0]; the button is visible only after
    /// that has run.
    /// </summary>
    private void OnUpdateReleased(GuiButton button)
    {
        Shop.GetProduct(m_ToLoad[0].ProductId);
        Close();
    }
}
