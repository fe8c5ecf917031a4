/*
 * Renders one page of the product list. The non-generic base stores the PageData and the items per
 * page, and every data assignment runs OnData, preceded by DataChanged when the reference changes.
 * The generic class builds a list of T slot wrappers from numbered child groups. OnData maps each
 * slot to a filtered product: slots past the list end are hidden, and slots without art show the
 * loading image. The remaining slots take their type and index from the art entry, update their
 * status through OnItemData, and show the model or non-model image with that slot's material.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class GuiProductItemRendererBase : GuiListItemRenderer
{
    private PageData m_Data;

    protected abstract void OnData();
    protected abstract void DataChanged();

    private int m_ItemsPerPage;

    public PageData data
    {
        protected get { return m_Data; }

        set
        {
            // The casts force a reference comparison, so only a different PageData instance
            // invalidates the slots; reassigning the same instance still reruns OnData.
            if ((object)value != (object)m_Data)
            {
                DataChanged();
            }
            m_Data = value;
            OnData();
        }
    }

    public int itemsPerPage
    {
        protected get { return m_ItemsPerPage; }
        set
        {
            m_ItemsPerPage = value;
        }
    }
}

public abstract class GuiProductItemRendererBase<T> : GuiProductItemRendererBase
    where T : GuiProductInfoBase, new()
{
    const string MODEL_SMALL = "ModelSmall_";
    const string MODEL_FEATURE = "Box/Bottom/LGroup/Bottom/Feature{0}/Text";
    const string INSTANCE_IDENT = " (Instance)";

    protected List<T> m_ActualPage;
    protected Material m_DefaultMaterial;
    private GuiScrollingList m_Scroller;
    
    public GuiScrollingList scroller { get { return m_Scroller; } }

    protected override void OnClearData()
    {
        DisplayLoadImages();
    }

    protected override void OnInitialize()
    {
        base.OnInitialize();
        // Copies the first slot's model image material into a new Material owned by this renderer
        // and destroyed in OnDeinitialize.
        m_DefaultMaterial = new Material(GetChild<GuiImage>("/ModelSmall_0/Box/ModelImage", true).Material);
        m_Scroller = Parent.GetComponent<GuiScroller>();
        m_ActualPage = new List<T>();
        // The scroller and the material are set first because PrepareGuiProductInfo passes both to
        // each slot's Init.
        PrepareGuiProductInfo();
    }

    protected override void OnDeinitialize()
    {
        if (m_DefaultMaterial)
        {
            UnityEngine.Object.Destroy(m_DefaultMaterial);
            m_DefaultMaterial = null;
        }
        m_ActualPage = null;
        m_Scroller = null;
        base.OnDeinitialize();
    }

    protected virtual void OnItemData(ProductInfo pinfo, int index, bool shop = true)
    {
        // The new badge is optional per slot; the shop flag is passed through to IsNew.
        if (m_ActualPage[index].m_NewBadge != null)
        {
            m_ActualPage[index].m_NewBadge.IsVisible = SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.IsNew(pinfo, shop);
        }
    }

    protected sealed override void OnData()
    {
        // Data can arrive before OnInitialize has built the slot list, or after OnDeinitialize
        // cleared it.
        if (data == null || m_ActualPage == null)
        {
            return;
        }

        ProductInfo[] fila = ProductIndexLoader.Instance.GetFilteredItems(E_ProductType.None);
        if (fila == null)
        {
            return;
        }

        // ItemIndex is this renderer's row. For example, with row 3 and 2 items per page, slots 0
        // and 1 map to filtered items 6 and 7; with 7 filtered items, slot 1 is hidden.
        // m_ActualPage and data.m_Arts need at least itemsPerPage entries.
        int pageFirstItem = ItemIndex * itemsPerPage;
        int itemIndex = 0;
        for (int pageIndex = 0; pageIndex < itemsPerPage; ++pageIndex)
        {
            itemIndex = pageFirstItem + pageIndex;
            if (itemIndex < fila.Length)
            {
                // Item is on index page list
                // Enable it
                if (!m_ActualPage[pageIndex].m_Group.IsVisible)
                {
                    m_ActualPage[pageIndex].m_Group.IsVisible = true;
                }

                if (data.m_Arts[pageIndex] == null)
                {
                    DisplayLoadImage(pageIndex);
                }
                else
                {
                    // Type and index are stored before OnItemData, because the subclasses read
                    // them from the slot to query the cache state.
                    m_ActualPage[pageIndex].m_Type = data.m_Arts[pageIndex].type;
                    m_ActualPage[pageIndex].m_ItemIndex = data.m_Arts[pageIndex].index;

                    OnItemData(fila[itemIndex], pageIndex, true);

                    if (fila[itemIndex].BoxArt)
                    {
                        if (fila[itemIndex].ProductType == E_ProductType.Model)
                        {
                            DisplayModelImage(pageIndex);
                        }
                        else
                        {
                            DisplayNonModelImage(pageIndex);
                        }
                    }
                    else
                    {
                        DisplayLoadImage(pageIndex);
                    }
                }
            }
            else
            {
                // Item is no more a part of index page list
                // Disable it
                m_ActualPage[pageIndex].m_Group.IsVisible = false;
            }
        }
    }

    protected sealed override void DataChanged()
    {
        if (m_ActualPage != null)
        {
            // Resets each slot's index to -1, its type to None and its status groups before the
            // new page's data is applied.
            for (int index = 0; index < m_ActualPage.Count; ++index)
            {
                m_ActualPage[index].Invalidate();
            }
        }
    }

    void DisplayLoadImages()
    {
        if (m_ActualPage != null)
        {
            for (int index = 0; index < m_ActualPage.Count; ++index)
            {
                DisplayLoadImage(index);
            }
        }
    }

    /// <summary>
    /// Walks the indices 0, 1, 2 and so on. It reuses an existing "ModelSmall_n (Instance)" group,
    /// or else clones a group next to "ModelSmall_n" and hides the original. It stops at the first
    /// index with neither group, adding one initialized T per found index. For example, children
    /// ModelSmall_0 to ModelSmall_2 yield three slots, and initializing again reuses the clones.
    /// </summary>
    void PrepareGuiProductInfo()
    {
        string newName = string.Empty;
        GuiGroup newGroup = null;
        GuiGroup sourceGroup = null;
        int index = 0;
        GuiGroup preProductModelGroup = GetChild<GuiGroup>(MODEL_SMALL + index, false);

        do
        {
            newName = MODEL_SMALL + index + INSTANCE_IDENT;
            newGroup = GetChild<GuiGroup>(newName, false);
            if (newGroup == null) // never duplicate an instance
            {
                sourceGroup = GetChild<GuiGroup>(MODEL_SMALL + index, false);
                if (sourceGroup != null)
                {
                    // Every clone is copied from ModelSmall_0; only the parent and local position
                    // come from the indexed source group.
                    GuiBehaviour newBehaviour = preProductModelGroup.Instantiate();
                    newGroup = newBehaviour.GetComponent<GuiGroup>();
                    newGroup.Name = newName;
                    newGroup.GuiTransform.Parent = sourceGroup.GuiTransform.Parent;
                    newGroup.GuiTransform.LocalPosition = sourceGroup.GuiTransform.LocalPosition;
                    sourceGroup.IsVisible = false;
                }
                else
                {
                    break;
                }
            }

            T info = new T();
            info.Init(newGroup, m_Scroller, m_DefaultMaterial);
            m_ActualPage.Add(info);
            ++index;
        }
        while (newGroup != null || sourceGroup != null);
    }

    void DisplayLoadImage(int index)
    {
        // Check for image loader
        if (!m_ActualPage[index].m_LoadingImage.IsVisible)
        {
            // set hidden flags
            m_ActualPage[index].m_ModelImage.IsVisible = false;
            m_ActualPage[index].m_OtherImage.IsVisible = false;

            // restore the inital materials
            m_ActualPage[index].m_OtherImage.Material = m_DefaultMaterial;
            m_ActualPage[index].m_ModelImage.Material = m_DefaultMaterial;

            // show load
            m_ActualPage[index].m_LoadingImage.IsVisible = true;
        }
    }

    void DisplayModelImage(int index)
    {
        DisplayImage(m_ActualPage[index].m_ModelImage, index);
    }

    void DisplayNonModelImage(int index)
    {
        DisplayImage(m_ActualPage[index].m_OtherImage, index);
    }

    void DisplayImage(GuiImage img, int index)
    {
        // The material is chosen by slot index, so m_Materials must be laid out per slot like
        // m_Arts.
        img.Material = data.m_Materials[index];
        m_ActualPage[index].m_LoadingImage.IsVisible = false;
        img.IsVisible = true;
    }
}
