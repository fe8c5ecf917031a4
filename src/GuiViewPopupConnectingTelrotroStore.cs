/*
 * Text box popup whose OnEscape override always returns true.
 */
using UnityEngine;

public class	GuiViewPopupConnectingTelrotroStore : GuiViewTextBox
{
	public GuiViewPopupConnectingTelrotroStore() : base() {}
	
	protected override bool	OnEscape() { return true; }
}
