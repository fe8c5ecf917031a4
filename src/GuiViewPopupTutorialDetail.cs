/*
 * Marked obsolete: an empty view with only a constructor.
 */
using System;
using UnityEngine;

[Obsolete]
public sealed class GuiViewPopupTutorialDetail : GuiView
{
    public GuiViewPopupTutorialDetail()
    {
    }
}
