using UnityEngine;

public class GuiViewSettings : GuiViewScreen
{
	protected override void OnVisible()
	{
		// On becoming visible, pushes the controls settings screen unless this view is already
		// that screen.
		if (name != "Screen_SettingsControls")
		{
			ShowScreen("Screen_SettingsControls");
		}
	}	
}
