/// <summary>
/// A list that does not scroll: it shows the items that fit in its rectangle.
/// </summary>
public class GuiList : GuiCoreList
{
}
