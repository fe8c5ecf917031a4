using UnityEngine;
using UnityExtensionsTalriRo;

/// <summary>
/// Download renderer. Displays download progress and initiates download as well.
/// Name: GuiDownloadRenderer
/// </summary>
public class GuiDownloadRenderer : GuiListItemRenderer
{
    /// <summary>
    /// Time in seconds to update the displayed remaining time.
    /// </summary>
    const float UPDATE_TIMEOUT = 1.0f;

    const int REMAINING_TIME = 4202;

    [SerializeField]
    AudioClip m_UseSound;    // The audio clip to play then this button has been presssed.

    GuiImage m_Image;
    GuiImage m_LoadImage;
    GuiText m_Time;
    GuiText m_Name;
    GuiProgressBar m_Progress;
    GuiText m_Done;
    GuiText m_Failed;

    ProductDlc m_Data;
    Material m_BoxArtMaterial;
    Material m_DefaultMaterial;

    /// <summary>
    /// Last time the item has been updated.
    /// </summary>
    float m_LastUpdateTime;

    PageData m_PageData;
    
    /// <summary>
    /// Gets or sets the data.
    /// </summary>
    /// <value>The data.</value>
    public ProductDlc Data { set { OnData(value); } }
    /// <summary>
    /// Sets the page data.
    /// </summary>
    /// <value>The data p.</value>
    public PageData DataP { set { OnPageData(value); } }
    
    /// <summary>
    /// Invalidates the visuals.
    /// </summary>
    void Invalidate()
    {
        // m_DefaultMaterial is only set during initialization, so before that and after
        // deinitialization there are no child references to reset.
        if (m_DefaultMaterial == null)
        {
            return;
        }

        m_Image.Material = m_DefaultMaterial;
        m_Image.IsVisible = false;
        m_LoadImage.IsVisible = true;

        m_Time.IsVisible = false;
        m_Progress.IsVisible = false;
        m_Done.IsVisible = false;
        m_Failed.IsVisible = false;
        m_Data = null;
        m_PageData = null;
    }

    /// <summary>
    /// Gui initialize.
    /// </summary>
    protected override void OnInitialize()
    {
        base.OnInitialize();
        m_Image = GetChild<GuiImage>("ModelImage");
        m_LoadImage = GetChild<GuiImage>("LoadingImage");
        m_Time = GetChild<GuiText>("Time");
        m_Name = GetChild<GuiText>("Name");
        m_Progress = GetChild<GuiProgressBar>("ProgressBar");
        m_Done = GetChild<GuiText>("DownloadDone");
        m_Failed = GetChild<GuiText>("DownloadFailed");

        InputOpacity = E_InputOpacity.Transparent;
        Released += OnButtonReleased;

        // The image's material at initialization is kept as the fallback used whenever no box art
        // is shown.
        m_DefaultMaterial = m_Image.Material;
        Invalidate();
    }

    /// <summary>
    /// Gui on update.
    /// </summary>
    protected override void OnUpdate()
    {
        base.OnUpdate();
        if (m_Data == null)
        {
            return;
        }
        ShowProgress();

        // Only the displayed progress value and remaining time are throttled to once per
        // UPDATE_TIMEOUT; the visibility of progress, done and failed states is refreshed every
        // frame.
        if ((Time.realtimeSinceStartup - m_LastUpdateTime) >= UPDATE_TIMEOUT)
        {
            UpdateItem();
            m_LastUpdateTime = Time.realtimeSinceStartup;
        }
        
        // The entry only accepts input for model products whose download is not running, so a
        // running download cannot be started twice by tapping.
        IsEnabled = (m_Data.ProductInfo.ProductType == E_ProductType.Model) && !m_Data.dlcPackage.isLoadInProgress;

        //Is any download done?
        if (m_Progress != null && m_Progress.IsVisible)
        {
            // While a download runs the item is marked changed every frame so the progress bar
            // keeps redrawing.
            SetHasChanged();
        }
    }

	/// <summary>
    /// Gui on de-initialize.
	/// </summary>
	protected override void OnDeinitialize() {
		Invalidate();
		// Cleared after Invalidate so later Invalidate calls return early instead of touching
		// children of a deinitialized item.
		m_DefaultMaterial = null;
		Released -= OnButtonReleased;
		base.OnDeinitialize();
	}

    /// <summary>
    /// Raises the data event.
    /// </summary>
    /// <param name="data">Data.</param>
    void OnData(ProductDlc data)
    {
        if (null == data)
        {
            return;
        }
        m_Data = data;
        m_Name.TextID = m_Data.ProductInfo.DisplayNameId;
    }

    /// <summary>
    /// Raises the page data event.
    /// </summary>
    /// <param name="pd">Pd.</param>
    void OnPageData(PageData pd)
    {
        if (pd == null)
        {
            return;
        }
        m_PageData = pd;

        // Only slot 0 of the page's materials and art is used for this entry; if either is missing
        // the loading image stays.
        if (m_PageData.m_Materials[0] != null && m_PageData.m_Arts[0] != null)
        {
            // get info about the product that is at this particular slot index
            var boxArt = m_PageData.m_Arts[0];
            var model = SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.GetRawItem(boxArt.index, boxArt.type);
            if (model.BoxArt != null)
            {
                DisplayModelImage();
            }
            else
            {
                DisplayLoadImage();
            }
        }
        else
        {
            DisplayLoadImage();
        }
    }

    /// <summary>
    /// Shows the progress.
    /// </summary>
    void ShowProgress()
    {
        if (m_Data.dlcPackage.isLoadInProgress)
        {
            //download running
            m_Progress.IsVisible = true;
            m_Time.IsVisible = true;
            m_Done.IsVisible = false;
            m_Failed.IsVisible = false;
        }
        else if (m_Data.dlcPackage.isCached)
        {
            //item ready for play
            m_Progress.IsVisible = false;
            m_Time.IsVisible = false;
            m_Done.IsVisible = true;
            m_Failed.IsVisible = false;
        }
        else
        {
            //item not downloaded yet or download failed
            m_Progress.IsVisible = false;
            m_Time.IsVisible = false;
            m_Done.IsVisible = false;
            m_Failed.IsVisible = true;
        }
    }

    /// <summary>
    /// Updates the item.
    /// </summary>
    void UpdateItem()
    {       
        // progress arrives as a percentage, so 50 becomes 0.5 for the progress bar and the time
        // estimate.
        float progressInternal = m_Data.dlcPackage.progress / 100.0f;
        m_Progress.Value = progressInternal;

        float runTime = Time.realtimeSinceStartup - m_Data.dlcPackage.loadStartTime;
        // Remaining time is total estimated time minus elapsed: with 30 s run at 0.25 progress,
        // 30/0.25 - 30 = 90 s, rounded up to whole seconds. At zero progress the division has no
        // finite result, so the time shown is left as it is.
        if (progressInternal <= 0.0f)
        {
            return;
        }
        var ts = System.TimeSpan.FromSeconds(Mathf.CeilToInt(runTime / progressInternal - runTime));
        m_Time.Text = string.Format(TextDatabase.Localize[REMAINING_TIME], ts.ToAdaptiveString(GeoRegion.Europe));
    }

    /// <summary>
    /// Raises the button released event.
    /// </summary>
    /// <param name="rend">Rend.</param>
    protected void OnButtonReleased(IGuiListItemRenderer rend)
    {
        if (m_Data == null)
        {
            return;
        }
        // While the loading placeholder is visible the box art is not ready, so taps are ignored.
        if (m_LoadImage.IsVisible)
        {
            return;
        }
        if (m_Data.ProductInfo == null)
        {
            return;
        }
        if (m_Data.ProductInfo.ProductType != E_ProductType.Model)
        {
            return;
        }
        // A model that is not cached starts a purchase or download, unless one is already running;
        // a cached model opens the detail popup instead.
        if (!m_Data.dlcPackage.isCached)
        {
            //  download products
            if (!m_Data.dlcPackage.isLoadInProgress)
            {
                PlayUseSound();
                Shop.GetProduct(m_Data.ProductInfo.ProductId);
            }
        }
        else
        {
            // play model
            PlayUseSound();

			// The popup calls this to decide whether to stay open: false once the model is opened
			// in the workbench, true to keep waiting until the asset download starts.
			System.Func<bool> callback =
				() => { 
					if (SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.IsInCache(m_Data.ProductInfo)) {
						Hub.Instance.OpenWorkbenchWithModel(m_Data);
						//close screen
						return false;
					} else {
						//stay on screen; wait for download of asset to start (progress bar shows up)
						return true;
					}
				};

			GuiFrontendTelrotro.DisplayProductDetailPopup(m_Data.ProductInfo, callback, false);
        }
    }

    /// <summary>
    /// Plaies the use sound.
    /// </summary>
    void PlayUseSound()
    {
        if (m_UseSound == null)
        {
            return;
        }

        View.Frontend.PlayOneShot(m_UseSound);
    }

    /// <summary>
    /// Displaies the load image.
    /// </summary>
    void DisplayLoadImage()
    {
        m_Image.Material = m_DefaultMaterial;
        m_Image.IsVisible = false;
        m_LoadImage.IsVisible = true;
    }

    /// <summary>
    /// Displaies the model image.
    /// </summary>
    void DisplayModelImage()
    {
        // The material is only swapped and visibility switched when it differs, so repeated page
        // data does not reassign the same material.
        if (m_Image.Material != m_PageData.m_Materials[0])
        {
            m_Image.Material = m_PageData.m_Materials[0];
            m_Image.IsVisible = true;
            m_LoadImage.IsVisible = false;
        }
    }
}
