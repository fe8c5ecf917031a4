/*
 * Purchase popup that exposes its price text and box art image. SetBoxArt gives the box art its
 * own clone of the default material, and the Amazon button is shown only when a product ID is set.
 */
using UnityEngine;

public sealed class GuiViewPopupBuy : GuiViewPopupYesNo
{
	private const string	NameCaptionLabel = "/CaptionLabel";
	private const string	NamePrice = "/ModelInfo/AcceptButton/Price";
	private const string	NameBoxArt = "/GroupBox/Box/BoxArt";
	private const string	NameAmazonButton = "/ModelInfo/AmazonButton";

	GuiText			m_Price = null;
	GuiImage		m_BoxArt = null;
	GuiButton		m_AmazonButton = null;
	ShopButtonAction m_AmazonButtonAction = null;

	Material		m_BoxArtDefaultMaterial = null;
	Material		m_BoxArtMaterial = null;

	public					GuiViewPopupBuy() : base() {}

	public void				SetProductInfo(ProductInfo info)
	{
	}

	protected override void	OnInitialize()
	{
		base.OnInitialize();

		m_Price = this.GetChild<GuiText>(NamePrice, false);
		m_BoxArt = this.GetChild<GuiImage>(NameBoxArt, false);
		m_AmazonButton = this.GetChild<GuiButton>(NameAmazonButton, false);
		m_AmazonButtonAction = m_AmazonButton.GetComponent<ShopButtonAction>();
		// The default material is the template for every clone and is never destroyed by this
		// class.
		m_BoxArtDefaultMaterial = BoxArt.Material;
		m_BoxArtMaterial = null;
	}

	protected override void	OnDeinitialize()
	{
		if (m_BoxArtMaterial != null)
		{
			Destroy(m_BoxArtMaterial);
			m_BoxArtMaterial = null;
		}
		
		base.OnDeinitialize();
	}

	public GuiText	Price { get { return m_Price; } }
	public GuiImage	BoxArt { get { return m_BoxArt; } }
	public string	AmazonProductID
	{
		set
		{
			// A null or empty ID hides the button and stores an empty ID on its action.
			if (string.IsNullOrEmpty(value))
			{
				m_AmazonButton.IsVisible = false;
				m_AmazonButtonAction.AmazonProductID = string.Empty;
			}
			else
			{
				m_AmazonButton.IsVisible = true;
				m_AmazonButtonAction.AmazonProductID = value;
			}
		}
	}
	
	public void		SetBoxArt(Texture2D boxArt)
	{
		// The previous clone is destroyed first, so at most one clone exists and OnDeinitialize
		// frees it.
		if (m_BoxArtMaterial != null)
			Destroy(m_BoxArtMaterial);
		m_BoxArtMaterial = TelrotroUtils.InstantiateMaterial(m_BoxArtDefaultMaterial);
		m_BoxArtMaterial.mainTexture = boxArt;
		BoxArt.Material = m_BoxArtMaterial;
	}
}
