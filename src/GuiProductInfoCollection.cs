/*
 * Product slot for the collection list. It adds an Update status group and shows at most one of
 * the Ready, Downloading, Get or Update groups. On a valid release it opens the product detail
 * popup with a callback and false as the last argument. When the product is cached, the callback
 * displays the model (for model products) and returns false. When the product is purchased but not
 * cached, it requests the product if its DLC package exists and is not loading, and returns true;
 * every other case returns false.
 */
using System;

public sealed class GuiProductInfoCollection : GuiProductInfoBase
{
    private const string MODEL_UPDATE = "/Update";
    GuiGroup m_UpdateGroup;

    public override void Init(GuiGroup group, GuiScrollingList scroller, UnityEngine.Material defMat)
    {
        base.Init(group, scroller, defMat);
        m_UpdateGroup = m_Group.GetChild<GuiGroup>(MODEL_UPDATE, false);
        m_UpdateGroup.IsVisible = false;
    }

    public override void Invalidate()
    {
        // Adds nothing to the base reset; m_UpdateGroup is hidden through SwitchGroup(None).
        base.Invalidate();
    }

    protected override ProductInfo ReleasedAction()
    {
        ProductInfo pi = base.ReleasedAction();
        if (pi == null)
        {
            return null;
        }

        // The lambda captures pi at creation, but it reads the field m_ItemIndex only when it
        // runs, so it sees the slot's value at call time.
        Func<bool> downloadProductAction = new Func<bool>(() =>
            {
                if (ProductIndexLoader.Instance.IsInCache(pi))
                {
                    if (pi.ProductType == E_ProductType.Model)
                    {
                        ModelCollection.Instance.DisplayModel(m_ItemIndex);
                    }
                    return false;
                }
                else if (ProductIndexLoader.Instance.IsPurchased(pi))
                {
                    ProductDlc productDlc = ProductIndexLoader.Instance.productDlcs.Find((dlc) =>
                        {
                            return dlc.packageName.Equals(pi.PackageName);
                        });
                    // Find yields null when no DLC has a matching package name; this branch still
                    // returns true when the request is skipped.
                    if (productDlc != null && productDlc.dlcPackage != null && !productDlc.dlcPackage.isLoadInProgress)
                    {
                        Shop.GetProduct(pi.ProductId);
                    }
                    return true;
                }
                else
                {
                    return false;
                }
            });
        GuiFrontendTelrotro.DisplayProductDetailPopup(pi, downloadProductAction, false);

        // Always returns null, so the base handler never receives the product.
        return null;
    }

    public override void SwitchGroup(E_ProductStatus st = E_ProductStatus.None)
    {
        // Skipping an unchanged state keeps repeated OnData calls from resetting visibility each
        // time.
        if (m_ActualState == st)
        {
            return;
        }

        switch (st)
        {
            case E_ProductStatus.Ready:
                m_ReadyGroup.IsVisible = true;
                m_DownloadingGroup.IsVisible = false;
                m_GetGroup.IsVisible = false;
                m_UpdateGroup.IsVisible = false;
                break;
            case E_ProductStatus.Downloading:
                m_ReadyGroup.IsVisible = false;
                m_DownloadingGroup.IsVisible = true;
                m_GetGroup.IsVisible = false;
                m_UpdateGroup.IsVisible = false;
                break;
            case E_ProductStatus.Get:
                m_ReadyGroup.IsVisible = false;
                m_DownloadingGroup.IsVisible = false;
                m_GetGroup.IsVisible = true;
                m_UpdateGroup.IsVisible = false;
                break;
            case E_ProductStatus.Update:
                m_ReadyGroup.IsVisible = false;
                m_DownloadingGroup.IsVisible = false;
                m_GetGroup.IsVisible = false;
                m_UpdateGroup.IsVisible = true;
                break;
            // Free, Buy, None and any other value hide all four groups.
            default:
                m_ReadyGroup.IsVisible = false;
                m_DownloadingGroup.IsVisible = false;
                m_GetGroup.IsVisible = false;
                m_UpdateGroup.IsVisible = false;
                break;
        }
        m_ActualState = st;
    }
}
