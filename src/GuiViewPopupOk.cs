using System;

/// <summary>
/// A message popup closed by its OK button (OK_BUTTON) or Escape. HasClosed is raised after
/// OnClosed, once per opening (the handlers are dropped then).
/// </summary>
public class GuiViewPopupOk : GuiViewTextBox
{
	public const string OK_BUTTON = "OkButton";

	public event Action HasClosed;

	protected override void OnInitialize()
	{
		base.OnInitialize();
		GuiButton button = GetChild<GuiButton>(OK_BUTTON);
		if (button != null)
			button.Released = delegate(GuiButton b) { Close(); };
	}

	internal override void OnAfterClosed()
	{
		Action handler = HasClosed;
		HasClosed = null;
		if (handler != null)
			handler();
	}
}
