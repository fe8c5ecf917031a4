/*
 * A yes/no popup variant whose initialize and deinitialize steps only call the base ones.
 */
using UnityEngine;

[AddComponentMenu("Gui/View/GuiViewPopupYesNoPaint")]
public class GuiViewPopupYesNoPaint : GuiViewPopupYesNo
{
    protected override void OnInitialize()
    {
        base.OnInitialize();
    }

    protected override void OnDeinitialize()
    {
        base.OnDeinitialize();
    }
}
