/*
 * Shop-screen button handler that pushes or closes named screens and opens an external store page
 * for a product. The product ID is set from code, not from the inspector. When no store region is
 * stored yet, a region selection popup is shown first and the page is opened from its close
 * callback. The select action records a chosen region name on that popup and closes it.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(GuiButton))]
public class ShopButtonAction : ButtonActionBase
{
	private enum Action
	{
        None,
        ShowScreen,
        CloseScreen,
		AmazonShop,
		AmazonSelect,
	}

	[SerializeField]
    private Action m_Action;
    [SerializeField]
    private string m_Argument;

    [NonSerializedProperty]
    public string AmazonProductID { get; set; }

    void Awake()
    {
        base.Awake();
        m_Button.Released += OnButtonReleased;
    }

    void OnDestroy()
    {
        m_Button.Released -= OnButtonReleased;
        base.OnDestroy();
    }

    protected void OnButtonReleased(GuiButton button)
    {
		switch(m_Action)
        {
            case Action.None: break;
            case Action.ShowScreen: ShowScreen(m_Argument); break;
            case Action.CloseScreen: CloseScreen(m_Argument); break;
			case Action.AmazonShop: 
				// Does nothing until a product ID has been set.
				if (!string.IsNullOrEmpty(AmazonProductID))
					OpenAmazon(); 
				break;
			case Action.AmazonSelect: AmazonSelected(m_Argument); break;
            default: break;
		}
	}

	private void OpenAmazon()
	{
		if (!string.IsNullOrEmpty(AmazonProductID))
		{
			// _Last marks the end of the valid region values, so a value at or beyond it means no
			// region is set yet; in that case the link opens from the popup's HasClosed callback.
			if (Options.Instance.AmazonVersion >= AmazonPartnerSettings.NationalVersion._Last)
			{
				GuiViewPopupAmazonSelect screen = GuiFrontendTelrotro.ShowScreen<GuiViewPopupAmazonSelect>();
				screen.HasClosed += () => { OpenAmazonLink(); };
			}
			else
				OpenAmazonLink();
		}
	}

	private void OpenAmazonLink()
	{
		AmazonPartnerSettings.NationalVersion version = Options.Instance.AmazonVersion;
		// Checked again when this runs: if the stored region is still not below _Last, no page is
		// opened.
		if (version < AmazonPartnerSettings.NationalVersion._Last)
		{
			string url = AmazonPartnerSettings.GetUrl(AmazonProductID, version);
			Etcetera.ShowWeb(url);
		}
	}

	private void AmazonSelected(string amazonVer)
	{
		// Stores the chosen name on the open selection popup and closes it; nothing happens if the
		// popup is not found.
		GuiViewPopupAmazonSelect screen = GuiFrontendTelrotro.GetScreen<GuiViewPopupAmazonSelect>() as GuiViewPopupAmazonSelect;
		if (screen != null)
		{
			screen.SelectedVersionName = amazonVer;
			screen.Close();
		}
	}
}
