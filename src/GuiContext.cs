using UnityEngine;

/// <summary>
/// Drawing state shared by the GUI. TintColor is a field so that its channels can be changed in place.
/// </summary>
public static class GuiContext
{
	public static Color TintColor = Color.white;
}
