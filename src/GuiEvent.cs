using UnityEngine;

/// <summary>
/// The GUI event being routed now (Current). A touch event goes first to the control it started on
/// (OriginalTarget, phase Down) and then bubbles up to the controls above it (phase Up) while Bubbles
/// is true, and stops after an opaque control that Used it. TakeOver makes CurrentTarget receive the
/// rest of the touch; the controls it was taken from get TouchCanceled. Point is the touch in canvas
/// coordinates; InputEvent is its TouchEvent.
/// </summary>
public class GuiEvent
{
	public enum Type
	{
		TouchBegin,
		TouchStationary,
		TouchMoved,
		TouchEnd,
		TouchCanceled,
		KeyDown,
		KeyUp
	}

	public enum Phase
	{
		Down,
		Up
	}

	private Type m_Type;
	private Vector2 m_Point;
	private object m_InputEvent;
	private bool m_Used;
	private bool m_Bubbles = true;
	private bool m_TakenOver;

	public GuiEvent(Type type, Vector2 point, object inputEvent)
	{
		m_Type = type;
		m_Point = point;
		m_InputEvent = inputEvent;
	}

	public static GuiEvent Current { get; internal set; }

	public Type EventType
	{
		get { return m_Type; }
	}

	public Phase EventPhase { get; internal set; }

	public Vector2 Point
	{
		get { return m_Point; }
	}

	public object InputEvent
	{
		get { return m_InputEvent; }
	}

	public bool Used
	{
		get { return m_Used; }
		set { m_Used = value; }
	}

	public bool Bubbles
	{
		get { return m_Bubbles; }
		set { m_Bubbles = value; }
	}

	public GuiControl OriginalTarget { get; internal set; }

	public GuiControl CurrentTarget { get; set; }

	internal bool TakenOver
	{
		get { return m_TakenOver; }
		set { m_TakenOver = value; }
	}

	public void TakeOver()
	{
		m_TakenOver = true;
	}
}
