/*
 * Category renderer with an extra shop image child, hidden on initialize and toggled through
 * showShopImage, which ignores the call if the child was not found.
 */
using UnityEngine;

public class GuiPaintCategoryRenderer : GuiCategoryRenderer
{
    private const string IMG_SHOP = "/Item/ShopImage";
    private GuiImage m_ShopImage;

    public bool showShopImage
    {
        set
        {
            if (m_ShopImage != null)
            {
                m_ShopImage.IsVisible = value;
            }
        }
    }

    protected override void OnInitialize()
    {
        base.OnInitialize();
        m_ShopImage = this.GetChild<GuiImage>(IMG_SHOP, false);
        m_ShopImage.IsVisible = false;
    }
}
