using UnityEngine;

/// <summary>
/// This GUI control displays the interactive sticker gizmo.
/// </summary>
public sealed class GuiStickerGizmo : GuiControl
{
	/// <summary>
	/// Occurs when sticker editation ends.
	/// </summary>
	public event System.Action EditationFinished;

	/// <summary>
	/// Structure that contains edit related data.
	/// </summary>
	struct EditInfo
	{
		/// <summary>
		/// The flag which indicates whether gizmo is in edit mode.
		/// </summary>
		public bool IsActive;
		/// <summary>
		/// The flag which indicates whether gizmo is positioned out of the canvas.
		/// </summary>
		public bool IsGhost;
		/// <summary>
		/// The flag which indicates whether gizmo is being moved.
		/// </summary>
		public bool IsMoving;
		/// <summary>
		/// The offset between pointer and gizmo during drag.
		/// </summary>
		public Vector2 DragOffset;
		/// <summary>
		/// The delta of panning the camera (between 0.0f and 1.0f).
		/// </summary>
		public float CameraPanDelta;
		/// <summary>
		/// The drag boundaries.
		/// </summary>
		public Rect Bundaries;

		/// <summary>
		/// Gets the flag which indicates whether gizmo is rotating or sizing.
		/// </summary>
		public bool IsRotatingOrSizing
		{
			get { return this.IsActive && !this.IsMoving; }
		}
	}

	/// <summary>
	/// Structure that contains align related data.
	/// </summary>
	struct AlignInfo
	{
		/// <summary>
		/// The flag which indicates whether gizmo is being aligned.
		/// </summary>
		public bool IsActive;
		/// <summary>
		/// The flag which indicates whether gizmo is centered at canvas.
		/// </summary>
		public bool IsCentered;
	}

	GuiButton m_ButtonApply;
	GuiButton m_ButtonDelete;
	GuiButton m_ButtonLayerUp;
	GuiButton m_ButtonLayerDown;
	GuiButton m_ButtonRotateScale;
	GuiToggle m_ButtonPassThrough;
	GuiToggle m_ButtonTwins;
	GuiToggle m_ButtonMirror;
	GuiImage m_ThumbImage;
	GuiText[] m_Labels;
	Camera m_Projector;

	bool m_IsTutorialActive;
	bool m_WasTouched;
	float m_DefaultSize;
	float m_MinSize;
	float m_StickerRotation;
	Paint m_Paint;

	[SerializeField]
	float m_UnhideLabelsDelay = 15.0f;

	float m_StickerSize = 1.0f;
	EditInfo m_EditInfo = new EditInfo();
	AlignInfo m_AlignInfo = new AlignInfo();


	/// <summary>
	/// Gets or sets the sticker id.
	/// Pass -1 to edit next sticker, or any non existing id to stop editing.
	/// </summary>
	public int StickerId
	{
		get { return this.Workbench != null ? this.Workbench.ActiveStickerId : -1; }
		set { this.SetStickerId(value); }
	}

	/// <summary>
	/// Gets the flag which indicates whether gizmo is in edit mode.
	/// </summary>
	public bool IsEditing
	{
		get { return this.Workbench != null ? this.Workbench.IsEditing : false; }
	}
	/// <summary>
	/// Gets or sets the flag which indicates whether the tutorial is active.
	/// </summary>
	public bool IsTutorialActive
	{
		set { this.SetIsTutorialActive(value); }
	}
	/// <summary>
	/// Gets or sets the current sticker paint.
	/// </summary>
	public Paint Paint
	{
		get { return m_Paint; }
		set { this.SetPaint(value); }
	}
	/// <summary>
	/// Gets or sets the material for thumbnail visualization.
	/// </summary>
	public Material ThumbMaterial
	{
		get { return m_ThumbImage.Material; }
		set { m_ThumbImage.Material = value; }
	}
	/// <summary>
	/// Gets or sets the sprite mapping for thumbnail visualization.
	/// </summary>
	public Rect ThumbMapping
	{
		get { return m_ThumbImage.Mapping; }
		set { m_ThumbImage.Mapping = value; }
	}
	/// <summary>
	/// Gets the flag which indicates whether gizmo is centered at canvas.
	/// </summary>
	public bool IsCentered
	{
		get { return m_AlignInfo.IsCentered; }
	}
	/// <summary>
	/// Gets or sets the boundaries.
	/// </summary>
	public Rect Boundaries
	{
		set { m_EditInfo.Bundaries = value; }
	}

	/// <summary>
	/// Gets or sets the touch area scale.
	/// </summary>
	/// <remarks>
	/// Its not supported by this control.
	/// </remarks>
	public override Vector2 TouchAreaScale
	{
		get { return Vector2.one; }
		set {  }
	}

	/// <summary>
	/// Gets the StickerShop workbench.
	/// </summary>
	private StickerShop.ModelWorkbench Workbench
	{
		get { return StickerShop.Workbench; }
	}

	/// <summary>
	/// Aligns the gizmo transforms to canvas center.
	/// </summary>
	/// <returns>
	/// A coroutine instance or null on error.
	/// </returns>
	public Coroutine AlignToCenter()
	{
		// While hidden, or with no sticker to align to, only the position is reset, with no camera
		// move.
		if (!this.IsVisible || this.StickerId < 0)
		{
			this.ResetTransforms(true, false, false);
		}
		else if (!m_AlignInfo.IsActive && !m_EditInfo.IsActive)
		{
			return Coroutines.Start(this.AlignToSticker_Coroutine(this.StickerId), false);
		}
		return null;
	}
	/// <summary>
	/// Aligns the gizmo transforms to the specified sticker passed as argument.
	/// </summary>
	/// <param name="stickerId">The sticker identifier.</param>
	/// <returns>
	/// A coroutine instance or null on error.
	/// </returns>
	public Coroutine AlignToSticker(int stickerId)
	{
		if (stickerId < 0)
		{
			return null;
		}
		// Ids at or past the workbench count are refused before the coroutine indexes the
		// workbench.
		if (stickerId >= this.Workbench.Count)
		{
			return null;
		}
		if (m_Projector == null)
		{
			return null;
		}
		return Coroutines.Start(this.AlignToSticker_Coroutine(stickerId), false);
	}
	/// <summary>
	/// Resets the gizmo transforms as specified.
	/// </summary>
	/// <param name="position">Determines whether to reset position.</param>
	/// <param name="rotation">Determines whether to reset rotation.</param>
	/// <param name="size">Determines whether to reset size.</param>
	public void ResetTransforms(bool position, bool rotation, bool size)
	{
		if (position)
		{
			this.ResetGizmoTransforms(this.GuiTransform.Canvas.Size * 0.5f);
			m_AlignInfo.IsCentered = true;
		}
		if (rotation)
		{
			m_StickerRotation = 0.0f;
			this.GuiTransform.LocalRotation = 0.0f;
		}
		if (size)
		{
			m_StickerSize = 1.0f;
			m_Projector.orthographicSize = 1.0f;
		}
		this.UpdateLayout();
		this.UpdateSticker(false);
	}

	/// <summary>
	/// Called when the control is initialized either directly or from its parent.
	/// </summary>
	protected override void OnInitialize()
	{
		base.OnInitialize();
		m_ButtonApply = this.GetChild<GuiButton>("button_Apply", true);
		m_ButtonDelete = this.GetChild<GuiButton>("button_Delete", true);
		m_ButtonLayerUp = this.GetChild<GuiButton>("button_Up", true);
		m_ButtonLayerDown = this.GetChild<GuiButton>("button_Down", true);
		m_ButtonRotateScale = this.GetChild<GuiButton>("button_RotateScale", true);
		m_ButtonPassThrough = this.GetChild<GuiToggle>("toggle_PassThrough", true);
		m_ButtonTwins = this.GetChild<GuiToggle>("toggle_Twins", true);
		m_ButtonMirror = this.GetChild<GuiToggle>("toggle_Mirror", true);
		m_ThumbImage = this.GetChild<GuiImage>("image_Sticker", true);
		m_Labels = this.GetChildren<GuiText>(false);
		m_Projector = GameCamera.Instance != null ? GameCamera.Instance.StickerCamera : null;

		this.GuiTransform.Canvas.LayoutChanged += this.OnLayoutChanged;
		m_ButtonApply.Released += this.OnApplyClicked;
		m_ButtonDelete.Released += this.OnDeleteClicked;
		m_ButtonLayerUp.Released += this.OnLayerUpClicked;
		m_ButtonLayerDown.Released += this.OnLayerDownClicked;
		m_ButtonRotateScale.Pressed += this.OnButtonClicked;
		m_ButtonPassThrough.Released += this.OnButtonClicked;
		m_ButtonPassThrough.ValueChanged += this.OnToggleChanged;
		m_ButtonTwins.Released += this.OnButtonClicked;
		m_ButtonTwins.ValueChanged += this.OnToggleChanged;
		m_ButtonMirror.Released += this.OnButtonClicked;
		m_ButtonMirror.ValueChanged += this.OnToggleChanged;

		m_ButtonRotateScale.InputOpacity = E_InputOpacity.Transparent;
		m_ThumbImage.IsVisible = false;
	}
	protected override void OnDeinitialize()
	{
		this.GuiTransform.Canvas.LayoutChanged -= this.OnLayoutChanged;
		m_ButtonApply.Released -= this.OnApplyClicked;
		m_ButtonDelete.Released -= this.OnDeleteClicked;
		m_ButtonLayerUp.Released -= this.OnLayerUpClicked;
		m_ButtonLayerDown.Released -= this.OnLayerDownClicked;
		m_ButtonRotateScale.Pressed -= this.OnButtonClicked;
		m_ButtonPassThrough.Released -= this.OnButtonClicked;
		m_ButtonPassThrough.ValueChanged -= this.OnToggleChanged;
		m_ButtonTwins.Released -= this.OnButtonClicked;
		m_ButtonTwins.ValueChanged -= this.OnToggleChanged;
		m_ButtonMirror.Released -= this.OnButtonClicked;
		m_ButtonMirror.ValueChanged -= this.OnToggleChanged;
		base.OnDeinitialize();
	}

	/// <summary>
	/// Called when it is visible.
	/// </summary>
	protected override void OnVisible()
	{
		base.OnVisible();
		m_WasTouched = false;

		// This handler is removed in OnHidden. If it were added again without being removed,
		// UpdateSticker would run more than once per camera change.
		GameCamera.Instance.CameraTransformUpdate += this.OnCameraChanged;
		this.UpdateSticker(true);
		this.UpdateLayout();
	}
	/// <summary>
	/// Called when it is hidden.
	/// </summary>
	protected override void OnHidden()
	{
		// Stops the align and delayed-render coroutines. Otherwise they could keep input disabled
		// or keep moving the handle after it is hidden.
		Coroutines.Stop(this);
		if (GameCamera.Instance != null)
		{
			GameCamera.Instance.CameraTransformUpdate -= this.OnCameraChanged;
		}
		if (Player.Instance != null)
		{
			Player.Instance.BlackBoard.Desire.OrbitCamera.TargetOffset =
				new BlackBoard.S_TargetOffset() { Offset = Vector3.zero, CameraReadingValues = true };
		}

		m_ButtonPassThrough.Value = false;
		m_ButtonTwins.Value = false;
		m_ButtonMirror.Value = false;

		m_EditInfo.IsActive = false;
		m_EditInfo.IsMoving = false;
		m_AlignInfo.IsActive = false;
		m_AlignInfo.IsCentered = false;
		m_ThumbImage.IsVisible = false;

		// Skipped while quitting, since resetting then would touch the canvas and the workbench
		// during teardown.
		if (!this.IsQuitting)
		{
			this.ResetTransforms(true, false, false);
		}
		base.OnHidden();
	}

	/// <summary>
	/// Called each frame, either all the time or just when visible.
	/// </summary>
	protected override void OnUpdate()
	{
		base.OnUpdate();
		if (m_EditInfo.IsActive)
		{
			// Dims the gizmo to half opacity while it is being dragged or resized.
			GuiContext.TintColor.a *= 0.5f;
		}
	}

	/// <summary>
	/// Determines whether the control can handle the event at the specified point.
	/// </summary>
	/// <param name="point">The point.</param>
	/// <returns>
	/// <c>true</c> if the control can handle the event.
	/// </returns>
	protected override bool OnCanHandleEvent(ref Vector2 point)
	{
		// The touch area is a circle of half the default width around the center. The control's
		// own rectangle is ignored, so rotating or resizing does not change where it can be
		// grabbed.
		float size = m_DefaultSize * 0.5f;
		float dist = Vector2.Distance(this.GuiTransform.Position.center, point);
		return dist <= size;
	}
	/// <summary>
	/// Determines whether the specified control can gain focus.
	/// This is called by the parent control in order to allow or refuse focus to a child.
	/// </summary>
	/// <param name="control">The control.</param>
	/// <returns>
	/// <c>true</c> if the control can gain focus.
	/// </returns>
	protected override bool OnAllowGainFocus(GuiControl control)
	{
		// The gizmo never takes focus itself; only its children can.
		return control != this;
	}
	/// <summary>
	/// Handles the GUI event.
	/// </summary>
	protected override void OnHandleEvent()
	{
		if (m_Projector == null)
		{
			return;
		}

		// Only touch events are marked used, so other event types stay free for other controls.
		bool commit = false;
		switch (GuiEvent.Current.EventType)
		{
			case GuiEvent.Type.TouchBegin:
			case GuiEvent.Type.TouchMoved:
			case GuiEvent.Type.TouchStationary:
				if (!m_EditInfo.IsActive)
				{
					this.DoEditBegin();
					this.UpdateLayout();
				}
				else if (m_EditInfo.IsMoving)
				{
					this.DoMove();
				}
				else
				{
					this.DoRotateAndSize();
				}
				this.SetWasTouched();
				this.UpdateSticker(false);
				commit = true;
				break;
			case GuiEvent.Type.TouchCanceled:
			case GuiEvent.Type.TouchEnd:
				this.DoEditEnd();
				this.SetWasTouched();
				this.UpdateLayout();
				commit = true;
				break;
		}
		// Or-ing keeps a Used flag that was already set earlier.
		GuiEvent.Current.Used |= commit;
	}
	void OnLayoutChanged(ref Rect previous, ref Rect current)
	{
		m_DefaultSize = this.GuiTransform.Position.width;
		// The minimum handle width is 10% of the canvas width, never under 100 units. A 1920-wide
		// canvas gives 192.
		m_MinSize = Mathf.Max(this.GuiTransform.Canvas.Size.x * 0.1f, 100.0f);
	}
	void OnCameraChanged(Camera camera)
	{
		this.SetWasTouched();
		this.UpdateSticker(true);
	}
	void OnApplyClicked(GuiButton button)
	{
		this.SetWasTouched();
		this.StickerId = -1;
	}
	void OnDeleteClicked(GuiButton button)
	{
		if (!this.IsEditing)
		{
			return;
		}
		this.Workbench.Delete();
		if (this.EditationFinished != null)
		{
			this.EditationFinished();
		}
	}
	void OnLayerUpClicked(GuiButton button)
	{
		if (!this.IsEditing)
		{
			return;
		}
		this.Workbench.MoveUp();
		this.SetWasTouched();
		this.UpdateLayout();
	}
	void OnLayerDownClicked(GuiButton button)
	{
		if (!this.IsEditing)
		{
			return;
		}
		this.Workbench.MoveDown();
		this.SetWasTouched();
		this.UpdateLayout();
	}
	void OnButtonClicked(GuiButton button)
	{
		this.SetWasTouched();
		this.UpdateLayout();
	}
	void OnToggleChanged(GuiToggle toggle)
	{
		this.UpdateSticker();
	}

	void SetStickerId(int stickerId)
	{
		// Setting the current id again does nothing, so no second EditationFinished is raised.
		if (stickerId == this.StickerId)
		{
			return;
		}

		this.Workbench.StopEditing();
		if (stickerId != -1)
		{
			// When hidden, rendering is deferred until the gizmo is shown and its animations have
			// settled.
			this.Workbench.StartEditing(stickerId, !this.IsVisible);
			if (!this.IsVisible)
			{
				Coroutines.Start(this, this.ProcessDelayedStaticRender_Coroutine(), false);
			}
		}
		else if (this.EditationFinished != null)
		{
			this.EditationFinished();
		}
		this.SetHasChanged(false, true);
	}
	void SetPaint(Paint paint)
	{
		m_Paint = paint;
		this.UpdateSticker();
	}
	void SetIsTutorialActive(bool state)
	{
		if (m_IsTutorialActive == state)
		{
			return;
		}

		m_IsTutorialActive = state;
		this.UpdateLayout();
	}
	void SetWasTouched()
	{
		m_WasTouched = true;
		// A delay of zero or less keeps labels hidden after the first touch until the gizmo is
		// shown again.
		if (m_UnhideLabelsDelay > 0.0f)
		{
			// Restarts the timer, so labels reappear only after a full delay with no interaction.
			this.CancelInvoke("ResetWasTouched");
			this.Invoke("ResetWasTouched", m_UnhideLabelsDelay);
		}
	}
	void ResetWasTouched()
	{
		if (!m_WasTouched)
		{
			return;
		}

		m_WasTouched = false;
		this.UpdateLayout();
	}
	void DoEditBegin()
	{
		if (m_EditInfo.IsActive)
		{
			return;
		}

		Rect position = this.GuiTransform.Position;
		if (GuiEvent.Current.OriginalTarget == this)
		{
			m_EditInfo.IsMoving = true;
			m_EditInfo.DragOffset.x = position.center.x - GuiEvent.Current.Point.x;
			m_EditInfo.DragOffset.y = position.center.y - GuiEvent.Current.Point.y;
		}
		else if (GuiEvent.Current.OriginalTarget == m_ButtonRotateScale)
		{
			m_EditInfo.IsMoving = false;
			// Measured from the right edge, so the grip stays under the finger instead of jumping
			// the diameter by the grip's offset.
			m_EditInfo.DragOffset.x = position.xMax - GuiEvent.Current.Point.x;
			m_EditInfo.DragOffset.y = position.center.y - GuiEvent.Current.Point.y;
		}
		else
		{
			// The touch began on another control, such as a list entry being dragged in. The gizmo
			// takes over the event so later moves come here. The offset lifts the handle a quarter
			// of its height above the finger.
			m_EditInfo.IsGhost = true;
			m_EditInfo.IsMoving = true;
			m_EditInfo.DragOffset.x = 0.0f;
			m_EditInfo.DragOffset.y = position.height * -0.25f;
			GuiEvent.Current.CurrentTarget = this;
			GuiEvent.Current.TakeOver();
		}
		m_EditInfo.IsActive = true;
	}
	void DoEditEnd()
	{
		if (!m_EditInfo.IsActive)
		{
			return;
		}
		// Bakes the projector's size and rotation into the stored values, then resets the handle
		// to its default size with no rotation. After that, the next rotate/size step starts from
		// a scale of 1 again.
		if (m_EditInfo.IsRotatingOrSizing)
		{
			m_StickerSize = m_Projector.orthographicSize;
			m_StickerRotation = m_Projector.transform.localRotation.eulerAngles.z;
			this.ResetGizmoTransforms(this.GuiTransform.Position.center);
		}
		else
		{
			// Dropping the sticker off the model deletes it and recenters the camera pan.
			if (!this.DoesIntersectModel())
			{
				// Delete does nothing unless editing is active.
				this.OnDeleteClicked(null);
				Player.Instance.BlackBoard.Desire.OrbitCamera.PanOffset = Vector2.zero;
			}
			else
			{
				this.SetCameraOrbitTarget(this.StickerId);
				m_AlignInfo.IsCentered = false;
			}
		}
		m_EditInfo.IsActive = false;
		m_EditInfo.IsGhost = false;
		m_EditInfo.IsMoving = false;
	}
	void DoMove()
	{
		if (!m_EditInfo.IsActive)
		{
			return;
		}

		Rect position = this.GuiTransform.Position;
		// Keeps the center at least 0.45 of the default handle size inside the drag boundaries, so
		// most of the handle stays on screen.
		Rect bounds = m_EditInfo.Bundaries.Deflate(m_DefaultSize * 0.45f);

		Vector2 pos = GuiEvent.Current.Point + m_EditInfo.DragOffset;
		Vector2 pos2 = new Vector2(Mathf.Clamp(pos.x, bounds.xMin, bounds.xMax), Mathf.Clamp(pos.y, bounds.yMin, bounds.yMax));
		// This narrowed rectangle is never read again after this point.
		bounds = bounds.Deflate(m_DefaultSize * 0.5f);

		// When the pointer pushes past the boundaries, the camera pans instead of the handle
		// moving. The pan speed ramps up by 0.005 per event to at most 0.1 per event. A ghost that
		// was dragged in from the list never pans.
		if (pos2 != pos && !m_EditInfo.IsGhost)
		{
			m_EditInfo.CameraPanDelta = Mathf.Clamp01(m_EditInfo.CameraPanDelta + 0.005f);
			BlackBoard.DesiredState bb = Player.Instance.BlackBoard.Desire;
			float cameraPanPast = m_EditInfo.CameraPanDelta * 0.1f;
			if (pos2.x > pos.x)
			{
				bb.OrbitCamera.PanOffset.x -= cameraPanPast;
			}
			else if (pos2.x < pos.x)
			{
				bb.OrbitCamera.PanOffset.x += cameraPanPast;
			}
			if (pos2.y > pos.y)
			{
				bb.OrbitCamera.PanOffset.y += cameraPanPast;
			}
			else if (pos2.y < pos.y)
			{
				bb.OrbitCamera.PanOffset.y -= cameraPanPast;
			}
		}
		else
		{
			m_EditInfo.CameraPanDelta = 0.0f;
			// A ghost stays unclamped until the pointer first lands inside the boundaries. From
			// then on it behaves like a normal move.
			if (pos2 == pos)
			{
				m_EditInfo.IsGhost = false;
			}
		}
		position.center = !m_EditInfo.IsGhost ? pos2 : pos;
		this.GuiTransform.LocalPosition = this.GuiTransform.CanvasToLocalPosition(position);
	}
	void DoRotateAndSize()
	{
		if (!m_EditInfo.IsActive)
		{
			return;
		}

		Rect position = this.GuiTransform.Position;
		Rect bounds = m_EditInfo.Bundaries;

		Vector2 pos = GuiEvent.Current.Point + m_EditInfo.DragOffset;
		float zoom = m_Projector.orthographicSize;
		// Below a projector size of 0.025 the minimum becomes the current width, so the handle
		// cannot shrink further once the sticker is at its smallest size; 2.0 caps growth the same
		// way. These match the clamp in UpdateSticker.
		float min = zoom > 0.025f ? m_MinSize : position.width; // don't auto shrink bellow min
		float max = zoom < 2.0f ? bounds.width * 2.0f : position.width; // don't auto expand bellow max

		float length = Vector2.Distance(pos, position.center);
		
		Vector2 center = position.center;
		// The handle grip sits on the circle's edge, so the diameter is twice the pointer
		// distance. With the pointer 80 units from the center, the width is 160 before clamping.
		position.width = Mathf.Clamp(length * 2.0f, min, max);
		position.height = position.width;
		position.center = center;

		float dx = pos.x - position.center.x;
		float dy = pos.y - position.center.y;
		// Canvas y grows downward, so the angle is negated to turn with the pointer. A pointer
		// straight below the center gives -90 degrees.
		float rotation = -Mathf.Atan2(dy, dx) * 180.0f / Mathf.PI;

		this.GuiTransform.LocalRotation = rotation;
		this.GuiTransform.LocalPosition = this.GuiTransform.CanvasToLocalPosition(position);
		// Counter-rotating the grip keeps its icon upright while the whole gizmo turns.
		m_ButtonRotateScale.GuiTransform.LocalRotation = -rotation;
	}
	void UpdateSticker(bool resetIntersectionData = false)
	{
		if (!this.IsEditing)
		{
			return;
		}
		if (m_Projector == null)
		{
			return;
		}

		Camera camera = GameCamera.Instance.WorldCamera;
		BlackBoard.DesiredState bb = Player.Instance.BlackBoard.Desire;
		bool alignToModel = bb.OrbitCamera.ECameraAllign == E_CameraAlign.Custom;
		Bounds bounds = Game.Instance.Model.WorkGroup.bounds;
		Vector3 screenPoint = this.GuiTransform.Canvas.CanvasToScreenPoint(this.GuiTransform.Position.center);
		float rotation = m_StickerRotation + this.GuiTransform.LocalRotation;
		// While resizing, the stored size is scaled by how far the handle has grown from its
		// default width. A handle twice as wide doubles the size; the size is then held to
		// 0.025..2.0.
		float rawSize = m_EditInfo.IsRotatingOrSizing
			? m_StickerSize * (this.GuiTransform.Position.width / m_DefaultSize)
			: m_StickerSize;
		float size = Mathf.Clamp(rawSize, 0.025f, 2.0f);

		// Show/Hide transparent sticker when edit/move operation is in effect
		m_ThumbImage.IsVisible = !this.DoesIntersectModel();

		StickerUtility.AlignProjector(
			m_Projector, camera, bounds, (Vector2)screenPoint, rotation, size, alignToModel, true, resetIntersectionData);

		Transform projector = m_Projector.transform;
		float distance = projector.localPosition.z;

		this.Workbench.Modify(
			projector.position, projector.rotation, m_Projector.orthographicSize, distance,
			bb.OrbitCamera.ECameraAllign, m_Paint, m_ButtonPassThrough.Value, m_ButtonTwins.Value, m_ButtonMirror.Value);
	}
	void UpdateLayout()
	{
		if (!this.IsVisible)
		{
			return;
		}

		bool editing = m_EditInfo.IsActive;
		bool ghost = m_EditInfo.IsGhost;
		bool rotateOrSize = m_EditInfo.IsRotatingOrSizing;
		bool tutorial = m_IsTutorialActive;
		// Twins are offered only when the model has an axis of symmetry, and never while rotating
		// or sizing.
		bool symmetry = !rotateOrSize && Game.Instance.Model.AxisOfSymmetry != E_AxisOfSymmetry.None;

		// Update buttons
		UpdateButton(m_ButtonApply, !ghost && !rotateOrSize, !editing);
		// During a drag every button stays visible but disabled. A ghost hides all buttons.
		UpdateButton(m_ButtonDelete, !ghost && !rotateOrSize, !editing);
		UpdateButton(m_ButtonRotateScale, !ghost, !editing);
		UpdateButton(m_ButtonLayerUp, !ghost && !rotateOrSize && !tutorial, !editing);
		UpdateButton(m_ButtonLayerDown, !ghost && !rotateOrSize && !tutorial, !editing);
		UpdateButton(m_ButtonPassThrough, !ghost && !rotateOrSize && !tutorial, !editing);
		UpdateButton(m_ButtonTwins, !ghost && symmetry && !tutorial, !editing);
		UpdateButton(m_ButtonMirror, !ghost && !rotateOrSize && !tutorial, !editing);

		// Update labels
		foreach (GuiText label in m_Labels)
		{
			// Labels without an interpolator cannot fade, so they are left untouched.
			GuiTransformInterpolator interpolator = label.GetComponent<GuiTransformInterpolator>();
			if (interpolator == null)
			{
				continue;
			}
			if (ghost)
			{
				label.FadeAlpha = 0.0f;
			}
			else if (!m_WasTouched)
			{
				if (label.FadeAlpha < 1.0f)
				{
					interpolator.Play(false, false);
				}
			}
			else if (label.FadeAlpha > 0.0f)
			{
				interpolator.Play(true, false);
			}
		}
		this.SetHasChanged(true, true);
	}
	void UpdateButton(GuiButton button, bool visible, bool enabled)
	{
		button.IsEnabled = enabled;
		button.IsVisible = visible;
	}
	void ResetGizmoTransforms(Vector2 center)
	{
		Rect position = this.GuiTransform.Position;
		position.width = m_DefaultSize;
		position.height = m_DefaultSize;
		position.center = center;
		this.GuiTransform.LocalPosition = this.GuiTransform.CanvasToLocalPosition(position);
		this.GuiTransform.LocalRotation = 0.0f;
		m_ButtonRotateScale.GuiTransform.LocalRotation = 0.0f;
	}
	void SetCameraOrbitTarget(int stickerId)
	{
		Model.StickerRecord record = this.Workbench[stickerId];
		Camera camera = GameCamera.Instance.WorldCamera;
		BlackBoard.DesiredState bb = Player.Instance.BlackBoard.Desire;
		Vector3 modelPosition = Game.Instance.Model.WorkGroup.position;
		Vector3 projectorPosition = record.Projector.Position;

		// Use sticker projector coordinates if no intersection found
		Vector2 screenPoint = camera.WorldToScreenPoint(projectorPosition);
		Vector3 intersectionPoint;
		// Falls back to the projector's position when the ray misses the model.
		if (!this.Workbench.Intersection(screenPoint, out intersectionPoint))
		{
			intersectionPoint = projectorPosition;
		}

		Vector3 offset = intersectionPoint - modelPosition;
		// Skips reassigning an equal offset, so the camera is not asked to re-read its target.
		if (offset == bb.OrbitCamera.TargetOffset.Offset)
		{
			return;
		}
		bb.OrbitCamera.TargetOffset =
			new BlackBoard.S_TargetOffset() { Offset = intersectionPoint - modelPosition, CameraReadingValues = true };
	}
	bool DoesIntersectModel()
	{
		Vector2 point = this.GuiTransform.Canvas.CanvasToScreenPoint(this.GuiTransform.Position.center);
		Camera camera = GameCamera.Instance.WorldCamera;
		Ray ray = camera.ScreenPointToRay(point);
		return this.Workbench.Intersect(ray, m_StickerSize);
	}
	System.Collections.IEnumerator AlignToSticker_Coroutine(int stickerId)
	{
		Model.StickerRecord record = this.Workbench[stickerId];
		Camera camera = GameCamera.Instance.WorldCamera;
		BlackBoard.DesiredState bb = Player.Instance.BlackBoard.Desire;

		Vector3 projectorPosition = record.Projector.Position;
		Quaternion projectorRotation = record.Projector.Rotation;
		// Sticker records without a stored camera distance use 10 units.
		float cameraDistance = record.Camera.Distance > 0.0f ? record.Camera.Distance : 10.0f;
		Vector3 cameraDirection = projectorRotation * Vector3.forward;
		Vector3 cameraPosition = projectorPosition - cameraDirection * cameraDistance;

		// Differentiate a sticker change from re-align
		bool stickerChanged = this.StickerId != stickerId;

		// Start editing sticker
		this.SetStickerId(stickerId);
		bb.OrbitCamera.Transformation = new BlackBoard.S_Transformation()
		{
			CameraPos = cameraPosition,
			CameraDir = cameraDirection,
			CameraReadingValues = true
		};
		this.SetCameraOrbitTarget(stickerId);

		// Input stays off while the camera flies to the sticker. It is turned back on after the
		// camera stops reading values.
		InputManager.FlushInput();
		InputManager.Enabled = false;
		m_AlignInfo.IsActive = true;

		// Update GUI position in sync with sticker
		while (bb.OrbitCamera.Transformation.CameraReadingValues)
		{
			yield return null;
			// While hidden, the loop keeps waiting for the camera without moving the handle.
			if (!this.IsVisible)
			{
				continue;
			}
			Vector2 screenPoint = camera.WorldToScreenPoint(projectorPosition);
			this.ResetGizmoTransforms(this.GuiTransform.Canvas.ScreenToCanvasPoint(screenPoint));
		}
		if (bb.OrbitCamera.ECameraAllign != record.Camera.Align)
		{
			bb.OrbitCamera.ECameraAllign = record.Camera.Align;
			// The listeners are called by hand only when no rotation change is pending.
			if (!bb.OrbitCamera.RotationChange && GameCamera.Instance.CameraTransformUpdate != null)
			{
				GameCamera.Instance.CameraTransformUpdate(GameCamera.Instance.CurrentCamera);
			}
		}
		InputManager.Enabled = true;
		m_AlignInfo.IsActive = false;
		m_AlignInfo.IsCentered = true;

		// Facilitate size/rotation editing by using a perfect 'sized' exact pivot point
		m_Projector.transform.rotation = projectorRotation;
		// Stored values are loaded only for a newly selected sticker. A re-align keeps any unsaved
		// edits.
		if (stickerChanged)
		{
			m_StickerSize = record.Projector.Size;
			m_StickerRotation = m_Projector.transform.localRotation.eulerAngles.z;
			m_ButtonPassThrough.Value = record.PassThrough;
			m_ButtonTwins.Value = record.Twins;
			m_ButtonMirror.Value = record.Mirror;
			m_Paint = record.Paint;
		}
		this.UpdateLayout();
		this.UpdateSticker();
	}
	System.Collections.IEnumerator ProcessDelayedStaticRender_Coroutine()
	{
		while (!this.IsVisible)
		{
			yield return null;
		}
		// Waits two more frames after becoming visible before checking animations. A show
		// animation may not have started yet on the first frame.
		yield return null;
		yield return null;
		while (this.HasActiveAnimation)
		{
			yield return null;
		}
		this.Workbench.ProcessDelayedRenderTexture();
	}
}
