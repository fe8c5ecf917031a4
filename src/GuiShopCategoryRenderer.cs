/*
 * Renders one entry of the shop category list. On initialization it looks up the label in each of
 * four button states and hides every image under the icon group. Setting Data copies the string
 * into all four labels, so each visual state shows the same text, and clearing the entry resets it
 * to "All".
 */
using System;
using UnityEngine;

[Obsolete]
public class GuiShopCategoryRenderer : GuiListItemRenderer
{
    private const string ICON_ROOT = "/Icons";
    private const string ICON_PREFIX = "/Icons/icon_";
    private const string ICON_IMAGE = "/Icon";
    private const string ICON_LABEL = "/Label";
    public GuiText m_Label_Idle;
    public GuiText m_Label_Highlight;
    public GuiText m_Label_Down;
    public GuiText m_Label_Disabled;
    private string m_Data;

    protected override void OnClearData()
    {
        Data = "All";
    }

    protected override void OnInitialize()
    {
        base.OnInitialize();
        // The four label fields are assigned only here, and OnData writes to all of them, so Data
        // must not be set before this runs.
        this.m_Label_Idle = base.GetChild<GuiText>("State_Idle/Label", false);
        this.m_Label_Highlight = base.GetChild<GuiText>("State_Highlight/Label", false);
        this.m_Label_Down = base.GetChild<GuiText>("State_Down/Label", false);
        this.m_Label_Disabled = base.GetChild<GuiText>("State_Disabled/Label", false);
        GuiGroup child = base.GetChild<GuiGroup>("/Icons", false);
        // Passing true also collects inactive images, so every icon under the group is hidden, not
        // only the active ones.
        GuiImage[] componentsInChildren = child.GetComponentsInChildren<GuiImage>(true);
        for (int i = 0; i < componentsInChildren.Length; i++)
        {
            if (componentsInChildren[i])
            {
                componentsInChildren[i].IsVisible = false;
            }
        }
    }

    protected override void OnDeinitialize()
    {
        base.OnDeinitialize();
    }

    private void OnData()
    {
        this.m_Label_Idle.Text = this.Data;
        // The other three states copy the idle label's text rather than Data, so all four states
        // always match what the idle label shows.
        this.m_Label_Highlight.Text = this.m_Label_Idle.Text;
        this.m_Label_Down.Text = this.m_Label_Idle.Text;
        this.m_Label_Disabled.Text = this.m_Label_Idle.Text;
    }

    public string Data
    {
        get
        {
            return this.m_Data;
        }
        set
        {
            // Every assignment re-runs OnData, even when the value is unchanged.
            this.m_Data = value;
            this.OnData();
        }
    }

    [Serializable]
    public class CategoryIcon
    {
        public string m_Category;
        public GuiImage m_Icon;
    }
}
