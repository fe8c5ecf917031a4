/// <summary>
/// A renderer of one item of a GUI list.
/// </summary>
public interface IGuiListItemRenderer
{
	int ItemIndex { get; }
}
