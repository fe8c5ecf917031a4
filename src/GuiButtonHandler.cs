/// <summary>
/// Handler of the Pressed, Released and Repeated delegates of a GuiButton.
/// </summary>
public delegate void GuiButtonHandler(GuiButton button);
