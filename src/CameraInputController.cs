using UnityEngine;

/// <summary>
/// The player's camera input (Player.cameraInputController): the CameraController reads the mouse
/// and the touches into the blackboard's desire, and the orbit camera turns by the move gesture.
/// The camera is left alone while a part is dragged or the manual or a GUI control holds the
/// touch. Any input is told to InputControllerWasSomeInput (the idle auto-rotation listens).
/// </summary>
public class CameraInputController : CameraController
{
	public delegate void InputControllerWasSomeInputDelegate();

	public InputControllerWasSomeInputDelegate InputControllerWasSomeInput;

	private bool m_Initialized = false;

	public void Initialize()
	{
		m_Initialized = true;
	}

	public void Deinitialize()
	{
		m_Initialized = false;
	}

	public void Update()
	{
		Player player = Player.Instance;
		BlackBoard.DesiredState desire = player.BlackBoard.Desire;

		GuiView topScreen = GuiFrontendTelrotro.TopScreen();
		bool inputConsumed = !m_Initialized
			|| player.IsDragging
			|| (player.manualInputController != null && player.manualInputController.isActive)
			|| (topScreen != null && topScreen.Frontend.HasCapture);

		bool someInput = Update(inputConsumed);

		if (inputConsumed)
		{
			desire.MoveDelta = Vector2.zero;
			desire.PanDelta = Vector2.zero;
			desire.ZoomDelta = 0.0f;
		}

		// The orbit turns by the move gesture: x is the yaw, y the pitch.
		desire.HorizontalDelta = desire.MoveDelta.x;
		desire.VerticalDelta = desire.MoveDelta.y;

		if (someInput && InputControllerWasSomeInput != null)
		{
			InputControllerWasSomeInput();
		}
	}
}
