/*
 * Shows one product's box art in a list item, using only the first material and the first art
 * entry of a PageData. Assigning data runs OnData, which chooses the model image, the non-model
 * image or the loading placeholder. Clearing, hiding and deinitializing all set data to null;
 * OnData then returns early, so the clear and hide paths call DisplayLoadImage themselves.
 * DisplayLoadImage puts back the material captured in OnInitialize, so swapped-in materials can be
 * undone. The optional owned group appears only next to a shown image and reflects the purchase
 * state.
 */
using UnityEngine;

public sealed class GuiProductBundleRenderer : GuiListItemRenderer
{
    const string NAME_BOXART_IMG_MODEL = "/Box/BoxArt";
    const string NAME_BOXART_IMG_LOAD = "/Box/LoadingImg";
    const string NAME_BOXART_IMG_NON_MODEL = "/Box/StickersImage";
    const string NAME_BOXART_GROUP_OWNED = "/Box/Owned";

    GuiImage m_BoxArtModel;
    GuiImage m_BoxArtLoad;
    GuiImage m_BoxArtNonModel;
    GuiGroup m_OwnedGroup;
    Material m_DefaultMaterial;
    PageData m_Data;

    public PageData data
    {
        private get { return m_Data; }

        set {
            m_Data = value;
            OnData();
        }
    }

    protected override void OnClearData()
    {
        data = null;
        DisplayLoadImage();
    }

    protected override void OnInitialize()
    {
        base.OnInitialize();
        m_BoxArtModel = GetChild<GuiImage>(NAME_BOXART_IMG_MODEL, false);
        m_BoxArtModel.IsVisible = false;
        m_BoxArtLoad = GetChild<GuiImage>(NAME_BOXART_IMG_LOAD, false);
        m_BoxArtLoad.IsVisible = true;
        m_BoxArtNonModel = GetChild<GuiImage>(NAME_BOXART_IMG_NON_MODEL, false);
        m_BoxArtNonModel.IsVisible = false;
        m_OwnedGroup = GetChild<GuiGroup>(NAME_BOXART_GROUP_OWNED, false);
        // The owned group is optional; Unity's bool conversion of the object is false when no
        // child was found.
        if (m_OwnedGroup)
        {
            m_OwnedGroup.IsVisible = false;
        }
        // Captured before any data arrives so DisplayLoadImage can restore it, so OnInitialize
        // must run before any display call.
        m_DefaultMaterial = m_BoxArtModel.Material;
    }

    protected override void OnDeinitialize()
    {
        data = null;
        m_BoxArtModel = null;
        m_BoxArtLoad = null;
        m_BoxArtNonModel = null;
        m_OwnedGroup = null;
        m_DefaultMaterial = null;
        base.OnDeinitialize();
    }

    protected override void OnHidden()
    {
        data = null;
        DisplayLoadImage();
    }

    private void OnData()
    {
        if (data == null)
        {
            return;
        }
        // Both the material and the art at index 0 must be non-null before the product index is
        // queried; otherwise the placeholder stays.
        if (data.m_Materials[0] != null && data.m_Arts[0] != null)
        {
            BoxArt art = data.m_Arts[0];
            ProductInfo info = ProductIndexLoader.Instance.GetRawItem(art.index, art.type);
            if (info.BoxArt)
            {
                if (info.ProductType == E_ProductType.Model)
                {
                    DisplayModelImage();
                }
                else
                {
                    DisplayNonModelImage();
                }
            }
            else
            {
                DisplayLoadImage();
            }
        }
        else
        {
            DisplayLoadImage();
        }
    }

    private void DisplayLoadImage()
    {
        m_BoxArtNonModel.IsVisible = false;
        m_BoxArtModel.IsVisible = false;

        m_BoxArtNonModel.Material = m_DefaultMaterial;
        m_BoxArtModel.Material = m_DefaultMaterial;

        if (m_OwnedGroup)
        {
            m_OwnedGroup.IsVisible = false;
        }

        m_BoxArtLoad.IsVisible = true;
    }

    private void DisplayModelImage()
    {
        DisplayModel(m_BoxArtModel);
    }

    private void DisplayNonModelImage()
    {
        DisplayModel(m_BoxArtNonModel);
    }

    private void DisplayModel(GuiImage img)
    {
        // When the image already holds this material, nothing is done, so repeated OnData calls
        // for the same page do not query the purchase state again.
        if (img.Material != data.m_Materials[0])
        {
            img.Material = data.m_Materials[0];
            img.IsVisible = true;

            m_BoxArtLoad.IsVisible = false;

            if (m_OwnedGroup)
            {
                // The owned badge is refreshed only when a new material is applied, using the
                // index and type of the first art entry.
                m_OwnedGroup.IsVisible = SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.IsPurchased(data.m_Arts[0].index, data.m_Arts[0].type);
            }
        }
    }
}
