/// <summary>
/// How a view pushed on a frontend's stack affects the views under it.
/// </summary>
public enum E_GuiStackModifier
{
	None,
	HideUnderlayingViews
}
