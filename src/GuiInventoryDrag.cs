/*
 * Turns touch events from the inventory's scroller into drag actions, and registers itself as the
 * scroller's drag controller in Start. A touch begin records the start position, a move either
 * starts dragging the inventory's current item or updates the drag, and a touch end or cancel ends
 * it. Events used for dragging are marked used, and no event bubbles further.
 */
using UnityEngine;

public class GuiInventoryDrag : MonoBehaviour, IDragController
{
	public GuiInventory m_GuiInventory;

	private Vector2 m_TouchBeginPos;

	void IDragController.HandleEvent()
	{
		bool isDragging = Player.Instance.IsDragging;
		switch (GuiEvent.Current.EventType)
		{
			case GuiEvent.Type.TouchBegin:
				TouchEvent beginEvent = (TouchEvent)GuiEvent.Current.InputEvent;
				m_TouchBeginPos = beginEvent.Position;
				break;

			case GuiEvent.Type.TouchStationary:
				break;

			case GuiEvent.Type.TouchMoved:
				TouchEvent moveEvent = (TouchEvent)GuiEvent.Current.InputEvent;
				isDragging = DoDrag(GuiEvent.Current.Point, moveEvent.Position, moveEvent.DeltaPosition);
				break;

			case GuiEvent.Type.TouchCanceled:
			case GuiEvent.Type.TouchEnd:
				m_GuiInventory.EndDrag();
				break;

			default:
				isDragging = false;
				break;
		}

		// OR-ing keeps a Used flag set by earlier handling; the default case contributes nothing.
		GuiEvent.Current.Used |= isDragging;
		GuiEvent.Current.Bubbles = false;
	}
	
	private Model model { get { return Game.Instance.Model; } }

    private void Start()
    {
		m_GuiInventory.scroller.SetDragController(this);

	}

	/// <summary>
	/// A drag starts when the point leaves the inventory's x range, or when the finger moved more
	/// than 10 dpi-scaled units horizontally while staying within 10 vertically. While dragging,
	/// moves with a squared delta of 0.0001 or less are skipped but still reported as handled.
	/// </summary>
	private bool DoDrag(Vector2 point, Vector2 pos, Vector2 deltaPos)
	{
		if (m_GuiInventory.currentItem == null)
		{
			return false;
		}

		Rect invRect = m_GuiInventory.GuiTransform.Position;

		// horizontal swipe!!
		if (!Player.Instance.IsDragging)
		{
			if (point.x > invRect.xMax || point.x < invRect.x
				|| (Mathf.Abs(pos.x - m_TouchBeginPos.x) > GameGui.ToDpi(10f) && Mathf.Abs(pos.y - m_TouchBeginPos.y) < GameGui.ToDpi(10f)))
			{
				m_GuiInventory.BeginDrag(new Vector3(pos.x, pos.y));
				return true;
			}
		}
		else
		{
			if (deltaPos.sqrMagnitude > 0.0001f)
			{
				Player.Instance.BlackBoard.DragGroup.UpdateDrag(pos);
			}
			return true;
		}
		return false;
	}
}
