/*
 * Alternate whose drag and animation-parameter overrides only forward to BaseModel, so its
 * behaviour matches the base class.
 */
using UnityEngine;

public class AlternateRotation: BaseModel
{
    private void Awake ()
    {

    }

    protected override void DragBegins ( Group originalGroup, Group draggedGroup )
    {
        base.DragBegins( originalGroup, draggedGroup );
    }

    public override void AnimParamChanged ( AnimParam param, bool requiredStateChanged )
    {
        base.AnimParamChanged( param, requiredStateChanged );
    }
}
