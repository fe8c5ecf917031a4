/*
 * Wraps one product slot inside a page group without being a component itself. Init looks up the
 * slot's images, button and status groups, hides them except the loading image, and hooks the
 * button release. Invalidate resets the item index to -1 and the type to None, then asks
 * SwitchGroup to reset the status visuals; the base SwitchGroup does nothing and subclasses
 * override it. ReleasedAction filters out unwanted releases and returns the product info, which
 * subclasses use to open a detail popup.
 */
using UnityEngine;

public class GuiProductInfoBase
{
    /// <summary>
    /// The values are powers of two, and All is their sum (1+2+4+8+16+32 = 63).
    /// </summary>
    public enum E_ProductStatus { None = 0, Free = 1, Ready = 2, Buy = 4, Downloading = 8, Get = 16, Update = 32, All = 63 }

    const string MODEL_IMAGE = "Box/ModelImage";
    const string MODEL_BUTTON = "Box/Button";
    const string MODEL_LOADING_IMAGE = "Box/LoadingImg";
    const string NON_MODEL_IMAGE = "Box/StickersImage";
    const string MODEL_READY = "/Ready";
    const string MODEL_DOWNLOADING = "/Downloading";
    const string MODEL_GET = "/Get";
    const string NEW_STATUS = "/New";

    public GuiGroup m_Group;
    public GuiButton m_Button;
    public GuiImage m_ModelImage;
    public GuiImage m_OtherImage;
    public GuiImage m_LoadingImage;
    public GuiImage m_NewBadge;
    public int m_ItemIndex;
    public E_ProductType m_Type;
    protected GuiScrollingList m_Scroller;
    protected GuiGroup m_ReadyGroup;
    protected GuiGroup m_DownloadingGroup;
    protected GuiGroup m_GetGroup;
    protected E_ProductStatus m_ActualState;

    public virtual void Init(GuiGroup group, GuiScrollingList scroller, Material defMat)
    {
        m_Group = group;
        m_Group.IsVisible = false;
        m_ModelImage = m_Group.GetChild<GuiImage>(MODEL_IMAGE, false);
        m_ModelImage.IsVisible = false;
        m_ModelImage.Material = defMat;
        m_OtherImage = m_Group.GetChild<GuiImage>(NON_MODEL_IMAGE, false);
        m_OtherImage.IsVisible = false;
        m_OtherImage.Material = defMat;
        m_Button = m_Group.GetChild<GuiButton>(MODEL_BUTTON, false);
        m_Scroller = scroller;
        m_LoadingImage = m_Group.GetChild<GuiImage>(MODEL_LOADING_IMAGE, false);
        m_LoadingImage.IsVisible = true;
        m_ReadyGroup = m_Group.GetChild<GuiGroup>(MODEL_READY, false);
        m_ReadyGroup.IsVisible = false;
        m_DownloadingGroup = m_Group.GetChild<GuiGroup>(MODEL_DOWNLOADING, false);
        m_DownloadingGroup.IsVisible = false;
        m_NewBadge = m_Group.GetChild<GuiImage>(NEW_STATUS, false);
        m_NewBadge.IsVisible = false;
        m_GetGroup =  m_Group.GetChild<GuiGroup>(MODEL_GET, false);
        m_GetGroup.IsVisible = false;
        // m_ActualState starts at None, so the subclass SwitchGroup(None) called here returns at
        // its equality check. This matters because subclass groups such as the update and price
        // groups are looked up only after base.Init returns.
        Invalidate();
        m_Button.Released += OnButtonReleased;
        m_Button.InputOpacity = E_InputOpacity.Transparent;
    }

    public virtual void Invalidate()
    {
        m_ItemIndex = -1;
        m_Type = E_ProductType.None;
        SwitchGroup(E_ProductStatus.None);
    }

    public virtual void SwitchGroup(E_ProductStatus st = E_ProductStatus.None)
    {
    }

    /// <summary>
    /// Returns null while the scroller is dragging, while the loading image is shown, or while the
    /// downloading group is shown. Otherwise it looks up the raw item by the index and type that
    /// OnData stored in this slot.
    /// </summary>
    protected virtual ProductInfo ReleasedAction()
    {
        // Ignore button release during drag (swipe) action
        if (m_Scroller.IsDragging)
        {
            return null;
        }

        // Ignore if image is being loaded
        if (m_LoadingImage.IsVisible)
        {
            return null;
        }

        if (m_DownloadingGroup.IsVisible)
        {
            return null;
        }

        return ProductIndexLoader.Instance.GetRawItem(m_ItemIndex, m_Type);
    }

    private void OnButtonReleased(GuiButton button)
    {
        // The returned info is discarded; the subclass overrides act through the popup they open.
        ReleasedAction();
    }
}
