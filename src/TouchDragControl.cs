using UnityEngine;

/// <summary>
/// The touch screen's side of the DragController, beside MouseDragControl: the first finger drags
/// the part being dragged.
/// </summary>
public class TouchDragControl
{
	public TouchDragControl()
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
		if (Input.touchCount == 0)
		{
			Changed = false;
			DragActive = false;
			m_Touching = false;
			return;
		}

		Touch touch = Input.GetTouch(0);
		bool held = touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled;

		// A pixel of finger motion is a tenth of a unit, as the mouse axes give.
		Vector2 delta = m_Touching ? (touch.position - m_LastPosition) * 0.1f : Vector2.zero;
		m_Touching = held;
		m_LastPosition = touch.position;

		Changed = Mathf.Abs(delta.x) > 0.001f || Mathf.Abs(delta.y) > 0.001f;
		DragActive = Player.Instance.IsDragging && held;

		if (Changed)
		{
			// Same swapped mapping as MouseDragControl.
			VerticalDelta = delta.x;
			HorizontalDelta = delta.y;
			Position = touch.position;
		}
	}

	private bool m_Touching = false;
	private Vector2 m_LastPosition;
}
