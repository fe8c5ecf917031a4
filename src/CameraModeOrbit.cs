/*
 * Drives an orbiting world camera that circles a smoothed target point (the work group position
 * plus an offset) at a yaw and pitch, at a distance of fitted base distance times a user zoom
 * factor, shifted by a camera-space pan. Activate creates the private transforms and subscribes to
 * game and player events, and Deactivate undoes both, so GetWorldTransform is only valid between
 * them. Each GetWorldTransform call runs, in order: the reset requests, the Target smoothing,
 * UpdateFov, UpdateZoom, UpdatePan, angle input, and EulerAnglesClip for preset alignment and
 * requested-transform animation. Input, reset requests and requested camera poses arrive through
 * the player's BlackBoard Desire, which this code also fills with change flags and the resulting
 * camera position and direction.
 */
using UnityEngine;

public class CameraModeOrbit : CameraMode
{
	/// <summary>
	/// Target for an animated move to a requested camera pose. CameraRotDist packs yaw in x, pitch
	/// in y, the zoom factor in z and the base distance in w. CameraLocalPan is the pan in the
	/// helper frame's local space.
	/// </summary>
	public struct S_OrbitCameraState
	{
		public Vector4 CameraRotDist;
		public Vector2 CameraLocalPan;
	}

	#region PRIVATE_MEMBERS
	/// <summary>
	/// TransformObject owns CurrentTransform, the transform handed out each frame. HelpTransform is
	/// a cloned scratch frame used only to turn points into local coordinates. The two statics are
	/// shared by every instance of this mode.
	/// </summary>
	private GameObject TransformObject;
	private Transform CurrentTransform;
	private Transform HelpTransform;
	private static E_CameraAlign sECameraAlign = E_CameraAlign.Custom;
	private static bool sProcessAllign = false;

	private BlackBoard m_BlackBoard = null;

	/// <summary>
	/// The final camera distance is Distance * DistanceFactor. Distance is fitted to the bounds by
	/// UpdateZoom, DistanceFactorCurrent is the target zoom factor from input, and DistanceFactor
	/// eases toward it.
	/// </summary>
	private float DefaultDistance;
	private float Distance;
	private float DistanceFactor = 1.0f;
	private float DistanceFactorCurrent = 1.0f;
	/// <summary>
	/// Set each frame by UpdateZoom; UpdateManualZoom divides them by Distance to bound the zoom
	/// factor.
	/// </summary>
	private float m_MinDistance;
	private float m_MaxDistance;

	private float ManualFOV;

	/// <summary>
	/// CameraSpacePan is the clamped target pan in camera-local units, and PanDesire eases toward
	/// it; Pan is PanDesire turned into world axes.
	/// </summary>
	private Vector3 PanDesire;
	private Vector3 CameraSpacePan;

	public Vector3 Pan
	{
		get;
		private set;
	}

	/// <summary>
	/// m_WasDragging is raised by OnDragEnds and keeps the overhead shift active until the target
	/// settles. m_CameraTransformReading is true while the camera animates toward a requested pose.
	/// </summary>
	private bool m_WasDragging = false;
	private bool m_CameraTransformReading = false;
	private bool m_hintShown = false;
	private S_OrbitCameraState m_OrbitCameraState;

	/// <summary>
	/// x holds yaw and y holds pitch, in degrees; the direction and rotation are rebuilt from them
	/// each frame.
	/// </summary>
	private Vector2 m_CameraFTAngle = Vector2.zero;
	private Vector3 m_CameraFTDir = Vector3.back;
	private Quaternion m_CameraFTRotation = Quaternion.identity;
	private float m_CameraDivertFactor = 1.2f;

	private Transform DefaultTransform { get { return Model.CameraDefault; } }

	private Vector3 PrevTarget;

	/// <summary>
	/// The getter has side effects: each read advances the smoothing and stores the result in
	/// PrevTarget, so two reads in one frame move the target twice. At dt 0.02 the factor 10*dt is
	/// 0.2, so the target covers 20% of the remaining gap per frame.
	/// </summary>
	private Vector3 Target
	{
		get
		{
			Vector3 targetPoint;

			// While a dragged piece can be placed, the aim is the centre of the work group bounds
			// grown to include the dragged group's original bounds; an empty work group snaps
			// there directly.
			if (Player.IsDragging && Player.BlackBoard.DragGroup.CanBePlaced(false))
			{
				Bounds dragBounds = new Bounds(Model.WorkGroup.bounds.center, Model.WorkGroup.bounds.size);
				dragBounds.Encapsulate(Player.BlackBoard.DragGroup.OriginalGroup.bounds);

				if (Model.WorkGroup.empty)
				{
					targetPoint = dragBounds.center;
				}
				else
				{
					targetPoint = Vector3.Lerp(PrevTarget, dragBounds.center, Time.deltaTime * 7.5f);
				}
			}
			else
			{
				Vector3 targetOffset = m_BlackBoard.Desire.OrbitCamera.TargetOffset.Offset;

				const float tTargetPointSwitchingSensitivity = 0.001f;

				// A changed offset with CameraReadingValues set rebases the target without a
				// visible jump: the shift is absorbed into pan and zoom, and PrevTarget jumps to
				// the new point.
				if (m_BlackBoard.Desire.OrbitCamera.TargetOffset.CameraReadingValues)
				{
					if (!Mathf.Approximately((PrevTarget - (Model.WorkGroup.position + targetOffset)).sqrMagnitude, 0.0f))
					{
						// Plane through the old target facing the camera; a ray from the new
						// target along the view direction gives the depth difference between the
						// two points.
						Plane camToPrevTarget = new Plane(CurrentTransform.forward * -1.0f, PrevTarget);
						Ray currentCamRay = new Ray(Model.WorkGroup.position + targetOffset, CurrentTransform.forward);

						float distanceFactor = 0.0f;
						camToPrevTarget.Raycast(currentCamRay, out distanceFactor);

						Vector3 newTargetPoint = Model.WorkGroup.position + targetOffset + CurrentTransform.forward * distanceFactor;

						HelpTransform.position = PrevTarget;
						HelpTransform.rotation = CurrentTransform.rotation;
						HelpTransform.forward = CurrentTransform.forward;

						// Subtracting the projected point's local x and y from the pan keeps the
						// image still after the target moves.
						CameraSpacePan -= HelpTransform.InverseTransformPoint(newTargetPoint);
						m_BlackBoard.Desire.OrbitCamera.PanOffset = CameraSpacePan;
						PanDesire = CameraSpacePan;

						// The camera distance is shortened by that depth so the camera stays put.
						// With Distance 10, factor 1 and depth 2, the new distance is 8 and the
						// factor becomes 0.8.
						float newZoomFactor = DistanceFactor * Distance - distanceFactor;
						DistanceFactor = (newZoomFactor) / Distance;
						DistanceFactorCurrent = DistanceFactor;

						PrevTarget = Model.WorkGroup.position + targetOffset;
					}

					// Cleared so the rebase runs once per request.
					m_BlackBoard.Desire.OrbitCamera.TargetOffset.CameraReadingValues = false;
				}

				Vector3 desiredTargetPoint = Model.WorkGroup.position + targetOffset;
				targetPoint = Vector3.Lerp(PrevTarget, desiredTargetPoint, Time.deltaTime * 10.0f);

				// The drag state ends when a frame moves the target less than 0.001, which also
				// ends the overhead shift in GetWorldTransform.
				if (m_WasDragging)
				{
					if (tTargetPointSwitchingSensitivity > ((targetPoint - PrevTarget).magnitude))
					{
						m_WasDragging = false;
					}
				}
			}

			PrevTarget = targetPoint;

			return targetPoint;
		}
	}

	private Model Model
	{
		get
		{
			return Game.Instance.Model;
		}
	}

	private Player Player
	{
		get
		{
			return global::Player.Instance;
		}
	}
	#endregion

	/// <summary>
	/// Must run before GetWorldTransform; it builds the transforms and seeds distance, FOV and
	/// angles.
	/// </summary>
	public override void Activate()
	{
		base.Activate();
		
		m_BlackBoard = global::Player.Instance.BlackBoard;
		GameCamera.Instance.SetCurrentCamera( GameCamera.E_CameraId.World );
		GameCamera.Instance.Reset();

		TransformObject = new GameObject("CameraTransform_Orbit");
		CurrentTransform = TransformObject.transform;
		// Instantiating a Transform clones its GameObject, so HelpTransform has its own object,
		// destroyed in Deactivate.
		HelpTransform = GameObject.Instantiate(CurrentTransform) as Transform;

		// Seeding PrevTarget keeps the first Target read from easing in from the world origin.
		PrevTarget = Model.WorkGroup.position;

		Pan = Vector3.zero;
		PanDesire = Vector3.zero;
		CameraSpacePan = Vector3.zero;

		m_hintShown = false;
		m_PaintShopActive = false;
		m_PinchToZoomHintShown = false;
		m_PinchToZoomTimer = -1.0f;

		// Reading Target here also advances PrevTarget. A non-empty group fits its bounds diagonal
		// with a 10% margin at the default FOV, raised to at least Model.CameraMinDistance.
		if (Model.WorkGroup.empty)
		{
			Distance = Vector3.Distance(Target, DefaultTransform.position);
		}
		else
		{
			float tWorkGroupMaxSize = Model.WorkGroup.bounds.size.magnitude;
			Distance = TelrotroUtils.GetDistanceToFit(GameCamera.Instance.DefaultFov, tWorkGroupMaxSize * 1.1f);

			if (Distance < Model.CameraMinDistance)
			{
				Distance = Model.CameraMinDistance;
					
			}
		}

		DefaultDistance = Distance;
		ManualFOV = GameCamera.Instance.DefaultFov;

		// Yaw comes from the Y Euler angle and pitch from X.
		Vector3 tDefaultCameraRotation = Model.CameraDefault.eulerAngles;
		m_CameraFTAngle = new Vector2(tDefaultCameraRotation.y, tDefaultCameraRotation.x);

		// Each handler added here is removed in Deactivate; subscribing twice without a Deactivate
		// would run the handlers twice.
		if (null != Game.Instance)
		{
			Game.Instance.ShowPhotoStudio	+= OnShowPhotoStudio;
			Game.Instance.ShowPaintShop		+= OnShowPaintShop;
			Game.Instance.ShowStickerShop	+= OnShowStickerShop;
		}

		if (null != global::Player.Instance)
		{
			global::Player.Instance.DragEnds += OnDragEnds;
			global::Player.Instance.DragBegins += OnDragBegins;
		}
	}

	/// <summary>
	/// Unsubscribes, clears the hint state and destroys both transforms; after this
	/// CurrentTransform points at a destroyed object until Activate runs again.
	/// </summary>
	public override void Deactivate()
	{
		if (null != global::Player.Instance)
		{
			if (global::Player.Instance.DragEnds != null)
			{
				global::Player.Instance.DragEnds -= OnDragEnds;
			}

			if (global::Player.Instance.DragBegins != null)
			{
				global::Player.Instance.DragBegins -= OnDragBegins;
			}
		}

		if (null != Game.Instance)
		{
			if (Game.Instance.ShowPhotoStudio != null)
			{
				Game.Instance.ShowPhotoStudio -= OnShowPhotoStudio;
			}

			if (Game.Instance.ShowPaintShop != null)
			{
				Game.Instance.ShowPaintShop -= OnShowPaintShop;
			}

			if (Game.Instance.ShowStickerShop != null)
			{
				Game.Instance.ShowStickerShop -= OnShowStickerShop;
			}
		}

		m_hintShown = false;
		m_PaintShopActive = false;
		m_PinchToZoomTimer = -1.0f;
		m_PinchToZoomHintShown = false;

		base.Deactivate();
		GameCamera.Instance.Reset();
		GameObject.Destroy(TransformObject);

		if (HelpTransform != null)
		{
			GameObject.Destroy(HelpTransform.gameObject);
		}

		TransformObject = null;
		HelpTransform = null;
	}

	/// <summary>
	/// Restores only the default angles; distance, zoom and pan stay as they are.
	/// </summary>
	public void ResetView()
	{
		Vector3 tDefaultCameraRotation = Model.CameraDefault.eulerAngles;
		m_CameraFTAngle = new Vector2(tDefaultCameraRotation.y, tDefaultCameraRotation.x);
	}

	public override Transform GetDefaultWorldTransform()
	{
		return DefaultTransform;
	}

	/// <summary>
	/// Snapshot used by the ForceReset pair below.
	/// </summary>
	Vector3 SavePosition;
	Quaternion SaveRotation;
	Vector3 SaveForward;

	float SaveDistance;
	float SaveDistanceFactor = 1.0f;
	float SaveDistanceFactorCurrent = 1.0f;
	Vector3 SaveCameraSpacePan;
	Vector2 m_SaveCameraFTAngle = Vector2.zero;

	/// <summary>
	/// Called when ForceReset arrives with ResetZoom or ResetPan set, before UpdateManualZoom and
	/// UpdatePan clear those flags.
	/// </summary>
	void SaveCameraStateBeforeForceReset()
	{
		SavePosition = CurrentTransform.position;
		SaveRotation = CurrentTransform.rotation;
		SaveForward = CurrentTransform.forward;

		SaveDistance = Distance;
		SaveDistanceFactor = DistanceFactor;
		SaveDistanceFactorCurrent = DistanceFactorCurrent;
		SaveCameraSpacePan = CameraSpacePan;
		m_SaveCameraFTAngle = m_CameraFTAngle;
	}

	bool m_RevertCameraStateDone = false;

	/// <summary>
	/// Called when ForceReset arrives without reset flags; it restores the snapshot and zeroes
	/// PanDesire.
	/// </summary>
	void RevertCameraStateAfterForceReset()
	{
		CurrentTransform.position = SavePosition;
		CurrentTransform.rotation = SaveRotation;
		CurrentTransform.forward = SaveForward;

		Distance = SaveDistance;
		DistanceFactor = SaveDistanceFactor;
		DistanceFactorCurrent = SaveDistanceFactorCurrent;
		PanDesire = Vector3.zero;
		CameraSpacePan = SaveCameraSpacePan;
		m_CameraFTAngle = m_SaveCameraFTAngle;

		// Raises ResetPan, which UpdatePan handles later in this same frame while ForceReset is
		// still set.
		m_BlackBoard.Desire.ResetPan = true;
	}

	/// <summary>
	/// Per-frame camera update. ForceReset is cleared only at the end, so the zoom and pan steps
	/// can still see it.
	/// </summary>
	public override Transform GetWorldTransform()
	{
		if (!(this.Model == null) && Model.WorkGroup != null && null != DefaultTransform)
		{
			// While a requested pose or a preset alignment is animating, user deltas are zeroed so
			// input cannot fight the animation.
			if (m_CameraTransformReading || sProcessAllign)
			{
				m_BlackBoard.Desire.MoveDelta = Vector2.zero;
				m_BlackBoard.Desire.PanDelta = Vector2.zero;
				m_BlackBoard.Desire.HorizontalDelta = 0.0f;
				m_BlackBoard.Desire.VerticalDelta = 0.0f;
				m_BlackBoard.Desire.OrbitCamera.ResetInputController = true;
			}

			// Kept to detect whether this frame changed the rotation.
			Quaternion tCurrentCameraRot = CurrentTransform.transform.rotation;

			if (m_BlackBoard.Desire.ResetView)
			{
				m_BlackBoard.Desire.ResetView = false;
				ResetView();
			}

			if (m_BlackBoard.Desire.ForceReset)
			{
				if(global::Player.Instance.BlackBoard.Desire.ResetZoom || global::Player.Instance.BlackBoard.Desire.ResetPan)
					SaveCameraStateBeforeForceReset(); 
				else
					RevertCameraStateAfterForceReset();
			}

			Vector3 targetPoint = Target;
			// The combined distance before zooming, compared below and used to rescale the pan.
			float distancePrev = Distance * DistanceFactor;

			// After a successful placement, the angles are re-read from the actual (possibly
			// overhead-shifted) orientation so the next frame continues from it. Pitches above 180
			// become negative, e.g. 350 becomes -10.
			if( m_SuccessfullyPlaced )
			{
				m_SuccessfullyPlaced = false;

				if( !Model.WorkGroup.empty )
				{
					Vector3 tFinalCameraAngle = CurrentTransform.eulerAngles;
					m_CameraFTAngle = new Vector2(tFinalCameraAngle.y, tFinalCameraAngle.x < 180 ? tFinalCameraAngle.x : tFinalCameraAngle.x - 360);
				}
			}

			// Captured before UpdateFov; UpdateZoom snaps when it differs, and UpdatePan uses it
			// to rescale the pan.
			float fovPrev = GameCamera.Instance.CurrentFov;

			UpdateFov();
			UpdateZoom( fovPrev );

			float distance = Distance * DistanceFactor;

			if(!Mathf.Approximately (distancePrev, distance))
			{
				m_BlackBoard.Desire.OrbitCamera.ZoomChange = true;
			}
			else
			{
				m_BlackBoard.Desire.OrbitCamera.ZoomChange = false;
			}

			Vector3 prevPan = Pan;
			UpdatePan(distance, distancePrev, fovPrev );

			// Horizontal angles count as limited unless the limits span -360..360 within 0.01. For
			// example (-360, 360) gives false and (-90, 90) gives true.
			bool isLimitedHorizontalAngles = (GameCamera.Instance.m_HorizontalAngleLimits.x - 0.01f > -360.0f || GameCamera.Instance.m_HorizontalAngleLimits.y + 0.01f < 360);
			GameCamera.Instance.autoRotate.ComputeAutoRotate(isLimitedHorizontalAngles, m_BlackBoard, m_CameraFTAngle, inputSensitivity * inputRelativeSensitivity);

			// Any manual rotation above 0.01 switches the alignment to Custom, which stops a
			// preset animation.
			if (Mathf.Abs(m_BlackBoard.Desire.HorizontalDelta) + Mathf.Abs(m_BlackBoard.Desire.VerticalDelta) > 0.01f)
			{
				m_BlackBoard.Desire.OrbitCamera.ECameraAllign = E_CameraAlign.Custom;
			}

			// Deltas are scaled by both sensitivities: a delta of 4 at 1.0 and 0.5 turns 2
			// degrees, or 1 degree in the photo studio.
			m_CameraFTAngle += new Vector2(m_BlackBoard.Desire.HorizontalDelta * inputSensitivity * inputRelativeSensitivity, m_BlackBoard.Desire.VerticalDelta * inputSensitivity * inputRelativeSensitivity);

			// Pitch stays 0.01 inside its limits.
			m_CameraFTAngle.y = Mathf.Clamp(m_CameraFTAngle.y, GameCamera.Instance.m_VerticalAngleLimits.x + 0.01f, GameCamera.Instance.m_VerticalAngleLimits.y - 0.01f);
			if(isLimitedHorizontalAngles)
				m_CameraFTAngle.x = Mathf.Clamp(m_CameraFTAngle.x, GameCamera.Instance.m_HorizontalAngleLimits.x, GameCamera.Instance.m_HorizontalAngleLimits.y);

			
			// Set by EulerAnglesClip on the previous frame when the animated pose arrived; this
			// ends the reading state.
			if (m_RevertCameraStateDone)
			{
				m_RevertCameraStateDone = false;
				m_CameraTransformReading = false;
				m_BlackBoard.Desire.OrbitCamera.Transformation.CameraReadingValues = false;
			}

			m_CameraFTAngle = EulerAnglesClip(m_CameraFTAngle);

			// With yaw 0 and pitch 0 the direction is (0,0,-1), so the camera sits distance units
			// behind the target on -Z.
			m_CameraFTRotation = Quaternion.Euler(m_CameraFTAngle.y, m_CameraFTAngle.x, 0);
			m_CameraFTDir = m_CameraFTRotation * Vector3.back;

			CurrentTransform.position = targetPoint + m_CameraFTDir * distance;

			const bool tUseOverhead = true;
			
			// While dragging, the camera is pushed down along its current up axis by 1.2 times the
			// gap between the bounds centre and the target. The rotation used is still last
			// frame's, since only the position has been set.
			if (tUseOverhead && !Model.WorkGroup.empty && (Player.IsDragging | m_WasDragging))
			{
				Vector3 center = (Model.WorkGroup.bounds.center - targetPoint) * m_CameraDivertFactor;
				center = CurrentTransform.TransformDirection(Vector3.up) * center.magnitude;

				CurrentTransform.position -= center;
			}

			// Renormalising restores the exact distance, so the shift acts as a rotation about the
			// target.
			Vector3 dir = (CurrentTransform.position - targetPoint).normalized;
			CurrentTransform.position = targetPoint + dir * distance;

			// Below 60 degrees of pitch, LookAt with world up is used. Steeper views build their
			// up vector from the yaw-only back direction, with the cross order flipped by the
			// pitch sign.
			if(60.0f > Mathf.Abs(m_CameraFTAngle.y))
			{
				CurrentTransform.LookAt(targetPoint);
			}
			else
			{
				Vector3 nrm = (targetPoint - CurrentTransform.position).normalized;
				Quaternion rotation = Quaternion.Euler(0, m_CameraFTAngle.x, 0);
				Vector3 back = rotation * Vector3.back;

				Vector3 fUp = Vector3.zero;

				if(0.0f < m_CameraFTAngle.y)
					fUp = Vector3.Cross(back, nrm).normalized;
				else
					fUp = Vector3.Cross(nrm, back).normalized;

				Vector3 fFw = Vector3.Cross(fUp, nrm).normalized;

				Quaternion fRot = CurrentTransform.transform.rotation;
				fRot.SetLookRotation(nrm, fFw);

				CurrentTransform.transform.rotation = fRot;
			}

			// pan coordinates to cam space
			Pan = CurrentTransform.TransformDirection(PanDesire);
			// The pan moves only the camera, along its own axes, so the target drifts off-centre
			// in view.
			CurrentTransform.position += Pan;

			// if pan has been changed more than minimum
			bool pannedChange = false;
			// A pan change counts only above 0.001 in world x or y.
			if(0.001f < Mathf.Abs(prevPan.x - Pan.x) || 0.001f < Mathf.Abs(prevPan.y - Pan.y))
			{
				pannedChange = true;
			}
			else
			{
				pannedChange = false;
			}
			m_BlackBoard.Desire.OrbitCamera.PanChange = pannedChange;

			// if rotation has been changed
			bool rotationChange = false;
			if(	tCurrentCameraRot != CurrentTransform.transform.rotation || 
			    !Mathf.Approximately(m_BlackBoard.Desire.VerticalDelta, 0.0f) ||
			    !Mathf.Approximately(m_BlackBoard.Desire.HorizontalDelta, 0.0f))
			{
				rotationChange = true;
			}
			m_BlackBoard.Desire.OrbitCamera.RotationChange = rotationChange;

			// Unless a requested pose is pending, the actual pose is published for readers.
			if (!m_BlackBoard.Desire.OrbitCamera.Transformation.CameraReadingValues)
			{
				m_BlackBoard.Desire.OrbitCamera.Transformation.CameraPos = CurrentTransform.transform.position;
				m_BlackBoard.Desire.OrbitCamera.Transformation.CameraDir = CurrentTransform.transform.forward;
				m_CameraTransformReading = false;
			}

			Debug.DrawLine(prevPan, Pan, Color.magenta, 0.5f);
			Debug.DrawLine(DefaultTransform.position, CurrentTransform.position, Color.yellow, 0.5f);

			// Consumed here, after UpdateManualZoom and UpdatePan have seen it this frame.
			m_BlackBoard.Desire.ForceReset = false;
		}

		return CurrentTransform;
	}

	/// <summary>
	/// Fits the base distance to the bounds and sets the distance limits; the fitting is skipped
	/// while reading a requested pose, where DistanceFactor simply follows DistanceFactorCurrent.
	/// </summary>
	private void UpdateZoom(float fovPrev)
	{
		if( !Model.WorkGroup.empty || Player.IsDragging )
		{
			if( !m_CameraTransformReading )
			{
				Bounds b;

				if( Player.IsDragging )
				{
					b = new Bounds(Model.WorkGroup.bounds.center, Model.WorkGroup.bounds.size);
					b.Encapsulate(m_BlackBoard.DragGroup.OriginalGroup.bounds);
				}
				else
				{
					b = Model.WorkGroup.bounds;
				}

				// The fit size is the largest of x, z and y*aspect. Bounds (2,1,3) at aspect 1.5
				// give max(2,3,1.5) = 3.
				float sizeBoundsFit = Mathf.Max( b.size.x, b.size.z );
				sizeBoundsFit = Mathf.Max( sizeBoundsFit, b.size.y * GameCamera.Instance.WorldCamera.aspect );

				float tZoomMultiplier = 1.4f;
				float distanceToFit = TelrotroUtils.PrespectiveDistanceToFitX(GameCamera.Instance.CurrentFov, GameCamera.Instance.WorldCamera.aspect, sizeBoundsFit * tZoomMultiplier);
				distanceToFit += Mathf.Min( 
					b.extents.x ,
					b.extents.z  ); // CALIBRATING TO BOUNDING SIZE
				
				// The offset adds a signed margin: offset (0,0,2) with forward (0,0,1) gives
				// 2*2*0.5 = 2, and facing away makes it negative.
				Vector3 tTerget = m_BlackBoard.Desire.OrbitCamera.TargetOffset.Offset;
				
				float safePeriphery = tTerget.magnitude * Vector3.Dot( CurrentTransform.forward, tTerget ) * 0.5f;
				
				float distancePeriphery = b.extents.magnitude + safePeriphery;
				
				// The minimum keeps the bounds beyond the near plane; the maximum keeps them
				// inside the far plane.
				m_MinDistance = distancePeriphery + GameCamera.Instance.WorldCamera.nearClipPlane + 0.1f;
				m_MaxDistance = GameCamera.Instance.WorldCamera.farClipPlane - 1f - distancePeriphery;
				
				// when dragging is active camera zooms out for easier piece placing
				bool tContinueZooming = false;
				// If the camera is less than 1.1 times as far from the drag bounds as from the
				// work group, the fit grows by the shortfall: 8 against 10 adds 2. Otherwise
				// Distance is held.
				if( Player.IsDragging && !m_BlackBoard.DragGroup.CanBePlaced(false) )
				{
					float tDistanceToDragCenter = Vector3.Distance( CurrentTransform.position, b.center );
					float tDistanceToOrigin = Vector3.Distance( CurrentTransform.position, this.Model.WorkGroup.position );

					float diffDist = tDistanceToDragCenter - tDistanceToOrigin;
					const float coeff = 1.1f;

					if( tDistanceToDragCenter < tDistanceToOrigin * coeff ) // Yes, you want to see the bottom, extend radius
					{
						distanceToFit -= diffDist;
					}
					else
					{
						distanceToFit = Distance;
						tContinueZooming = true;
					}
				}
				
				float distanceLerp = Mathf.Abs( distanceToFit - Distance );
				
				// The floor is the largest of the near plane plus 0.1, the bounds radius plus 0.11
				// and Model.CameraMinDistance.
				float minimalDistance = GameCamera.Instance.WorldCamera.nearClipPlane + 0.1f;
				minimalDistance = Mathf.Max( b.extents.magnitude + 0.11f, minimalDistance );
				minimalDistance = Mathf.Max( Model.CameraMinDistance, minimalDistance );
				
				// if the lerp is much lesser than minimal distance camera then is smoothly set, distance is set imidiatelly
				if( distanceLerp > 0.001f || (distanceToFit < minimalDistance && tContinueZooming == false) )
				{
					// The ease rate grows with the gap: a gap of 0.1 gives 5 and a gap of 1 hits
					// the cap of 8, or 15 for an empty group.
					float t = Mathf.Clamp(distanceLerp * 50, 2, Model.WorkGroup.empty ? 15 : 8);
					// test if fov has changed
					if(fovPrev != GameCamera.Instance.CurrentFov)
					{
						// instant without lerping
						Distance = distanceToFit;
					}
					else
					{
						Distance = Mathf.Lerp( Distance, distanceToFit, t * Time.deltaTime );
					}
					
					if( Distance < minimalDistance )
						Distance = minimalDistance;
				}

				// save new distance factor value
				UpdateManualZoom();
			}
			else
			{
				// distance factor is being read
				DistanceFactor = DistanceFactorCurrent;
			}
		}
	}

	bool m_PinchToZoomHintShown = false;
	float m_PinchToZoomTimer = -1.0f;

	/// <summary>
	/// Turns zoom input into DistanceFactorCurrent, bounds it, and eases DistanceFactor toward the
	/// result.
	/// </summary>
	private void UpdateManualZoom()
	{
		float tFactor = DistanceFactorCurrent;

		if (!m_BlackBoard.Desire.ResetZoom)
		{
			// A zoom delta of 10 at sensitivity 1 adds 0.1. The factor is kept within 0.1..1.35,
			// or 0.1..4 once the model is completed.
			DistanceFactorCurrent += m_BlackBoard.Desire.ZoomDelta * inputSensitivity * 0.01f;
			DistanceFactorCurrent = Mathf.Clamp(DistanceFactorCurrent, 0.1f, Model.completed ? 4.0f : 1.35f);
			tFactor = DistanceFactorCurrent;

			// Keeps the combined distance between m_MinDistance and m_MaxDistance; the upper bound
			// is applied last, so it wins on conflict. With Distance 10 and m_MinDistance 5, the
			// factor is at least 0.5.
			tFactor = Mathf.Max(tFactor, m_MinDistance / Distance);
			tFactor = Mathf.Min(tFactor, m_MaxDistance / Distance);

			// Shown at most once until a zoom or pan reset clears m_hintShown.
			if (!m_hintShown && tFactor > 1.3f)
			{
				m_hintShown = true;
				SingletonMonoBehaviourPersistent<StaticHint>.Instance.ShowHint(5001, false, StaticHint.E_HintPriority.Low);
			}

			// In the paint shop, passing 1.6 starts a timer, and the second hint shows once 9
			// seconds later; -1 marks the timer idle.
			if (m_PaintShopActive)
			{
				if (!m_PinchToZoomHintShown)
				{
					if (tFactor > 1.6f)
					{
						m_PinchToZoomHintShown = true;
						m_PinchToZoomTimer = Time.timeSinceLevelLoad;
					}
				}
				else
				{
					if (m_PinchToZoomTimer > 0 && (Time.timeSinceLevelLoad - m_PinchToZoomTimer) > 9.0f)
					{
						m_PinchToZoomTimer = -1.0f;
						SingletonMonoBehaviourPersistent<StaticHint>.Instance.ShowHint(5007, true, StaticHint.E_HintPriority.Medium);
					}
				}
			}

			if (!Mathf.Approximately(tFactor, 1.0f))
			{
				m_BlackBoard.Desire.CanBeReset = true;
			}
		}
		else
		{
			DistanceFactorCurrent = 1.0f;
			tFactor = DistanceFactorCurrent;
			m_hintShown = false;

			m_BlackBoard.Desire.CanBeReset = false;
			m_BlackBoard.Desire.ResetZoom = false;

			if (m_BlackBoard.Desire.ForceReset)
			{
				DistanceFactor = DistanceFactorCurrent;
			}
		}

		// Within 0.0005 the factor snaps; otherwise it eases at 10*dt.
		if (0.0005f > Mathf.Abs(DistanceFactor - tFactor))
		{
			DistanceFactor = tFactor;
		}
		else
		{
			DistanceFactor = Mathf.Lerp(DistanceFactor, tFactor, Time.deltaTime * 10.0f);
		}
	}

	/// <summary>
	/// Desire.FOV of -1 gives 0.5 times the default and +1 gives 1.6 times; at a default of 60, a
	/// value of 0.5 gives 78. The result eases at 10*dt and is written both to the camera and
	/// through SetFov.
	/// </summary>
	private void UpdateFov( )
	{
		float defaultFov = GameCamera.Instance.DefaultFov;

		float ofset = 1f;

        if (0f > m_BlackBoard.Desire.FOV)
            ofset = 1f + 0.5f * m_BlackBoard.Desire.FOV;
		else
            ofset = 1f + 0.6f * m_BlackBoard.Desire.FOV;

		ManualFOV = defaultFov * ofset;
        ManualFOV = Mathf.Clamp(ManualFOV, defaultFov * 0.5f, defaultFov * 1.6f);

		float fov = Mathf.Lerp( GameCamera.Instance.CurrentFov, ManualFOV, Time.deltaTime * 10.0f );
		GameCamera.Instance.CurrentCamera.fieldOfView = fov;
		GameCamera.Instance.SetFov(fov, 10.0f);
	}

	/// <summary>
	/// Keeps the pan in proportion to the visible area and applies pan input, except while a
	/// requested pose is being read.
	/// </summary>
	private void UpdatePan(float distance, float distancePrev, float fovPrev)
	{
		if( !m_CameraTransformReading )
		{
			if (!m_BlackBoard.Desire.ResetPan)
			{
				Vector3 cornerPrev = TelrotroUtils.PerspectiveCornerAtDistance( fovPrev, GameCamera.Instance.WorldCamera.aspect, distancePrev );
				Vector3 cornerNew = TelrotroUtils.PerspectiveCornerAtDistance( GameCamera.Instance.CurrentFov, GameCamera.Instance.WorldCamera.aspect, distance );
				CameraSpacePan = m_BlackBoard.Desire.OrbitCamera.PanOffset;

				// Rescales the stored pan by the ratio of view corners so it keeps its share of
				// the view after zoom or FOV changes. A corner going from 2 to 3 turns a pan of 1
				// into 1.5.
				CameraSpacePan.x *= cornerNew.x / cornerPrev.x;
				CameraSpacePan.y *= cornerNew.y / cornerPrev.y;

				PanDesire.x *= cornerNew.x / cornerPrev.x;
				PanDesire.y *= cornerNew.y / cornerPrev.y;
			
				// retireve actual values
				CameraSpacePan += new Vector3(m_BlackBoard.Desire.PanDelta.x * inputSensitivity * inputRelativeSensitivity * cornerNew.x, m_BlackBoard.Desire.PanDelta.y * inputSensitivity * inputRelativeSensitivity * cornerNew.y);

				CameraSpacePan.x = Mathf.Clamp(CameraSpacePan.x, -cornerNew.x, cornerNew.x);
				CameraSpacePan.y = Mathf.Clamp(CameraSpacePan.y, -cornerNew.y, cornerNew.y);

				m_BlackBoard.Desire.OrbitCamera.PanOffset = CameraSpacePan;
				
				// smooth panning
				if ((0.001f > Mathf.Abs(PanDesire.x - CameraSpacePan.x) && 0.001f > Mathf.Abs(PanDesire.y - CameraSpacePan.y)))
				{
					PanDesire = CameraSpacePan;
				}
				else
				{
					PanDesire.x = Mathf.Lerp(PanDesire.x, CameraSpacePan.x, Time.deltaTime * 8.0f);
					PanDesire.y = Mathf.Lerp(PanDesire.y, CameraSpacePan.y, Time.deltaTime * 8.0f);
				}

				if(!m_hintShown)
				{
					// The hint fires when the pan is past 65% of the corner: corner 2 and pan 1.4
					// leave 0.6, which is below 0.7.
					float xDif = cornerNew.x - Mathf.Abs(CameraSpacePan.x);
					float yDif = cornerNew.y - Mathf.Abs(CameraSpacePan.y);
					if(xDif < 0.35f * cornerNew.x || yDif < 0.35f * cornerNew.y)
					{
						if(!ReferenceEquals(StaticHint.Instance, null))
						{
							m_hintShown = true;
							SingletonMonoBehaviourPersistent<StaticHint>.Instance.ShowHint(5001, false, StaticHint.E_HintPriority.Low);
						}
					}
				}

				if (!Mathf.Approximately(CameraSpacePan.sqrMagnitude, 0.0f))
				{
					m_BlackBoard.Desire.CanBeReset = true;
				}
			}
			else // modus reset
			{
				m_BlackBoard.Desire.OrbitCamera.PanOffset = Vector3.zero;

				CameraSpacePan = Vector3.zero;

				m_BlackBoard.Desire.CanBeReset = false;
				m_BlackBoard.Desire.ResetPan = false;

				m_hintShown = false;

				if (m_BlackBoard.Desire.ForceReset)
				{
					PanDesire = Vector3.zero;
				}
			}

		}  
		else // if camera transform is being read
		{
			// While reading, the pan follows PanOffset without smoothing, and EulerAnglesClip
			// animates PanOffset.
			CameraSpacePan = m_BlackBoard.Desire.OrbitCamera.PanOffset;
			PanDesire = CameraSpacePan;
		}
	}

	/// <summary>
	/// Besides wrapping angles, this drives the preset alignment animation and the animation toward
	/// a requested camera pose. Only one wrap step is applied per axis, so 370 becomes 10 but 725
	/// becomes 365.
	/// </summary>
	private Vector2 EulerAnglesClip(Vector2 angles)
	{
		const float RotationBoundary = 360.0f;

		if (RotationBoundary < angles.x)
		{
			angles.x -= RotationBoundary;
		}
		else if (-RotationBoundary > angles.x)
		{
			angles.x += RotationBoundary;
		}

		if (RotationBoundary < angles.y)
		{
			angles.y -= RotationBoundary;
		}
		else if (-RotationBoundary > angles.y)
		{
			angles.y += RotationBoundary;
		}

		if (m_BlackBoard.Desire.OrbitCamera.ECameraAllign != E_CameraAlign.Custom)
		{
			bool wasSwitch = false;
			// A new preset requests a zoom and pan reset and starts the animation; the static
			// records it, so the same preset does not restart the animation.
			if (sECameraAlign != m_BlackBoard.Desire.OrbitCamera.ECameraAllign)
			{
				sECameraAlign = m_BlackBoard.Desire.OrbitCamera.ECameraAllign;
				m_BlackBoard.Desire.ResetZoom = true;
				m_BlackBoard.Desire.ResetPan = true;
				sProcessAllign = true;
				wasSwitch = true;
			}


			if (sProcessAllign)
			{
				Vector2 preValueAngles = angles;

				switch (m_BlackBoard.Desire.OrbitCamera.ECameraAllign)
				{
					case E_CameraAlign.Left:
						{
							// Each preset eases both angles at 10*dt toward fixed targets.
							angles.x = Mathf.LerpAngle(angles.x, 89.9f, Time.deltaTime * 10.0f);
							angles.y = Mathf.LerpAngle(angles.y, 0.1f, Time.deltaTime * 10.0f);
						}
						break;
					case E_CameraAlign.Front:
						{
							angles.x = Mathf.LerpAngle(angles.x, 179.9f, Time.deltaTime * 10.0f);
							angles.y = Mathf.LerpAngle(angles.y, 0.1f, Time.deltaTime * 10.0f);
						}
						break;
					case E_CameraAlign.Right:
						{
							angles.x = Mathf.LerpAngle(angles.x, -89.9f, Time.deltaTime * 10.0f);
							angles.y = Mathf.LerpAngle(angles.y, 0.1f, Time.deltaTime * 10.0f);
						}
						break;
					case E_CameraAlign.Back:
						{
							angles.x = Mathf.LerpAngle(angles.x, 0.0f, Time.deltaTime * 10.0f);
							angles.y = Mathf.LerpAngle(angles.y, 0.0f, Time.deltaTime * 10.0f);
						}
						break;
					case E_CameraAlign.Top:
						{
							// Top and Bottom pick the yaw by footprint: a model longer in z than x
							// is viewed at yaw 89.9, otherwise at 0.1.
							if (Model.bounds.size.z > Model.bounds.size.x)
							{
								angles.x = Mathf.LerpAngle(angles.x, 89.9f, Time.deltaTime * 10.0f);
								angles.y = Mathf.LerpAngle(angles.y, 89.9f, Time.deltaTime * 10.0f);
							}
							else
							{
								angles.x = Mathf.LerpAngle(angles.x, 0.1f, Time.deltaTime * 10.0f);
								angles.y = Mathf.LerpAngle(angles.y, 89.9f, Time.deltaTime * 10.0f);
							}
						}
						break;
					case E_CameraAlign.Bottom:
						{
							if (Model.bounds.size.z > Model.bounds.size.x)
							{
								angles.x = Mathf.LerpAngle(angles.x, 89.9f, Time.deltaTime * 10.0f);
								angles.y = Mathf.LerpAngle(angles.y, -89.9f, Time.deltaTime * 10.0f);
							}
							else
							{
								angles.x = Mathf.LerpAngle(angles.x, 0.1f, Time.deltaTime * 10.0f);
								angles.y = Mathf.LerpAngle(angles.y, -89.9f, Time.deltaTime * 10.0f);
							}
						}
						break;
					default:
						break;
				}

				// The animation ends on the first frame that moves both angles less than 0.01. If
				// that frame is also the one that selected the preset, the reset requests are
				// withdrawn.
				if (0.01f > Mathf.Abs(angles.x - preValueAngles.x) && 0.01f > Mathf.Abs(angles.y - preValueAngles.y))
				{
					sProcessAllign = false;
					if (wasSwitch)
					{
						m_BlackBoard.Desire.ResetZoom = false;
						m_BlackBoard.Desire.ResetPan = false;
					}
				}
			}
		}

		if (m_BlackBoard.Desire.OrbitCamera.ECameraAllign == E_CameraAlign.Custom)
		{
			// Returning to Custom forgets the last preset, so choosing it again animates again.
			sECameraAlign = E_CameraAlign.Custom;
		}

		if (!sProcessAllign)
		{
			if ( m_BlackBoard.Desire.OrbitCamera.Transformation.CameraReadingValues && !m_CameraTransformReading )
			{
				m_CameraTransformReading = true;

				Vector3 focusPoint = Model.WorkGroup.position + m_BlackBoard.Desire.OrbitCamera.TargetOffset.Offset;
				// Plane through the focus point facing the requested direction; the ray from the
				// requested position gives the depth to that plane.
				Plane planeFocus = new Plane(m_BlackBoard.Desire.OrbitCamera.Transformation.CameraDir.normalized * -1, focusPoint);
				Ray desiredRay = new Ray(m_BlackBoard.Desire.OrbitCamera.Transformation.CameraPos, m_BlackBoard.Desire.OrbitCamera.Transformation.CameraDir.normalized);

				float planeDistance = 0;
				planeFocus.Raycast(desiredRay, out planeDistance);

				Vector3 help = m_BlackBoard.Desire.OrbitCamera.Transformation.CameraPos + m_BlackBoard.Desire.OrbitCamera.Transformation.CameraDir.normalized * planeDistance;
				HelpTransform.position = focusPoint;
				HelpTransform.rotation = CurrentTransform.rotation;
				HelpTransform.forward = m_BlackBoard.Desire.OrbitCamera.Transformation.CameraDir.normalized;

				// The hit point's local x and y become the pan. The depth over Distance gives the
				// zoom factor: depth 6 with Distance 10 gives 0.6, with Distance kept.
				Vector3 desiredLocalPan = HelpTransform.InverseTransformPoint(help);
				float desiredZoom = planeDistance / Distance;

				Vector3 hr = HelpTransform.eulerAngles;
				Vector2 desiredAngles = new Vector2(hr.y, hr.x);
				// Pitch read from eulerAngles is mapped into -90..90, e.g. 350 becomes -10.
				if (desiredAngles.y > 90.0f)
				{
					desiredAngles.y -= 360;
				}
				else if (desiredAngles.y < -90.0f)
				{
					desiredAngles.y += 360;
				}


				m_OrbitCameraState.CameraRotDist = new Vector4(desiredAngles.x, desiredAngles.y, desiredZoom, Distance);
				m_OrbitCameraState.CameraLocalPan = desiredLocalPan;
			}

			if (m_CameraTransformReading)
			{
				// Angles, zoom, distance and PanOffset ease at 14*dt toward the stored pose.
				float rotationLerpSpeed = 14.0f;
				float zoomLerpSpeed = 14.0f;

				m_RevertCameraStateDone = false;
				angles.x = Mathf.LerpAngle(angles.x, m_OrbitCameraState.CameraRotDist.x, Time.deltaTime * rotationLerpSpeed);
				angles.y = Mathf.LerpAngle(angles.y, m_OrbitCameraState.CameraRotDist.y, Time.deltaTime * rotationLerpSpeed);
				DistanceFactorCurrent = Mathf.Lerp(DistanceFactorCurrent, m_OrbitCameraState.CameraRotDist.z, Time.deltaTime * zoomLerpSpeed);
				Distance = Mathf.Lerp(Distance, m_OrbitCameraState.CameraRotDist.w, Time.deltaTime * zoomLerpSpeed);

				m_BlackBoard.Desire.OrbitCamera.PanOffset.x = Mathf.Lerp(m_BlackBoard.Desire.OrbitCamera.PanOffset.x, m_OrbitCameraState.CameraLocalPan.x, Time.deltaTime * zoomLerpSpeed);
				m_BlackBoard.Desire.OrbitCamera.PanOffset.y = Mathf.Lerp(m_BlackBoard.Desire.OrbitCamera.PanOffset.y, m_OrbitCameraState.CameraLocalPan.y, Time.deltaTime * zoomLerpSpeed);

				// Arrival needs yaw within 0.1 (allowing a 360 wrap), pitch within 0.1, zoom and
				// distance within 0.01 and pan within 0.001. The values then snap exactly and the
				// done flag is raised for GetWorldTransform.
				if(0.1f > Mathf.Abs(angles.x - m_OrbitCameraState.CameraRotDist.x) || 0.1f > Mathf.Abs(angles.x - 360 - m_OrbitCameraState.CameraRotDist.x) || 0.1f > Mathf.Abs(angles.x + 360 - m_OrbitCameraState.CameraRotDist.x))
				{
				if (0.1f > Mathf.Abs(angles.y - m_OrbitCameraState.CameraRotDist.y) || 0.1f > Mathf.Abs(angles.y + 360 - m_OrbitCameraState.CameraRotDist.y))
				{
				if (0.01f > Mathf.Abs(DistanceFactorCurrent - m_OrbitCameraState.CameraRotDist.z) && 0.01f > Mathf.Abs(Distance - m_OrbitCameraState.CameraRotDist.w) && 0.001f > Mathf.Abs(m_BlackBoard.Desire.OrbitCamera.PanOffset.x - m_OrbitCameraState.CameraLocalPan.x) && 0.001f > Mathf.Abs(m_BlackBoard.Desire.OrbitCamera.PanOffset.y - m_OrbitCameraState.CameraLocalPan.y))
				{
					m_RevertCameraStateDone = true;
					angles.x = m_OrbitCameraState.CameraRotDist.x;
					angles.y = m_OrbitCameraState.CameraRotDist.y;
					DistanceFactorCurrent = m_OrbitCameraState.CameraRotDist.z;
					Distance = m_OrbitCameraState.CameraRotDist.w;
					m_BlackBoard.Desire.OrbitCamera.PanOffset.x = m_OrbitCameraState.CameraLocalPan.x;
					m_BlackBoard.Desire.OrbitCamera.PanOffset.y = m_OrbitCameraState.CameraLocalPan.y;
				}
				}
				}
			}
		}
		return angles;
	}

	bool m_SuccessfullyPlaced = false;

	/// <summary>
	/// Records the placement result for the next GetWorldTransform and keeps the overhead shift
	/// until the target settles.
	/// </summary>
	private void OnDragEnds( Group originalGroup, Group draggedGroup, bool successfullyPlaced )
	{
		m_SuccessfullyPlaced = successfullyPlaced;
		m_WasDragging = true;
	}

	private void OnDragBegins( Group originalGroup, Group draggedGroup )
	{  
		// Starting a drag while zoomed past factor 1, with an assembly manual scale below 0.5,
		// requests a pan and zoom reset.
		if( 1.0f < DistanceFactorCurrent && Game.Instance.AssemblyManual.relativeScale < 0.5f )
		{
			m_BlackBoard.Desire.ResetPan = true;
			m_BlackBoard.Desire.ResetZoom = true;
		}
	}

	#region DEVICES_RELATED
	/// <summary>
	/// inputSensitivity scales rotation, pan and zoom; the 0.5 relative factor applies only to
	/// rotation and pan.
	/// </summary>
	private float inputSensitivity = 1.0f;
	private float inputRelativeSensitivity = 0.5f;

	/// <summary>
	/// This handler and OnShowStickerShop write the same field, so the last event decides: closing
	/// one screen restores 1 even if the other is still open.
	/// </summary>
	private void OnShowPhotoStudio(bool show)
	{
		if(show)
			inputSensitivity = 0.5f;
		else
			inputSensitivity = 1.0f;
	}

	private bool m_PaintShopActive = false;

	/// <summary>
	/// Closing the paint shop re-arms the pinch-to-zoom hint and its timer.
	/// </summary>
	private void OnShowPaintShop(bool show)
	{
		m_PaintShopActive = show;

		if(!m_PaintShopActive)
		{
			m_PinchToZoomHintShown = false;
			m_PinchToZoomTimer = -1.0f;
		}
	}

	private void OnShowStickerShop(bool show)
	{
		if (show)
			inputSensitivity = 0.5f;
		else
			inputSensitivity = 1.0f;
	}
	#endregion
}
