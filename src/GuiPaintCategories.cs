/*
 * Feeds a GuiScroller with the sorted paint categories that have entries, plus a shop entry after
 * them outside the tutorial. Picking a category filters the paints inventory. Picking the shop
 * entry puts the selection back and opens a yes/no popup; a yes marks the paint shop to open
 * automatically and loads the hub scene. OnInitialize and Show index the category list at
 * m_InitialNonEmptyCategory, which is 1, so the list needs at least two entries.
 */
using System;

using UnityEngine;

public class GuiPaintCategories : MonoBehaviour, IGuiListDataProvider
{
    private const string CATEGORY_NAME = "Item/Text";
    private const int SHOP_BUTTON_TEXT_ID = 4231;
    
    public GuiPaintsInventory m_PaintsInventory;

    private GuiScroller m_Scroller;
    private Category[] m_NonEmptyCategories;
    private Category m_DefaultCategory;
    private int m_DefaultCategoryIndex;
    private int m_InitialNonEmptyCategory = 1;
    private Vector2 m_ShopButtonPosition;

    void IGuiListDataProvider.UpdateRenderer(int index, GuiBehaviour renderer)
    {
        var rend = renderer as GuiPaintCategoryRenderer;
        if (rend == null)
        {
            return;
        }
        // The shop entry comes after the last category, so its index equals the category count;
        // its center is stored as the popup's start position.
        if (index == ShopButtonIndex)
        {
            rend.TextID = SHOP_BUTTON_TEXT_ID;
            rend.showShopImage = true;

            m_ShopButtonPosition = rend.GuiTransform.Position.center;
        }
        else
        {
            rend.showShopImage = false;
            var category = m_NonEmptyCategories[index];
            // A category with no text id falls back to a DEBUG-prefixed raw name.
            if (category.NameId != 0)
            {
                rend.TextID = category.NameId;
            }
            else
            {
                rend.Text = string.Format("DEBUG_{0}", category.name);
            }
        }
    }

    int IGuiListDataProvider.ItemsCount
    {
        get
        {
            if (m_NonEmptyCategories == null)
            {
                return 0;
            }
            // During the tutorial the shop entry is left out: 5 categories give 5 items, otherwise
            // 6.
            return SingletonMonoBehaviourPersistent<Tutorial>.Instance.inProgress
                ? m_NonEmptyCategories.Length : m_NonEmptyCategories.Length + 1;
        }
    }

    private int ShopButtonIndex
    {
        get
        {
            // -1 when there are no categories, so no item index matches.
            return m_NonEmptyCategories != null
                ? m_NonEmptyCategories.Length : -1;
        }
    }

    void Start()
    {
    }

    void OnDestroy()
    {
    }

    public void OnInitialize()
    {
        if (m_Scroller == null)
        {
            m_Scroller = GetComponent<GuiScroller>();
        }
        m_Scroller.DataProvider = this;
        m_Scroller.ItemChanged += OnCategoryChanged;

        CreateItems();
        m_Scroller.Selection = m_InitialNonEmptyCategory;
        m_PaintsInventory.FilterCategory(m_NonEmptyCategories[m_InitialNonEmptyCategory]);
    }

    public void OnDeinitialize()
    {
        m_Scroller.DataProvider = null;
        m_Scroller.ItemChanged -= OnCategoryChanged;

        DestroyItems();
    }

    private void OnCategoryChanged(GuiWidget widget, int prevValue, int currValue)
    {
        if (currValue == ShopButtonIndex)
        {
            // The selection returns to the previous category before the popup opens, so a category
            // stays selected.
            ShouldReallyOpenShop(prevValue);
        }
        else
        {
            m_PaintsInventory.FilterCategory(m_NonEmptyCategories[currValue]);
        }
    }

    public void SetSelectedCategory(Category category)
    {
        int index = Array.IndexOf(m_NonEmptyCategories, category);
        if (index == -1)
        {
            return;
        }
        m_Scroller.SetSelection(index, true);
        m_PaintsInventory.FilterCategory(category);
    }

    public void SetDefaultCategoryAndColor()
    {
        m_PaintsInventory.SelectDefaultColor();
    }

    private void CreateItems()
    {
        m_NonEmptyCategories = PaintShop.Instance.paintManager.nonEmptyCategories;
        // Sorted in place with Category's default comparison, so the item order follows that
        // comparison.
        Array.Sort(m_NonEmptyCategories);
        m_Scroller.Invalidate();
    }

    public void DestroyItems()
    {
        m_Scroller.Invalidate();
    }

    public void Show(bool show)
    {
        if (m_Scroller.IsVisible == show) return;

        if (show)
        {
            var nonEmptyCategories = PaintShop.Instance.paintManager.nonEmptyCategories;
            // The list is rebuilt only when the count changes; a new set of the same size is not
            // reloaded.
            if (nonEmptyCategories.Length
                        != m_NonEmptyCategories.Length)
            {
                DestroyItems();
                CreateItems();
            }
        }
        m_Scroller.IsVisible = show;
        // Every call, showing or hiding, resets the selection to the initial category and filters
        // again.
        m_Scroller.Selection = m_InitialNonEmptyCategory;
        m_PaintsInventory.FilterCategory(m_NonEmptyCategories[m_InitialNonEmptyCategory]);
    }

    private void ShouldReallyOpenShop(int lastSelection)
    {
        m_Scroller.Selection = lastSelection;
        var popup = GuiFrontendTelrotro.ShowScreen<GuiViewPopupYesNoGoToTheShop>();
        if (popup.FastIsNull())
        {
            return;
        }
        popup.initPosition = m_ShopButtonPosition;
        popup.Caption.TextID = 1032;
        popup.HasClosed += result =>
        {
            // Nothing happens on a no answer; the earlier selection is already restored.
            if (result)
            {
                PersistentInfo.Instance.SetOpenShopAuto(E_ProductType.Paint);
                Game.Instance.LoadScene("hub");
            }
        };
    }
}
