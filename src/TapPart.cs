using UnityEngine;
using System.Collections;
using System.Collections.Generic;
/// <summary>
/// This class controls a group of tap points (up to 4), including checking game conditions, nice mesh printing effect, placing, gui, save, etc.
/// Place it where you want the mesh to appear last.
///
/// How to use? 
/// Adjust the tap points (1 or 2 points are usually the optimum), and the required parts list 
/// (when any of them gets added to the Work Group, the tap points appear)
///
/// Just put the empty TapPart object anywhere in the scene after your model prefab (last order of rendering?)
/// and parent this TapPart to the model (TapOptions object parent) will do the trick!
///
/// Resources needed:
/// Mesh with (correct!) Pivot set to the main center of the Mesh.
/// Shader inside the mesh that supports PrintEffect: currently: NormalWithMetal3PrintEffect.
/// TapSound.
///
/// Check out the diagram prefab: Assets/Telrotro/Prefabs/Effects/TapParts/TapCompleteDiagram for the important information.
/// </summary>
[System.Serializable]
public class TapPart : MonoBehaviour
{
    #region Class variables
    public MeshRenderer Mesh;
    public AudioClip TapSound;
    /// <summary>
    /// CheckRequiredParts tests these against the workgroup. Place attaches new meshes to the first
    /// entry, so the list must not be empty when placing.
    /// </summary>
    public List<Part> RequiredParts; // When these get added to the adgets we can start tapping.
    /// <summary>
    /// Each transform's first child, if any, is used as the alternate point B facing the other way.
    /// </summary>
    public List<Transform> TapPoints; // Points on the model where we add the mesh when the required parts are added.

    public List<TapPoint> availableTapPoints { get; private set; }
    /// <summary>
    /// Entries index into availableTapPoints, so the list becomes stale whenever that list changes.
    /// </summary>
    private List<VisibleTapPoint> visibleTapPointsIndex { get; set; }

    /// <summary>
    /// Separator in the string save format. Tap point names must not contain it.
    /// </summary>
    private const string kwdPointAtTapPart = "@";

    private Model model;
    /// <summary>
    /// Stops OnEnable from subscribing before Start has done so, which would double-subscribe.
    /// </summary>
    private bool startCalled;
    private GUIStyle btnStyle;
    #endregion

    #region Properties
    public int visibleTapPointCount { get { return visibleTapPointsIndex != null ? visibleTapPointsIndex.Count : 0; } }

    #endregion

    #region MonoBehaviour methods
    void Awake ()
    {
        // Auto.
        model = gameObject.GetFirstComponentUpward<Model>();

        // The sound falls back to the model's tap sound when none is assigned.
        if ( TapSound == null )
            TapSound = model.TapSound;

        // In the Sample scene, Game object may not exist. 
        // Therefore, we must check before accessing the object.
        if ( ( null != Game.Instance ) )
        {
            Game.Instance.ModelPreChange += OnModelPreChange;
            Game.Instance.ModelPostChange += OnModelPostChange;
        }

        InitMesh();
        InitTapPoints();
    }

    void Start ()
    {
        startCalled = true;

        GameCamera.Instance.CameraTransformUpdate += OnCameraUpdate;
        GameCamera.Instance.OnCameraUpdateFinished += OnCameraUpdateFinished;
        model.WorkGroupChanged += OnWorkGroupChanged;
        model.CrossSectionChanged += OnCrossSectionChanged;
    }

    void OnEnable ()
    {
        if ( !startCalled )
            return;

        GameCamera.Instance.CameraTransformUpdate += OnCameraUpdate;
        GameCamera.Instance.OnCameraUpdateFinished += OnCameraUpdateFinished;
        model.WorkGroupChanged += OnWorkGroupChanged;
        model.CrossSectionChanged += OnCrossSectionChanged;
    }

    void OnDisable ()
    {
        if ( GameCamera.Instance != null )
        {
            GameCamera.Instance.CameraTransformUpdate -= OnCameraUpdate;
            GameCamera.Instance.OnCameraUpdateFinished -= OnCameraUpdateFinished;
        }
        model.WorkGroupChanged -= OnWorkGroupChanged;
        model.CrossSectionChanged -= OnCrossSectionChanged;
    }

    void OnDestroy ()
    {
        if ( GameCamera.Instance != null )
        {
            GameCamera.Instance.CameraTransformUpdate -= OnCameraUpdate;
            GameCamera.Instance.OnCameraUpdateFinished -= OnCameraUpdateFinished;
        }

        if ( Game.Instance != null )
        {
            Game.Instance.ModelPreChange -= OnModelPreChange;
            Game.Instance.ModelPostChange -= OnModelPostChange;
        }

        // Make sure to deallocate instances.
        DestroyMeshInstances();
    }
    #endregion

    #region Event handling methods
    private void OnModelPreChange( Model oldModel, Model newModel )
    {
    }

    private void OnModelPostChange( Model newModel )
    {
        if ( CheckRequiredParts() )
        {
            PlaceAll();
        }
    }

    private void OnWorkGroupChanged ( Group workGroup, Group addedGroup, E_ChangeWG_Reason reason )
    {
        // Only additions trigger placement, and each point is delayed by a further 0.2 s.
        if ( reason == E_ChangeWG_Reason.AddedToWorkGroup && CheckRequiredParts())
        {
            // Swing it out instead!
            for ( int i = availableTapPoints.Count - 1; i >= 0; i-- )
            {
                StartCoroutine( _PlaceDelayed( availableTapPoints[i], playSound : true, delaySecs : ( i + 1 ) * 0.2f ) );
            }
        }
    }

    private IEnumerator _PlaceDelayed( TapPoint tapPoint, bool playSound, float delaySecs )
    {
        yield return new WaitForSeconds( delaySecs );
        if ( availableTapPoints.Contains( tapPoint ) )
            Place( tapPoint, playSound );
    }

    private void OnCrossSectionChanged ( CrossSection active )
    {
        for ( int i = 0; i < availableTapPoints.Count; i++ )
        {
            // A point becomes transparent when the active cross section hides an object with the
            // same name as point A. A null section clears all points.
            int found = active != null ? 
                active.ObjectsToHide.FindIndex(
                    ( tp => ( availableTapPoints[i].TapPointA.name == tp.name ) )
                ) : -1;

            if ( found != -1 ) // It was found.
            {
                availableTapPoints[i].Transparent = true;
            }
            else
            {
                availableTapPoints[i].Transparent = false;
            }
        }
    }
    #endregion

    #region Private methods
    void ShowMesh ( MeshRenderer mesh, bool show )
    {
        mesh.enabled = show;
        // Both the renderer and the GameObject are toggled, so the mesh is hidden either way.
        mesh.gameObject.SetActive( show );
    }

    void InitTapPoints ()
    {
        availableTapPoints = new List<TapPoint>();
        // Rebuilding from TapPoints makes every point available again, discarding placement state.
        availableTapPoints.Capacity = TapPoints.Count;
        for ( int i = 0; i < TapPoints.Count; i++ )
        {
            TapPoint tp = new TapPoint();

            tp.TapPointA = TapPoints[i];
            tp.TapPointB = tp.TapPointA.childCount > 0 ? tp.TapPointA.GetChild( 0 ) : null;

            availableTapPoints.Add( tp );
        }
    }

    void InitMesh ()
    {
        ShowMesh( Mesh, false );
    }

    void DestroyMeshInstances ()
    {
    }

    public class TapPoint
    {
        public Transform TapPointA;
        public Transform TapPointB;
        public bool Transparent;
    }

    public struct VisibleTapPoint
    {
        public VisibleTapPoint ( int _index, bool _pointA)
        {
            index = _index;
            pointA = _pointA;
        }
        public int index;
        public bool pointA;
    }

    #endregion

    #region Checkers
    public bool CheckRequiredParts ()
    {
        if ( model.WorkGroup == null )
            return false;

        return TelrotroUtils.CheckRequiredParts( RequiredParts, model.WorkGroup );
    }
    #endregion

    #region Getters

    public Transform GetVisibleTapPoint ( int visibleIndex )
    {
        // pointA chooses between the point's A transform and its child B.
        return visibleTapPointsIndex[visibleIndex].pointA ? 
            availableTapPoints[visibleTapPointsIndex[visibleIndex].index].TapPointA :
            availableTapPoints[visibleTapPointsIndex[visibleIndex].index].TapPointB;
    }

    public string GetVisibleTapPointName ( int visibleIndex )
    {
        int tpi = visibleTapPointsIndex[visibleIndex].index;

        return availableTapPoints[tpi].TapPointA.name;
    }

    public Transform GetVisibleTapPoint ( string tapPointName )
    {
        int availableIndex = availableTapPoints.FindIndex( 
            ( TapPoint tp ) =>  tp.TapPointA.name == tapPointName
        );

        // Returns the point only while it is both available and visible, since both lookups use
        // names and indices.
        int tpIndex = visibleTapPointsIndex.FindIndex(
            ( VisibleTapPoint vtp ) => vtp.index == availableIndex
        );

        return visibleTapPointsIndex[tpIndex].pointA ?
            availableTapPoints[visibleTapPointsIndex[tpIndex].index].TapPointA :
            availableTapPoints[visibleTapPointsIndex[tpIndex].index].TapPointB;
    }

    public bool IsTransparent ( int visibleIndex )
    {
        return availableTapPoints[visibleTapPointsIndex[visibleIndex].index].Transparent;
    }
    #endregion

    #region Calculators

    private bool IsFacingCamera ( Transform point, Camera camera )
    {
        // A point counts as facing the camera when its local +X axis is within 90 degrees of the
        // camera's forward.
        return Vector3.Dot( point.right, camera.transform.forward ) > 0;
    }

    /// Calculate the visible tap points on the main camera's eye.
    /// The visibile points are the points, where the point normal is facing the camera, with some significance.
    /// 
    /// Return the list that has an ascending order [0, visibleCount-1].
    /// The list points to availableTapPoints.
    private List<VisibleTapPoint> GetVisibleTapPoints ()
    {
        if ( availableTapPoints == null ||
            availableTapPoints.Count == 0 ||
            !CheckRequiredParts() )
            return null;

        List<VisibleTapPoint> indexedPoints = new List<VisibleTapPoint>();
        Vector3 cameraEye = GameCamera.Instance.Transform.position;
        // Compute the visible tap points on the foreground camera.
        for ( int i = 0; i < availableTapPoints.Count; i++ )
        {
            float dotA = Vector3.Dot( availableTapPoints[i].TapPointA.right, ( availableTapPoints[i].TapPointA.position - cameraEye ).normalized );
            float dotB = availableTapPoints[i].TapPointB != null ? Vector3.Dot( availableTapPoints[i].TapPointB.right, ( availableTapPoints[i].TapPointB.position - cameraEye ).normalized ) : -1f;

            // At most one side of each point is listed. It must score above 0.5, which is within
            // 60 degrees, and beat the other side. A missing B scores -1.
            if ( dotA > 0.5f && dotA > dotB )
            {
                indexedPoints.Add( new VisibleTapPoint( i, true ) );
            }
            else if ( dotB > 0.5f && dotB > dotA )
            {
                indexedPoints.Add( new VisibleTapPoint( i, false ) );
            }
        }

        return indexedPoints;
    }

    #endregion

    #region Executors

    /// <summary>
    /// Reset Available tap points so that we can place them all over again.
    /// </summary>
    public void Reset ()
    {
        InitTapPoints();
    }

    /// <summary>
    /// This method returns the tap part name followed by the "@"-separated list of tap points already placed (no longer in availableTapPoints).
    /// If there were no points placed, returns an empty string.
    /// </summary>
    public string GetSaveData ()
    {
        // The format is name@point1@point2, holding only placed points, which are the ones no
        // longer available. An example is "Part@TP1@TP3".
        string data = name;
        int savePointCount = 0;
        for ( int i = 0; i < TapPoints.Count; i++ )
        {
            int found = availableTapPoints.FindIndex( ( tp ) => ( TapPoints[i].name == tp.TapPointA.name ) );

            if ( found < 0 )
            {
                savePointCount++;
                data = data + kwdPointAtTapPart + TapPoints[i].name;
            }
        }

        // No saved points
        if ( savePointCount == 0 )
        {
            return string.Empty;
        }
        else // There are saved points
        {
            return data;
        }
    }

    public Save_TapPart GetSaveData_Json ()
    {
        return new Save_TapPart( this );
    }

    public bool Load ( string data )
    {
        if ( string.IsNullOrEmpty( data ) )
            return false;

        // Load.
        InitTapPoints();

        string[] kwdSeparator = { kwdPointAtTapPart };
        // Empty entries are dropped. The first entry is the tap part's own name, so the points
        // start at the second.
        string[] points = data.Split( kwdSeparator, System.StringSplitOptions.RemoveEmptyEntries );

        for ( int i = 1; i < points.Length; i++ )
        {
            // Place is called with whatever Find returns, so every saved name must match an
            // available point A.
            TapPoint tp = availableTapPoints.Find( ( TapPoint _tp ) => _tp.TapPointA.name == points[i] );
            Place( tp, playSound : false );
        }

        UpdateVisibleTapPoints();

        return true;
    }

    public bool Load_Json ( Save_TapPart saveTapPart )
    {
        // A save is accepted only if it belongs to a tap part with the same GameObject name.
        if ( saveTapPart == null || saveTapPart.m_TapPartName != name )
            return false;

        InitTapPoints();

        for ( int i = 0; i < saveTapPart.m_TapPointNames.Count; i++ )
        {
            TapPoint tp = availableTapPoints.Find( ( TapPoint _tp ) => _tp.TapPointA.name == saveTapPart.m_TapPointNames[i] );
            Place( tp, playSound : false );
        }

        UpdateVisibleTapPoints();

        return true;
    }

    public bool Place ( int visibleIndex, bool playSound = true )
    {
        // The visible index is removed after placing, which shifts later visible indices down by
        // one.
        int availableIndex = visibleTapPointsIndex[visibleIndex].index;
        if ( availableIndex < 0 || availableIndex >= availableTapPoints.Count )
            return false;

        TapPoint tapPoint = availableTapPoints[availableIndex];
        bool ret = Place( tapPoint, playSound );

        visibleTapPointsIndex.RemoveAt( visibleIndex );

        for ( int i = 0; i < visibleTapPointsIndex.Count; i++ )
        {
            if ( visibleTapPointsIndex[i].index > availableIndex )
                visibleTapPointsIndex[i] = new VisibleTapPoint( visibleTapPointsIndex[i].index - 1, visibleTapPointsIndex[i].pointA );
        }

        return ret;
    }

    public bool Place ( TapPoint tapPoint, bool playSound = true )
    {
        // Create a mesh clone at the visible point.
        GameObject placed = ( UnityEngine.Object.Instantiate( Mesh, tapPoint.TapPointA.position, tapPoint.TapPointA.rotation ) as MeshRenderer ).gameObject;
        // The clone goes on the workgroup layer so it renders and behaves like the assembled
        // parts.
        placed.layer = LayerMask.NameToLayer( Model.nameWorkGroup );

        // Fix some quirks with mesh renderer instantiating.
        ShowMesh( placed.GetComponent<MeshRenderer>(), true );

        // This creates the assoc.
        RequiredParts[0].AddSubPart( placed );

        // Schedule to be hidden when cross-sectioned.
        if ( model.CrossSectionMgr )
        {
            // This is to fix the visibility issues, which may arise when this tap point is currently cross-sectioned.
            model.CrossSectionMgr.InjectObjectToHide( tapPoint.TapPointA.gameObject, placed );
        }

        // Removing the point marks it as placed. Save data is derived from this list's absence.
        availableTapPoints.Remove( tapPoint );

        if ( playSound )
            Player.Instance.PlayUniqueSound( TapSound );

        if ( model.TapPointPlaced != null )
        {
            model.TapPointPlaced( this, tapPoint );
        }

        return true;
    }

    /// <summary>
    /// Places all available tap points anyway.
    /// </summary>
    public void PlaceAll ()
    {
        // The loop counts down because Place removes the current element.
        for ( int i = availableTapPoints.Count - 1; i >= 0; i-- )
        {
            Place( availableTapPoints[i], playSound : false );
        }
    }

    public bool UpdateVisibleTapPoints ()
    {
        visibleTapPointsIndex = GetVisibleTapPoints();
        return visibleTapPointsIndex != null;
    }
    #endregion

    #region Events
    void OnCameraUpdate ( Camera camera )
    {
    }

    void OnCameraUpdateFinished ( Camera camera )
    {
    }

    #endregion

    public class Save_TapPart
    {
        /// <summary>
        /// Parameterless constructor for deserialisation.
        /// </summary>
        public Save_TapPart ()
        {
        }

        public Save_TapPart ( TapPart tapPart )
        {
            int placedPoints = 0;
            m_TapPartName = tapPart.name;
            m_TapPointNames = new List<string>();

            for ( int i = 0; i < tapPart.TapPoints.Count; i++ )
            {
                // This mirrors GetSaveData: only points missing from availableTapPoints are saved.
                int found = tapPart.availableTapPoints.FindIndex( ( tp ) => ( tapPart.TapPoints[i].name == tp.TapPointA.name ) );

                if ( found < 0 )
                {
                    placedPoints++;
                    m_TapPointNames.Add( tapPart.TapPoints[i].name );
                }
            }
        }

        public string m_TapPartName;
        public List<string> m_TapPointNames;
    }
}
