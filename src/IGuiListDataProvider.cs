/// <summary>
/// The items of a GUI list: the list asks for the count and has the provider fill the renderer of
/// each visible item.
/// </summary>
public interface IGuiListDataProvider
{
	int ItemsCount { get; }

	void UpdateRenderer(int index, GuiBehaviour renderer);
}
