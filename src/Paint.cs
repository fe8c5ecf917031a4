/*
 * Describes one paint: its id, material, colour, texture, price and localized name, plus a
 * category taken from the nearest Category component among its ancestors. On Awake it finds its
 * category and registers with the shop's PaintManager when a PaintShop instance exists. It
 * unregisters on destroy. PaintShop.Start also registers the paints it finds, and the manager
 * rejects names it already holds. MakeThinner turns a fresh instance into the thinner entry under
 * a newly created recent category.
 */
using UnityEngine;

public class Paint : MonoBehaviour
{
    #region Class variables
    [SerializeField]
    private string m_Id;
    [SerializeField]
    private Material m_Material;
    [SerializeField]
    private Color m_Color;
    [SerializeField]
    private Texture m_Texture;
    [SerializeField]
    private float m_Price;
    [LocalizedTextID]
    [SerializeField]
    private int m_NameTextID;
    private Category m_Category;
    #endregion

    #region Properties
    public string id { get { return m_Id; } }
    public Category category { get { return m_Category; } }
    public Material material { get { return m_Material; } }
    public Color color { get { return m_Color; } }
    public float price { get { return m_Price; } }
    public int nameTextId { get { return m_NameTextID; } }
    public Texture scrollerTexture { get { return m_Texture; } }
    #endregion

    #region MonoBehaviour methods
    void Awake ()
    {
        // This must run before registering, because RegisterPaint sorts the list by category.
        DeduceCategory();

        if ( PaintShop.Instance != null )
        {
            PaintShop.Instance.paintManager.RegisterPaint( this );
        }
    }

    void OnDestroy ()
    {
        if ( PaintShop.Instance != null )
        {
            PaintShop.Instance.paintManager.UnregisterPaint( this );
        }
    }
    #endregion

    #region Private methods
    /// <summary>
    /// The category is the first Category component found up the parent chain.
    /// </summary>
    void DeduceCategory ()
    {
        m_Category = null;

        // The search starts at the parent, so a Category on this object itself is ignored. It
        // stops at the first match or past the root, leaving null when no ancestor has one.
        for ( Transform parent = transform.parent; parent != null && m_Category == null; parent = parent.parent )
        {
            m_Category = parent.GetComponent<Category>();
        }
    }
    #endregion

    #region Executors
    public void MakeThinner ()
    {
        name = PaintShop.THINNER_PAINT_NAME;
        m_Color = new Color( 1f, 1f, 1f, 0f );
        m_Id = "-";
        m_NameTextID = 1899;
        m_Category = CreateRecentCategory();
    }

    public static Category CreateRecentCategory ()
    {
        GameObject recentObject = new GameObject( PaintShop.RECENT_CATEGORY_NAME, typeof( Category ) );
        recentObject.transform.parent = GameObject.Find( "/Game/PaintShop_PaintInstances" ).transform;

        Category recent = recentObject.GetComponent<Category>();
        recent.NameId = 1901;
        recent.OrderOverride = -999;

        return recent;
    }
    #endregion
}
