/*
 * Singleton shop. The first instance sets Instance and creates the PaintManager and the thinner
 * paint, while any later instance destroys its own GameObject. Start registers every Paint in the
 * scene, covering those whose Awake ran before Instance existed, and then hides the shop. Showing
 * or hiding clears the selected paint, and enabling resets the current model to its default state.
 */
using UnityEngine;

public class PaintShop : MonoBehaviour
{
    #region Class variables
    public const string RECENT_CATEGORY_NAME = "Recent";
    public const string THINNER_PAINT_NAME = "Thinner";
    public const string CLEAR_PAINT_NAME = "BaseWhite";

    public AudioClip m_ActivateSound;
    #endregion

    #region Properties
    public static PaintShop Instance { get; private set; }

    public bool isShown { get { return gameObject.activeSelf; } }

    public ItemPaint selectedPaint { get; set; }

    public PaintManager paintManager { get; private set; }
    #endregion

    #region MonoBehaviour methods
    void Awake ()
    {
        if ( Instance )
        {
            Destroy( gameObject );
            return;
        }

        Instance = this;
        selectedPaint = null;
        paintManager = new PaintManager();

        CreateThinnerPaint();
    }

    void Start ()
    {
        // Paints that woke before the shop are registered now.
        foreach ( Paint paint in FindObjectsOfType<Paint>() ) paintManager.RegisterPaint( paint );
        Show( false );
    }

    void OnEnable ()
    {
        if ( Game.Instance.Model != null )
        {
            Game.Instance.Model.ResetToDefaultState();
        }
    }

    void Update ()
    {
    }

    void OnDestroy ()
    {
        if ( Instance == this )
        {
            Instance = null;
        }
        paintManager = null;
    }
    #endregion

    #region Executors
    public void Show ( bool show )
    {
        if ( show && m_ActivateSound != null )
        {
            Player.Instance.PlayUniqueSound( m_ActivateSound );
        }

        gameObject.SetActive( show );
        selectedPaint = null;
    }
    #endregion

    #region Private methods
    void CreateThinnerPaint ()
    {
        GameObject thinner = new GameObject( THINNER_PAINT_NAME, typeof( Paint ) );
        // Paint.Awake has already run inside the constructor above while the object had no parent,
        // so MakeThinner supplies the category.
        thinner.GetComponent<Paint>().MakeThinner();
        // The parent is looked up by absolute scene path and must exist, otherwise .transform
        // throws.
        thinner.transform.parent = GameObject.Find( "/Game/PaintShop_PaintInstances/Recent" ).transform;
    }
    #endregion
}
