using UnityEngine;

public class MouseCameraControl
{
	public MouseCameraControl()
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

	public void
	Update()
	{
		// The left button turns the camera (move), the right one pans it, the wheel zooms and the
		// middle button resets zoom and pan. Changed holds while there is input and for the frame
		// after it, which hands on the zeroed deltas.
		float mx = Input.GetAxis("Mouse X");
		float my = Input.GetAxis("Mouse Y");

		PanActive = Input.GetMouseButton(1);
		MoveActive = Input.GetMouseButton(0) && !PanActive;
		MoveDelta = MoveActive ? new Vector2(mx, my) : Vector2.zero;
		PanDelta = PanActive ? new Vector2(mx, my) : Vector2.zero;
		// A wheel notch (a tenth on the axis) changes the zoom factor by a tenth.
		ZoomDelta = -Input.GetAxis("Mouse ScrollWheel") * 100.0f;
		ResetZoom = ResetPan = Input.GetMouseButtonDown(2);

		// The swapped mapping of MouseDragControl: horizontal motion is the vertical delta.
		VerticalDelta = MoveDelta.x;
		HorizontalDelta = MoveDelta.y;

		bool active = MoveActive || PanActive || ZoomDelta != 0.0f || ResetZoom;
		Changed = active || PrevActive || VerticalDelta != PrevVerticalDelta || HorizontalDelta != PrevHorizontalDelta;

		PrevActive = active;
		PrevVerticalDelta = VerticalDelta;
		PrevHorizontalDelta = HorizontalDelta;
	}

	private float PrevVerticalDelta;
	private float PrevHorizontalDelta;
	private bool PrevActive;
}
