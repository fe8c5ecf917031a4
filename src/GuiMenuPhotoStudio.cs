/*
 * Connects the photo studio controls to PhotoStudio, GameCamera and the player's BlackBoard.
 * OnInitialize finds the child widgets and subscribes to studio events, which OnDeinitialize
 * removes. Each show restores the FOV slider and subscribes to touch input, which each hide
 * removes. Every frame, OnUpdate writes the slider into BlackBoard.Desire.FOV and runs timers that
 * hide the GUI while the screen is touched. A shot disables the shoot and album buttons, shows the
 * rendered photo, then shrinks it toward the album button before state is reset.
 */
using System.Collections;

using UnityEngine;

/// <summary>
/// Displays the photo studio controls GUI.
/// </summary>
public class GuiMenuPhotoStudio : GuiMenuCommon
{
public const string BUTTON_SHOOT = "button_Shoot";
public const string BUTTON_PHOTO_ALBUM = "button_PhotoAlbum";

protected const string BUTTON_CAPTURE_PHOTO = "CloseLiveBackground";
protected const string TOGGLE_FOV = "toggle_Fov";
protected const string BUTTON_RESET_ZOOM = "button_ResetZoom";
protected const string SLIDER_FOV = "slider_Fov";
protected const string TEXT_PHOTO_COUNTER = "PhotoCounter";
protected const string IMG_FLASH = "Flash";
protected const string SCROLLER_NAME_BG = "scroller_Backgrounds";
protected const string IMG_CAPTURE_PHOTO = "capturedPhotoImage";
protected const string BUTTON_HIDING_LABEL = "button_Camera";
/// <summary>
/// Child names passed to GetChild; this one is a path, so it resolves to the close button under the
/// backgrounds scroller.
/// </summary>
protected const string BUTTON_CLOSE_INVENTORY = SCROLLER_NAME_BG + "/CloseButton";
protected const string TEXT_CAPTION = "Caption";
protected const string IMG_BACKGROUND = "UpperBackground";
protected const string IMG_HINT = "Hint";

// delay before hiding GUI elements after pressing the hide GUI button
private const float GUI_HIDE_TIME = 0.1f;

// delay before showing GUI elements after releasing the hide GUI button
private const float GUI_SHOW_TIME = 0.7f;

/// <summary>
/// Passed in this order, with the main time, to the GuiImageHiddingAnim built in OnInitialize; with
/// zero fades the photo stays at full alpha for the 0.4 s main phase.
/// </summary>
private const float PHOTO_FADEIN_TIME = 0.0f;

private const float PHOTO_MAIN_TIME = 0.4f;
private const float PHOTO_FADEOUT_TIME = 0.0f;



private GuiToggle m_ToggleHideGui = null;
private GuiToggle m_ToggleFov = null;
private GuiButton m_ButtonPhotoAlbum = null;
private GuiButton m_ButtonResetZoom = null;
private GuiButton m_ButtonShoot = null;
private GuiSlider m_SliderFov = null;
private GuiText m_PhotosCounter = null;
private GuiImage m_Flash = null;
private GuiScroller m_Scroller = null;
private GuiImage m_CapturedPhotoImage = null;
/// <summary>
/// Kept so each captured photo gets its own copy of this material, and so ResetPhotoAnimation can
/// put the original back.
/// </summary>
private Material m_OriginalCapturedPhotoMat = null;
private GuiButton m_CloseLiveBackground = null;
private GuiButtonHidingLabel m_ButtonCamera = null;
private GuiButton m_ButtonCloseInventory = null;
private GuiText m_LabelCaption = null;
private GuiImage m_Background = null;
private GuiImage m_ShootHint = null;

private GuiPhotoBackgroudsInventory m_PhotoBackgroundInventory = null;
private BlackBoard m_BlackBoard = null;

/// <summary>
/// m_GuiHideTouch is written by the input callbacks, and m_GuiHidden records whether OnUpdate has
/// already reacted to the touch; both timers count down in seconds.
/// </summary>
private float m_HideGuiTimer = 0.0f;
private float m_ShowGuiTimer = 0.0f;
private bool m_GuiHideTouch = false;
private bool m_GuiHidden = false;

/// <summary>
/// Set by ShootPhoto; the tutorial hint logic uses it to hide the shoot hint after the first shot.
/// </summary>
private bool m_FirstPhotoTaken = false;

private GuiImageHiddingAnim m_HiddingImageAnimation = null;

private bool m_liveBackgroundOn = false;
/// <summary>
/// Set when live background is switched on and cleared only by OnEscape, so one escape after the
/// live background closed is swallowed instead of closing the menu.
/// </summary>
private bool m_liveBackgroundLast = false; //ESCAPE needs it

/// <summary>
/// Cleared by DisableResetFOV and re-armed after every OnHidden, so it skips the FOV reset for one
/// hide only.
/// </summary>
private bool m_CanResetFov = true;
private float m_FovValue = 0.5f;

private Model model { get { return Game.Instance.Model; } }
/// <summary>
/// Inverts the slider: a slider at 0.2 reads as 0.8; setting 0.5 leaves the slider at its midpoint.
/// </summary>
private float sliderValue{
	get {
		return 1 - m_SliderFov.Value;
	}
	set {
		m_SliderFov.SetValue(1 - value);
	}
}

protected override void OnInitialize()
{
	base.OnInitialize();

	// This button is null-checked, but the lookups below are used without checks, so those
	// children must exist.
	m_CloseLiveBackground = GetChild<GuiButton>(BUTTON_CAPTURE_PHOTO, false);
	if (m_CloseLiveBackground)
	{
		m_CloseLiveBackground.Released = delegate(GuiButton button)
			{
				CloseLiveBackground();
			};
	}

	m_ToggleFov = GetChild<GuiToggle>(TOGGLE_FOV, false);

	m_ButtonPhotoAlbum = GetChild<GuiButton>(BUTTON_PHOTO_ALBUM, false);
	m_ButtonResetZoom = GetChild<GuiButton>(BUTTON_RESET_ZOOM, false);
	m_ButtonShoot = GetChild<GuiButton>(BUTTON_SHOOT, false);
	// The hint is found under the shoot button, not under this menu.
	m_ShootHint = m_ButtonShoot.GetChild<GuiImage>(IMG_HINT, false);
	m_SliderFov = GetChild<GuiSlider>(SLIDER_FOV, false);
	m_PhotosCounter = GetChild<GuiText>(TEXT_PHOTO_COUNTER, false);
	m_Flash = GetChild<GuiImage>(IMG_FLASH, false);
	m_Scroller = GetChild<GuiScroller>(SCROLLER_NAME_BG, false);
	m_CapturedPhotoImage = GetChild<GuiImage>(IMG_CAPTURE_PHOTO, false);
	m_OriginalCapturedPhotoMat = m_CapturedPhotoImage.Material;

	m_ButtonCloseInventory = GetChild<GuiButton>(BUTTON_CLOSE_INVENTORY,false);

	m_LabelCaption = GetChild<GuiText>(TEXT_CAPTION,false);
	m_Background = GetChild<GuiImage>(IMG_BACKGROUND,false);

	m_ButtonCamera = GetChild<GuiButtonHidingLabel>(BUTTON_HIDING_LABEL, false);
    m_ButtonCamera.Released += OnCameraClicked;
	m_CapturedPhotoImage.IsVisible = false;

	m_ButtonPhotoAlbum.Released = delegate(GuiButton button)
		{
			OpenPhotoAlbum();
		};

	m_ButtonShoot.Released = delegate(GuiButton button)
		{
			ShootPhoto();
		};

	m_ButtonResetZoom.Released = delegate(GuiButton button)
		{
			ResetZoom();
		};

	// Midpoint maps to Desire.FOV 0 through OnUpdate's 0.5 * 2 - 1.
	float defaultFovSliderValue = 0.5f;
	sliderValue = defaultFovSliderValue;

	m_BlackBoard = Player.Instance.BlackBoard;

	// The true argument includes inactive children; the first match is used, or null when none
	// exists.
	GuiPhotoBackgroudsInventory[] gui_backgrounds =  GetComponentsInChildren<GuiPhotoBackgroudsInventory>(true);
	m_PhotoBackgroundInventory = (gui_backgrounds.Length > 0 ? gui_backgrounds[0] : null);

	if(null != m_PhotoBackgroundInventory)
	{
		m_PhotoBackgroundInventory.OnInitialize();
	}

	// Each subscription here needs its matching removal in OnDeinitialize.
	Game.Instance.ShowPhotoStudio += OnShowPhotoStudio;
	PhotoStudio.Instance.SavedPhoto += OnSavedPhoto;
	PhotoStudio.Instance.PhotoRenderTargetIsReady += OnPhotoRenderTargetIsReady;
	PhotoStudio.Instance.HideGuiOnPhotoStudio += OnHideGuiOnPhotoStudio;
	// One animation object is reused for every photo taken.
	m_HiddingImageAnimation = new GuiImageHiddingAnim(m_CapturedPhotoImage, 
														1.0f, PHOTO_FADEIN_TIME,
														PHOTO_MAIN_TIME, PHOTO_FADEOUT_TIME);
}

protected override void OnDeinitialize()
{
	// Each removal checks that the singleton and its event still exist, since the instances may be
	// gone during teardown.
	if(null != Game.Instance && null != Game.Instance.ShowPhotoStudio)
	{
		Game.Instance.ShowPhotoStudio -= OnShowPhotoStudio;
	}
	if(null != PhotoStudio.Instance && null != PhotoStudio.Instance.SavedPhoto)
	{
		PhotoStudio.Instance.SavedPhoto -= OnSavedPhoto;
	}
	if(null != PhotoStudio.Instance && null != PhotoStudio.Instance.PhotoRenderTargetIsReady)
	{
		PhotoStudio.Instance.PhotoRenderTargetIsReady -= OnPhotoRenderTargetIsReady;
	}

	if(null != PhotoStudio.Instance && null != PhotoStudio.Instance.HideGuiOnPhotoStudio)
	{
		PhotoStudio.Instance.HideGuiOnPhotoStudio -= OnHideGuiOnPhotoStudio;
	}
	if(null != m_ButtonCamera)
	{
		m_ButtonCamera.Released -= OnCameraClicked;
	}

	base.OnDeinitialize();
}

protected override void OnVisible()
{
	base.OnVisible();

	RefreshPhotosCounter();

	// PhotoStudio.fovSliderValue is written every frame by OnUpdate, so the slider comes back to
	// the last value shown.
	sliderValue = PhotoStudio.Instance.fovSliderValue;
	m_FovValue = PhotoStudio.Instance.fovSliderValue;

	GuiTransformInterpolator interpolator = null;

	interpolator = GuiTransformInterpolator.FindByName(m_CloseLiveBackground,
	                                                   PhotoStudio.SWITCH_TO_LIVE_BCKG_INTERPOLATOR_NAME);
	if (null != interpolator)
	{
		// Initialized once only, then played with false, false, the same arguments
		// SwitchToLiveBackground uses for live background off.
		if (false == interpolator.initialized)
		{
			interpolator.Initialize();

			interpolator.Play(false, false);
		}
	}

	interpolator = GuiTransformInterpolator.FindByName(m_Scroller,
	                                                   PhotoStudio.HIDE_GUI_INTERPOLATOR_NAME);
	if (null != interpolator)
	{
		if (false == interpolator.initialized)
		{
			interpolator.Initialize();
		}
	}

	interpolator = GuiTransformInterpolator.FindByName(m_Scroller,
	                                                   PhotoStudio.SWITCH_TO_LIVE_BCKG_INTERPOLATOR_NAME);
	if (null != interpolator)
	{
		if (false == interpolator.initialized)
		{
			interpolator.Initialize();
		}
	}

	// Unlike the interpolators above, these are initialized on every show without checking their
	// initialized flag.
	m_ToggleFov.GetComponent<GuiTransformInterpolator>().Initialize();
	m_ButtonPhotoAlbum.GetComponent<GuiTransformInterpolator>().Initialize();
	m_ButtonResetZoom.GetComponent<GuiTransformInterpolator>().Initialize();
	m_ButtonShoot.GetComponent<GuiTransformInterpolator>().Initialize();
	m_ButtonCamera.GetComponent<GuiTransformInterpolator>().Initialize();
	m_ToggleCrossSection.GetComponent<GuiTransformInterpolator>().Initialize();
	m_ButtonAnimActions.GetComponent<GuiTransformInterpolator>().Initialize();
	m_SliderFov.GetComponent<GuiTransformInterpolator>().Initialize();

	// Applied immediately so the menu always opens with live background off and the scroller in
	// place.
	SwitchToLiveBackground(false, true);

	// These are removed in OnHidden; without that pairing, each show would add the handlers again.
	Player.Instance.photoStudioInputController.PhotoStudioInputStart += OnPhotoStudioInputStart;
	Player.Instance.photoStudioInputController.PhotoStudioInputEnd += OnPhotoStudioInputEnd;
}

protected override void OnHidden()
{
	// Resets the FOV unless DisableResetFOV ran since the last hide; Desire.FOV 0 matches the
	// slider midpoint.
	if(m_CanResetFov)
	{
		sliderValue = 0.5f;
		m_BlackBoard.Desire.FOV = 0.0f;
	}
	m_CanResetFov = true;

	if(null != Player.Instance && null != Player.Instance.photoStudioInputController)
	{
		if(null != Player.Instance.photoStudioInputController.PhotoStudioInputStart)
		{
			Player.Instance.photoStudioInputController.PhotoStudioInputStart -= OnPhotoStudioInputStart;
		}
		if(null != Player.Instance.photoStudioInputController.PhotoStudioInputEnd)
		{
			Player.Instance.photoStudioInputController.PhotoStudioInputEnd -= OnPhotoStudioInputEnd;
		}
	}

	// Stopping PlayNewPhotoAnim midway skips its cleanup, so ResetPhotoAnimation restores the
	// image and buttons here instead.
	StopAllCoroutines();
	ResetPhotoAnimation();

	SwitchToLiveBackground(false, true);

	base.OnHidden();
}

protected override void OnUpdate()
{
	base.OnUpdate();

	// The model's bool conversion is used as a null test; no model, no work group or an empty one
	// all count as empty.
	bool buildEmpty = (model == true) ? (model.WorkGroup == null || model.WorkGroup.empty) : true;
	// True when the camera FOV is more than 1 from the default, or the BlackBoard reports it can
	// be reset; for example 61 against 60 gives 1, which is not greater, so only CanBeReset
	// enables the button.
	bool normalZoom = Mathf.Abs(GameCamera.Instance.CurrentFov - GameCamera.Instance.DefaultFov) > 1.0f || m_BlackBoard.Desire.CanBeReset;

	m_ButtonCamera.IsVisible = !buildEmpty;
	m_ButtonResetZoom.IsEnabled = !buildEmpty && normalZoom;

	if(tutorial.finished == false)
	{
		// The close button stays disabled until the tutorial reaches InPhotoStudio.
		m_ButtonCloseInventory.IsEnabled =  tutorial.progress >= Tutorial.E_Progress.InPhotoStudio;
		if(m_FirstPhotoTaken && m_ShootHint.IsVisible == true)
		{
			m_ShootHint.IsVisible = false;
		}
	}

	m_SliderFov.IsVisible = m_ToggleFov.Value;
	// Maps the slider's 0..1 to -1..1, so 0.75 becomes 0.5.
	m_BlackBoard.Desire.FOV = sliderValue * 2.0f - 1.0f;
	PhotoStudio.Instance.fovSliderValue = sliderValue;

	// make smooth fov slider changes
	m_FovValue = Mathf.Lerp(m_FovValue, PhotoStudio.Instance.fovSliderValue,
			Time.deltaTime * 4.0f);
	if(Mathf.Abs(m_FovValue - PhotoStudio.Instance.fovSliderValue) < 0.002f)
	{
		m_FovValue = PhotoStudio.Instance.fovSliderValue;
	}

	// hide all GUI elements if the timer expired
	if (m_GuiHideTouch)
	{
		if (!m_GuiHidden)
		{
			m_HideGuiTimer = GUI_HIDE_TIME;
			m_GuiHidden = true;
		}
	}
	else if (m_GuiHidden)
	{
		m_ShowGuiTimer = GUI_SHOW_TIME;
		m_HideGuiTimer = 0.0f;
		m_GuiHidden = false;
	}

	// A pending hide takes precedence. If the screen is touched again before the show timer ends,
	// the GUI is still hidden, so the expiring hide timer just cancels the show instead of hiding
	// again.
	if (m_HideGuiTimer > 0.0f)
	{
		m_HideGuiTimer -= Time.deltaTime;
		if (m_HideGuiTimer < 0.0f)
		{
			if (m_ShowGuiTimer > 0.0f)
			{
				m_ShowGuiTimer = 0.0f;
			}
			else
			{
				PhotoStudio.Instance.HideGui(true);
			}
		}
	}
	else if (m_ShowGuiTimer > 0.0f)
	{
		m_ShowGuiTimer -= Time.deltaTime;
		if (m_ShowGuiTimer < 0.0f)
		{
			PhotoStudio.Instance.HideGui(false);
		}
	}

	// The photo animation advances here each frame; PlayNewPhotoAnim only waits out its
	// TotalDuration.
	m_HiddingImageAnimation.Update(Time.deltaTime);
}

/// <summary>
/// <para>If one of the GUI menus is visible then close it.</para>
/// <para>Return true if any menu was closed.</para>
/// </summary>
protected override bool OnEscape()
{
	// Escape first closes an open live background, whether this menu's flag or the camera reports
	// it, then consumes one escape after that, and only then defers to the tutorial check.
	if (m_liveBackgroundOn ||
		(GameCamera.Instance && GameCamera.Instance.Background &&
			GameCamera.Instance.Background.IsLiveBackgroundOn()))
	{
		CloseLiveBackground();

		return true;
	}
	if (m_liveBackgroundLast)
	{
		m_liveBackgroundLast = false;

		return true;
	}

	return CanBeClosedBasedUponTutorial(Tutorial.E_Progress.InPhotoStudio);
}

protected override void OnOpen()
{
	// The camera subscription keeps the camera button's label in step with alignment changes made
	// elsewhere; OnClosed removes it.
	SetCameraAlign(Player.Instance.BlackBoard.Desire.OrbitCamera.ECameraAllign);
	GameCamera.Instance.CameraTransformUpdate += OnCameraChanged;
}

protected override void OnClosed()
{
	if (GameCamera.Instance != null)
	{
		GameCamera.Instance.CameraTransformUpdate -= OnCameraChanged;
	}
}


private void RefreshPhotosCounter()
{
	// 0 hides the counter and disables the album button; 1 to 99 shows the number; 100 or more
	// shows "99+".
	if (PhotoStudio.Instance.modelPhotosCounter > 0)
	{
		if (99 < PhotoStudio.Instance.modelPhotosCounter)
		{
			m_PhotosCounter.Text = "99+";
		}
		else
		{
			m_PhotosCounter.Text = PhotoStudio.Instance.modelPhotosCounter.ToString();
		}
		m_PhotosCounter.IsVisible = true;
	}
	else
	{
		m_ButtonPhotoAlbum.IsEnabled = false;
		m_PhotosCounter.IsVisible = false;
	}
}

private void OnShowPhotoStudio(bool show)
{
	m_PhotoBackgroundInventory.Show(show);
	RefreshPhotosCounter();
}

/// <summary>
/// The object is activated first because Unity cannot start a coroutine on an inactive GameObject.
/// The achievement is reported only for a logged-in user who has not yet unlocked it.
/// </summary>
private void OnSavedPhoto()
{
	Analytics.ReportPhotoTaken(model.ProductInfo.ProductId, PhotoStudio.Instance.modelPhotosCounter,  model.TimeSinceBuildStarted);	
	gameObject.SetActive(true);
	StartCoroutine(PlayNewPhotoAnim());
	if(GameAchievements.Instance.IsUserLogged()
		 && GameAchievements.Instance.IsAchievementUnlocked(E_AchievementID.CreatePhoto) == false)
	{
		GameAchievements.Instance.ReportAchievement(E_AchievementID.CreatePhoto,100,this.Frontend,true);
	}
}

private void OnHideGuiOnPhotoStudio(bool hide)
{
	// While the tutorial is in progress, the GUI is never hidden or shown from here.
	if(tutorial.inProgress)
	{
		return;
	}

	GuiTransformInterpolator interpolator = null;

	interpolator = GuiTransformInterpolator.FindByName(m_ToggleFov,
			PhotoStudio.HIDE_GUI_INTERPOLATOR_NAME);
	if (null != interpolator)
	{
		interpolator.Play(hide, false);
	}

	interpolator = GuiTransformInterpolator.FindByName(m_SliderFov,
			PhotoStudio.HIDE_GUI_INTERPOLATOR_NAME);
	// The slider is animated only when visible, so a hidden slider is not moved into view.
	if (null != interpolator && m_SliderFov.IsVisible)
	{
		interpolator.Play(hide, false);
	}

	interpolator = GuiTransformInterpolator.FindByName(m_ButtonPhotoAlbum,
			PhotoStudio.HIDE_GUI_INTERPOLATOR_NAME);
	if (null != interpolator)
	{
		interpolator.Play(hide, false);
	}

	interpolator = GuiTransformInterpolator.FindByName(m_ButtonResetZoom,
			PhotoStudio.HIDE_GUI_INTERPOLATOR_NAME);
	if (null != interpolator)
	{
		interpolator.Play(hide, false);
	}

	interpolator = GuiTransformInterpolator.FindByName(m_ButtonShoot,
			PhotoStudio.HIDE_GUI_INTERPOLATOR_NAME);
	if (null != interpolator)
	{
		interpolator.Play(hide, false);
	}

	interpolator = GuiTransformInterpolator.FindByName(m_ButtonAnimActions,
			PhotoStudio.HIDE_GUI_INTERPOLATOR_NAME);
	if (null != interpolator)
	{
		interpolator.Play(hide, false);
	}

	interpolator = GuiTransformInterpolator.FindByName(m_ToggleCrossSection,
			PhotoStudio.HIDE_GUI_INTERPOLATOR_NAME);
	if (null != interpolator)
	{
		interpolator.Play(hide, false);
	}

	interpolator = GuiTransformInterpolator.FindByName(m_ButtonCamera,
			PhotoStudio.HIDE_GUI_INTERPOLATOR_NAME);
	if (null != interpolator)
	{
		interpolator.Play(hide, false);
	}

	interpolator = GuiTransformInterpolator.FindByName(m_Scroller,
			PhotoStudio.HIDE_GUI_INTERPOLATOR_NAME);
	if (null != interpolator)
	{
		interpolator.Play(hide, false);
	}

	interpolator = GuiTransformInterpolator.FindByName(m_Background,
			PhotoStudio.HIDE_GUI_INTERPOLATOR_NAME);
	if (null != interpolator)
	{
		interpolator.Play(hide, false);
	}

	interpolator = GuiTransformInterpolator.FindByName(m_LabelCaption,
			PhotoStudio.HIDE_GUI_INTERPOLATOR_NAME);
	if (null != interpolator)
	{
		interpolator.Play(hide, false);
	}
}

private void OnPhotoStudioInputStart()
{
	m_GuiHideTouch = true;
}

/// <summary>
/// Only when OnUpdate has not yet reacted to the touch and no timer runs, the FOV toggle is
/// switched off, which in turn hides the slider in OnUpdate.
/// </summary>
private void OnPhotoStudioInputEnd()
{
	m_GuiHideTouch = false;

	if (m_GuiHidden == false && m_HideGuiTimer <= 0.0f && m_ShowGuiTimer <= 0.0f)
	{
		m_ToggleFov.Value = false;
	}
}

private void OpenPhotoAlbum()
{
	// Keeps the current FOV when this menu hides for the album; the album name falls back to the
	// model object's name when PackageName is empty.
	DisableResetFOV();

	string albumName = (model.AssetBundleInfo.PackageName.Length > 0) ? (model.AssetBundleInfo.PackageName) : ((Object)model).name;
	PhotoEditor.Instance.Show(true, Frontend, model.AssetBundleInfo.DisplayNameId, albumName);
}

private void CloseLiveBackground()
{
	SwitchToLiveBackground(false, false);
}

/// <summary>
/// Disables the close button and scroller until the close button's interpolator reports done, in
/// either direction; the handlers added here are removed in that callback. If that interpolator is
/// missing, both controls keep their state. The scroller plays in the opposite direction. Switching
/// on asks the camera background only when it is not already live, while switching off always calls
/// it.
/// </summary>
public void SwitchToLiveBackground(bool liveBackgroundOn, bool immediately)
{
	m_liveBackgroundOn = liveBackgroundOn;

	GuiTransformInterpolator interpolator = null;

	interpolator = GuiTransformInterpolator.FindByName(m_CloseLiveBackground,
	                                                   PhotoStudio.SWITCH_TO_LIVE_BCKG_INTERPOLATOR_NAME);
	if (null != interpolator)
	{
		interpolator.InterpolatorDone += OnSwitchToLiveBackgroundInterpolatorDone;
		interpolator.InterpolatorReverseDone += OnSwitchToLiveBackgroundInterpolatorDone;

		m_CloseLiveBackground.IsEnabled = false;
		m_Scroller.IsEnabled = false;

		interpolator.Play(liveBackgroundOn, immediately);
	}

	interpolator = GuiTransformInterpolator.FindByName(m_Scroller,
	                                                   PhotoStudio.SWITCH_TO_LIVE_BCKG_INTERPOLATOR_NAME);
	if (null != interpolator)
	{
		interpolator.Play(!liveBackgroundOn, immediately);
	}

	if (liveBackgroundOn)
	{
		m_liveBackgroundLast = m_liveBackgroundOn;
		
		if (GameCamera.Instance && GameCamera.Instance.Background &&
			!GameCamera.Instance.Background.IsLiveBackgroundOn())
		{
			GameCamera.Instance.Background.TurnOnLiveBackground(liveBackgroundOn, false);
		}
	}
	else if (GameCamera.Instance && GameCamera.Instance.Background)
	{
		GameCamera.Instance.Background.TurnOnLiveBackground(liveBackgroundOn, false);
	}
}

private void OnSwitchToLiveBackgroundInterpolatorDone(GuiTransformInterpolator interpolator)
{
	interpolator.InterpolatorDone -= OnSwitchToLiveBackgroundInterpolatorDone;
	interpolator.InterpolatorReverseDone -= OnSwitchToLiveBackgroundInterpolatorDone;

	m_CloseLiveBackground.IsEnabled = true;
	m_Scroller.IsEnabled = true;
	// -1 clears any background selection made before the switch.
	m_Scroller.Selection = -1;
}

private void ShootPhoto()
{
	// Re-enabled by ResetPhotoAnimation once the photo animation ends or the menu hides.
	m_ButtonShoot.IsEnabled = false;
	m_ButtonPhotoAlbum.IsEnabled = false;

	PhotoStudio.Instance.CreatePhoto(m_Flash, Frontend);
	m_FirstPhotoTaken = true;
}

private void ResetZoom()
{
	sliderValue = 0.5f;
	m_BlackBoard.Desire.ResetPan = true;
	m_BlackBoard.Desire.ResetZoom = true;
}

public void DisableResetFOV()
{
	m_CanResetFov = false;
}

private void OnPhotoRenderTargetIsReady(Texture texture)
{
	// A fresh copy per photo keeps the texture off the shared original material; the full texture
	// is mapped and the image is centred on the canvas at full alpha.
	m_CapturedPhotoImage.Material = new Material(m_OriginalCapturedPhotoMat);
	m_CapturedPhotoImage.Material.SetTexture("_MainTex", texture);
	m_CapturedPhotoImage.Mapping = new Rect(0, 0, 1, 1);

	Rect rect = m_CapturedPhotoImage.GuiTransform.LocalPosition;
	rect.center = Frontend.Canvas.Size / 2.0f;
	m_CapturedPhotoImage.GuiTransform.LocalPosition = rect;
	m_CapturedPhotoImage.IsVisible = true;
	m_CapturedPhotoImage.FadeAlpha = 1.0f;
}

private IEnumerator PlayNewPhotoAnim()
{
	// Passes the album button's centre, 5% of the image's scale, -170 and the current scale; after
	// the animation's full duration, state is restored, the counter refreshed and the PhotoStudio
	// object deactivated.
	m_HiddingImageAnimation.Start(m_ButtonPhotoAlbum.GuiTransform.LocalPosition.center, 
									m_CapturedPhotoImage.GuiTransform.LocalScale * 0.05f, 
									-170.0f, 
									m_CapturedPhotoImage.GuiTransform.LocalScale);

	yield return new WaitForSeconds(m_HiddingImageAnimation.TotalDuration);

	ResetPhotoAnimation();
	RefreshPhotosCounter();
	PhotoStudio.Instance.gameObject.SetActive(false);
}


private void ResetPhotoAnimation()
{
	m_CapturedPhotoImage.IsVisible = false;
	m_CapturedPhotoImage.Material = m_OriginalCapturedPhotoMat;
	m_ButtonShoot.IsEnabled = true;
	m_ButtonPhotoAlbum.IsEnabled = true;
}

protected override void OnAdvanceTutorial(Tutorial.E_Progress progress, bool stepCompleted, bool advanceImmediately)
{
	// Before End the shoot hint shows until the first photo is taken. From End on, it is hidden
	// and the close button is enabled.
	if(progress < Tutorial.E_Progress.End)
	{
		if(m_FirstPhotoTaken)
		{
			m_ShootHint.IsVisible = false;
		}
		else
		{
			m_ShootHint.IsVisible = true;
		}
	}
	else
	{
		m_ButtonCloseInventory.IsEnabled = true;
		m_ShootHint.IsVisible = false;
	}
}

private void OnCameraChanged(Camera camera)
{
	SetCameraAlign(Player.Instance.BlackBoard.Desire.OrbitCamera.ECameraAllign);
}

private void OnCameraClicked(GuiButton button)
{
	// Cycles to the next alignment; SetCameraAlign writes it to the BlackBoard and updates the
	// label only when its text id changed.
	SetCameraAlign(E_CameraAlignExtension.Next(Player.Instance.BlackBoard.Desire.OrbitCamera.ECameraAllign, false));
}

private void SetCameraAlign(E_CameraAlign align)
{
	Player.Instance.BlackBoard.Desire.OrbitCamera.ECameraAllign = align;

	int newTextID = Player.Instance.BlackBoard.Desire.OrbitCamera.ECameraAllign.ToTextID();
	if(newTextID != m_ButtonCamera.TextID)
	{
		m_ButtonCamera.TextID = newTextID;
	}
}
}
