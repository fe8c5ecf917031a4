using UnityEngine;

/// <summary>
/// The player's input to the assembly manual (Player.manualInputController): a touch that starts
/// on the shown book is handed to the book every frame until it ends, so the player turns the
/// pages, resizes and closes the book. Touching the book brings it in front of the model, and
/// touching the model sends it behind. While it holds a touch, the book keeps it from the camera.
/// </summary>
public class ManualInputController : ControllerBase
{
	private MouseGuiControl m_MouseControl = new MouseGuiControl();
	private TouchGuiControl m_TouchControl = new TouchGuiControl();
	private bool m_Initialized = false;

	/// <summary>
	/// The book holds the touch in progress.
	/// </summary>
	public bool isActive { get; private set; }

	public void Initialize()
	{
		m_Initialized = true;
		isActive = false;
	}

	public void Deinitialize()
	{
		m_Initialized = false;
		isActive = false;
	}

	public override bool Update(bool inputConsumed)
	{
		m_MouseControl.Update();
		m_TouchControl.Update();

		Manual manual = Game.Instance != null ? Game.Instance.AssemblyManual : null;

		if (!m_Initialized || inputConsumed || manual == null || !manual.isShown || Player.Instance.IsDragging)
		{
			isActive = false;
			return false;
		}

		// Touch has priority over the mouse, as for the GUI.
		InputState state = m_TouchControl.State != new InputState() ? m_TouchControl.State : m_MouseControl.State;

		Book book = manual.book;
		Vector2 position = state.Press0_Position;

		switch (state.Press0_State)
		{
			case E_PressState.Down:
				bool onBook = book.IsPosOnBook(position) != TapPlacesManager.E_TapPlaceType.None;
				if (onBook != book.IsInFront())
				{
					book.SwitchZOrder();
				}

				isActive = onBook;
				if (isActive)
				{
					book.SetInput(ToScreenRatio(position), true);
				}
				break;

			case E_PressState.Pressed:
				if (isActive)
				{
					book.SetInput(ToScreenRatio(position), false);
				}
				break;

			default:
				isActive = false;
				break;
		}

		return isActive;
	}

	/// <summary>
	/// The book reads positions as fractions of the screen.
	/// </summary>
	static Vector3 ToScreenRatio(Vector2 position)
	{
		return new Vector3(position.x / Screen.width, position.y / Screen.height);
	}
}
