using UnityEngine;

/// <summary>
/// A node that takes input. The frontend routes a touch to the topmost control under it (see
/// GuiFrontend); the control reads GuiEvent.Current in OnHandleEvent, and the event then bubbles up
/// to the controls above it unless one of them stops it.
/// </summary>
public class GuiControl : GuiBehaviour
{
	[SerializeField]
	private Vector2 m_TouchAreaScale = Vector2.one;
	[SerializeField]
	private bool m_IsFocusable = true;

	/// <summary>
	/// Scales the touch area around the centre of the control's rectangle.
	/// </summary>
	public virtual Vector2 TouchAreaScale
	{
		get { return m_TouchAreaScale; }
		set { m_TouchAreaScale = value; }
	}

	/// <summary>
	/// Whether a touch on this control gives it the input focus.
	/// </summary>
	public bool IsFocusable
	{
		get { return m_IsFocusable; }
		set { m_IsFocusable = value; }
	}

	internal bool CanHandleEvent(ref Vector2 point)
	{
		return OnCanHandleEvent(ref point);
	}

	/// <summary>
	/// Whether the canvas point lies in this control's touch area.
	/// </summary>
	protected virtual bool OnCanHandleEvent(ref Vector2 point)
	{
		Rect position = GuiTransform.Position;
		Vector2 scale = TouchAreaScale;
		Vector2 size = new Vector2(position.width * scale.x, position.height * scale.y);
		Rect area = new Rect(position.center.x - size.x * 0.5f, position.center.y - size.y * 0.5f, size.x, size.y);
		return area.Contains(point);
	}

	/// <summary>
	/// Whether a child control may take the input focus (kept for text carets; nothing here draws a
	/// caret).
	/// </summary>
	protected virtual bool OnAllowGainFocus(GuiControl control)
	{
		return true;
	}
}
