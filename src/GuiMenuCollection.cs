/*
 * Model collection screen. It feeds a category scroller, acting as its list data provider, with
 * the categories that have items in the current main category. A GuiCollectionModels child filters
 * its models by the selected category. Becoming visible refreshes the category list, rewinds the
 * scroller, switches the hub to its collection state and applies the loader's current category;
 * hiding switches the hub back.
 */
using System;
using System.Linq;
using System.Collections.Generic;

// ------------------------------------------------------------
// GuiMenuCollection
// ------------------------------------------------------------

[Obsolete]
public class GuiMenuCollection : GuiMenu, IGuiListDataProvider
{
	private const string BUTTON_BUILD = "/BottomGroup/button_BuildModel";
	
	private GuiCollectionModels m_GuiCollectionModels;
	private GuiScroller m_ModelCategoryScroller;

    private List<string> m_NonEmptyCategories;

	private Model model => Game.Instance.Model;

	protected override void OnInitialize()
    {
        base.OnInitialize();

		// Inactive children are included; only the first match is used, and this menu initializes
		// and deinitializes it.
		GuiCollectionModels[] guiCollectionModels = GetComponentsInChildren<GuiCollectionModels>(true);
		m_GuiCollectionModels = (guiCollectionModels.Length > 0) ? guiCollectionModels[0] : null;
		if (m_GuiCollectionModels != null)
		{
            m_GuiCollectionModels.OnInitialize();
        }
		
		m_ModelCategoryScroller = GetChild<GuiScroller>("scroller_ModelCategory");
		m_ModelCategoryScroller.DataProvider = this;
		m_ModelCategoryScroller.ItemChanged += OnItemChanged;

        m_ModelCategoryScroller.Selection = 0;
	}

	protected override void OnDeinitialize()
    {
        if (m_GuiCollectionModels != null)
        {
            m_GuiCollectionModels.OnDeinitialize();
        }

        m_ModelCategoryScroller.DataProvider = null;
		m_ModelCategoryScroller.ItemChanged -= OnItemChanged;
		
		base.OnDeinitialize();
	}

	protected override void OnVisible()
    {
        base.OnVisible();

        // Categories are reloaded each time the screen is shown, so ItemsCount and the index
        // lookups follow the current main category.
        m_NonEmptyCategories = SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.GetAvailableItemsCategories(
            SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.currentMainCategory);

		m_ModelCategoryScroller.ScrollPosition = 0;

		Hub.Instance.OpenCollection();

        // The filter is set from the loader's current category, not from the scroller selection,
        // for the first view after showing.
        m_GuiCollectionModels.FilterItems(SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.currentCategory);
    }

	protected override void OnHidden()
    {
		Hub.Instance.OpenHub();
		base.OnHidden();
	}

    private void OnItemChanged (GuiWidget widget, int prevValue, int currValue)
	{
        // An index past the list falls back to "All"; since ItemsCount equals the list size, this
        // happens only when the selection lies beyond it.
        string selectedCategory = (currValue < m_NonEmptyCategories.Count) ? m_NonEmptyCategories[currValue] : "All";
		m_GuiCollectionModels.FilterItems(selectedCategory);
	}

	protected override bool OnEscape ()
	{
		// Replaces the quit prompt of GuiMenu; returning false reports the escape as not handled
		// here.
		return false;
	}

    void IGuiListDataProvider.UpdateRenderer(int index, GuiBehaviour renderer)
    {
        GuiShopCategoryRenderer categoryRenderer = renderer as GuiShopCategoryRenderer;
        if (categoryRenderer == null) return;

        categoryRenderer.Data = index < m_NonEmptyCategories.Count ? m_NonEmptyCategories[index] : "All";
    }

    int IGuiListDataProvider.ItemsCount
    {
        get { return m_NonEmptyCategories.Count; }
    }
}
