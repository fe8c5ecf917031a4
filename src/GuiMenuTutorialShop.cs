/*
 * Empty GuiMenu subclass marked Obsolete, adding no behaviour of its own.
 */
using System;
using System.Runtime;
using UnityEngine;

[Obsolete]
public sealed class GuiMenuTutorialShop : GuiMenu
{
}
