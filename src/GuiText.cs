using UnityEngine;

/// <summary>
/// A text label. TextID takes the text from the text database; setting Text directly clears the id.
/// An id of 0 means no text.
/// </summary>
public class GuiText : GuiDisplayObject
{
	[SerializeField]
	private string m_Text = string.Empty;
	[SerializeField]
	private int m_TextID;
	[SerializeField]
	private Color m_Color = Color.white;

	public string Text
	{
		get { return m_Text; }
		set
		{
			m_Text = value != null ? value : string.Empty;
			m_TextID = 0;
		}
	}

	public int TextID
	{
		get { return m_TextID; }
		set
		{
			m_TextID = value;
			m_Text = value != 0 ? TextDatabase.Localize[value] : string.Empty;
		}
	}

	public Color Color
	{
		get { return m_Color; }
		set { m_Color = value; }
	}

	protected override void OnInitialize()
	{
		base.OnInitialize();
		// An id set in the layout is looked up once the node is initialized.
		if (m_TextID != 0)
			TextID = m_TextID;
	}
}
