/// <summary>
/// Anything that describes a product of the index (the product prefabs and their DLC containers).
/// </summary>
public interface IProductInfoProvider
{
	ProductInfo ProductInfo { get; }
}
