/*
 * Settings-screen button handler that pushes or closes a named screen when its GuiButton is
 * released. Unlike the other button actions it derives directly from MonoBehaviour, so it fetches
 * its own GuiButton in Awake and carries its own screen helpers.
 */
using UnityEngine;

[RequireComponent(typeof(GuiButton))]
public class SettingsButtonAction : MonoBehaviour 
{
	private Model model { get { return Game.Instance.Model; } }
	
	private enum Action
	{
        None,
        ShowScreen,
        CloseScreen
    }

	[SerializeField]
    private Action m_Action;
    [SerializeField]
    private string m_Argument;

	private GuiButton m_Button;
	
    void Awake()
    {
		m_Button = GetComponent<GuiButton>();
        m_Button.Released += OnButtonReleased;
    }

    void OnDestroy()
    {
        m_Button.Released -= OnButtonReleased;
    }

    private void OnButtonReleased(GuiButton button)
    {
		switch(m_Action)
        {
            case Action.None: break;
            case Action.ShowScreen: ShowScreen(m_Argument); break;
            case Action.CloseScreen: CloseScreen(m_Argument); break;
            default: break;
        }
    }
	
	private void ShowButton()
	{
		
	}

	protected void ShowScreen(string name)
	{
		// Pushes onto the frontend that owns the button's view.
		m_Button.View.Frontend.PushView(name);
	}

	protected void CloseScreen(string name)
	{
		// Closes only when the top screen has exactly this name; otherwise the press does nothing.
		GuiView view = GuiFrontendTelrotro.TopScreen();
		if(view && view.name == name)
		{
			view.Close();
		}
	}
}
