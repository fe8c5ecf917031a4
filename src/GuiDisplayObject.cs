/// <summary>
/// A node that would be drawn (image or text): it has a fade alpha and no input of its own.
/// </summary>
public class GuiDisplayObject : GuiBehaviour
{
}
