/*
 * Shop list host; both the enable and the disable hook are empty.
 */
using UnityEngine;

public sealed class GuiProductItemShop : GuiProductItemBase
{
    protected override void BaseOnEnable()
    {

    }

    protected override void BaseOnDisable()
    {
    }
}
