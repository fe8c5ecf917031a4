/*
 * Routes touch events for a scroller that can also host drag-and-drop. A horizontal drag beyond
 * one eighth of the screen width goes to the base scrolling. Otherwise the drag controller set
 * through SetDragController sees the event first. It snaps to the nearest item on touch end or
 * cancel, and consumes the event if the controller used it.
 */
using UnityEngine;

public class GuiDragScroller : GuiScroller
{
    IDragController m_DragController;

    public GuiDragScroller()
    {
    }

    public void SetDragController(IDragController dragController)
    {
        m_DragController = dragController;
    }

    #region public/internal methods

    public void SetScrollPosition(int itemIndex)
    {
        ScrollTargetPosition = itemIndex;
    }
    #endregion

    protected override void OnHandleEvent()
    {
        // For an inventory drag, ending or cancelling the touch clears the pressed state of the
        // inventory's current button before any other handling.
        if (m_DragController is GuiInventoryDrag)
        {
            InventoryButton button = (m_DragController as GuiInventoryDrag).m_GuiInventory.currentItem;
            if (button != null)
            {
                if (GuiEvent.Current.EventType == GuiEvent.Type.TouchCanceled ||
                  GuiEvent.Current.EventType == GuiEvent.Type.TouchEnd )
                {
                    button.isPressed = false;
                }
            }
        }

        // On a 1080-pixel-wide screen the threshold is 135 pixels; past it, drag-and-drop is
        // bypassed entirely.
        if (AccumulatedDrag > Screen.width * 0.125f)
        {
            base.OnHandleEvent();
            return;
        }

        if (m_DragController != null)
        {
            m_DragController.HandleEvent();
            if (GuiEvent.Current.EventType == GuiEvent.Type.TouchCanceled ||
             GuiEvent.Current.EventType == GuiEvent.Type.TouchEnd)
            {
                ScrollTo(GetRendererAtPosition(ScrollPosition));
            }
            // A used event means the drag controller consumed it, so base scrolling must not react
            // as well.
            if (GuiEvent.Current.Used)
            {
                return;
            }
        }
        base.OnHandleEvent();
    }
}
