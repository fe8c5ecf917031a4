using UnityEngine;

/// <summary>
/// An interactive control with a named visual state (Idle, Highlight, Down, Disabled). A child named
/// "State_" + state is shown for the current state when the widget has one, the others hidden.
/// </summary>
public class GuiWidget : GuiControl
{
	public delegate void StateChangedHandler(GuiWidget widget, string prevState, string newState);

	public const string STATE_IDLE = "Idle";
	public const string STATE_HIGHLIGHT = "Highlight";
	public const string STATE_DOWN = "Down";
	public const string STATE_DISABLED = "Disabled";

	private const string STATE_PREFIX = "State_";

	public event StateChangedHandler StateChanged;

	private string m_State = STATE_IDLE;

	public string State
	{
		get { return m_State; }
	}

	/// <summary>
	/// The state the widget is in now; UpdateState applies it.
	/// </summary>
	protected virtual string GetCurrentState()
	{
		return IsEnabled ? STATE_IDLE : STATE_DISABLED;
	}

	protected void UpdateState()
	{
		string state = GetCurrentState();
		if (state == m_State)
			return;

		string prev = m_State;
		GuiBehaviour next = GetChild<GuiBehaviour>("/" + STATE_PREFIX + state);
		if (next != null)
		{
			GuiBehaviour current = GetChild<GuiBehaviour>("/" + STATE_PREFIX + prev);
			if (current != null)
				current.IsVisible = false;
			next.IsVisible = true;
		}
		m_State = state;

		if (StateChanged != null)
			StateChanged(this, prev, state);
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();
		UpdateState();
	}
}
