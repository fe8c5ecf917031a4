/*
 * Passes mouse or touch drag motion to the blackboard's drag group while the player is dragging.
 * Update polls both drag helpers and keeps the latest deltas and position, with touch overriding
 * mouse in the same frame. It ends the drag when neither device holds it, and otherwise moves the
 * drag to the new position when the motion is large enough. BeginDrag starts a drag on a group.
 */
using UnityEngine;

public class DragController : ControllerBase
{
	public override bool
	Update(bool inputConsumed)
	{
		if (inputConsumed || !Player.Instance.IsDragging)
			return false;
		
		// Deltas and position are fields, so frames without motion reuse the last values.
		m_DragActive = false;
		m_MouseControl.Update();
		m_TouchControl.Update();
		
		if (m_MouseControl.Changed)
		{
			m_HorizontalDelta = m_MouseControl.HorizontalDelta;
			m_VerticalDelta = m_MouseControl.VerticalDelta;
			m_Position = m_MouseControl.Position;
		}
		if (m_TouchControl.Changed)
		{
			m_HorizontalDelta = m_TouchControl.HorizontalDelta;
			m_VerticalDelta = m_TouchControl.VerticalDelta;
			m_Position = m_TouchControl.Position;
		}
		
		m_DragActive |= m_MouseControl.DragActive;
		m_DragActive |= m_TouchControl.DragActive;

		if (!m_DragActive)
		{
			// Ending the drag passes whether the model's work group is empty.
			bool empty = model.WorkGroup.empty;
			Player.Instance.BlackBoard.DragGroup.EndDrag(empty);
			return false;
		}

		Vector3 delta = new Vector3(m_HorizontalDelta, m_VerticalDelta);
		// Motion up to about 0.01 long does not move the drag, and the frame is not marked as
		// handled.
		if (delta.sqrMagnitude > 0.0001f)
		{
			Player.Instance.BlackBoard.DragGroup.UpdateDrag(m_Position);
			return true;
		}
		return false;
	}

	private Model model
	{
		get { return Game.Instance.Model; }
	}
	
	public bool
	BeginDrag(Group draggedGroup, Vector3 screenPos)
	{
		return Player.Instance.BlackBoard.DragGroup.BeginDrag(draggedGroup, screenPos);
	}

	private float m_HorizontalDelta;
	private float m_VerticalDelta;
	private Vector2 m_Position;
	private bool m_DragActive = false;
	private MouseDragControl m_MouseControl = new MouseDragControl();
	private TouchDragControl m_TouchControl = new TouchDragControl();
}
