/// <summary>
/// Text database ids of the shop's product popups, cast to int for GuiText.TextID and
/// TextDatabase.Localize. NoTranslation is 0, the id of no text.
/// </summary>
public enum TextId
{
	NoTranslation		= 0,

	ShopPopupModel		= 4110,
	ShopPopupBargain	= 4111,
	ShopPopupPaint		= 4112,
	ShopPopupSticker	= 4113,
	ShopModel			= 4114,
	ShopUnpublish		= 4115,
	ShopPrice			= 4116,
	ShopContains		= 4117,
	ShopSave			= 4118,

	TrainsModels		= 4120,
	TrainsLocomotives	= 4121,
	TrainsItems			= 4122
}
