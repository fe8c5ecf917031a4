/*
 * Reads mouse motion and the left button for dragging each frame. Changed is set when either axis
 * moves by more than 0.001, and only then are the deltas and position refreshed. The x axis is
 * stored as the vertical delta and y as the horizontal.
 */
using UnityEngine;

public class MouseDragControl
{
	public MouseDragControl()
	{}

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
	
	public Vector2 Position
	{
		get;
		private set;
	}

	public bool DragActive
	{
		get;
		private set;
	}

	public bool Changed
	{
		get;
		private set;
	}

	public void
	Update()
	{
		float mb0 =  Input.GetMouseButton(0) ? 1.0f : 0.0f;
		float mx = Input.GetAxis("MouseX");
		float my = Input.GetAxis("MouseY");

		Changed = Mathf.Abs(mx) > 0.001f || Mathf.Abs(my) > 0.001f;
		// Requires both the player's dragging flag and the held left button.
		DragActive = Player.Instance.IsDragging && (mb0 != 0.0f);

		if (Changed)
		{
			VerticalDelta = mx;
			HorizontalDelta = my;
			Position = Input.mousePosition;
		}
	}
}
