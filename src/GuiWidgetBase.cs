/*
 * Base class for custom GUI widgets that receive raw touch or mouse input from the player's input
 * controller. A widget registers in Start and unregisters in OnDestroy. OnPress, OnDrag and
 * OnRelease form a small state machine around m_Press0_Pressed: only a press that begins inside
 * m_Rect claims the later drag and release events. A true return value marks an event as handled
 * by this widget.
 */
using UnityEngine;

public abstract class GuiWidgetBase : MonoBehaviour
{
    // Fields.
    protected Rect m_Rect;

    /// <summary>
    /// This flag is set only by OnPress and cleared only by OnRelease, so it links one press to its
    /// drag and release.
    /// </summary>
    protected bool m_Press0_Pressed;			// true if press 0 was originally pressed

    // MonoBehaviour methods.
    protected void Start()
    {
        Player.Instance.guiInputController.RegisterWidget(this);
    }

    protected void OnDestroy()
    {
        Player.Instance.guiInputController.UnregisterWidget(this);
    }

    // Public methods.
    public virtual bool OnPress(InputState state)
    {
        if (!enabled) {
            return false;
        }

        // The press is claimed only on its Down frame and only inside the widget; a finger dragged
        // in from outside never counts.
        if (state.Press0_State == E_PressState.Down && ContainsScreenPoint(state.Press0_Position)) {
            m_Press0_Pressed = true;
            return true;
        }

        return false;
    }

    public virtual bool OnDrag(InputState state)
    {
        if (!enabled) {
            return false;
        }

        // Drags are claimed for as long as the press that started inside stays held, even after it
        // moves out of m_Rect.
        if (m_Press0_Pressed && state.Press0_State == E_PressState.Pressed) {
            return true;
        }

        return false;
    }

    public virtual bool OnRelease(InputState state)
    {
        if (!enabled) {
            return false;
        }

        //	Skip-check whether mouse-button is not released
        if (m_Press0_Pressed && state.Press0_State == E_PressState.Up) {
            m_Press0_Pressed = false;
            return true;
        }

        return false;
    }

	// Utils.
    public bool ContainsScreenPoint(Vector2 pos)
    {
		// Input positions count y upward from the bottom, while GUI rects count downward from the
		// top. For example, on an 800-pixel screen an input y of 100 becomes 700 before testing
		// m_Rect.
		pos.y = Screen.height - pos.y;

		return m_Rect.Contains(pos);
	}
}
