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
		// Only resets the flags each frame; every delta keeps its constructor value of zero.
		Changed = false;
		MoveActive = false;
		PanActive = false;
	}

	private float PrevVerticalDelta;
	private float PrevHorizontalDelta;
}
