/*
 * Product slot for the shop list. It adds a price label, a price group and a free group, and keeps
 * m_Price with -1 as the "not fetched" marker. Invalidate restores that marker, so the renderer
 * fetches the price again for a new item. SwitchGroup shows one of Ready, Buy, Free, Downloading
 * or Get, and hides all five for any other value. The release callback opens the workbench for a
 * cached model and returns false. If the product is not cached and the shop is initialized, it
 * requests the product when the DLC is present and not loading, and returns true. Otherwise it
 * shows the ShopNotInitializedYet error and returns false.
 */
using System;
using UnityEngine;

public sealed class GuiProductInfoShop : GuiProductInfoBase
{
    const string MODEL_PRICE = "/Price";
    const string MODEL_PRICE_LABEL = "/Price/Label";
    const string MODEL_FREE = "/Free";

    public GuiText m_PriceText;
    public float m_Price;
    GuiGroup m_PriceGroup;
    GuiGroup m_FreeGroup;

    public override void Init(GuiGroup group, GuiScrollingList scroller, UnityEngine.Material defMat)
    {
        base.Init(group, scroller, defMat);
        m_PriceText = m_Group.GetChild<GuiText>(MODEL_PRICE_LABEL, false);
        m_PriceGroup = m_Group.GetChild<GuiGroup>(MODEL_PRICE, false);
        m_PriceGroup.IsVisible = false;
        m_FreeGroup = m_Group.GetChild<GuiGroup>(MODEL_FREE, false);
        m_FreeGroup.IsVisible = false;
    }

    public override void Invalidate()
    {
        base.Invalidate();
        // The renderer refetches while the value is below -0.5. A fetched price of 0 stays above
        // that, so it is not fetched again until the next Invalidate.
        m_Price = -1f;
    }

    protected override ProductInfo ReleasedAction()
    {
        ProductInfo pi = base.ReleasedAction();
        if (pi == null)
        {
            return null;
        }

        Func<bool> downloadProductAction = new Func<bool>(() =>
            {
                if(ProductIndexLoader.Instance.IsInCache(pi))
                {
                    if (pi.ProductType == E_ProductType.Model)
                    {
                        // Looks up the DLC whose package name equals the product's and hands the
                        // result to the workbench.
                        ProductDlc productDlc = ProductIndexLoader.Instance.productDlcs.Find((dlc)=> { return dlc.packageName.Equals(pi.PackageName); });
                        Hub.Instance.OpenWorkbenchWithModel(productDlc);
                    }
                    return false;
                }
                else if(Shop.initialized)
                {
                    ProductDlc productDlc = ProductIndexLoader.Instance.productDlcs.Find((dlc) => { return dlc.packageName.Equals(pi.PackageName); });
                    if (productDlc != null && productDlc.dlcPackage != null && !productDlc.dlcPackage.isLoadInProgress)
                    {
                        Shop.GetProduct(pi.ProductId);
                    }
                    return true;
                }
                else
                {
                    GuiFrontendTelrotro.ShowError(E_Error.ShopNotInitializedYet);
                    return false;
                }
            });
        // The final true distinguishes this popup from the collection's, which passes false.
        GuiFrontendTelrotro.DisplayProductDetailPopup(pi, downloadProductAction, true);

        return null;
    }

    public override void SwitchGroup(E_ProductStatus st = E_ProductStatus.None)
    {
        // Update has no case here, so it falls to the default and hides every group.
        if (m_ActualState == st)
        {
            return;
        }

        switch (st)
        {
            case E_ProductStatus.Ready:
                m_PriceGroup.IsVisible = false;
                m_FreeGroup.IsVisible = false;
                m_ReadyGroup.IsVisible = true;
                m_DownloadingGroup.IsVisible = false;
                m_GetGroup.IsVisible = false;
                break;
            case E_ProductStatus.Buy:
                m_PriceGroup.IsVisible = true;
                m_FreeGroup.IsVisible = false;
                m_ReadyGroup.IsVisible = false;
                m_DownloadingGroup.IsVisible = false;
                m_GetGroup.IsVisible = false;
                break;
            case E_ProductStatus.Free:
                m_PriceGroup.IsVisible = false;
                m_FreeGroup.IsVisible = true;
                m_ReadyGroup.IsVisible = false;
                m_DownloadingGroup.IsVisible = false;
                m_GetGroup.IsVisible = false;
                break;
            case E_ProductStatus.Downloading:
                m_PriceGroup.IsVisible = false;
                m_FreeGroup.IsVisible = false;
                m_ReadyGroup.IsVisible = false;
                m_DownloadingGroup.IsVisible = true;
                m_GetGroup.IsVisible = false;
                break;
            case E_ProductStatus.Get:
                m_PriceGroup.IsVisible = false;
                m_FreeGroup.IsVisible = false;
                m_ReadyGroup.IsVisible = false;
                m_DownloadingGroup.IsVisible = false;
                m_GetGroup.IsVisible = true;
                break;
            default:
                m_PriceGroup.IsVisible = false;
                m_FreeGroup.IsVisible = false;
                m_ReadyGroup.IsVisible = false;
                m_DownloadingGroup.IsVisible = false;
                m_GetGroup.IsVisible = false;
                break;
        }
        m_ActualState = st;
    }

}
