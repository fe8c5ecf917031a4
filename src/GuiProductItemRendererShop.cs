/// <summary>
/// Shop page renderer whose per-slot hook first updates the new badge with shop set to true, then
/// sets the status. Without box art the status is None. Otherwise the price text and value are
/// fetched once, while m_Price still holds the -1 marker from Invalidate. Purchased items show
/// Ready when cached, and otherwise Downloading during an active download or Get. Unpurchased items
/// show Buy when the price exceeds 0.001 and Free otherwise, but only after the shop is
/// initialized; before that they show None. For example, a fetched price of 0 gives Free and is not
/// fetched again.
/// </summary>
public sealed class GuiProductItemRendererShop : GuiProductItemRendererBase<GuiProductInfoShop>
{
    protected override void OnItemData(ProductInfo pinfo, int index, bool shop = true)
    {
        base.OnItemData(pinfo, index, true);
        if(pinfo.BoxArt == null)
        {
            m_ActualPage[index].SwitchGroup(GuiProductInfoBase.E_ProductStatus.None);
        }
        else
        {
            // update price
            if (m_ActualPage[index].m_Price < -0.5f)
            {
                m_ActualPage[index].m_PriceText.Text = Shop.GetFormattedPrice(pinfo);
                m_ActualPage[index].m_Price = Shop.GetPrice(pinfo);
            }

            if(ProductIndexLoader.Instance.IsPurchased(pinfo))
            {
                bool downloadActive = false;
                bool isInCache = ProductIndexLoader.Instance.IsInCache(m_ActualPage[index].m_ItemIndex, m_ActualPage[index].m_Type, out downloadActive);
                if (isInCache)
                {
                    m_ActualPage[index].SwitchGroup(GuiProductInfoBase.E_ProductStatus.Ready);
                }
                else
                {
                    if (!downloadActive)
                    {
                        m_ActualPage[index].SwitchGroup(GuiProductInfoBase.E_ProductStatus.Get);
                    }
                    else
                    {
                        m_ActualPage[index].SwitchGroup(GuiProductInfoBase.E_ProductStatus.Downloading);
                    }
                }
            }
             else if(Shop.initialized)
            {
                if (m_ActualPage[index].m_Price  > 0.001f)
                {
                    m_ActualPage[index].SwitchGroup(GuiProductInfoBase.E_ProductStatus.Buy);
                }
                else
                {
                    m_ActualPage[index].SwitchGroup(GuiProductInfoBase.E_ProductStatus.Free);
                }
            }
            else
            {
                m_ActualPage[index].SwitchGroup(GuiProductInfoBase.E_ProductStatus.None);
            }
        }
    }
}
