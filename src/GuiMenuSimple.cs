/*
 * Concrete GuiMenu that adds no behaviour, listed in Unity's component menu.
 */
using UnityEngine;

[AddComponentMenu("Gui/Menu/GuiMenuSimple")]
public class GuiMenuSimple : GuiMenu
{
}
