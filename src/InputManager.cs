using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The central input of the GUI. Once a frame (Update, called by every shown GuiFrontend) it reads
/// the pointer through MouseGuiControl (the mouse is touch 0) and the Escape key, and keeps the
/// frame's events for the frontends to route. While disabled (Enabled false, or the provider's
/// InputDisabledCondition) nothing comes through and a touch in progress is cancelled. FlushInput
/// cancels the touch in progress; the pointer is ignored until it is released.
/// </summary>
public static class InputManager
{
	internal struct Entry
	{
		public GuiEvent.Type Type;
		public TouchEvent Touch;
	}

	private static bool m_Enabled = true;
	private static IInputManagerDisabledConditionProvider m_Provider;
	private static MouseGuiControl m_Mouse = new MouseGuiControl();
	private static List<Entry> m_Events = new List<Entry>();
	private static int m_Frame = -1;
	private static bool m_TouchActive;
	private static bool m_Flushed;
	private static Vector2 m_LastPosition;
	// Lives as long as the engine runs (it survives scene loads): when it is gone the engine was
	// started afresh and the input state is reset.
	private static GameObject m_Owner;

	public static bool Enabled
	{
		get { return m_Enabled; }
		set { m_Enabled = value; }
	}

	public static void FlushInput()
	{
		m_Flushed = true;
	}

	public static void SetInputDisabledConditionProvider(IInputManagerDisabledConditionProvider provider)
	{
		m_Provider = provider;
	}

	/// <summary>
	/// The events of the current frame.
	/// </summary>
	internal static List<Entry> Events
	{
		get { return m_Events; }
	}

	private static bool IsDisabled
	{
		get
		{
			if (!m_Enabled)
				return true;
			if (m_Provider == null)
				return false;
			if (m_Provider is Object && (Object)m_Provider == null)
				return false;
			return m_Provider.InputDisabledCondition;
		}
	}

	internal static void Update()
	{
		if (m_Owner == null)
		{
			m_Owner = new GameObject("InputManager");
			m_Owner.hideFlags = HideFlags.HideAndDontSave;
			Object.DontDestroyOnLoad(m_Owner);
			m_Mouse = new MouseGuiControl();
			m_Frame = -1;
			m_TouchActive = false;
			m_Flushed = false;
		}
		if (m_Frame == Time.frameCount)
			return;
		m_Frame = Time.frameCount;
		m_Events.Clear();

		m_Mouse.Update();
		InputState state = m_Mouse.State;
		Vector2 position = state.Press0_Position;

		if (IsDisabled || m_Flushed)
		{
			if (m_TouchActive)
				Add(GuiEvent.Type.TouchCanceled, position);
			m_TouchActive = false;
			// A flush lasts until the pointer is released.
			if (state.Press0_State == E_PressState.Up || state.Press0_State == E_PressState.None)
				m_Flushed = false;
			return;
		}

		switch (state.Press0_State)
		{
			case E_PressState.Down:
				if (m_TouchActive)
					Add(GuiEvent.Type.TouchEnd, position);
				m_LastPosition = position;
				m_TouchActive = true;
				Add(GuiEvent.Type.TouchBegin, position);
				break;

			case E_PressState.Pressed:
				if (m_TouchActive)
					Add(position != m_LastPosition ? GuiEvent.Type.TouchMoved : GuiEvent.Type.TouchStationary, position);
				break;

			case E_PressState.Up:
			case E_PressState.None:
				// A press and release inside one frame is seen as Down only; its end comes here.
				if (m_TouchActive)
				{
					if (position != m_LastPosition)
						Add(GuiEvent.Type.TouchMoved, position);
					Add(GuiEvent.Type.TouchEnd, position);
				}
				m_TouchActive = false;
				break;
		}

		if (Input.GetKeyDown(KeyCode.Escape))
			m_Events.Add(new Entry { Type = GuiEvent.Type.KeyDown });
		if (Input.GetKeyUp(KeyCode.Escape))
			m_Events.Add(new Entry { Type = GuiEvent.Type.KeyUp });
	}

	private static void Add(GuiEvent.Type type, Vector2 position)
	{
		m_Events.Add(new Entry { Type = type, Touch = new TouchEvent(position, position - m_LastPosition) });
		m_LastPosition = position;
	}
}
