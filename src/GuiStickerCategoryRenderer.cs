/*
 * A category list row that also owns a shop image. The image is hidden on initialization and shown
 * through showShopImage for the shop-button row.
 */
using UnityEngine;

public sealed class GuiStickerCategoryRenderer : GuiCategoryRenderer
{
    private const string IMG_SHOP = "/Item/ShopImage";

    private GuiImage m_ShopImage;

    public bool showShopImage
    {
        set
        {
            // Setting the property does nothing when the image was not found.
            if (m_ShopImage != null)
            {
                m_ShopImage.IsVisible = value;
            }
        }
    }

    protected override void OnInitialize()
    {
        base.OnInitialize();
        m_ShopImage = GetChild<GuiImage>(IMG_SHOP);
        m_ShopImage.IsVisible = false;
    }
}
