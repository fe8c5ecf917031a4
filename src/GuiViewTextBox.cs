/// <summary>
/// A view with a caption and a text: its GuiText children named CAPTION and TEXT.
/// </summary>
public class GuiViewTextBox : GuiView
{
	public const string CAPTION = "Caption";
	public const string TEXT = "Text";

	private GuiText m_Caption;
	private GuiText m_Text;

	public GuiText Caption
	{
		get
		{
			if (m_Caption == null)
				m_Caption = GetChild<GuiText>(CAPTION, true);
			return m_Caption;
		}
	}

	public GuiText Text
	{
		get
		{
			if (m_Text == null)
				m_Text = GetChild<GuiText>(TEXT, true);
			return m_Text;
		}
	}
}
