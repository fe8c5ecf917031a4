/// <summary>
/// The downloads screen. InitializeAnims readies the slide animations of its nodes.
/// </summary>
public class GuiViewDownloads : GuiView
{
	public void InitializeAnims()
	{
		foreach (GuiTransformInterpolator interpolator in GetComponentsInChildren<GuiTransformInterpolator>(true))
			interpolator.Initialize();
	}
}
