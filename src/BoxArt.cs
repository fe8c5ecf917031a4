/// <summary>
/// One user of a product's box art: the product is the index-th entry of its type's list in the
/// product index. BoxArtLoader keeps the downloaded texture while a BoxArt subscribed to it
/// (DownloadBoxArt) has not been removed (DeleteBoxArt); each BoxArt counts by identity.
/// </summary>
public sealed class BoxArt
{
	public readonly int index;
	public readonly E_ProductType type;

	public BoxArt(int index, E_ProductType type)
	{
		this.index = index;
		this.type = type;
	}
}
