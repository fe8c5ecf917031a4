/*
 * Singleton that captures photos of the current model. CreatePhoto renders the game camera into a
 * shared render texture, shows a short flash and starts the SavePhoto coroutine. The coroutine
 * runs the photo editor's render batch with the border effect, copies the result into the
 * full-size texture and saves it under a new item Guid in the model's PhotoMeta. It then renders
 * again to make and save a thumbnail, saves the meta, bumps the counter, raises SavedPhoto and
 * reports achievements.
 */
using UnityEngine;
using System.Collections;

public class PhotoStudio : MonoBehaviour 
{
    public delegate void SavedPhotoDelegate();
	/// <summary>
	/// Raised after the photo, its thumbnail and the meta have all been saved.
	/// </summary>
	public SavedPhotoDelegate SavedPhoto = null;
	
    public delegate void PhotoRenderTargetIsReadyDelegate( RenderTexture target );
	/// <summary>
	/// Receives the render manager's last used target once the flash has ended, before the
	/// full-size copy is taken.
	/// </summary>
	public PhotoRenderTargetIsReadyDelegate PhotoRenderTargetIsReady = null;
	
	public delegate void HideGuiOnPhotoStudioDelegate( bool hide );
    public HideGuiOnPhotoStudioDelegate HideGuiOnPhotoStudio = null;

    public static string HIDE_GUI_INTERPOLATOR_NAME = "HideGui";
    public static string SWITCH_TO_LIVE_BCKG_INTERPOLATOR_NAME = "SwitchToLiveBackground";

	// singleton
	public static PhotoStudio Instance { get; private set; }

	public const bool USE_JPEG = false;
	/// <summary>
	/// Passed as the quality argument when the thumbnail is saved.
	/// </summary>
	public const int JPEG_QUALITY = 100;
		
	public int	modelPhotosCounter { get { return m_ModelPhotosCounter; } }
	
	public float fovSliderValue 
	{ 
		get { return m_FOVSliderValue; }
		set { m_FOVSliderValue = value; }
	}
	
	public bool isShown { get { return gameObject.activeSelf; } }
	public ItemBackground selectedBackground { get; set; }
	public BackgroundManager backgroundManager{ get; private set; }
	
	/// <summary>
	/// These textures are static and shared through whichever object is Instance. That instance's
	/// OnDestroy destroys the render target and the thumbnail, but only drops m_TextureFull because
	/// that texture comes from ItemPhoto.
	/// </summary>
	private static RenderTexture m_RenderTexture = null;
	public static Texture2D m_TextureFull = null;

	private static Texture2D m_TextureThumbnail = null;
	
	private GuiImage m_FlashObject = null;
	/// <summary>
	/// Seconds of flash left; SavePhoto counts it down by frame time and hides the flash once it is
	/// no longer positive.
	/// </summary>
	private float	m_FlashTime = 0;

	private float m_FOVSliderValue = .5f;
	
	private int m_ModelPhotosCounter = 0;
	
	private Model model { get { return Game.Instance.Model; } }
	
	void Awake()
	{
		// A second studio destroys itself so the first keeps the static textures, and its
		// OnDestroy returns early for the same reason.
		if( Instance ) 
		{
            Destroy(gameObject);
			
			return;
		}
		
		Instance = this;
		
		selectedBackground = null;
		backgroundManager = new BackgroundManager();
		
		// Sized to ItemPhoto's photo dimensions, with a 24-bit depth buffer so the camera can
		// render the scene into it.
		m_RenderTexture = new RenderTexture( ItemPhoto.photoSizeX, ItemPhoto.photoSizeY, 24, RenderTextureFormat.ARGB32 );
		m_RenderTexture.name = "PhotoStudio-RenderTarget";
		
		m_TextureFull = ItemPhoto.texturePhoto;
		
		m_TextureThumbnail = new Texture2D( 256, 144, TextureFormat.RGB24, false );
		m_TextureThumbnail.name = "PhotoStudio-thumbnailSavePicTex";
	}
	
	void Start()
	{
		// Backgrounds that woke before the studio are registered now.
		foreach( BackgroundBase background in FindObjectsOfType<BackgroundBase>() ) backgroundManager.RegisterBackground( background );
		// The studio starts hidden, after the existing backgrounds have been registered.
		Show( false );
	}
	
	void OnDestroy()
	{
		if( Instance != this )
		{
			return;
		}
		
		m_TextureFull = null;
		
		if( null != m_RenderTexture )
		{
			Destroy( m_RenderTexture );
		}
		m_RenderTexture = null;
		
		if( null != m_TextureThumbnail )
		{
			Destroy( m_TextureThumbnail );
		}
		m_TextureThumbnail = null;
		
		Instance = null;
		selectedBackground = null;
		backgroundManager = null;
	}
		
    public void Show(bool show)
	{
				
		// Showing the studio refreshes the photo count for the current model; in both cases the
		// selected background is cleared.
		if( show )
		{
            UpdatePhotosCountByModel();
		}
		
		gameObject.SetActive( show );
		
		selectedBackground = null;
	}
    
    public void HideGui(bool hide)
    {
        if (HideGuiOnPhotoStudio != null)
            HideGuiOnPhotoStudio(hide);
    }
	
	/// <summary>
	/// flashImage may be null, in which case no flash is shown and the flash timer keeps its
	/// previous value.
	/// </summary>
	public void CreatePhoto( GuiImage flashImage, GuiFrontend frontend )
	{
		m_FlashObject = flashImage;

		if( null != m_FlashObject )
		{
			m_FlashTime = .12f;
			m_FlashObject.IsVisible = true;
		}
		
		PhotoEditor.Instance.gameObject.SetActive( true );
		
		// Photos are grouped by the model's asset-bundle package name, or by its object name when
		// the package name is empty.
		string savedModelName = 0 < model.AssetBundleInfo.PackageName.Length ? model.AssetBundleInfo.PackageName : model.name;
		
		if( null != m_RenderTexture )
		{
			// The camera renders before the coroutine starts, so SavePhoto works on this frame's
			// capture.
			GameCamera.Instance.RenderScreenPhoto( m_RenderTexture );
		}

		// The object has to be active here because StartCoroutine cannot run on an inactive
		// GameObject.
		gameObject.SetActive( true );
		
		StartCoroutine( SavePhoto( savedModelName, frontend ) );
	}
	
	private IEnumerator SavePhoto( string modelName, GuiFrontend frontend )
	{
		// set photo studio editor paramters
		PhotoEditor.Instance.photoRenderManager.modelNameTextureName = modelName;
		
		PhotoEditor.Instance.photoRenderManager.SetInputTexture( m_RenderTexture );

		// border rendering!!! must be rendered to full size!!!!
		PhotoEditor.Instance.photoRenderManager.SetOutputTexture( null );
		// The border effect is looked up once and used again in the thumbnail pass below.
		ItemPhotoBorder photoBorderEffect = PhotoEditor.Instance.photoEffectManager.FindPhotoBorder((int)PhotoEffect.IDs.PSBorder);
		if( null != photoBorderEffect )
		{
			photoBorderEffect.photoBorder.ProcessBorderPhotoStudio();
		}
		// image must be rendered to full size!!!!
		PhotoEditor.Instance.photoRenderManager.ExecuteRenderBatch( true );
		
		// The flash timer goes down on each frame waited here and in the loop below, so the flash
		// stays up for about 0.12 seconds.
		m_FlashTime -= Time.deltaTime;
		
		// ienumerator: wait for end of frame
		yield return new WaitForEndOfFrame();
		
		// A new item is reserved now so its Guid names both the full photo and the thumbnail; the
		// meta itself is only saved at the end.
		PhotoMeta meta = PhotoMeta.Load( modelName );
        PhotoMeta.ItemData itemData = meta.GetNewItem();
		
		m_FlashTime -= Time.deltaTime;
		while( 0 < m_FlashTime )
		{
			yield return new WaitForEndOfFrame();
			m_FlashTime -= Time.deltaTime;
		}

		if( null != m_FlashObject )
		{
			m_FlashObject.IsVisible = false;
		}
		
		if( null != PhotoRenderTargetIsReady )
		{
			PhotoRenderTargetIsReady(PhotoEditor.Instance.photoRenderManager.GetLastUsedRenderTarget());
		}
		
		// ienumerator: wait for end of frame
		yield return new WaitForEndOfFrame();

		yield return new WaitForEndOfFrame();
		// The full-size copy is taken only after two end-of-frame waits, and is then saved under
		// the item's Guid.
		RenderUtils.RenderTextureToTexture2D( m_RenderTexture, m_TextureFull );
		
		GameSave.SavePhoto( modelName, itemData.Guid, m_TextureFull );
		
		// ienumerator: wait for end of frame
		yield return new WaitForEndOfFrame();
		
		// Second pass: the batch first runs in place on m_RenderTexture, then runs again with no
		// output texture and the border, before the thumbnail is copied from m_RenderTexture.
		PhotoEditor.Instance.photoRenderManager.modelNameTextureName = modelName;
		
		PhotoEditor.Instance.photoRenderManager.SetInputTexture( m_RenderTexture );
		PhotoEditor.Instance.photoRenderManager.SetOutputTexture( m_RenderTexture );
		PhotoEditor.Instance.photoRenderManager.ExecuteRenderBatch( true );
		
		PhotoEditor.Instance.photoRenderManager.modelNameTextureName = modelName;
		
		PhotoEditor.Instance.photoRenderManager.SetInputTexture( m_RenderTexture );
		PhotoEditor.Instance.photoRenderManager.SetOutputTexture( null );
		
		if( null != photoBorderEffect )
		{
			photoBorderEffect.photoBorder.ProcessBorderPhotoStudio();
		}
		
		if( 0 == QualitySettings.antiAliasing )
		{
			// double calculation not needed .. it does not have any anti aliasing
			PhotoEditor.Instance.photoRenderManager.ExecuteRenderBatch( false );
		}
		else
		{
			// need some anit-alisaing
			PhotoEditor.Instance.photoRenderManager.ExecuteRenderBatch( true );
		}
		
		// ienumerator: wait for end of frame
		yield return new WaitForEndOfFrame();
		
		// save thumbnails
		ItemPhoto.DuplicateRenderTextureToThumbnail( m_TextureThumbnail, m_RenderTexture );
		
		yield return new WaitForEndOfFrame();
		
		// The editor object, switched on in CreatePhoto, is turned off once both images have been
		// rendered.
		PhotoEditor.Instance.gameObject.SetActive( false );
		
		GameSave.SavePhotoThumbnail( modelName, itemData.Guid, m_TextureThumbnail, false, JPEG_QUALITY );
		meta.Save();
		
		// The counter is raised locally here rather than reloaded from the meta.
		m_ModelPhotosCounter++;
		
		if( SavedPhoto != null )
        {
            SavedPhoto();
        }
		
		ProcessAchievements( frontend );
	}
	
	/// <summary>
	/// Progress is reported in percent: the twenty-photo achievement gains 5 per photo (20 × 5 =
	/// 100) and the hundred-photo one gains 1; each is reported only while it is still locked.
	/// </summary>
	void ProcessAchievements( GuiFrontend frontend )
	{
		// achievements
		if( !GameAchievements.Instance.IsAchievementUnlocked( E_AchievementID.CreatePhoto ) )
		{
			GameAchievements.Instance.ReportAchievement( E_AchievementID.CreatePhoto, 100, frontend, true );
		}
		
		float progress = GameAchievements.Instance.GetAchievementProgress( E_AchievementID.CreateTwentyPhotos );
		progress += 5;
		
		if( !GameAchievements.Instance.IsAchievementUnlocked( E_AchievementID.CreateTwentyPhotos ) )
		{
			GameAchievements.Instance.ReportAchievement( E_AchievementID.CreateTwentyPhotos, progress, frontend, true );
		}
		
		progress = GameAchievements.Instance.GetAchievementProgress( E_AchievementID.CreateHundredPhotos );
		
		progress += 1;
		
		if( !GameAchievements.Instance.IsAchievementUnlocked( E_AchievementID.CreateHundredPhotos ) )
		{
			GameAchievements.Instance.ReportAchievement( E_AchievementID.CreateHundredPhotos, progress, frontend, true );
		}
	}
	
	public void UpdatePhotosCountByModel()
	{
		// Without a model the previous count is kept.
		if( model == null ) return;
		
		string savedModelName = 0 < model.AssetBundleInfo.PackageName.Length ? model.AssetBundleInfo.PackageName : model.name;
		
		PhotoMeta meta = PhotoMeta.Load( savedModelName );
		m_ModelPhotosCounter = meta.ItemsCount();
	}
}
