/*
 * Collection variant of the product menu. It limits everything to purchased products, restores and
 * saves its own gallery size through GameSave, and uses the non-shop new flags for badges,
 * refreshing them on activation and clearing them when hidden.
 */
using UnityEngine;

public sealed class GuiMenuProductCollection : GuiMenuProductBase
{
    public GuiMenuProductCollection()
        : base() { }

    protected override void OnInitialize()
    {
        // Both values are set before base initialization so the first category list, filter and
        // layout already use them.
        m_OnlyPurchased = true;
        m_ItemsPerPage = GameSave.ItemsPerPageCollection;
        base.OnInitialize();
    }

    protected override void OnDeinitialize()
    {
        base.OnDeinitialize();
    }

    protected override void OnVisible()
    {
        base.OnVisible();
        Hub.Instance.OpenCollection();
        Analytics.ReportCollectionEntered();
    }

    protected override void OnActivated()
    {
        base.OnActivated();
        UpdateCategoryBadges(false);
    }

    protected override void OnHidden()
    {
        ClearNewsBadges(false);
        base.OnHidden();
    }

    protected override void OnCountChanged(int count)
    {
        base.OnCountChanged(count);
        // Saves the size after the base swap, so it persists across sessions.
        GameSave.ItemsPerPageCollection = m_ItemsPerPage;
    }

    protected override void ApplicationFocus()
    {
    }

    protected override void UpdateCategoryBadges()
    {
        UpdateCategoryBadges(false);
    }
};
