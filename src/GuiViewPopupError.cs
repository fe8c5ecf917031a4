/*
 * Error popup that adds nothing beyond GuiViewPopupOk except its own type.
 */
using UnityEngine;

public sealed class GuiViewPopupError : GuiViewPopupOk
{
	public GuiViewPopupError() : base()
	{
	}
}
