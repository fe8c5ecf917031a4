/*
 * Base frontend for the app's screens. It records the currently shown frontend in a static field
 * so that static helpers such as ShowScreen, CloseAll, ShowError and DisplayProductDetailPopup can
 * manage views from anywhere; every helper does nothing when no frontend is shown. OnShow
 * registers the instance and pushes the serialized default views, and OnHide clears the
 * registration. Pop and hide requests are filtered by ProcessPersistentViews, which keeps the
 * default views and the unfinished tutorial screen on the stack. It also answers shop purchase
 * events with a connecting popup and error popups, and resets the static hint whenever a view is
 * pushed or popped.
 */
using System;
using UnityEngine;
using ICSharpCode.SharpZipLib.Zip;

// ------------------------------------------------------------
// GuiFrontend
// ------------------------------------------------------------

public abstract class GuiFrontendTelrotro : GuiFrontend
{
    /// <summary>
    /// Bit values, so All (6) combines Pop (2) and Hide (4); ProcessPersistentViews compares with
    /// ==, and only Pop and Hide are passed to it here.
    /// </summary>
    public enum E_OnAllowView
    {
        None = 1,
        Pop = 2,
        Hide = 4,
        All = Pop | Hide
    }

    [SerializeField]
    private GuiView[] m_DefaultViews;

    /// <summary>
    /// Set in OnShow and cleared in OnHide only if it still points at that instance, so hiding an
    /// older frontend does not clear a newer one.
    /// </summary>
    private static GuiFrontend ActiveFrontend;

    public static readonly string viewName_ScreenHub = "Screen_Hub";
    protected static readonly string viewName_ScreenTutorial = "Screen_Tutorial";
    protected static readonly string viewName_ScreenPhotoEditor = "Screen_PhotoEditor";
    protected static readonly string viewName_PopupDiskFull = "Popup_DiskFullOk";

    protected abstract void OnShowPhotoEditor(bool show, int modelNameId, string packageName);
    protected abstract void PushTutorial();

    public static T ShowScreen<T> () where T : GuiView
    {
        if (ActiveFrontend.FastIsNull()) return null;
        
        return ActiveFrontend.PushView<T>();
    }

    public static void HideScreen<T> () where T : GuiView
    {
        if (ActiveFrontend.FastIsNull()) return;

        ActiveFrontend.PopView<T>();
    }

    public static T GetScreen<T> () where T : GuiView
    {
        if (ActiveFrontend.FastIsNull()) return null;

        return ActiveFrontend.GetView<T>();
    }

    public static bool IsStacked<T> () where T : GuiView
    {
        if (ActiveFrontend.FastIsNull()) return false;
        
        return ActiveFrontend.Contains<T>(true);
    }
    
    public static GuiView TopScreen()
    {
        if (ActiveFrontend.FastIsNull()) return null;

        return ActiveFrontend.TopView;
    }

    /// <summary>
    /// closes all views in the stack
    /// </summary>
    public static void CloseAll(bool force = true)
    {
        if (ActiveFrontend.FastIsNull()) return;

        ActiveFrontend.PopAllViews(force: force);
    }

    public static void CloseUntil<T>() where T : GuiView
    {
        if (ActiveFrontend.FastIsNull()) return;

        ActiveFrontend.PopViewsUntil<T>();
    }

    public static void DisplayProductDetailPopup(ProductInfo inf,  Func<bool> acceptHit, bool shopStuff)
    {
        // Only one black backdrop is kept under product popups; a second product popup reuses the
        // existing one.
        if (!IsStacked<GuiViewBlack>())
        {
            ShowScreen<GuiViewBlack>();
        }

        GuiViewPopupProductBase productView;
        if (inf.ProductType == E_ProductType.Bargain)
        {
            productView = ShowScreen<GuiViewPopupProductBundle>();
        }
        else
        {
            productView = ShowScreen<GuiViewPopupProductStandard>();
        }
        
        // With no active frontend no popup is created, so the accept handler is not attached and
        // no analytics report is sent.
        if (productView == null) return;

        productView.ProductData(inf, shopStuff);
        productView.AcceptHit += acceptHit;

        Analytics.ReportProductViewed(inf.ProductType.ToString(), inf.ProductId); 
    }

    public static void ShowError(E_Error error = E_Error.None)
    {
        if (error == E_Error.None) return;

        // Only one error popup exists at a time; an error raised while one is open is dropped, not
        // queued.
        if (IsStacked<GuiViewPopupError>())
        {
            // Bypass popup which is already open
            return;
        }
        
        GuiViewPopupError popup = ShowScreen<GuiViewPopupError>();
        if (popup == null) return;

        // Each error sets a caption and body text ID; any value not listed falls to the default
        // pair.
        switch (error)
        {
            case E_Error.BundleNotCompatible:
                popup.Caption.TextID = 2054;
                popup.Text.TextID = 2055;
                break;

            case E_Error.BuyIapFailed:
                popup.Caption.TextID = 2056;
                popup.Text.TextID = 2057;
                break;

            case E_Error.HostNotResovled:
                popup.Caption.TextID = 2058;
                popup.Text.TextID = 2059;
                break;

            case E_Error.ShopNotInitializedYet:
                popup.Caption.TextID = 107;
                popup.Text.TextID = 4105;
                break;
                
            case E_Error.FileNotFound:
                popup.Caption.TextID = 2061;
                popup.Text.TextID = 2055;
                break;

            default:
                popup.Caption.TextID = 2050;
                popup.Text.TextID = 2051;
                break;
        }
    }

    /// <summary>
    /// Latched once the disk-full popup is shown so repeated calls do not stack popups. A negative
    /// freeSpaceNeeded clears it, and force shows the popup despite it.
    /// </summary>
    private static bool cacheFull;
    public static void ShowFreeSpaceError(long freeSpaceNeeded, bool force = false)
    {
        if (freeSpaceNeeded >= 0)
        {
            if (!cacheFull || force )
            {
                // Bytes are converted to whole megabytes, rounded down. For example, 500000 bytes
                // gives 0, which is shown as 1 MB, and 3145728 bytes gives 3 MB.
                long freeSpaceNeededMB = freeSpaceNeeded / 1024 / 1024;
                if (ActiveFrontend.FastIsNull()) return;
                // The cast assumes the view registered under the disk-full name is a
                // GuiViewPopupOk.
                GuiViewPopupOk popup = (GuiViewPopupOk) ActiveFrontend.PushView(viewName_PopupDiskFull);
                popup.Text.Text = string.Format(TextDatabase.Localize[2053], (freeSpaceNeededMB > 0 ? freeSpaceNeededMB : 1) + " MB");
                cacheFull = true;
            }
        }
        else
        {
            cacheFull = false;
        }
        
    }

    /// <summary>
    /// The photo editor event is subscribed only if its instance exists at this point.
    /// </summary>
    protected override void OnInitialize()
    {
        if (PhotoEditor.Instance != null)
        {
            PhotoEditor.Instance.ShowPhotoEditor += OnShowPhotoEditor;
        }

        Shop.ProductBuyRequest += OnBuyRequest;
        Shop.ProductBuyResult += OnBuyResult;

        SetVolume(Options.Instance.VolumeSound);
    }

    protected override void OnDeinitialize()
    {
        Shop.ProductBuyRequest -= OnBuyRequest;
        Shop.ProductBuyResult -= OnBuyResult;
        
        if (PhotoEditor.Instance != null)
        {
            PhotoEditor.Instance.ShowPhotoEditor -= OnShowPhotoEditor;
        }
    }
    
    protected override bool OnAllowPopView(GuiView view)
    {
        return ProcessPersistentViews(view, E_OnAllowView.Pop);
    }

    protected override bool OnAllowHideView(GuiView view)
    {
        return ProcessPersistentViews(view, E_OnAllowView.Hide);
    }

    /// <summary>
    /// Default views are pushed every time the frontend is shown, in array order.
    /// </summary>
    protected override void OnShow()
    {
        ActiveFrontend = this;
        // push default views
        foreach(GuiView view in m_DefaultViews)
        {
            PushView(view: view);
        }
    }

    protected override void OnHide()
    {
        if (ActiveFrontend.FastEquals(this))
        {
            ActiveFrontend = null;
        }
    }

    protected override void OnViewPushed(GuiView view)
    {
        ResetPersistentViews();
    }

    protected override void OnViewPopped(GuiView view)
    {
        ResetPersistentViews();
    }

    /// <summary>
    /// Returns whether a view may be popped or hidden. While a Tutorial instance exists and is
    /// unfinished, the tutorial screen is held. Default views are held for both actions, except the
    /// hub, which may be hidden but not popped. For example, hiding Screen_Hub returns true and
    /// popping it returns false. Matching is by view name, so any view that shares a default view's
    /// name is held too.
    /// </summary>
    private bool ProcessPersistentViews(GuiView view, E_OnAllowView allow)
    {
        string viewname = view.name;
        if (SingletonMonoBehaviourPersistent<Tutorial>.Instance != null)
        {
            if (!SingletonMonoBehaviourPersistent<Tutorial>.Instance.finished)
            {
                if (viewname.Equals(viewName_ScreenTutorial)) return false;
            }
        }

        for (int i = 0; i < m_DefaultViews.Length; i++)
        {
            if (viewname.Equals(m_DefaultViews[i].name))
            {
                if (allow == E_OnAllowView.Hide && m_DefaultViews[i].name.Equals(viewName_ScreenHub))
                {
                    return true;
                }
                return false;
            }
        }

        // Allow non default views to be hidden or popped
        return true;
    }

    private void ResetPersistentViews()
    {
        // StaticHint may not exist, so the reset is skipped when it is absent.
        StaticHint statichint = SingletonMonoBehaviourPersistent<StaticHint>.Instance;
        if (!statichint.FastIsNull())
        {
            statichint.Reset();
        }
    }

    private void OnBuyRequest()
    {
        // Do not open multiple popups
        if (!IsStacked<GuiViewPopupConnectingTelrotroStore>()) 
        {
            ShowScreen<GuiViewPopupConnectingTelrotroStore>();
        }
    }

    /// <summary>
    /// The connecting popup is closed for every result; only FAIL and CANCEL go on to show the
    /// purchase error.
    /// </summary>
    private void OnBuyResult(IAP.E_Buy result, ProductInfo inf)
    {
        if (IsStacked<GuiViewPopupConnectingTelrotroStore>())
        {
            HideScreen<GuiViewPopupConnectingTelrotroStore>();
        }
        
        if (result == IAP.E_Buy.FAIL || result == IAP.E_Buy.CANCEL)
        {
            ShowError(E_Error.BuyIapFailed);
        }
    }
}
