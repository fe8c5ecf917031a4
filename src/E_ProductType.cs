/// <summary>
/// The kinds of product in the product index. Each kind has its own bit, so a set of kinds can be
/// tested with ProductInfo.IsType; All is every kind.
/// </summary>
[System.Flags]
public enum E_ProductType
{
	None	= 0,
	Model	= 1 << 0,
	Bargain	= 1 << 1,
	Paint	= 1 << 2,
	Sticker	= 1 << 3,
	All		= Model | Bargain | Paint | Sticker
}
