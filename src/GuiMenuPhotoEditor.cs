/*
 * Drives the photo editor menu as a state machine over six states. Browse and Manage show the
 * photo director group, while Detail, Effects, Borders and Fullscreen show the editor group.
 * Buttons and the public entry points all go through ChangeState, which sets each group's
 * visibility from the target state, hides the effect and border panels, runs setup for that state,
 * then stores the old state in m_PreviousState. The selected photo, effect and border live on the
 * PhotoEditor singleton and are shared with the rest of the editor.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GuiMenuPhotoEditor : GuiMenu
{
	private enum E_PhotoEditorState
	{
		Browse,
		Manage,
		Detail,
		Effects,
		Borders,
		Fullscreen
	}

	/// <summary>
	/// Read only when the fullscreen zoom finishes reversing, so it must still hold the state that
	/// was active before Fullscreen was entered.
	/// </summary>
	E_PhotoEditorState m_State = E_PhotoEditorState.Browse;
	E_PhotoEditorState m_PreviousState = E_PhotoEditorState.Detail;

	/// <summary>
	/// Text ids given to the director caption in Browse and Manage respectively.
	/// </summary>
	const int BROWSE_PHOTOS_CAPTION = 1052;
	const int DELETE_PHOTOS_CAPTION = 1053;

	[HideInInspector]
	public GuiImage m_PictureImage;
	[HideInInspector]
	public GuiScroller m_EditedPhotoGroup;
	[HideInInspector]
	public Rect m_OriginalPositionRect;
	[HideInInspector]
	public GuiGroup m_PhotoEditorGroup;
	[HideInInspector]
	public GuiGroup m_PhotoDirectorGroup;

	GuiButton m_ButtonFullscreen;
	GuiImage m_ImageFullscreen;
	GuiButton m_ButtonManage;
	GuiButton m_ButtonShare;
	GuiButton m_ButtonEffects;
	GuiButton m_ButtonBorders;
	GuiText m_ModelNameCaption;
	GuiText m_CaptionDirector;
	GuiGroup m_EditButtonsGroup;
	GuiGroup m_EditEffectsGroup;
	public GuiGroup m_MainButtonsGroup;

	GuiPhotoBorderInventory m_PhotoBordersInventory;
	GuiPhotoEffectsInventory m_PhotoEffectsInventory;
	GuiPhotoEditorPhotosInventory m_PhotoEditorPhotosInventory;

	GuiTransformInterpolator m_MainButtonsAnim;
	GuiTransformInterpolator m_FullScreenZoomAnim;
	GuiTransformInterpolator m_FullScreenMoveAnim;

	/// <summary>
	/// True only while the menu is in Manage.
	/// </summary>
	public bool tapToDeletePhoto
	{
		get { return m_State == E_PhotoEditorState.Manage; }
	}
	public GuiPhotoEffectsInventory photoEffectsInventory
	{
		get { return m_PhotoEffectsInventory; }
	}
	public GuiPhotoBorderInventory photoBorderInventory
	{
		get { return m_PhotoBordersInventory; }
	}

	protected override void	OnInitialize()
	{
		base.OnInitialize();

		m_buttonBack = this.GetChild<GuiButton>("/HideGui/CloseButton", true);
		m_EditedPhotoGroup = this.GetChild<GuiScroller>("EditedPhotoGroup");
		m_ButtonManage = this.GetChild<GuiButton>("button_Manage");
		m_ButtonEffects = this.GetChild<GuiButton>("button_Effects");
		m_ButtonBorders = this.GetChild<GuiButton>("button_Frames");
		m_ButtonShare = this.GetChild<GuiButton>("button_Share");
		m_ButtonFullscreen = this.GetChild<GuiButton>("ButtonFullscreen");
		m_ImageFullscreen = this.GetChild<GuiImage>("ImageFullscreen");
		m_ModelNameCaption = this.GetChild<GuiText>("Caption");
		m_CaptionDirector = this.GetChild<GuiText>("CaptionDirector");
		m_PhotoEditorGroup = this.GetChild<GuiGroup>("PhotoEditor");
		m_PhotoDirectorGroup = this.GetChild<GuiGroup>("PhotoDirector");
		m_MainButtonsGroup = this.GetChild<GuiGroup>("PhotoDirector/MainButtonsGroup");
		m_EditButtonsGroup = this.GetChild<GuiGroup>("PhotoEditor/MainButtonsGroup");
		m_EditEffectsGroup = this.GetChild<GuiGroup>("PhotoEditor/EditGroup");

		// Played forward to hide the director's main buttons on entering Manage, and reversed on
		// returning from Manage to Browse.
		m_MainButtonsAnim = GuiTransformInterpolator.FindByName(m_MainButtonsGroup, "DoPrdeleAZ5");
		m_FullScreenZoomAnim = GuiTransformInterpolator.FindByName(m_ButtonFullscreen, "ScaleIn");
		m_FullScreenMoveAnim = GuiTransformInterpolator.FindByName(m_ButtonFullscreen, "MoveIn");

		m_PhotoEditorGroup.IsVisible = false;
		m_PhotoDirectorGroup.IsVisible = true;

		// Local rect of the edited-photo scroller saved at start-up; the fullscreen move target is
		// taken from the scroller's rect centre instead.
		m_OriginalPositionRect = m_EditedPhotoGroup.GuiTransform.LocalPosition;

		m_buttonBack.Released = (GuiButton button) => { ButtonBack(); };
		m_ButtonManage.Released = (GuiButton button) => { ButtonManagePhotos(); };
		// The fullscreen button acts as back, so tapping the fullscreen image starts the reverse
		// zoom through ButtonBack.
		m_ButtonFullscreen.Released = (GuiButton button) => { ButtonBack(); };
		m_ButtonEffects.Released = (GuiButton button) => { ButtonEffects(); };
		m_ButtonBorders.Released = (GuiButton button) => { ButtonBorders(); };
		m_ButtonShare.Released = (GuiButton button) => { ButtonShare(); };

		// When the zoom-out ends, the menu returns to the state it had before Fullscreen, and
		// ChangeState then records Fullscreen as the previous state.
		m_FullScreenZoomAnim.InterpolatorReverseDone += (GuiTransformInterpolator interpolator) =>
			ChangeState(m_PreviousState);

		// Each inventory is the first matching component among this menu's children, inactive ones
		// included, and this menu initializes it; if none exists the field stays null.
		GuiPhotoBorderInventory[] inventoryBorder = GetComponentsInChildren<GuiPhotoBorderInventory>(true);
		m_PhotoBordersInventory = inventoryBorder.Length > 0 ? inventoryBorder[0] : null;
		if (null != m_PhotoBordersInventory)
		{
			m_PhotoBordersInventory.OnInitialize();
		}

		GuiPhotoEffectsInventory[] inventoryEffects = GetComponentsInChildren<GuiPhotoEffectsInventory>(true);
		m_PhotoEffectsInventory = inventoryEffects.Length > 0 ? inventoryEffects[0] : null;
		if (null != m_PhotoEffectsInventory)
		{
			m_PhotoEffectsInventory.OnInitialize();
		}

		GuiPhotoEditorPhotosInventory[] inventoryPhotosEditor = GetComponentsInChildren<GuiPhotoEditorPhotosInventory>(true);
		m_PhotoEditorPhotosInventory = inventoryPhotosEditor.Length > 0 ? inventoryPhotosEditor[0] : null;
		if (null != m_PhotoEditorPhotosInventory)
		{
			m_PhotoEditorPhotosInventory.OnInitialize();
		}

		// Subscribed here and removed in OnDeinitialize.
		PhotoEditor.Instance.ShowPhotoEditor += OnShowPhotoEditor;

		// Assigned directly rather than through ChangeState, so no visibility or animation work
		// runs here; OnVisible does the full switch to Browse.
		m_State = E_PhotoEditorState.Browse;
	}

	protected override void OnDeinitialize()
	{
		if (null != PhotoEditor.Instance)
		{
			PhotoEditor.Instance.ShowPhotoEditor -= OnShowPhotoEditor;
		}

		base.OnDeinitialize();
	}

	protected override void OnVisible()
	{
		base.OnVisible();

		// Every time the menu becomes visible it resets to Browse, which also clears the shared
		// photo, border and effect selections.
		ChangeState(E_PhotoEditorState.Browse);
	}

	protected override void OnHidden()
	{
		base.OnHidden();
	}

	protected override bool OnEscape()
	{
		// Only a key-up escape goes back; any other event type returns false.
		if(GuiEvent.Current.EventType == GuiEvent.Type.KeyUp)
		{
			ButtonBack();
			return true;
		}

		return false;
	}

	public void ShowFullscreenImage(ItemPhoto item)
	{
		// The material is set before the state change so the zoom-in already shows this photo.
		m_ImageFullscreen.Material = item.materialRender;
		ChangeState(E_PhotoEditorState.Fullscreen);	
	}

	/// <summary>
	/// item is an index into the edited-photo scroller. After selecting it, the Scrolled callback
	/// is invoked by hand if it is set, so its listeners react as if the user had scrolled; then
	/// the menu enters Detail.
	/// </summary>
	public void ShowPhotoEdit(int item)
	{
		m_EditedPhotoGroup.SetSelection(item, false, true);
		if (m_EditedPhotoGroup.Scrolled != null)
			m_EditedPhotoGroup.Scrolled();
		ChangeState(E_PhotoEditorState.Detail);
	}

	public void AllPhotosDeleted()
	{
		// In the level named hub the whole photo editor is hidden; in any other level the menu
		// goes back to Browse.
		if (Application.loadedLevelName == "hub")
		{
			PhotoEditor.Instance.Show(false, Frontend, 0, string.Empty);
		}
		else
		{
			ChangeState(E_PhotoEditorState.Browse);
		}
	}

	/// <summary>
	/// Re-renders the icons and reselects the current entry for an open Effects or Borders panel
	/// without changing state; in any other state it does nothing.
	/// </summary>
	public void RefreshState()
	{
		switch (m_State)
		{
			case GuiMenuPhotoEditor.E_PhotoEditorState.Effects:
				PhotoEditor.Instance.RenderEffectIcons();
				m_PhotoEffectsInventory.Show(true);
				m_PhotoEffectsInventory.SelectScrollerItemByEffectId(PhotoEditor.Instance.selectedPhotoEffectId);
				break;
			case GuiMenuPhotoEditor.E_PhotoEditorState.Borders:
				PhotoEditor.Instance.RenderBorderIcons();
				m_PhotoBordersInventory.Show(true);
				m_PhotoBordersInventory.SelectScrollerItemByBorderId(PhotoEditor.Instance.selectedPhotoBorderId);
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Sets the model caption from the given id, shows or hides the photo list for the package, and
	/// closes both the effect and border panels.
	/// </summary>
	void OnShowPhotoEditor(bool show, int modelNameId, string packageName)
	{
		m_ModelNameCaption.TextID = modelNameId;

		m_PhotoEditorPhotosInventory.Show(show, packageName);
		m_PhotoEffectsInventory.Show(false);
		m_PhotoBordersInventory.Show(false);
	}

	/// <summary>
	/// Visibility depends only on newState. For example, going to Effects makes the editor group
	/// and edit group visible, hides the director group and the fullscreen parts, and the switch
	/// below reopens the effects panel.
	/// </summary>
	void ChangeState(E_PhotoEditorState newState)
	{
		m_buttonBack.IsVisible = newState != E_PhotoEditorState.Fullscreen;
		m_EditButtonsGroup.IsVisible = newState == E_PhotoEditorState.Detail;
		m_EditEffectsGroup.IsVisible = newState == E_PhotoEditorState.Borders || newState == E_PhotoEditorState.Effects;
		m_ButtonFullscreen.IsVisible = newState == E_PhotoEditorState.Fullscreen;
		m_ImageFullscreen.IsVisible = newState == E_PhotoEditorState.Fullscreen;
		m_PhotoEditorGroup.IsVisible = newState == E_PhotoEditorState.Borders || newState == E_PhotoEditorState.Effects || newState == E_PhotoEditorState.Detail || newState == E_PhotoEditorState.Fullscreen;
		m_PhotoDirectorGroup.IsVisible = newState == E_PhotoEditorState.Manage || newState == E_PhotoEditorState.Browse;

		// Both panels are hidden first, so after the switch only the one reopened for Effects or
		// Borders is showing.
		m_PhotoEffectsInventory.Show(false);
		m_PhotoBordersInventory.Show(false);

		switch (newState)
		{
			case E_PhotoEditorState.Browse:
				// Coming back from Manage reverses the button-hiding animation and reapplies the
				// grid's current selection.
				if (m_State == E_PhotoEditorState.Manage)
				{
					PlayMainButtonsHidingAnim(true);
					m_PhotoEditorPhotosInventory.scrollerGrid.SetSelection(m_PhotoEditorPhotosInventory.scrollerGrid.Selection, true);
				}
				// Leaving Detail for Browse saves the edited photo's thumbnail.
				if (m_State == E_PhotoEditorState.Detail)
				{
					UpdatePhotoThumbnail();
				}

				// Browse clears the photo, border and effect selections held by PhotoEditor.
				PhotoEditor.Instance.selectedItemPhoto = null;
				PhotoEditor.Instance.selectedPhotoBorder = null;
				PhotoEditor.Instance.selectedPhotoEffect = null;

				m_CaptionDirector.TextID = BROWSE_PHOTOS_CAPTION;
				break;
			case E_PhotoEditorState.Manage:
				m_PhotoEditorPhotosInventory.scrollerGrid.SetSelection(m_PhotoEditorPhotosInventory.scrollerGrid.Selection, true);
				PlayMainButtonsHidingAnim(false);

				m_CaptionDirector.TextID = DELETE_PHOTOS_CAPTION;
				break;
			case E_PhotoEditorState.Detail:
				break;
			case E_PhotoEditorState.Effects:
				PhotoEditor.Instance.RenderEffectIcons();
				m_PhotoEffectsInventory.Show(true);
				m_PhotoEffectsInventory.SelectScrollerItemByEffectId(PhotoEditor.Instance.selectedPhotoEffectId);
				break;
			case E_PhotoEditorState.Borders:
				PhotoEditor.Instance.RenderBorderIcons();
				m_PhotoBordersInventory.Show(true);
				m_PhotoBordersInventory.SelectScrollerItemByBorderId(PhotoEditor.Instance.selectedPhotoBorderId);
				break;
			case E_PhotoEditorState.Fullscreen:
				// Plays the fullscreen animations forward; going back reverses them, and the state
				// change waits for the zoom's reverse-done event.
				PlayFullscreenShowAnim(false);
				break;
			default:
				break;
		}

		// Must come after the switch, because the branches above compare against the old m_State.
		m_PreviousState = m_State;
		m_State = newState;
	}

	void PlayMainButtonsHidingAnim(bool reverse)
	{
		// Interpolators are initialized lazily on their first play.
		if (!m_MainButtonsAnim.initialized)
		{
			m_MainButtonsAnim.Initialize();
		}

		m_MainButtonsAnim.Play(reverse, false);
	}

	void PlayFullscreenShowAnim(bool reverse)
	{
		if (!m_FullScreenZoomAnim.initialized)
		{
			m_FullScreenZoomAnim.Initialize();
		}

		// The move target is computed once, on first initialization: the fullscreen button's rect
		// moved so its centre matches the edited-photo group's centre. For example, a 100x100
		// button and a group centred at (400,300) give a 100x100 target centred at (400,300).
		if (!m_FullScreenMoveAnim.initialized)
		{
			m_FullScreenMoveAnim.Initialize();
			Rect targetRect = m_ButtonFullscreen.GuiTransform.LocalPosition;
			targetRect.center = m_EditedPhotoGroup.GuiTransform.LocalPosition.center;
			m_FullScreenMoveAnim.SetTargetPos(targetRect);
		}

		m_FullScreenZoomAnim.Play(reverse, false);
		// The move animation is given the opposite direction flag to the zoom.
		m_FullScreenMoveAnim.Play(!reverse, false);
	}

	void UpdatePhotoThumbnail()
	{
		ItemPhoto selectedItemPhoto = PhotoEditor.Instance.selectedItemPhoto;
		if (selectedItemPhoto != null)
		{
			// The thumbnail is upgraded and saved before the full-size material and texture
			// references are cleared.
			selectedItemPhoto.UpgradeAndSaveThumbnail();
			selectedItemPhoto.materialFull = null;
			selectedItemPhoto.textureFull = null;
		}
	}

	/// <summary>
	/// Opens fullscreen for the shared selected photo and does nothing when no photo is selected.
	/// </summary>
	void ButtonPicture()
	{
		ItemPhoto selectedItemPhoto = PhotoEditor.Instance.selectedItemPhoto;
		if (selectedItemPhoto != null)
		{
			ShowFullscreenImage(selectedItemPhoto);
		}
	}

	void ButtonEffects()
	{
		ChangeState(E_PhotoEditorState.Effects);
	}

	void ButtonBorders()
	{
		ChangeState(E_PhotoEditorState.Borders);
	}

	/// <summary>
	/// Each press goes up one level: Browse closes the editor, Manage and Detail return to Browse,
	/// and Effects and Borders return to Detail. Fullscreen only starts the reverse animation; the
	/// state changes when the zoom's reverse-done event fires.
	/// </summary>
	void ButtonBack()
	{
		switch (m_State)
		{
			case E_PhotoEditorState.Browse:
				PhotoEditor.Instance.Show(false, Frontend, 0, string.Empty);
				break;
			case E_PhotoEditorState.Manage:
				ChangeState(E_PhotoEditorState.Browse);
				break;
			case E_PhotoEditorState.Detail:
				ChangeState(E_PhotoEditorState.Browse);
				break;
			case E_PhotoEditorState.Effects:
				ChangeState(E_PhotoEditorState.Detail);
				break;
			case E_PhotoEditorState.Borders:
				ChangeState(E_PhotoEditorState.Detail);
				break;
			case E_PhotoEditorState.Fullscreen:
				PlayFullscreenShowAnim(true);
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Achievement progress is reported as soon as the popup is pushed, not after any share result.
	/// </summary>
	void ButtonShare()
	{
		Frontend.PushView<GuiViewPopupShare>();
		ProcessAchievements();
	}

	/// <summary>
	/// Each call adds a fixed step to the stored progress: 5 for ShareTwentyPhotos, so 20 shares go
	/// from 0 to 100, and 1 for ShareHundredPhotos, so 35 becomes 36. Each achievement is reported
	/// only while it is still locked.
	/// </summary>
	void ProcessAchievements()
	{
		if (!GameAchievements.Instance.IsAchievementUnlocked(E_AchievementID.SharePhoto))
		{
			GameAchievements.Instance.ReportAchievement(E_AchievementID.SharePhoto, 100f, Frontend, true);
		}

		float progress20 = GameAchievements.Instance.GetAchievementProgress(E_AchievementID.ShareTwentyPhotos);
		progress20 += 5f;
		if (!GameAchievements.Instance.IsAchievementUnlocked(E_AchievementID.ShareTwentyPhotos))
		{
			GameAchievements.Instance.ReportAchievement(E_AchievementID.ShareTwentyPhotos, progress20, Frontend, true);
		}

		float progress100 = GameAchievements.Instance.GetAchievementProgress(E_AchievementID.ShareHundredPhotos);
		progress100 ++;
		if (!GameAchievements.Instance.IsAchievementUnlocked(E_AchievementID.ShareHundredPhotos))
		{
			GameAchievements.Instance.ReportAchievement(E_AchievementID.ShareHundredPhotos, progress100, Frontend, true);
		}
	}

	void ButtonManagePhotos()
	{
		ChangeState(E_PhotoEditorState.Manage);
	}

	/// <summary>
	/// Unity runs this as a coroutine because it returns IEnumerator. Waiting for the end of the
	/// frame delays the work; on regaining focus it refreshes the photo list, re-renders the border
	/// and effect icons, and reapplies the selected photo's effect and border.
	/// </summary>
	IEnumerator OnApplicationFocus(bool focus)
	{
		yield return new WaitForEndOfFrame();

		if (focus)
		{
			m_PhotoEditorPhotosInventory.RefreshState();
			PhotoEditor.Instance.RenderBorderIcons();
			PhotoEditor.Instance.RenderEffectIcons();

			var item = PhotoEditor.Instance.selectedItemPhoto;
			if (item != null)
			{
				// Passes the photo's current effect and border ids back in as desired values so
				// they are applied again.
				item.SetDesiredEffect(item.effectId);
				item.SetDesiredBorder(item.borderId);
			}
		}
	}
}
