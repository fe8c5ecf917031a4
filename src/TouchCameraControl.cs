using UnityEngine;

/// <summary>
/// The touch screen's side of the CameraController, beside MouseCameraControl: one finger turns
/// the camera (move), two fingers pan it and pinch to zoom, and a double tap resets zoom and pan.
/// Changed tells whether the deltas differ from the last frame's.
/// </summary>
public class TouchCameraControl
{
	public TouchCameraControl()
	{
		ZoomDelta = VerticalDelta = HorizontalDelta = PrevVerticalDelta = PrevHorizontalDelta = 0;
		PanDelta = MoveDelta = Vector2.zero;
		ResetZoom = ResetPan = false;
	}

	public float VerticalDelta
	{
		get;
		private set;
	}

	public float HorizontalDelta
	{
		get;
		private set;
	}

	public float ZoomDelta
	{
		get;
		private set;
	}

	public Vector2 PanDelta
	{
		get;
		private set;
	}

	public Vector2 MoveDelta
	{
		get;
		private set;
	}

	public bool ResetZoom
	{
		get;
		private set;
	}

	public bool ResetPan
	{
		get;
		private set;
	}

	public bool Changed
	{
		get;
		private set;
	}

	public bool MoveActive
	{
		get;
		private set;
	}

	public bool PanActive
	{
		get;
		private set;
	}

	/// <summary>
	/// Pixels of finger motion make one unit of delta, as the mouse axes do.
	/// </summary>
	private const float pixelsToDelta = 0.1f;

	/// <summary>
	/// Two touches beginning within this many seconds make a double tap.
	/// </summary>
	private const float doubleTapTime = 0.3f;

	public void
	Update()
	{
		Vector2 move = Vector2.zero;
		Vector2 pan = Vector2.zero;
		float zoom = 0.0f;
		bool reset = false;

		MoveActive = false;
		PanActive = false;

		int count = Input.touchCount;
		Vector2 position0 = count > 0 ? Input.GetTouch(0).position : Vector2.zero;
		Vector2 position1 = count > 1 ? Input.GetTouch(1).position : Vector2.zero;

		if (count == 1)
		{
			Touch touch = Input.GetTouch(0);
			MoveActive = touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary;

			if (touch.phase == TouchPhase.Began)
			{
				reset = Time.time - PrevBeganTime < doubleTapTime;
				PrevBeganTime = Time.time;
			}
			else if (PrevTouchCount == 1)
			{
				move = (position0 - PrevPosition0) * pixelsToDelta;
			}
		}
		else if (count >= 2)
		{
			PanActive = true;

			// The fingers' common motion pans, the change of their distance zooms (spreading them
			// zooms in).
			if (PrevTouchCount >= 2)
			{
				pan = ((position0 - PrevPosition0) + (position1 - PrevPosition1)) * 0.5f * pixelsToDelta;
				zoom = ((PrevPosition0 - PrevPosition1).magnitude - (position0 - position1).magnitude) * pixelsToDelta;
			}
		}

		PrevTouchCount = count;
		PrevPosition0 = position0;
		PrevPosition1 = position1;

		MoveDelta = move;
		PanDelta = pan;
		ZoomDelta = zoom;
		ResetZoom = ResetPan = reset;

		// The swapped mapping of the drag controls: horizontal motion is the vertical delta.
		VerticalDelta = move.x;
		HorizontalDelta = move.y;

		Changed = VerticalDelta != PrevVerticalDelta
			|| HorizontalDelta != PrevHorizontalDelta
			|| PanActive
			|| reset;

		PrevVerticalDelta = VerticalDelta;
		PrevHorizontalDelta = HorizontalDelta;
	}

	private int PrevTouchCount;
	private Vector2 PrevPosition0;
	private Vector2 PrevPosition1;
	private float PrevBeganTime = -1.0f;
	private float PrevVerticalDelta;
	private float PrevHorizontalDelta;
}
