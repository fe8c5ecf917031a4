/*
 * Renders one job slot in one of three states; SetType shows exactly one matching child group. For
 * a used slot, setting Texture clones the prefab material with that texture, a full mapping and a
 * white tint, while a null texture brings back the cached material, mapping and color. Any clone
 * that is replaced, or still set at OnClearData, has its texture cleared and is destroyed, so each
 * renderer keeps at most one clone alive.
 */
using UnityEngine;

public sealed class GuiJobRenderer : GuiListItemRenderer
{
    public enum E_Type
    {
        Empty,
        Create,
        Used
    }

    private GuiGroup m_Empty = null;
    private GuiGroup m_Create = null;
    private GuiGroup m_Used = null;

    private GuiImage m_Image = null;
    private GuiBehaviour m_Current = null;

    private E_Type m_Type;
    private Texture m_Texture;

    private Material m_CachedMaterial = null;
    private Rect m_CachedMapping;
    private Color m_CachedColor;

    /// <summary>
    /// Static counter that gives clones distinct names across all renderers.
    /// </summary>
    private static int m_NextMaterialIndex = 0;

    public GuiJobRenderer()
    {

    }

    public bool IsCurrent
    {
        set
        {
            m_Current.IsVisible = value;
        }
    }

    public E_Type Type
    {
        set
        {
            SetType(value);
        }
    }

    public Texture Texture
    {
        set
        {
            SetTexture(value);
        }
    }

    public Rect Mapping
    {
        set
        {
            m_Image.Mapping = value;
        }
    }

    protected override void OnInitialize()
    {
        base.OnInitialize();
        m_Empty = this.GetChild<GuiGroup>("/Empty", true);
        m_Create = this.GetChild<GuiGroup>("/Create", true);
        m_Used = this.GetChild<GuiGroup>("/Used", true);
        m_Image = m_Used.GetChild<GuiImage>("Image", true);
        m_Current = m_Used.GetChild<GuiImage>("Current", true);

        // Snapshot of the prefab image state, so clones can be thrown away and the original
        // restored.
        m_CachedMaterial = m_Image.Material;
        m_CachedMapping = m_Image.Mapping;
        m_CachedColor = m_Image.Color;
    }

    protected override void OnClearData()
    {
        // Only a clone can differ from the cached material; the cached material itself is never
        // destroyed.
        if (m_Image.Material != m_CachedMaterial)
        {
            var mtl = m_Image.Material;
            mtl.mainTexture = null;

            m_Image.Material = m_CachedMaterial;
            m_Image.Mapping = m_CachedMapping;
            m_Image.Color = m_CachedColor;

            Object.Destroy(mtl);
        }
    }

    private void SetType(E_Type type)
    {
        m_Type = type;

        m_Empty.IsVisible = (m_Type == E_Type.Empty);
        m_Create.IsVisible = (m_Type == E_Type.Create);
        m_Used.IsVisible = (m_Type == E_Type.Used);
    }

    private void SetTexture(Texture texture)
    {
        m_Texture = texture;
        // If the current material already shows this texture there is nothing to do, including a
        // null texture on a material with no main texture.
        if (m_Image.Material.mainTexture == m_Texture)
        {
            return;
        }

        var prev = m_Image.Material;

        if (m_Texture != null)
        {
            var mtl = new Material(m_CachedMaterial);
            mtl.name = string.Format("{0}_{1}_{2}", m_CachedMaterial.name, m_Texture.name, m_NextMaterialIndex);
            mtl.mainTexture = m_Texture;
            ++m_NextMaterialIndex;

            m_Image.Material = mtl;
            // The whole texture is shown: mapping reset to the unit rect and tint to white.
            m_Image.Mapping = new Rect(0.0f, 0.0f, 1.0f, 1.0f);
            m_Image.Color = Color.white;
        }
        else
        {
            m_Image.Material = m_CachedMaterial;
            m_Image.Mapping = m_CachedMapping;
            m_Image.Color = m_CachedColor;
        }

        // The old clone is freed only after the new material is assigned, so the image never
        // points to a destroyed material.
        if (prev != null && prev != m_CachedMaterial)
        {
            prev.mainTexture = null;
            Object.Destroy(prev);
        }
    }
}
