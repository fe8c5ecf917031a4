/// <summary>
/// A black backdrop pushed behind product popups; it only blocks the input to the views under it.
/// </summary>
public class GuiViewBlack : GuiView
{
}
