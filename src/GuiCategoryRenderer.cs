/*
 * Renders one category row of a list: it finds its "Label" text child at initialization and
 * recolors it on every widget state change, using m_HighlightedColor for the highlight state and
 * m_IdleColor for any other state.
 */
using UnityEngine;

public class GuiCategoryRenderer : GuiListItemRenderer
{
    public const string LABEL = "Label";

    private GuiText m_Label;

    [SerializeField] private Color m_HighlightedColor = Color.white;
    [SerializeField] private Color m_IdleColor = Color.white;

    public string Text
    {
        // The Unity bool test also treats a destroyed label as missing, giving an empty string
        // here (and 0 for TextID) instead of failing.
        get { return m_Label ? m_Label.Text : string.Empty; }
        set { if (m_Label != null) { m_Label.Text = value; } }
    }

    public int TextID
    {
        get { return m_Label ? m_Label.TextID : 0; }
        set { if (m_Label != null) { m_Label.TextID = value; } }
    }

    protected override void OnInitialize()
    {
        base.OnInitialize();

        m_Label = GetChild<GuiText>(LABEL);

        StateChanged += StateModified;
    }

    protected override void OnFinalCleanup()
    {
        if (m_Label != null)
        {
            m_Label = null;
        }
        base.OnFinalCleanup();
    }

    private void StateModified(GuiWidget widget, string prevState, string newState)
    {
        if (m_Label != null)
        {
            m_Label.Color = (newState == STATE_HIGHLIGHT) ? m_HighlightedColor : m_IdleColor;
        }
    }
}
