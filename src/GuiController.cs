/*
 * Routes mouse or touch button state to the registered GUI widgets. Update polls both GUI
 * controls. HandleInput then picks touch if its state changed or is not the default, otherwise
 * mouse. It offers the press, release or drag to each widget in registration order. Registering
 * twice or unregistering an unknown widget does nothing.
 */
using UnityEngine;
using System.Collections.Generic;

// Basic controller class
// ------------------------------------------------------
public class GuiController : ControllerBase
{
	public override bool
	Update(bool inputConsumed)
	{
		if (inputConsumed)
			return false;

		MouseControl.Update();
		TouchControl.Update();
		return HandleInput();
	}

	public void
	RegisterWidget(GuiWidgetBase widget)
	{
		if (Widgets.Contains(widget))
			return;
		Widgets.Add(widget);
	}

	public void
	UnregisterWidget(GuiWidgetBase widget)
	{
		if (!Widgets.Contains(widget))
			return;
		Widgets.Remove(widget);
	}

	private bool
	HandleInput()
	{
		bool handled = false;
		InputState inputState;

		// A default InputState has every press in its default state, so a held button keeps
		// reaching widgets even in frames without change.
		if (TouchControl.Changed || TouchControl.State != new InputState())
		{
			inputState = TouchControl.State;
		}
		else if (MouseControl.Changed || MouseControl.State != new InputState())
		{
			inputState = MouseControl.State;
		}
		else
		{
			return false;
		}

		// Every widget receives the event even after another handled it, and the result is true if
		// any did. A frame with button 0 down and button 1 held calls both OnPress and OnDrag.
		for (int i = 0; i < Widgets.Count; ++i)
		{
			if (inputState.Press0_State == E_PressState.Down || inputState.Press1_State == E_PressState.Down)
			{
				handled |= Widgets[i].OnPress(inputState);
			}
			if (inputState.Press0_State == E_PressState.Up || inputState.Press1_State == E_PressState.Up)
			{
				handled |= Widgets[i].OnRelease(inputState);
			}
			if (inputState.Press0_State == E_PressState.Pressed || inputState.Press1_State == E_PressState.Pressed)
			{
				handled |= Widgets[i].OnDrag(inputState);
			}
		}

		return handled;
	}

	private MouseGuiControl MouseControl = new MouseGuiControl();
	private TouchGuiControl TouchControl = new TouchGuiControl();
	/// <summary>
	/// Registration order is the order in which widgets receive events.
	/// </summary>
	private List<GuiWidgetBase> Widgets = new List<GuiWidgetBase>();
}
