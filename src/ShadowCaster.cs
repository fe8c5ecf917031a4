using UnityEngine;

/// <summary>
///  This is the main class which drives the Fake Shadow. 
///  It monitors for model changes, adjusts itself to fit the current model disposition.
///  It controls the ModelShadow module, and yields all of the refinition and adjustments to the ShadowModel modules then.
/// </summary>
[RequireComponent (typeof (ModelShadow))]
public class ShadowCaster : MonoBehaviour
{
    #region Class variables
    [System.Serializable]
    public enum E_TrackTarget
    {
        WorkGroup, Drag
    }

    /// <summary>
    /// Decides which events are subscribed in Awake and Start, so changing it after startup does
    /// not resubscribe.
    /// </summary>
    public E_TrackTarget TrackedTarget = E_TrackTarget.WorkGroup;
    public GameObject ShadowReceiver;
    private Transform Transform;
    private ModelShadow Shadow;
    private bool wasSnapped;

    /// <summary>
    /// Scale factor for the shadow area. A 2-unit-wide group gives (2 + 0.02) / 10 * 1.3 = 0.2626
    /// receiver scale.
    /// </summary>
    private const float blurExtensionMod = 1.3f; // Make the shadow a bit larger, to look a bit better.
    #endregion

    #region Properties
    /// <summary>
    /// Read on every access, so it always follows the model currently held by Game.
    /// </summary>
    private Model model { get { return Game.Instance.Model; } }
    #endregion

    #region MonoBehaviour methods
    // Use this for initialization
    void Awake ()
    {
        Transform = transform;

        // Model change events are subscribed in Awake. Drag events wait until Start, once
        // Player.Instance is used.
        if ( TrackedTarget == E_TrackTarget.WorkGroup ) // Subscribe for changes only if the workgroup is being tracked.
        {
            Game.Instance.ModelPreChange += ModelPreChange;
            Game.Instance.ModelPostChange += ModelPostChange;
        }

        Shadow = GetComponent<ModelShadow>();
    }

    void Start ()
    {
        if ( TrackedTarget == E_TrackTarget.Drag ) // Subscribe for changes only if the drag is being tracked.
        {
            Player.Instance.DragBegins += DragBegins;
            Player.Instance.DragEnds += DragEnds;
            Player.Instance.DragSwaps += DragSwaps;
        }
    }

    void OnDestroy ()
    {
        if ( Game.Instance != null )
        {
            Game.Instance.ModelPreChange -= ModelPreChange;
            Game.Instance.ModelPostChange -= ModelPostChange;
            if ( model != null )
                model.WorkGroupChanged -= WorkGroupChanged;
        }

        if ( Player.Instance != null )
        {
            Player.Instance.DragBegins -= DragBegins;
            Player.Instance.DragEnds -= DragEnds;
            Player.Instance.DragSwaps -= DragSwaps;
        }
    }
	
	// Update is called once per frame
	void Update ()
    {
        // Drag mode updates both position and lightness each frame. WorkGroup mode repositions
        // only on model or workgroup events.
        switch ( TrackedTarget )
        {
            case E_TrackTarget.Drag:
                UpdateDrag();
                UpdateWorkGroupLight();
                break;
            
            case E_TrackTarget.WorkGroup:
                UpdateWorkGroupLight();
                break;
        }
	}
    #endregion

    #region Updating methods

    /// <summary>
    /// Updates the position of the shadow, to accomodate the current disposition of the model.
    /// </summary>
    void UpdatePosition ()
    {
        // Sanity check
        if ( model == null || model.WorkGroup == null )
            return;

        //
        // If the shadow should track the DRAG
        //
        switch ( TrackedTarget )
        {            
            case E_TrackTarget.Drag:
                UpdateDrag();
                break;

            case E_TrackTarget.WorkGroup:
                UpdateWorkGroup();
                break;
        }
    }

    /// <summary>
    /// Updates the Shadow Receiver, which is the plane on which the shadow is casted.
    /// </summary>
    void UpdateShadowReceiver(bool dragEnds = false)
    {
        if ( ShadowReceiver == null )
            return;

        Bounds bounds;

        // When dragEnds is true, the receiver falls back to the workgroup bounds even though
        // IsDragging may still be set.
        if ( Player.Instance.IsDragging && !dragEnds ) // Workgroup moves, so the receiver has to move accordingly.
        {
            if ( model.WorkGroup.empty ) // If no workgroup for whatever reason, just use the dragged group.
            {
                // Take the dominant bounds.
                bounds = Player.Instance.BlackBoard.DragGroup.DraggedGroup.bounds;
            }       
            else // Take the union of both, so we can generalize the shadows center point
            {
                // Take the workgroup bounds.
                bounds = new Bounds( model.WorkGroup.bounds.center, model.WorkGroup.bounds.size );
                // Take the floor projection of the secondary bounds
                Vector3 center = Player.Instance.BlackBoard.DragGroup.DraggedGroup.bounds.center;
                // The dragged group's footprint is flattened to 0.01 height at the workgroup's
                // centre height. Only its horizontal extent widens the union.
                Vector3 size = Player.Instance.BlackBoard.DragGroup.DraggedGroup.bounds.size * blurExtensionMod;
                center.y = model.WorkGroup.bounds.center.y;
                size.y = 0.01f;
                Bounds floorProjection = new Bounds( center, size );
                // Pick those dimensions, with the heighest Y from the dragged group.
                bounds.Encapsulate( floorProjection );
            }
        }
        else // If not dragging or the drag is resolving
        {
            // Take just the workgroup bounds
            bounds = new Bounds( model.WorkGroup.bounds.center, model.WorkGroup.bounds.size );
        }

        // Subtracting half the height puts the receiver at the bottom face of the bounds.
        float vertOffset = bounds.extents.y;
        Vector3 position = new Vector3( 0f, vertOffset, 0f );

        ShadowReceiver.transform.position = bounds.center - position;

        // Update the distance between the transform and the receiver.
        float distance = Mathf.Abs( Transform.position.y - ShadowReceiver.transform.position.y );
        // The 1.2 margin lets the cast distance reach a little past the receiver plane.
        Shadow.SetCastingDistance( distance * 1.2f );

        // Set the size, a quad has a size of 10x10, so the scale must be 1/10 of the scale (the dimensions receiver.transform.scale.x is fixed)
        float scalex = ( bounds.size.x + 0.02f ) / 10f * blurExtensionMod;
        float scalez = ( bounds.size.z + 0.02f ) / 10f * blurExtensionMod;
        ShadowReceiver.transform.localScale = new Vector3( scalex, 1f, scalez );
    }

    void UpdateDrag ()
    {
        if ( !Player.Instance.IsDragging )
            return;

        DragGroup drag = Player.Instance.BlackBoard.DragGroup;
        // While snapped, the shadow follows the group at its original place rather than the
        // dragged copy.
        Group group = drag.IsSnapped ? drag.OriginalGroup : drag.DraggedGroup;
        // The caster sits one full group height above the centre, which is half a height above the
        // top.
        Vector3 position = new Vector3( 0f, group.bounds.size.y + 0.02f, 0f );

        Transform.position = group.bounds.center + position;

        UpdateShadowReceiver();

        // Update the shadow settings.
        if ( wasSnapped != drag.IsSnapped )
        {
            wasSnapped = drag.IsSnapped;
            Shadow.SetTarget( model, group );
        }
    }

    void UpdateWorkGroup ()
    {
        if ( model.WorkGroup.empty )
            return;

        float vertOffset = model.WorkGroup.bounds.extents.y;
        // The caster is placed 0.2 above the top of the workgroup bounds.
        Vector3 position = new Vector3( 0f, vertOffset + 0.2f, 0f );

        Transform.position = model.WorkGroup.bounds.center + position;

        UpdateShadowReceiver();
    }

    void UpdateWorkGroupLight ()
    {
        // Sanity check
        if ( model == null || model.WorkGroup == null )
            return;

        if ( ShadowReceiver == null )
            return;

        Vector3 cameraPos = GameCamera.Instance.WorldCamera.transform.position;
        Vector3 objectPos = model.WorkGroup.bounds.center;

        // With the camera below the receiver plane, lightnessMod is 1.
        if ( cameraPos.y < ShadowReceiver.transform.position.y )
            Shadow.lightnessMod = 1f;
        else
        {
            // Both points are projected onto the receiver height. The angle is then the camera's
            // elevation seen from the group centre.
            cameraPos.y = ShadowReceiver.transform.position.y;
            objectPos.y = cameraPos.y;

            Vector3 objectEye = GameCamera.Instance.WorldCamera.transform.position - objectPos;
            Vector3 objectTarget = cameraPos - objectPos;

            float ang = Vector3.Angle( objectEye, objectTarget );

            // The lightness ramps over the first 20 degrees of elevation: 10 degrees gives 0.5,
            // and 20 degrees or more gives 0.
            Shadow.lightnessMod = 1f - Mathf.Clamp( ang / 20, 0f, 1f );
        }
    }

    #endregion

    #region Events
    private void ModelPreChange (Model oldModel, Model newModel)
    {
        if ( oldModel != null )
        {
            // Unsubscribing from the old model prevents its workgroup events from moving this
            // shadow.
            oldModel.WorkGroupChanged -= WorkGroupChanged;
        }
    }

    /// <summary>
    /// When a new workgroup is applied.
    /// </summary>
    void ModelPostChange (Model newModel)
    {
        // When the model has a skybox, the component disables itself and skips all setup.
        enabled = newModel == null || !newModel.hasSkybox;

        if ( !enabled )
            return;

        if ( newModel != null )
        {
            Shadow.SetTarget( newModel, newModel.WorkGroup );

            newModel.WorkGroupChanged += WorkGroupChanged;

            UpdateShadowReceiver();
        }

        UpdatePosition();
    }

    void WorkGroupChanged ( Group workGroup, Group addedGroup, E_ChangeWG_Reason reason )
    {
        UpdatePosition();
    }

    public void DragBegins( Group originalGroup, Group draggedGroup )
    {
        // Resetting the flag makes UpdateDrag retarget on the first frame the drag snaps.
        wasSnapped = false;
        Shadow.SetTarget( model, draggedGroup );
    }

    public void DragEnds( Group originalGroup, Group draggedGroup, bool successfullyPlaced )
    {
        // A null target clears the shadow once the drag finishes.
        Shadow.SetTarget( null, null );
        UpdateShadowReceiver( dragEnds : true );
    }

    public void DragSwaps( Group prevOriginalGroup, Group newDraggedGroup, Group newOriginalGroup )
    {
        Shadow.SetTarget( model, newDraggedGroup );
    }
    #endregion
}
