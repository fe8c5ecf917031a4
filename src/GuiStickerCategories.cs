/*
 * Feeds the sticker category list: the rows are the sticker shop's non-empty categories, sorted,
 * plus a final shop-button row except while the tutorial is in progress. Picking a category raises
 * SelectionChanged. Picking the shop row restores the previous selection and shows a yes/no popup,
 * and a yes answer marks the shop to open on stickers and loads the hub scene. Invalidate reloads
 * the categories while keeping the current selection. It runs on every enable, and the categories
 * are cleared on disable.
 */
using SmoothMoves;
using System;
using UnityEngine;

public sealed class GuiStickerCategories : MonoBehaviour, IGuiListDataProvider
{
    private const int SHOP_BUTTON_TEXT_ID = 4231;

    public event Action SelectionChanged;

    private Category[] m_Categories;
    private GuiCoreList m_List;
    private Vector2 m_ShopButtonPosition;


    int IGuiListDataProvider.ItemsCount
    {
        get
        {
            if (m_Categories == null) return 0;
            // For example, five categories give six rows normally and five during the tutorial.
            // The shop-button index is then 5 in both cases.
            return SingletonMonoBehaviourPersistent<Tutorial>.Instance.inProgress ? m_Categories.Length : m_Categories.Length + 1;
        }
    }

    void IGuiListDataProvider.UpdateRenderer(int index, GuiBehaviour renderer)
    {
        GuiStickerCategoryRenderer categoryRenderer = renderer as GuiStickerCategoryRenderer;
        if (categoryRenderer == null)
        {
            return;
        }

        if (index == ShopButtonIndex)
        {
            categoryRenderer.TextID             = SHOP_BUTTON_TEXT_ID;
            categoryRenderer.showShopImage      = true;
            // The row's screen center is stored so that the shop popup can open from it.
            m_ShopButtonPosition                = categoryRenderer.GuiTransform.Position.center;
        }
        else
        {
            categoryRenderer.showShopImage      = false;
            Category category                   = m_Categories[index];
            if (category.NameId != 0)
            {
                categoryRenderer.TextID = category.NameId;
            }
            else
            {
                // A category with no name ID is shown with a debug label built from its name.
                categoryRenderer.Text = string.Format("DEBUG_{0}", category.name);
            }
        }
    }

    public bool IsEnabled
    {
        set
        {
            m_List.IsEnabled = value;
        }
        get
        {
            return m_List.IsEnabled;
        }
    }

    public bool IsVisible
    {
        get
        {
            return m_List.IsVisible;
        }
        set
        {
            m_List.IsVisible = value;
        }
    }

    public Category Selected
    {
        get
        {
            // A list selection of -1, or no loaded categories, yields Category.None.
            return (m_List.Selection != -1 && m_Categories != null) ? m_Categories[m_List.Selection] : Category.None;
        }
        set
        {
            SetCategory(value);
        }
    }

    private int ShopButtonIndex
    {
        get
        {
            // The shop button always sits right after the last category.
            return (m_Categories == null) ? -1 : m_Categories.Length;
        }
    }

    public void Invalidate()
    {
        // The selection is read before the array is replaced, so that it can be found again in the
        // new list.
        Category selected_Category = Selected;

        m_Categories = StickerShop.NonEmptyCategories;
        Array.Sort(m_Categories);

        // With nothing selected before, the first category is picked. When the list is empty,
        // IndexOf returns -1 and the list is left with no selection.
        if (selected_Category == Category.None && m_Categories.Length > 0)
        {
            selected_Category = m_Categories[0];
        }

        m_List.Selection = Array.IndexOf(m_Categories, selected_Category);
        m_List.Invalidate();
    }

    public void OnInitialize()
    {
        this.m_List = base.gameObject.GetComponent<GuiCoreList>();
        this.m_List.DataProvider = this;
        this.m_List.ItemChanged += this.OnItemChanged;
    }

    private void OnDestroy()
    {
        if (this.m_List != null)
        {
            this.m_List.DataProvider = null;
            this.m_List.ItemChanged -= this.OnItemChanged;
        }
    }
   
    private void OnEnable()
    {
        Invalidate();
        // The change is reported with a previous value of -1, so SelectionChanged fires on each
        // enable.
        this.OnItemChanged(m_List, -1, m_List.Selection);
    }

    private void OnDisable()
    {
        // Clearing the array makes ItemsCount 0 while the list is disabled.
        m_Categories = null;
    }
  
    private void OnItemChanged(GuiWidget widget, int prevValue, int currValue)
    {
        if (currValue == ShopButtonIndex)
        {
            ShouldReallyOpenShop(prevValue);
        }
        else if (SelectionChanged != null)
        {
            SelectionChanged();
        }
    }
 
    private void SetCategory(Category category)
    {
        // Nothing happens when the category is already selected. A category not in the list gives
        // IndexOf -1, which clears the selection.
        if (Selected == category)
        {
            return;
        }

        m_List.Selection = Array.IndexOf(m_Categories, category);
    }

    private void ShouldReallyOpenShop(int lastSelection)
    {
        // The selection reverts to the previous row, so the shop button never stays selected.
        m_List.Selection = lastSelection;

        var popup = GuiFrontendTelrotro.ShowScreen<GuiViewPopupYesNoGoToTheShop>();
        if (popup.FastIsNull())
        {
            return;
        }

        popup.initPosition = m_ShopButtonPosition;
        popup.Caption.TextID = 1032;
        // Only a true result, meaning the user agreed, marks the shop to open on stickers and
        // loads the hub.
        popup.HasClosed += (result) => { 
            if(result)
            {
                PersistentInfo.Instance.SetOpenShopAuto(E_ProductType.Sticker);
                Game.Instance.LoadScene(SceneEnum.hub);
            }
        };
    }
}
