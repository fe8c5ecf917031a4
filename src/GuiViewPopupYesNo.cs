using System;

/// <summary>
/// A question popup: YES_BUTTON closes it with true, NO_BUTTON, CLOSE_BUTTON and Escape with false.
/// HasClosed gets the answer after OnClosed, once per opening (the handlers are dropped then).
/// </summary>
public class GuiViewPopupYesNo : GuiViewTextBox
{
	public const string YES_BUTTON = "YesButton";
	public const string NO_BUTTON = "NoButton";
	public const string CLOSE_BUTTON = "CloseButton";

	public event Action<bool> HasClosed;

	private bool m_Result;

	public GuiButton CloseButton
	{
		get { return GetChild<GuiButton>(CLOSE_BUTTON); }
	}

	protected override void OnInitialize()
	{
		base.OnInitialize();
		SetAnswer(YES_BUTTON, true);
		SetAnswer(NO_BUTTON, false);
		SetAnswer(CLOSE_BUTTON, false);
	}

	protected override void OnOpen()
	{
		base.OnOpen();
		m_Result = false;
	}

	private void SetAnswer(string buttonName, bool result)
	{
		GuiButton button = GetChild<GuiButton>(buttonName);
		if (button != null)
			button.Released = delegate(GuiButton b) { m_Result = result; Close(); };
	}

	internal override void OnAfterClosed()
	{
		Action<bool> handler = HasClosed;
		HasClosed = null;
		if (handler != null)
			handler(m_Result);
	}
}
