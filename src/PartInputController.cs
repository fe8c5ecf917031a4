using UnityEngine;

/// <summary>
/// The player's input on the model's parts (Player.partInputController): the DragController moves
/// and drops the part being dragged, and a tap (a press released where it started) on a part of
/// the work group is told to Model.PartTapped.
/// </summary>
public class PartInputController : DragController
{
	private MouseGuiControl m_MouseControl = new MouseGuiControl();
	private TouchGuiControl m_TouchControl = new TouchGuiControl();
	private bool m_Initialized = false;
	private bool m_Pressed = false;
	private Vector2 m_PressPosition;

	/// <summary>
	/// How far a press may move and still count as a tap, before the dpi scaling.
	/// </summary>
	private const float tapDistance = 20.0f;

	public void Initialize()
	{
		m_Initialized = true;
		m_Pressed = false;
	}

	public void Deinitialize()
	{
		m_Initialized = false;
		m_Pressed = false;
	}

	public override bool Update(bool inputConsumed)
	{
		if (!m_Initialized)
			return false;

		bool handled = base.Update(inputConsumed);

		return UpdateTap(inputConsumed || handled) || handled;
	}

	bool UpdateTap(bool inputConsumed)
	{
		m_MouseControl.Update();
		m_TouchControl.Update();

		InputState state = m_TouchControl.State != new InputState() ? m_TouchControl.State : m_MouseControl.State;

		switch (state.Press0_State)
		{
			case E_PressState.Down:
				m_Pressed = !inputConsumed && !Player.Instance.IsDragging;
				m_PressPosition = state.Press0_Position;
				break;

			case E_PressState.Pressed:
				m_Pressed &= !inputConsumed && !Player.Instance.IsDragging;
				break;

			case E_PressState.Up:
				bool tap = m_Pressed && !inputConsumed
					&& (state.Press0_Position - m_PressPosition).magnitude <= GameGui.ToDpi(tapDistance);
				m_Pressed = false;

				if (tap)
				{
					return TapPart(state.Press0_Position);
				}
				break;

			default:
				m_Pressed = false;
				break;
		}

		return false;
	}

	bool TapPart(Vector2 position)
	{
		Model model = Game.Instance != null ? Game.Instance.Model : null;
		if (model == null || model.WorkGroup == null || Game.Instance.ModelPartSelector == null)
			return false;

		SubPart subPart;
		int materialIndex;
		Part part = Game.Instance.ModelPartSelector.GetClosestPart(position, out subPart, out materialIndex);
		if (part == null)
			return false;

		if (model.PartTapped != null)
		{
			model.PartTapped(part, subPart, materialIndex);
		}

		return true;
	}
}
