/*
 * Base component for model-animating alternates. It looks up the Animator on the current model's
 * root object, hooks DragBegins to the player's drag-start event, and gives subclasses empty hooks
 * plus a part-to-screen helper.
 */
using UnityEngine;

/// <summary>
/// This class is a base class for model-animating alternates (green wheels, etc.)
/// </summary>
public class BaseModel: MonoBehaviour
{
    private Animator Animator;

    private Model model { get { return Game.Instance.Model; } }
    private Player player { get { return Player.Instance; } }

    private void Awake ()
    {
        Animator = model.RootObject.GetComponent<Animator>();

        if ( Animator == null )
        {
            return;
        }
    }

    private void Start ()
    {
        // This is done in Start, which Unity runs after every scene object's Awake.
        player.DragBegins += DragBegins;
    }

    public virtual void AnimParamChanged( AnimParam param, bool requiredStateChanged )
    {
    }

    protected virtual void DragBegins ( Group originalGroup, Group draggedGroup )
    {
    }

    protected Vector3 GetScreenPosition ( Part part )
    {
        return GameCamera.Instance.WorldCamera.WorldToScreenPoint( part.transform.position );
    }
}
