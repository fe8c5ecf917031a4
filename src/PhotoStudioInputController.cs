using UnityEngine;

/// <summary>
/// The player's input in the photo studio (Player.photoStudioInputController): it tells when a
/// touch on the studio's scene starts and when it ends, so the studio's menu can hide meanwhile.
/// </summary>
public class PhotoStudioInputController : ControllerBase
{
	public delegate void PhotoStudioInputDelegate();

	public PhotoStudioInputDelegate PhotoStudioInputStart;
	public PhotoStudioInputDelegate PhotoStudioInputEnd;

	private MouseGuiControl m_MouseControl = new MouseGuiControl();
	private TouchGuiControl m_TouchControl = new TouchGuiControl();
	private bool m_Initialized = false;
	private bool m_InputActive = false;

	public void Initialize()
	{
		m_Initialized = true;
		m_InputActive = false;
	}

	public void Deinitialize()
	{
		m_Initialized = false;
		m_InputActive = false;
	}

	public override bool Update(bool inputConsumed)
	{
		m_MouseControl.Update();
		m_TouchControl.Update();

		bool inStudio = m_Initialized && Game.Instance != null && Game.Instance.mode == Game.E_Mode.PhotoStudio;

		InputState state = m_TouchControl.State != new InputState() ? m_TouchControl.State : m_MouseControl.State;
		bool pressed = state.Press0_State == E_PressState.Down || state.Press0_State == E_PressState.Pressed;

		if (!m_InputActive)
		{
			// A touch that begins on a control of the studio's menu is the menu's, not the scene's.
			GuiView topScreen = GuiFrontendTelrotro.TopScreen();
			if (inStudio && !inputConsumed && state.Press0_State == E_PressState.Down
				&& (topScreen == null || !topScreen.Frontend.HitsControl(state.Press0_Position)))
			{
				m_InputActive = true;
				if (PhotoStudioInputStart != null)
				{
					PhotoStudioInputStart();
				}
			}
		}
		else if (!pressed || !inStudio)
		{
			m_InputActive = false;
			if (PhotoStudioInputEnd != null)
			{
				PhotoStudioInputEnd();
			}
		}

		// The studio only watches; the camera still turns.
		return false;
	}
}
