using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sticker-shop menu: the sticker categories and the stickers (paints) of the selected one. A
/// sticker dragged out of the list starts a new sticker on the model, which the gizmo takes over
/// and edits until it is applied or deleted.
/// </summary>
public class GuiMenuStickerShop : GuiMenu, IGuiListDataProvider
{
	private const string SCROLLER_STICKERS = "scroller_Stickers";

	private GuiStickerCategories m_Categories;
	private GuiCoreList m_StickerList;
	private GuiStickerGizmo m_Gizmo;

	private List<ItemSticker> m_Items = new List<ItemSticker>();
	private List<Paint> m_Paints = new List<Paint>();

	int IGuiListDataProvider.ItemsCount { get { return m_Items.Count; } }

	void IGuiListDataProvider.UpdateRenderer(int index, GuiBehaviour renderer)
	{
		GuiStickerRenderer stickerRenderer = renderer as GuiStickerRenderer;
		if (stickerRenderer != null)
		{
			stickerRenderer.SetData(m_Items[index], Color.white);
		}
	}

	protected override void OnInitialize()
	{
		base.OnInitialize();

		// Includes hidden children: the categories stay hidden until the shop is shown.
		m_Categories = GetChild<GuiStickerCategories>(true);
		m_Categories.OnInitialize();
		m_Categories.SelectionChanged += OnCategoryChanged;

		m_StickerList = GetChild<GuiCoreList>(SCROLLER_STICKERS, true);
		m_StickerList.DataProvider = this;

		m_Gizmo = GetChild<GuiStickerGizmo>(true);
		m_Gizmo.Boundaries = GuiTransform.Position;
		m_Gizmo.EditationFinished += OnEditationFinished;

		GuiStickerRenderer.Dragging += OnStickerDragging;
		Game.Instance.ShowStickerShop += OnShowStickerShop;
	}

	protected override void OnDeinitialize()
	{
		// The renderers' event is static, so it would outlive this menu.
		GuiStickerRenderer.Dragging -= OnStickerDragging;
		if (Game.Instance != null)
		{
			Game.Instance.ShowStickerShop -= OnShowStickerShop;
		}

		base.OnDeinitialize();
	}

	void OnShowStickerShop(bool show)
	{
		m_Categories.IsVisible = show;
		m_Gizmo.IsVisible = false;
	}

	void OnCategoryChanged()
	{
		m_Items.Clear();
		m_Paints.Clear();

		Category category = m_Categories.Selected;
		if (category != Category.None)
		{
			foreach (Paint paint in category.GetComponentsInChildren<Paint>(true))
			{
				m_Paints.Add(paint);
				m_Items.Add(new ItemSticker(paint.scrollerTexture, new Rect(0.0f, 0.0f, 1.0f, 1.0f), paint.nameTextId, false));
			}
		}
		m_StickerList.Invalidate();
	}

	/// <summary>
	/// A sticker leaves the list: a new sticker is placed and the gizmo takes over the touch.
	/// </summary>
	void OnStickerDragging(ItemSticker item)
	{
		m_Gizmo.IsVisible = true;
		m_Gizmo.Paint = m_Paints[m_Items.IndexOf(item)];
		m_Gizmo.ThumbMaterial = item.GuiMaterial;
		m_Gizmo.ThumbMapping = item.GuiMapping;
		m_Gizmo.StickerId = StickerShop.Workbench.Count;
		m_Gizmo.HandleEvent();
	}

	void OnEditationFinished()
	{
		m_Gizmo.IsVisible = false;
	}
}
