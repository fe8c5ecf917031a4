/*
 * Writes one category string into both the idle label and the highlight label of a list item. The
 * setter calls OnData only when the new string differs, so assigning the current value does
 * nothing. The two sealed subclasses add no behaviour.
 */
using UnityEngine;

public abstract class GuiProductCategoryRendererBase : GuiListItemRenderer
{
    const string PSTATE_IDLE = "/State_Idle/Label";
    const string PSTATE_HIGHLIGHT = "/State_Highlight/Label";

    GuiText m_Label_Idle;
    GuiText m_Label_Highlight;
    string m_Data = string.Empty;

    public string data
    {
        get { return m_Data; }

        set {
            // The comparison is by string value, so clearing a renderer that already holds the
            // empty string leaves the labels untouched.
            if (value != m_Data)
            {
                m_Data = value;
                OnData();
            }
        }
    }

    protected override void OnClearData()
    {
        data = string.Empty;
    }

    protected override void OnInitialize()
    {
        base.OnInitialize();
        m_Label_Idle = GetChild<GuiText>(PSTATE_IDLE, false);
        m_Label_Highlight = GetChild<GuiText>(PSTATE_HIGHLIGHT, false);
    }

    protected override void OnDeinitialize()
    {
        m_Label_Idle = null;
        m_Label_Highlight = null;
        base.OnDeinitialize();
    }

    protected virtual void OnData()
    {
        m_Label_Idle.Text = data;
        // The highlight label copies the idle label's text, so both always show the same string.
        m_Label_Highlight.Text = m_Label_Idle.Text;
    }
}

public sealed class GuiProductCategoryRendererCollection : GuiProductCategoryRendererBase
{
}

public sealed class GuiProductCategoryRendererShop : GuiProductCategoryRendererBase
{
}
