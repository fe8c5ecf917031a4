/*
 * Groups the camera input state kept for one Player. DesiredState holds rotation, zoom, move and
 * pan deltas, reset flags and an orbit-camera struct, and a DragGroup is created alongside it.
 */
using UnityEngine;

/// <summary>
/// This class stores the Player gestures that we receive
/// This master class receives gesture events 
/// and stores them in a cache waiting to be read by the slave classes
/// </summary>
[System.Serializable]
public class BlackBoard
{
	/// <summary>
	/// Both sub-boards are created once here; their setters are private, so callers change their
	/// contents rather than replacing them.
	/// </summary>
	public BlackBoard(Player owner)
	{
		Owner = owner;
		Desire = new DesiredState();
		DragGroup = new DragGroup();
	}

	public Player Owner{ get; private set; }

	#region SubBoards

	public DesiredState Desire { get; private set; }	
	public DragGroup DragGroup { get; private set; }

	/// <summary>
	/// S_OrbitCamera is a struct, so it has to be edited through the Desire.OrbitCamera field
	/// itself; editing a local copy leaves the board unchanged.
	/// </summary>
	public struct S_OrbitCamera
	{
		public E_CameraAlign ECameraAllign;
		public Vector2 PanOffset;
		public bool ZoomChange;
		public bool PanChange;
		public bool RotationChange;
		public bool ResetInputController;
		public S_TargetOffset TargetOffset;
		public S_Transformation Transformation;
	
		/// <summary>
		/// Reset leaves TargetOffset and Transformation untouched, so their offsets and reading
		/// flags survive a reset.
		/// </summary>
		public void Reset()
		{
			ECameraAllign = E_CameraAlign.Custom;
			PanOffset = Vector2.zero;
			ZoomChange = false;
			PanChange = false;
			RotationChange = false;
			ResetInputController = false;
		}

	}

	public struct S_TargetOffset
	{
		public Vector3 Offset;
		public bool CameraReadingValues;
	}
	public struct S_Transformation
	{
		public Vector3 CameraPos;
		public Vector3 CameraDir;
		public bool CameraReadingValues;
	}


	public class DesiredState 
	{
		public Quaternion CameraRotation;
		public float ZoomDelta;
		public float FOV; // Field of view
		public Vector2 MoveDelta;
		public Vector2 PanDelta;
		public float VerticalDelta;
		public float HorizontalDelta;
		public bool ResetZoom;
		public bool ResetPan;
		public bool CanBeReset;
		public bool ForceReset;
		public bool ResetView;
		public S_OrbitCamera OrbitCamera;

		/// <summary>
		/// The rotation comes from the given transform, so cameraDefault must not be null; every
		/// other delta and flag returns to zero or false.
		/// </summary>
		public void Reset(Transform cameraDefault)
		{
			CameraRotation = cameraDefault.rotation;
			ZoomDelta = 0;
			FOV = 0;
			MoveDelta = Vector2.zero;
			PanDelta = Vector2.zero;
			VerticalDelta = 0;
			HorizontalDelta = 0;
			ResetZoom = false;
			ResetPan = false;
			CanBeReset = false;
			ForceReset = false;
			ResetView = false;

			OrbitCamera.Reset();
		}
	}

	#endregion
}
