using UnityEngine;

/// <summary>
/// This is the controller for handling drag events for our drag and drop inventory system.
/// </summary>
public class GuiPaintsDrag : MonoBehaviour, IDragController
{
    /// <summary>
    /// A reference to our main inventory. Responsible for kicking off custom drag, and handling drops.
    /// </summary>
    public GuiPaintsInventory m_GuiPaintsInventory;


    /// <summary>
    /// The drag and drop modifies these values, and then we pass them off to the inventory system
    /// This is because we need to tell both systems "where the finger is". Not just icons to move around
    /// </summary>
    private Vector3 m_CurrentPosition = Vector3.zero;


    /// <summary>
    /// Set only on TouchBegin; a move that arrives without a begin measures from the previous touch
    /// or from zero.
    /// </summary>
    private float m_TouchBeginTime;

    /// <summary>
    /// This is our top level event handler for all our drag and drop events
    /// This is called externally for us by our parent scroll area
    /// </summary>
    void IDragController.HandleEvent()
    {
        // Starts true while a drag is running, so begin, stationary, end and cancel events are
        // claimed during a drag; only TouchMoved recomputes it and only the default case clears
        // it.
        bool usedEvent = m_GuiPaintsInventory.isDragging;
        switch (GuiEvent.Current.EventType)
        {
            case GuiEvent.Type.TouchBegin:
            {
                m_TouchBeginTime = Time.realtimeSinceStartup;
                break;
            }

            case GuiEvent.Type.TouchStationary:
            {
                // Don't need to do anything here, but would be used to know if the player un-moved their finger during a drag.
                break;
            }

            case GuiEvent.Type.TouchMoved:
            {
                TouchEvent dragEvent = (TouchEvent)GuiEvent.Current.InputEvent;
                usedEvent = DoDrag(GuiEvent.Current.Point, dragEvent.Position, dragEvent.DeltaPosition);
                break;
            }
            case GuiEvent.Type.TouchCanceled:
            case GuiEvent.Type.TouchEnd:
            {
                // Our drag just finished, tell the custom drag system to end so it can notify
                // That we dropped our "item"
                if (m_GuiPaintsInventory.isDragging)
                {
                    // Pushes the last finger position with the final flag before EndDrag, so the
                    // drop lands where the finger was last seen and not where Update last placed
                    // it.
                    m_GuiPaintsInventory.UpdateDrag(m_CurrentPosition, true);
                    m_GuiPaintsInventory.EndDrag();
                }
                break;
            }
            default:
                usedEvent = false;
                break;
        }

        // Here we set Bubbles to false because the drag event must not be handled by the game since it might be cancelled by Custom Drag inventory code.
        // Here we set Used to true if Custom Drag event has been started, to avoid acknowledging next events by pinch controller and camera drag controller.
        GuiEvent.Current.Used |= usedEvent;
        // Cleared on every event, including ones not used, so no touch over this area reaches the
        // game behind it.
        GuiEvent.Current.Bubbles = false;
    }

    /// <summary>
    /// Handy shortcut for our model
    /// </summary>
    private Model model
    {
        get { return Game.Instance.Model; }
    }
    

    /// <summary>
    /// Registers this controller with the scroller; until then HandleEvent is never called for this
    /// area.
    /// </summary>
    private void Start()
    {
        // This controller must be assigned to it's parent scroll area
        m_GuiPaintsInventory.scroller.SetDragController(this);
    }

    /// <summary>
    /// Handle our drag logic here.
    /// </summary>
    /// <param name="point">XY of the start point of the drag</param>
    /// <param name="pos">XY of the finger in our final screen distances</param>
    /// <param name="deltaPos">The difference between our last XY position and this one</param>
    /// <returns>Whether or not we should actually do a drag at all, or whether we should let our event pass to the next controller.</returns>
    private bool DoDrag(Vector2 point, Vector2 pos, Vector2 deltaPos)
    {
        // Nothing to drag without a current item
        if (m_GuiPaintsInventory.currentItem == null)
        {
            return false;
        }
        
        Rect r = m_GuiPaintsInventory.GuiTransform.Position;

        if (!m_GuiPaintsInventory.isDragging)
        {
            // Unscaled real time, so the one-second hold still counts while the game is paused or
            // slowed; e.g. begin at 10.2 and move at 11.3 gives 1.1 and starts the drag.
            float heldLong = Time.realtimeSinceStartup - m_TouchBeginTime;
            // Start dragging once the finger leaves the inventory horizontally, or after holding for over a second
            if ((point.x > r.xMax || point.x < r.x) || (heldLong > 1))
            {
                // Stored before BeginDrag so the drag opens under the finger and Update has a
                // valid position on its first frame.
                m_CurrentPosition = pos;
                m_GuiPaintsInventory.BeginDrag(m_CurrentPosition);
                return true;
            }
        }
        else
        {
            // Moves only record the position; Update applies it once per frame, however many touch
            // events arrive.
            m_CurrentPosition = pos;
            return true;
        }
        return false;
    }

    /// <summary>
    /// We call this on our Update, so that no matter what's created like float / icons
    /// They are always positioned relatively to our local mouse / finger.
    /// </summary>
    private void Update()
    {
        if (m_GuiPaintsInventory.isDragging)
        {
            // Runs every frame, so dragged icons keep tracking the finger even on frames with no
            // touch event.
            m_GuiPaintsInventory.UpdateDrag(m_CurrentPosition, false);
        }
    }
}
