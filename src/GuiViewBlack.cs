/// <summary>
/// A black backdrop pushed behind product popups; it blocks the input to the views under it and
/// goes when the popups over it are gone.
/// </summary>
public class GuiViewBlack : GuiView
{
	protected override void OnUpdate()
	{
		base.OnUpdate();
		if (Frontend.TopView == this)
			Close();
	}
}
