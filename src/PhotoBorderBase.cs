/*
 * Represents one selectable photo border. It holds the border's id, label, price and a small icon
 * render texture, and registers itself with the editor's effect manager while it exists. It
 * applies the border by running every enabled PhotoBorderProcedureBase component on the same
 * GameObject. PhotoEditor.RenderPhoto sets the render manager's input and output textures before
 * calling ProcessBorder, and each procedure queues its material there, so the batch that runs
 * afterwards draws them in component order.
 */
using UnityEngine;

//
// Class: PhotoBorderBase
//
public class PhotoBorderBase : MonoBehaviour
{
    #region Private variables.
    //

    // photo border ids
    [SerializeField]
    private int m_Id = 0;

    // photo border label id
    [SerializeField]
    private LocalizedText m_LabelId = 0;

    // photo border price
    [SerializeField]
    private float m_Price;

    // photo texture rendered
    private RenderTexture m_TextureRender;

    // photo border procedures
    private PhotoBorderProcedureBase[] m_BorderProcedures;

    //
    #endregion Private variables.

    #region Public properties.
    //

    // photo border identifier
    public int id
    {
        get { return m_Id; }
    }

    // photo border label ID
    public int labelId
    {
        get { return (int)m_LabelId; }
    }

    // photo texture rendered
    public Texture textureRender
    {
        get { return m_TextureRender; }
    }

    // photo border price
    public float price
    {
        get { return m_Price; }
    }

    //
    #endregion Public properties.

    #region MonoBehaviour methods.
    //

    void Awake()
    {
        // Icon target of 200x112 with an 8-bit depth buffer; RenderBorderIcons passes it as the
        // output, so each border shows a preview of the selected photo.
        m_TextureRender = new RenderTexture(200,
                                            112,
                                            8,
                                            RenderTextureFormat.ARGB32);

        m_TextureRender.name = "PhotoBorder_" + m_Id;

        // If the editor does not exist yet, its Start registers this border later; registering
        // twice does nothing, because the manager skips names it already lists.
        if ((PhotoEditor.Instance != null))
        {
            PhotoEditor.Instance.photoEffectManager.RegisterPhotoBorder(this);
        }

        RefreshBorderProcedures();
    }

    void OnDestroy()
    {
        if ((PhotoEditor.Instance != null))
        {
            PhotoEditor.Instance.photoEffectManager.UnregisterPhotoBorder(this);
        }
    }

    //
    #endregion MonoBehaviour methods.

    #region Public methods.
    //

    public void ProcessBorder(ItemPhoto item, bool thumbnail)
    {
        // In realtime mode the components are read again, so procedures added or removed since
        // Awake take part; otherwise the array cached in Awake is used.
        if (PhotoEditor.Instance.photoRenderManager.m_RealtimeRender)
        {
            RefreshBorderProcedures();
        }

        for (int i = 0, imax = m_BorderProcedures.Length; i < imax; i++)
        {
            if (m_BorderProcedures[i].enabled)
            {
                m_BorderProcedures[i].ProcessBorder();
            }
        }

        // Thumbnail renders (border icons) must not change which border the photo keeps.
        if ((item != null) && !thumbnail)
        {
            item.SetDesiredBorder(id);
        }
    }

    public void ProcessBorderPhotoStudio()
    {
        if (PhotoEditor.Instance.photoRenderManager.m_RealtimeRender)
        {
            RefreshBorderProcedures();
        }

        for (int i = 0, imax = m_BorderProcedures.Length; i < imax; i++)
        {
            if (m_BorderProcedures[i].enabled)
            {
                m_BorderProcedures[i].ProcessBorder();
            }
        }
    }

    //
    #endregion Public methods.

    #region Private methods.
    //

    private void RefreshBorderProcedures()
    {
        m_BorderProcedures = GetComponents<PhotoBorderProcedureBase>();
    }

    //
    #endregion Private methods.
}
