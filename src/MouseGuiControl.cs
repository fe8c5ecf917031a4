/*
 * Samples both mouse buttons into an InputState each frame and reports whether it differs from the
 * previous frame's.
 */
using UnityEngine;

public class MouseGuiControl
{
	public MouseGuiControl()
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

	/// <summary>
	/// Down and Up take precedence over Pressed, so a button's first and last frames appear as
	/// transitions.
	/// </summary>
	private E_PressState GetButtonState(int button)
	{
		if (Input.GetMouseButtonDown(button))
		{
			return E_PressState.Down;
		}

		if (Input.GetMouseButtonUp(button))
		{
			return E_PressState.Up;
		}

		return Input.GetMouseButton(button) ? E_PressState.Pressed : E_PressState.None;
	}

	private InputState GetMouseState()
	{
		return new InputState()
		{
			Press0_State = GetButtonState(0),
			Press0_Position = Input.mousePosition,

			Press1_State = GetButtonState(1),
			Press1_Position = Input.mousePosition
		};
	}

	public void	Update()
	{
		// Changed tells whether the state differs from the last frame's.
		InputState state = GetMouseState();
		// Uses InputState equality, so cursor motion that keeps the same distance from the origin
		// does not count as a change.
		Changed = state != State;
		State = state;
	}
}
