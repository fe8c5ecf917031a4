/*
 * Hub-scene GUI frontend that extends GuiFrontendTelrotro with the hub's screen names and hooks
 * into hub, box art and product index events. OnInitialize subscribes the handlers; OnDeinitialize
 * removes them, checking each singleton for null, and releases the box art cache. The overrides
 * open the shop on show when a persistent flag asks for it and reset the hub camera when the hub
 * screen is on top again. They also pop the shop or collection views after a fresh product index
 * arrives from the network.
 */
using UnityEngine;
using System;

public sealed class GuiFrontendHub : GuiFrontendTelrotro
{
    /// <summary>
    /// View names matched against GuiView.name when views are pushed, popped or checked on the
    /// stack.
    /// </summary>
    public static readonly string viewName_ScreenShop = "Screen_Shop";
    public static readonly string viewName_ScreenCollection = "Screen_Collection";
    public static readonly string viewName_PhotoGallery = "Screen_PhotoGallery";
    public static readonly string viewName_ScreenDownloadList = "Screen_DownloadList";
    public static readonly string viewName_ScreenSettings = "Screen_Settings";
    public static readonly string viewName_ScreenSettingsControls = "Screen_SettingsControls";

    protected override void OnInitialize()
    {
        base.OnInitialize();

        Hub.Instance.ShowHub += OnShowHub;

        BoxArtLoader.Instance.CheckCanDownload += CanDownloadBoxArt;

        ProductIndexLoader.Instance.ProductIndexLoaded += OnPilLoaded;
    }

    protected override void OnDeinitialize()
    {
        if (Hub.Instance != null)
            Hub.Instance.ShowHub -= OnShowHub;
        
        if (ProductIndexLoader.Instance != null)
            ProductIndexLoader.Instance.ProductIndexLoaded -= OnPilLoaded;

        if (BoxArtLoader.Instance != null)
        {
            BoxArtLoader.Instance.ReleaseCache();
            BoxArtLoader.Instance.CheckCanDownload -= CanDownloadBoxArt;
        }
        base.OnDeinitialize();
    }

    protected override void OnViewPopped(GuiView view)
    {
        base.OnViewPopped(view);
        // Runs only when the hub screen is on top after the pop; coming back from either settings
        // screen keeps the current camera angles.
        if(HubCamera.Instance != null && TopView != null && TopView.name.Equals(GuiFrontendTelrotro.viewName_ScreenHub))
        {
            bool isSettings = view.name.Equals(viewName_ScreenSettings) || view.name.Equals(viewName_ScreenSettingsControls);
            
            if(!isSettings)
                HubCamera.Instance.ResetHubCameraAngles();
        }
    }

    protected override void OnShow()
    {
        base.OnShow();

        if (PersistentInfo.Instance.openShopAfterLoad)
        {
            Shop.ShopOpened();
            PushView(viewName_ScreenShop);
        }
    }

    protected override void OnShowPhotoEditor(bool show, int modelNameId, string packageName)
    {
        // Pops back to the photo gallery first, then pushes the editor only when show is true.
        PopViewsUntil(viewName_PhotoGallery);
        if (show)
            PushView(viewName_ScreenPhotoEditor);
    }

    private void OnShowHub(bool show)
    {
        if (show)
            PushTutorial();
    }

    /// <summary>
    /// Left empty, so OnShowHub has no effect in this frontend.
    /// </summary>
    protected override void PushTutorial()
    {
    }

    /// <summary>
    /// Decides whether a box art download of size bytes may go ahead: spaceShortage is size minus
    /// free cache space, and the download is allowed only with more than 1 MiB (1048576 bytes) to
    /// spare. Example: 3 MiB wanted with 5 MiB free gives -2 MiB, which is allowed; with 3.5 MiB
    /// free it gives -0.5 MiB, refused and reported as 0. The error call is made only while the hub
    /// menu is stacked and a Hub exists.
    /// </summary>
    static private bool CanDownloadBoxArt(long size)
    { 
        long spaceShortage = size - ProductIndexLoader.Instance.GetCacheFreeSpace();
        if (spaceShortage < -1048576)
        {
            if (IsStacked<GuiMenuHub>() && Hub.Instance != null)
                GuiFrontendTelrotro.ShowFreeSpaceError(-1);
            return true;
        }
        else
        {
            if (IsStacked<GuiMenuHub>() && Hub.Instance != null)
                GuiFrontendTelrotro.ShowFreeSpaceError((spaceShortage < 0) ? 0 : spaceShortage);
            return false;
        }
    }

    private void OnPilLoaded(ProductIndex productIndex, bool fromNet)
    {
		// An index loaded without the network is ignored. A network load pops any shop or
		// collection view back to the hub menu and shows toast 1035 when a toast view exists.
		if (!fromNet)
			return;
		if (IsStacked<GuiMenuProductShop>() || IsStacked<GuiMenuProductCollection>())
		{
            PopViewsUntil<GuiMenuHub>();

            GuiViewPopupToast toast = GetView<GuiViewPopupToast>();
            if (!toast.FastIsNull())
                toast.ShowToast(1035);
        }
    }
}
