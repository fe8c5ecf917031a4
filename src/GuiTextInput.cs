using UnityEngine;

/// <summary>
/// An editable text field; the text is also shown by its "Label" child when it has one. There is no
/// on-screen keyboard: the text is set from code.
/// </summary>
public class GuiTextInput : GuiWidget
{
	private const string LABEL = "Label";

	[SerializeField]
	private string m_Text = string.Empty;

	public string Text
	{
		get { return m_Text; }
		set
		{
			m_Text = value != null ? value : string.Empty;
			GuiText label = GetChild<GuiText>(LABEL);
			if (label != null)
				label.Text = m_Text;
		}
	}

	protected override void OnHandleEvent()
	{
		GuiEvent.Current.Used = true;
	}
}
