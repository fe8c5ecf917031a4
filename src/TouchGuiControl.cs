using UnityEngine;

/// <summary>
/// The touch screen's side of GuiController, beside MouseGuiControl: the first two touches as
/// press 0 and press 1. Changed tells whether the state differs from the last frame's.
/// </summary>
public class TouchGuiControl
{
	public TouchGuiControl()
	{}

	public bool Changed
	{
		get;
		private set;
	}

	public InputState State
	{
		get;
		private set;
	}

	private static E_PressState GetPressState(int index, out Vector2 position)
	{
		position = Vector2.zero;
		if (Input.touchCount <= index)
		{
			return E_PressState.None;
		}

		Touch touch = Input.GetTouch(index);
		position = touch.position;
		switch (touch.phase)
		{
			case TouchPhase.Began:
				return E_PressState.Down;
			case TouchPhase.Ended:
			case TouchPhase.Canceled:
				return E_PressState.Up;
			default:
				return E_PressState.Pressed;
		}
	}

	public void Update()
	{
		Vector2 position0, position1;
		InputState state = new InputState()
		{
			Press0_State = GetPressState(0, out position0),
			Press0_Position = position0,

			Press1_State = GetPressState(1, out position1),
			Press1_Position = position1
		};

		Changed = state != State;
		State = state;
	}
}
