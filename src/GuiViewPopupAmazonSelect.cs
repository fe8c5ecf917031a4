/*
 * Popup with eight buttons, AmazonButton0 to AmazonButton7. On activation it highlights the button
 * whose index equals the saved Amazon version from Options. The chosen version is written back and
 * saved on close.
 */
using System;

public class	GuiViewPopupAmazonSelect : GuiViewPopupOk
{
	GuiButton[]	m_AmazonButtons = null;
	private	AmazonPartnerSettings.NationalVersion	m_NationalVersion = AmazonPartnerSettings.NationalVersion._Last;

	public			GuiViewPopupAmazonSelect() : base() {}

	public string	SelectedVersionName
	{
		set
		{
			try
			{
				// Enum.Parse is case-sensitive. A null or unknown name falls back to _Last.
				m_NationalVersion = (AmazonPartnerSettings.NationalVersion)Enum.Parse(typeof(AmazonPartnerSettings.NationalVersion), value);
			}
			catch
			{
				m_NationalVersion = AmazonPartnerSettings.NationalVersion._Last;
			}
		}
	}

	public	AmazonPartnerSettings.NationalVersion	SelectedAmazonVersion
	{
		get	{ return m_NationalVersion; }
	}
	
	protected override void	OnInitialize()
	{
		base.OnInitialize();
		int		enumCount = 8; //8 different countries
		m_AmazonButtons = new GuiButton[enumCount];
		for (int curAmazonButton = 0; curAmazonButton < enumCount; ++curAmazonButton)
			m_AmazonButtons[curAmazonButton] = this.GetChild<GuiButton>(string.Format("AmazonButton{0}", curAmazonButton), true);
	}

	protected override void	OnActivated()
	{
		base.OnActivated();
		if (Options.Instance != null)
		{
			m_NationalVersion = Options.Instance.AmazonVersion;
			for (int curAmazonButton = 0; curAmazonButton < m_AmazonButtons.Length; ++curAmazonButton)
				m_AmazonButtons[curAmazonButton].IsHighlighted = ((int)m_NationalVersion == curAmazonButton);
		}
	}
	
	protected override void	OnClosed()
	{
		if (Options.Instance != null)
		{
			// Nothing is stored when no Options instance exists.
			Options.Instance.AmazonVersion = m_NationalVersion;
			Options.Instance.Save();
		}
		base.OnClosed();
	}
}
