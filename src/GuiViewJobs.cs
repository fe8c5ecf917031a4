/*
 * Lets the player switch between up to MAX_JOBS saved jobs of the current model, shown as a
 * GuiCoreList fed through IGuiListDataProvider. On open it reads the current slot and the
 * used-slot count from GameSave. It then points a camera-capture component at a RenderTexture,
 * which serves as the live thumbnail of the current slot, and loads stored thumbnails for the
 * other slots. Clicking another slot runs ChangeJob_Coroutine, which saves the current job and a
 * PNG snapshot of it. It then either reloads the model from the chosen slot behind a Fader or
 * resets the model. OnClosed restores camera rotation and frees the thumbnails.
 */
using UnityEngine;
using System.Collections;

public sealed class GuiViewJobs : GuiView, IGuiListDataProvider
{
	public const int	MAX_JOBS = 5;
	private const string	FADER = "Fader";
	public Texture2D	m_ThumbnailPlaceholder = null;

	private	Model				m_Model = null;
	private string				m_ModelName;
	private int					m_CurrentJob = 0;
	private int					m_JobsCount = 0;
	
	private GuiCoreList			m_List = null;
	private Fader				m_Fader;
	private Texture[]			m_Thumbnails = null;
	private Rect[]				m_Mapping	= null;
	private bool				m_CameraWasRotating = false;
	MFCaptureCameraFX			m_CameraCapture = null;
	RenderTexture				m_CameraCaptureTarget = null;

	public GuiViewJobs() : base()
	{
		
	}

	void		IGuiListDataProvider.UpdateRenderer(int index, GuiBehaviour renderer)
	{
		GuiJobRenderer	jobRenderer = (GuiJobRenderer)renderer;
		// A slot is enabled when it is used or is the one "create" slot (index == m_JobsCount),
		// but not when it is current. Example: count 2, current 0 gives slots 1 and 2 enabled, 0
		// current, and 3 and 4 disabled.
		jobRenderer.IsEnabled = ((index <= m_JobsCount) && (index != m_CurrentJob));
		jobRenderer.IsCurrent = (index == m_CurrentJob);
		jobRenderer.Type = DeduceType(index);
		// Only used slots have a texture; the others get the full 0..1 mapping.
		jobRenderer.Texture = index < m_JobsCount ? m_Thumbnails[index] : null;
		jobRenderer.Mapping = index < m_JobsCount ? m_Mapping[index] : new Rect(0, 0, 1, 1);
	}
	/// <summary>
	/// The list always has MAX_JOBS rows whatever the used count; DeduceType decides how each row
	/// looks.
	/// </summary>
	int			IGuiListDataProvider.ItemsCount { get { return MAX_JOBS; } }

	protected override void	OnInitialize()
	{
		base.OnInitialize();

		m_List = this.GetChild<GuiCoreList>(true);
		m_List.DataProvider = this;
		m_List.ItemReleased += OnItemClicked;
		m_Fader = new Fader(this.GetChild<GuiImage>(FADER, true));

		m_CameraCapture = Camera.main.gameObject.GetComponent<MFCaptureCameraFX>();
		if (m_CameraCapture == null)
			m_CameraCapture = Camera.main.gameObject.AddComponent<MFCaptureCameraFX>();
	}
	protected override void	OnDeinitialize()
	{
		m_Fader.ReleaseTexture();
		m_List.DataProvider = null;
		m_List.ItemReleased -= OnItemClicked;
		base.OnDeinitialize();
	}

	protected override void	OnOpen()
	{
		base.OnOpen();

		m_Model = Game.Instance.Model;
		// Saves are keyed by the asset bundle package name, or by the model object name when that
		// is null or empty.
		m_ModelName = !string.IsNullOrEmpty(m_Model.AssetBundleInfo.PackageName) ? m_Model.AssetBundleInfo.PackageName : m_Model.name;
		GameSave.GetModelSavesInfo(m_ModelName, out m_CurrentJob, out m_JobsCount);

		if (m_CameraCaptureTarget == null)
			m_CameraCaptureTarget = new RenderTexture(200, (int)(200 * ((float)Screen.height / Screen.width)), 0, RenderTextureFormat.ARGB32);
		m_CameraCapture.Target = m_CameraCaptureTarget;
		Camera.main.Render();

		m_Fader.UpdateTexture();
		PrepareThumbnails();
		m_List.Selection = m_CurrentJob;
		m_List.Invalidate();

		// The previous rotation state is kept so OnClosed can put it back; rotation is forced on
		// while this view is open.
		m_CameraWasRotating = GameCamera.Instance.autoRotate.isRotating;
		GameCamera.Instance.autoRotate.isRotating = true;
	}
	protected override void	OnClosed()
	{
		if (GameCamera.Instance != null)
			GameCamera.Instance.autoRotate.isRotating = m_CameraWasRotating;
		if (m_CameraCapture != null)
			m_CameraCapture.Target = null;

		ReleaseThumbnails();
		m_Model = null;
		// PrepareThumbnails returns early while m_Thumbnails is non-null, so it must be null here
		// for the next OnOpen to rebuild.
		m_Thumbnails = null;
		m_Mapping = null;
	
		base.OnClosed();
	}

	protected override void OnVisible()
	{
		base.OnVisible();
		SingletonMonoBehaviourPersistent<StaticHint>.Instance.ShowHint(6007, false, StaticHint.E_HintPriority.Low);
	}

	// EVENTS //
	private void	OnItemClicked(GuiCoreList list, GuiBehaviour renderer, int index)
	{
		// Clicking the current slot just closes the view.
		if (index == m_CurrentJob)
			this.Close();
		else
			Coroutines.Start(ChangeJob_Coroutine(index), false);
	}


	private IEnumerator	ChangeJob_Coroutine(int index)
	{
		// Ask user what he wishes (load a copy of current job or copy a current job)
		bool	load = true;
		bool	clear = false;
		// An index at or past the used count means a new slot, so a Yes/No/Cancel popup decides.
		// Cancel aborts before input is touched. No loads a cleared copy into the new slot. Yes
		// takes the else branches and resets the model in place.
		if (index >= m_JobsCount)
		{
			GuiViewPopupYesNoCancel	popup = AskUserIfDisassemblyOrClear(index);
			while (popup.IsOpen)
				yield return null;
			if (popup.Cancel)
				yield break ;
			load = popup.No;
			clear = true;
		}

		// Input stays disabled until the last line of the coroutine.
		InputManager.FlushInput();
		InputManager.Enabled = false;

		if (load)
		{
			m_Fader.FadeAlpha = 0;
			m_Fader.IsVisible = true;
			// Alpha rises 4 per second, so the fade takes about a quarter second; one extra frame
			// follows once it is fully opaque.
			while (m_Fader.FadeAlpha < 1)
			{
				m_Fader.FadeAlpha += Time.deltaTime * 4;
				yield return null;
			}
			yield return null;
		}
		else
			yield return GuiFader.FadeIn(0.25f);

		// The snapshot and both saves use the slot being left, so they must come before
		// m_CurrentJob changes.
		Texture2D	texture = CopyCameraCaptureTargetToTexture2D();
		float		ratio = GetThumbnailRatio();

		m_Model.Save_Json(m_CurrentJob);
		GameSave.SaveModelThumb(m_ModelName, m_CurrentJob, texture.EncodeToPNG());
		// This entry held the shared capture target, which is never destroyed, so replacing it
		// loses nothing.
		m_Thumbnails[m_CurrentJob] = texture;
		m_Mapping[m_CurrentJob] = GetThumbnailMapping(texture, ratio);
		m_CurrentJob = index;
		GameSave.SetCurrentModelSave(m_ModelName, m_CurrentJob);

		if (load)
		{
			m_List.Invalidate();

			// Handle reset (optional)
			if (clear)
			{
				// The reset job is saved under the new slot before ReloadModel runs, and the used
				// count grows so the new slot becomes "Used".
				yield return null;
				m_Model.ResetPaints();
				m_Model.ResetStickers();
				m_Model.Save_Json(m_CurrentJob);
				m_JobsCount++;
			}

			// Load
			GameCamera.Instance.autoRotate.isRotating = false;
			m_CameraCapture.enabled = false;
			yield return Game.Instance.ReloadModel();
			if (Game.Instance.AssemblyManual != null)
				Game.Instance.AssemblyManual.Show(false, false);

			// Update thumbnails
			if (clear)
			{
				// The used count changed, so the arrays are rebuilt at the new length.
				// ReleaseThumbnails nulls m_Thumbnails so that PrepareThumbnails does not return
				// early.
				ReleaseThumbnails();
				PrepareThumbnails();
			}
			else
			{
				// The stored thumbnail of the slot being entered is destroyed and replaced by the
				// live capture target. ReleaseTexture skips the placeholder and the capture
				// target.
				ReleaseTexture(m_Thumbnails[m_CurrentJob]);
				m_Thumbnails[m_CurrentJob] = m_CameraCaptureTarget;
				m_Mapping[m_CurrentJob] = GetThumbnailMapping(m_CameraCaptureTarget, ratio);
			}

			// Restore everything
			GameCamera.Instance.autoRotate.isRotating = true;
			m_CameraCapture.enabled = true;

			m_List.Invalidate();

			while (m_Fader.FadeAlpha > 0)
			{
				m_Fader.FadeAlpha -= Time.deltaTime * 4;
				yield return null;
			}
			m_Fader.IsVisible = false;
			// The fader image is rebuilt from the background of the newly loaded model.
			m_Fader.UpdateTexture();
		}
		else
		{
			yield return Game.Instance.ResetModel();
			GuiFader.FadeOut(0.25f);
		}

		InputManager.Enabled = true;
	}

	// ANCILLARY FUNCTIONS //
	private GuiJobRenderer.E_Type	DeduceType(int index)
	{
		// Example with a used count of 2: slots 0 and 1 are Used, slot 2 is Create, and slots 3
		// and 4 are Empty.
		if (index < m_JobsCount)
			return GuiJobRenderer.E_Type.Used;

		if (index == m_JobsCount)
			return GuiJobRenderer.E_Type.Create;

		return GuiJobRenderer.E_Type.Empty;
	}

	private void		PrepareThumbnails()
	{
		if (m_Thumbnails != null)
			return ;
		// The arrays hold one entry per used slot. The current slot shows the live capture target;
		// the others load from GameSave and fall back to the placeholder when missing.
		m_Thumbnails = new Texture[m_JobsCount];
		m_Mapping = new Rect[m_JobsCount];
		float	ratio = GetThumbnailRatio();
		for (int i = 0; i < m_JobsCount; ++i)
		{
			Texture	texture = i == m_CurrentJob ? (Texture)m_CameraCaptureTarget : GameSave.LoadModelThumb(m_ModelName, i);
			if (texture == null && m_ThumbnailPlaceholder != null)
				texture = m_ThumbnailPlaceholder;
			m_Thumbnails[i] = texture;
			m_Mapping[i] = GetThumbnailMapping(texture, ratio);
		}
	}
	
	private float	GetThumbnailRatio()
	{
		Vector2	size = m_List.ItemRenderer.GuiTransform.LocalPosition.size;
		// Width-to-height ratio of a list item, or 1 when the height is zero.
		return size.y > 0 ? size.x / size.y : 1;
	}

	private static Rect	GetThumbnailMapping(Texture thumbnail, float ratio)
	{
		// This gives a horizontally centred UV crop that matches the item ratio. Example: ratio
		// 1.5 and a 200x112 texture give 1.5*0.56 = 0.84, so the rect is x=0.08, width 0.84. A
		// null or zero-width texture uses the full rect.
		float	horizontal = thumbnail != null && thumbnail.width > 0 ? ratio * ((float)thumbnail.height / thumbnail.width) : 1;
		return new Rect((1 - horizontal) * 0.5f, 0, horizontal, 1);
	}

	private void		ReleaseThumbnails()
	{
		foreach (Texture currentThumbnail in m_Thumbnails)
			ReleaseTexture(currentThumbnail);
		m_Thumbnails = null;
	}

	private void		ReleaseTexture(Texture texture)
	{
		// The capture target and the placeholder are shared, so they are never destroyed here.
		if (texture == m_CameraCaptureTarget)
			return ;
		if (texture == m_ThumbnailPlaceholder)
			return ;
		Destroy(texture);
	}

	private Texture2D	CopyCameraCaptureTargetToTexture2D()
	{
		// ReadPixels reads from the active RenderTexture, which is reset to null afterwards.
		RenderTexture.active = m_CameraCaptureTarget;
		Vector2	size = m_List.ItemRenderer.GuiTransform.LocalPosition.size;
		// The width is cropped to the item ratio and capped at the target width. Example: 200x112
		// with ratio 1.5 gives min(200, 168) = 168, read from x = floor(16) = 16.
		int	width = size.y > 0 ? Mathf.Min(m_CameraCaptureTarget.width, (int)(m_CameraCaptureTarget.height * (size.x / size.y))) : m_CameraCaptureTarget.width;
		Texture2D	texture = new Texture2D(width, m_CameraCaptureTarget.height);
		texture.ReadPixels(new Rect(Mathf.Floor((m_CameraCaptureTarget.width - width) * 0.5f), 0, width, m_CameraCaptureTarget.height), 0, 0);
		texture.Apply();
		RenderTexture.active = null;
		return texture;
	}

	private GuiViewPopupYesNoCancel	AskUserIfDisassemblyOrClear(int index)
	{
		// Push view
		GuiViewPopupYesNoCancel	view = Frontend.PushView("Popup_DisassemblyOrClear") as GuiViewPopupYesNoCancel;

		// Position
		GuiBehaviour	popup = view.GetChild<GuiBehaviour>("/Group", false);

		Rect	popupRect = popup.GuiTransform.Position;

		Rect	itemRect = m_List.GetItemPosition(index);
		Vector2	offset = new Vector2((popupRect.width * 0.5f) + (itemRect.width * 0.1f), (popupRect.height * 0.5f) + (itemRect.height * 0.1f));

		// The popup centre sits left of the item by half the popup width plus 10% of the item
		// width. Its y follows the item centre, clamped so the popup stays inside the canvas
		// height with that margin.
		popupRect.center = new Vector2(itemRect.xMin - offset.x, Mathf.Clamp(itemRect.center.y, offset.y, Frontend.Canvas.Size.y - offset.y));

		popup.GuiTransform.LocalPosition = popup.GuiTransform.CanvasToLocalPosition(popupRect);

		// Return the yes / no
		return view;
	}

	// PROTOTYPAL INHERITANCE / SUBCLASSES //
	private struct	Fader
	{
		/// <summary>
		/// All state lives in readonly fields or in the referenced GuiImage, so copies of this
		/// struct act on the same image.
		/// </summary>
		private readonly GuiImage	m_Image;
		private readonly Material	m_CachedMaterial;
		private readonly Rect		m_CachedMapping;
		private readonly Color		m_CachedColor;
		/// <summary>
		/// This counter is shared by every Fader and keeps the names of generated materials
		/// distinct.
		/// </summary>
		private static int			m_NextMaterialIndex;

		public	Fader(GuiImage image)
		{
			m_Image = image;
			m_Image.FadeAlpha = 0;
			m_Image.IsVisible = false;
			m_CachedMaterial = m_Image.Material;
			m_CachedMapping = m_Image.Mapping;
			m_CachedColor = m_Image.Color;
		}

		public bool		IsVisible
		{
			get { return m_Image.IsVisible; }
			set { m_Image.IsVisible = value; }
		}
		public float	FadeAlpha
		{
			get { return m_Image.FadeAlpha; }
			set { m_Image.FadeAlpha = value; }
		}

		public void		UpdateTexture()
		{
			UpdateTexture(false);
		}
		public void		ReleaseTexture()
		{
			UpdateTexture(true);
		}
		private void	UpdateTexture(bool clean)
		{
			Material	materialToDestroy = null;
			// When cleaning, or when there is no camera or background texture, the cached original
			// look is restored. A new dimmed material with a copy of the background is made only
			// when the texture name differs from the current one; otherwise nothing changes.
			Texture		texture = !clean && GameCamera.Instance != null ? GameCamera.Instance.Background.BackgroundTexture : null;

			if (texture == null)
			{
				materialToDestroy = m_Image.Material;
				m_Image.Material = m_CachedMaterial;
				m_Image.Mapping = m_CachedMapping;
				m_Image.Color = m_CachedColor;
			}
			else if (texture.name != m_Image.Material.mainTexture.name)
			{
				materialToDestroy = m_Image.Material;
				Material	material = new Material(m_CachedMaterial);
				material.name = string.Format("{0}_{1}_{2}", m_CachedMaterial.name, texture.name, m_NextMaterialIndex);
				material.mainTexture = CloneTexture(texture);
				++m_NextMaterialIndex;
				m_Image.Material = material;
				m_Image.Mapping = new Rect(0, 0, 1, 1);
				m_Image.Color = new Color(0.4f, 0.4f, 0.4f);
			}

			// The replaced material owns its copied texture, so both are destroyed, but the cached
			// original never is.
			if (materialToDestroy != null && materialToDestroy != m_CachedMaterial)
			{
				Object.Destroy(materialToDestroy.mainTexture);
				Object.Destroy(materialToDestroy);
			}
		}

		private Texture2D	CloneTexture(Texture source)
		{
			if (source == null)
				return null;

			// The active buffers are saved because SetRenderTarget changes them; ReadPixels reads
			// from the temporary target that the blit filled.
			RenderBuffer	activeColorBuffer = Graphics.activeColorBuffer;
			RenderBuffer	activeDepthBuffer = Graphics.activeDepthBuffer;

			RenderTexture	target = RenderTexture.GetTemporary(source.width, source.height, 0);
			Graphics.SetRenderTarget(target);
			Graphics.Blit(source, target);

			Texture2D	result = new Texture2D(source.width, source.height, TextureFormat.ARGB32, false);
			result.ReadPixels(new Rect(0, 0, source.width, source.height), 0, 0);
			result.Apply();
			result.name = source.name;

			Graphics.SetRenderTarget(activeColorBuffer, activeDepthBuffer);
			RenderTexture.ReleaseTemporary(target);
			return result;
		}
	}
}
