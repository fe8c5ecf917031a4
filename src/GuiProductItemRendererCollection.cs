/*
 * Collection page renderer. After the base badge update with shop set to false, it sets the slot
 * status: None without box art. For a cached item it shows Update when an update is available and
 * None otherwise; for an uncached item it shows Downloading during an active download and Get
 * otherwise. It queries the cache using the index and type that OnData stored on the slot just
 * before this call.
 */
using UnityEngine;

public sealed class GuiProductItemRendererCollection : GuiProductItemRendererBase<GuiProductInfoCollection>
{
    protected override void OnItemData(ProductInfo pinfo, int index, bool shop = false)
    {
        // The base is always called with false, whatever value reaches this override.
        base.OnItemData(pinfo, index, false);
        if (pinfo.BoxArt == null)
        {
            m_ActualPage[index].SwitchGroup(GuiProductInfoBase.E_ProductStatus.None);
        }
        else
        {
            bool downloadActive = false;
            bool isInCache = ProductIndexLoader.Instance.IsInCache(m_ActualPage[index].m_ItemIndex, m_ActualPage[index].m_Type, out downloadActive);
            bool UpdateAvailable = ProductIndexLoader.Instance.IsUpdateAvailable(m_ActualPage[index].m_ItemIndex, m_ActualPage[index].m_Type);
            if (isInCache)
            {
                if (UpdateAvailable)
                {
                    m_ActualPage[index].SwitchGroup(GuiProductInfoBase.E_ProductStatus.Update);
                }
                else
                {
                    m_ActualPage[index].SwitchGroup(GuiProductInfoBase.E_ProductStatus.None);
                }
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
    }
}
