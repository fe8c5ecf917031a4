/// <summary>
/// How hard a model kit is to build (ModelInfo.Difficulty). The value is stored in the product
/// index as a number, so the order is the index's.
/// </summary>
public enum E_Difficulty
{
	Easy,
	Medium,
	Hard
}
