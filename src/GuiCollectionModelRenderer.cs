/*
 * Item renderer for a scrolling list of model pages, marked obsolete. At initialization it takes
 * the scroller from its parent and the page's model box, and wraps the box's widgets in a
 * GuiModelInfo. The GuiModelInfo button opens a model unless the scroller is being dragged.
 * Assigning different page data first gives back the previous page's material: it destroys that
 * page's own copy and puts the original material back on the image.
 */
using System;
using UnityEngine;

[System.Obsolete]
public class GuiCollectionModelRenderer : GuiListItemRenderer
{
    #region internal types
    /// <summary>
    /// Caches the widgets of one model box, looked up by path under the box group, and handles its
    /// button.
    /// </summary>
    public class GuiModelInfo
    {
        public GuiGroup m_Group = null;
        public GuiButton m_Button = null;
        public GuiImage m_Image = null;
        public GuiText m_Name = null;
        public GuiText[] m_Features = null;
        public int m_ModelIndex = -1;

        private GuiScroller m_Scroller = null;

        public GuiModelInfo(GuiGroup group, GuiScroller scroller)
        {
            m_Group = group;

            m_Image = m_Group.GetChild<GuiImage>(MODEL_IMAGE);
            m_Button = m_Group.GetChild<GuiButton>(MODEL_BUTTON);
            m_Name = m_Group.GetChild<GuiText>(MODEL_NAME);

            m_ModelIndex = -1;
            m_Scroller = scroller;

            m_Features = new GuiText[4]; // 4 features per model
            for (int i = 0; i < m_Features.Length; ++i) // 4 features per model
            {
                // Feature numbers are 1-based: i = 0 looks up
                // "Box/Bottom/LGroup/Bottom/Feature1/Text" and i = 3 looks up Feature4.
                string name = String.Format(MODEL_FEATURE, i + 1);
                m_Features[i] = m_Group.GetChild<GuiText>(name);
            }

            m_Button.Released += OnButtonReleased;
            m_Button.InputOpacity = E_InputOpacity.Transparent;
        }
        
        public void OnButtonReleased(GuiButton button)
        {
            // A release that ends a drag over the button is ignored, so scrolling the list does
            // not open a model.
            if (m_Scroller.IsDragging)
                return;

            ModelCollection.Instance.DisplayModel(m_ModelIndex);
        }
    }
    #endregion

    #region data members
    private const string PAGE_MODEL = "/PageSingleModel";
    private const string MODEL_BIG = "/Box"; private const string MODEL_IMAGE = "/ModelImage"; private const string MODEL_BUTTON = "/Button";
    private const string MODEL_NAME = "/Top/Top/Name";
    private const string MODEL_FEATURE = "Box/Bottom/LGroup/Bottom/Feature{0}/Text";

    private GuiCollectionModels.PageData m_Data;
    private GuiScroller m_Scroller;
    private GuiGroup m_ModelPage;
    private GuiModelInfo m_GuiModel;

    #endregion
    #region properties

    public GuiCollectionModels.PageData Data
    {
        get { return m_Data; }
        set
        {
            // Compares references: assigning the same object again skips the release but still
            // reruns OnData.
            if (value != m_Data) // release materials if data changed
            { ReleaseMaterials(); }
            m_Data = value;
            OnData();
        }
    }

    #endregion
    #region methods

    private void ReleaseMaterials()
    {
        if (m_Data == null)
        { return; }

        if (m_Data.m_Material != null)
        {
            GameObject.Destroy(m_Data.m_Material);
            m_Data.m_Material = null;
        }

        if (m_Data.m_OriginalMaterial != null)
        {
            // Uses m_GuiModel, so OnInitialize must have run before data holding an original
            // material is replaced.
            m_GuiModel.m_Image.Material = m_Data.m_OriginalMaterial;
        }
    }

    #endregion
    #region GuiListItemRenderer overrides

    protected override void OnClearData()
    {
        // Going through the property releases the outgoing page's materials before the data is
        // cleared.
        Data = null;
    }

    protected override void OnInitialize()
    {
        base.OnInitialize();

        m_Scroller = Parent.GetComponent<GuiScroller>();

        m_ModelPage = GetChild<GuiGroup>(PAGE_MODEL);
        GuiGroup group = m_ModelPage.GetChild<GuiGroup>(MODEL_BIG);

        m_GuiModel = new GuiModelInfo(group, m_Scroller);
    }

    protected override void OnDeinitialize()
    {
        base.OnDeinitialize();
    }

    #endregion
    #region private methods

    private void OnData()
    {
        if (Data == null)
        { return; }
    }

    #endregion
}
