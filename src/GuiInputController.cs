/// <summary>
/// The player's GUI input controller (Player.guiInputController): the GuiController that hands the
/// mouse and touch state to the registered GuiWidgetBase widgets when Player updates it.
/// </summary>
public class GuiInputController : GuiController
{
}
