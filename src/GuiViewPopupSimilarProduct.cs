/*
 * A yes/no popup that shows a product's description, name and formatted price, plus an
 * accept-button label chosen by product type. OnInitialize must run first, because ProductData
 * writes to the child texts that it looks up. MoveTo recenters the popup horizontally on a target
 * transform and keeps the popup's own vertical center.
 */
using UnityEngine;

public sealed class GuiViewPopupSimilarProduct : GuiViewPopupYesNo
{
	private const string NAME_BASE = "/SimilarPopup";
	private const string NAME_TEXT_LABEL = "/SimilarPopup/TextLabel";
	private const string NAME_PRICE = "/SimilarPopup/Price";
	private const string NAME_MAIN = "/SimilarPopup/Name";
	private const string NAME_BT_LABEL = "/SimilarPopup/AcceptButton/Label";

	private GuiButton m_ButtonClose;
	private GuiText m_TextLabel;
	private GuiText m_TextPrice;
	private GuiText m_TextName;
	private GuiText m_ButtonLabel;

	public void ProductData(ProductInfo inf)
	{
		m_TextLabel.TextID = inf.DescriptionId;
		m_TextName.TextID = inf.DisplayNameId;
		m_TextPrice.Text = Shop.GetFormattedPrice(inf);
		m_ButtonLabel.TextID = CheckProductTypeToLocalize(inf.ProductType);
	}

	public void MoveTo(GuiTransform t)
	{
		GuiTransform rootTransform = Root.GuiTransform;
		// Only x comes from the target; y stays at the root's current center.
		rootTransform.MoveCenterTo(t.LocalPosition.center.x, rootTransform.LocalPosition.center.y);
	}

	protected override void OnInitialize()
	{
		base.OnInitialize();

		m_TextLabel = GetChild<GuiText>(NAME_TEXT_LABEL, false);
		m_TextPrice = GetChild<GuiText>(NAME_PRICE, false);
		m_TextName = GetChild<GuiText>(NAME_MAIN, false);
		m_ButtonLabel = GetChild<GuiText>(NAME_BT_LABEL, false);
		m_ButtonClose = GetChild<GuiButton>(CLOSE_BUTTON, false);

		// The close button only closes the popup; it does not go through a yes/no answer.
		m_ButtonClose.Released = button =>
		{
			Close();
		};
	}

	protected override void OnDeinitialize()
	{
		base.OnDeinitialize();
	}

	/// <summary>
	/// Maps each known product type to a label text ID; any other type returns 0.
	/// </summary>
	private int CheckProductTypeToLocalize(E_ProductType type)
	{
		switch (type)
		{
		case E_ProductType.Model:
			return 4150;
		case E_ProductType.Bargain:
			return 4152;
		case E_ProductType.Paint:
			return 4151;
		case E_ProductType.Sticker:
			return 4153;
		default:
			return 0;
		}
	}
}
