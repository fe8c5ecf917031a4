using UnityEngine;

/// <summary>
/// A push button. A touch that starts on it raises Pressed, Repeated while it is held (after
/// m_RepeatDelay, then every m_RepeatInterval seconds) and Released when it ends inside the button.
/// Its labels are the GuiText children with a given name (LABEL by default); all of them are set
/// together so every state shows the same text.
/// </summary>
public class GuiButton : GuiWidget
{
	public const string LABEL = "Label";

	public GuiButtonHandler Pressed;
	public GuiButtonHandler Released;
	public GuiButtonHandler Repeated;

	[SerializeField]
	private float m_RepeatDelay = 0.5f;
	[SerializeField]
	private float m_RepeatInterval = 0.1f;
	[SerializeField]
	private bool m_IsHighlighted;

	private bool m_IsPressed;
	private bool m_IsInside;
	private float m_NextRepeatTime;

	public bool IsHighlighted
	{
		get { return m_IsHighlighted; }
		set
		{
			m_IsHighlighted = value;
			UpdateState();
		}
	}

	public bool IsPressed
	{
		get { return m_IsPressed; }
	}

	public string Text
	{
		get { return GetText(LABEL); }
		set { SetText(LABEL, value); }
	}

	public int TextID
	{
		get { return GetTextID(LABEL); }
		set { SetTextID(LABEL, value); }
	}

	public GuiText GetLabel(string label)
	{
		return GetChild<GuiText>(label);
	}

	public string GetText(string label)
	{
		GuiText text = GetLabel(label);
		return text != null ? text.Text : string.Empty;
	}

	public void SetText(string label, string text)
	{
		foreach (GuiText t in GetLabels(label))
			t.Text = text;
	}

	public int GetTextID(string label)
	{
		GuiText text = GetLabel(label);
		return text != null ? text.TextID : 0;
	}

	public void SetTextID(string label, int id)
	{
		foreach (GuiText t in GetLabels(label))
			t.TextID = id;
	}

	private System.Collections.Generic.List<GuiText> GetLabels(string label)
	{
		System.Collections.Generic.List<GuiText> labels = new System.Collections.Generic.List<GuiText>();
		foreach (GuiText text in GetChildren<GuiText>(true))
		{
			if (text.Name == label)
				labels.Add(text);
		}
		return labels;
	}

	protected override string GetCurrentState()
	{
		if (!IsEnabled)
			return STATE_DISABLED;
		if (m_IsPressed && m_IsInside)
			return STATE_DOWN;
		return m_IsHighlighted ? STATE_HIGHLIGHT : STATE_IDLE;
	}

	/// <summary>
	/// Called when a touch that began on the button ends on it, before Released is raised.
	/// </summary>
	protected virtual void OnTapped()
	{
	}

	protected override void OnHandleEvent()
	{
		GuiEvent e = GuiEvent.Current;
		switch (e.EventType)
		{
			case GuiEvent.Type.TouchBegin:
				m_IsPressed = true;
				m_IsInside = true;
				m_NextRepeatTime = Time.time + m_RepeatDelay;
				UpdateState();
				if (Pressed != null)
					Pressed(this);
				e.Used = true;
				break;

			case GuiEvent.Type.TouchMoved:
			case GuiEvent.Type.TouchStationary:
				if (m_IsPressed)
				{
					Vector2 point = e.Point;
					m_IsInside = CanHandleEvent(ref point);
					UpdateState();
					e.Used = true;
				}
				break;

			case GuiEvent.Type.TouchEnd:
				if (m_IsPressed)
				{
					Vector2 point = e.Point;
					bool inside = CanHandleEvent(ref point);
					m_IsPressed = false;
					UpdateState();
					if (inside)
					{
						OnTapped();
						if (Released != null)
							Released(this);
					}
					e.Used = true;
				}
				break;

			case GuiEvent.Type.TouchCanceled:
				m_IsPressed = false;
				UpdateState();
				break;
		}
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();
		if (m_IsPressed && m_IsInside && Repeated != null && Time.time >= m_NextRepeatTime)
		{
			m_NextRepeatTime = Time.time + m_RepeatInterval;
			Repeated(this);
		}
	}

	protected override void OnHidden()
	{
		m_IsPressed = false;
		base.OnHidden();
	}
}
