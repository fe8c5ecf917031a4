/// <summary>
/// A yes/no popup with a third answer, CANCEL_BUTTON. After it closed, No tells whether No was chosen
/// and Cancel whether it was cancelled (by the cancel button, the close button or Escape); both are
/// false after Yes.
/// </summary>
public class GuiViewPopupYesNoCancel : GuiViewPopupYesNo
{
	public const string CANCEL_BUTTON = "CancelButton";

	private bool m_No;
	private bool m_Cancel;

	public bool No
	{
		get { return m_No; }
	}

	public bool Cancel
	{
		get { return m_Cancel; }
	}

	protected override void OnInitialize()
	{
		base.OnInitialize();
		SetAnswer(YES_BUTTON, false, false);
		SetAnswer(NO_BUTTON, true, false);
		SetAnswer(CANCEL_BUTTON, false, true);
	}

	protected override void OnOpen()
	{
		base.OnOpen();
		m_No = false;
		m_Cancel = true;
	}

	private void SetAnswer(string buttonName, bool no, bool cancel)
	{
		GuiButton button = GetChild<GuiButton>(buttonName);
		if (button == null)
			return;
		GuiButtonHandler answer = button.Released;
		button.Released = delegate(GuiButton b)
		{
			m_No = no;
			m_Cancel = cancel;
			if (answer != null)
				answer(b);
			else
				Close();
		};
	}
}
