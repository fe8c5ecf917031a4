/// <summary>
/// A container node; it only groups its children.
/// </summary>
public class GuiGroup : GuiBehaviour
{
}
