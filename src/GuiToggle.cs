using UnityEngine;

/// <summary>
/// A button with an on/off value that flips on every tap (ValueChanged, then Released). Setting Value
/// from code raises nothing. An on toggle shows the Highlight state.
/// </summary>
public class GuiToggle : GuiButton
{
	public delegate void ValueChangedHandler(GuiToggle toggle);

	public ValueChangedHandler ValueChanged;

	[SerializeField]
	private bool m_Value;

	public bool Value
	{
		get { return m_Value; }
		set
		{
			m_Value = value;
			UpdateState();
		}
	}

	protected override string GetCurrentState()
	{
		string state = base.GetCurrentState();
		return state == STATE_IDLE && m_Value ? STATE_HIGHLIGHT : state;
	}

	protected override void OnTapped()
	{
		Value = !m_Value;
		if (ValueChanged != null)
			ValueChanged(this);
	}
}
