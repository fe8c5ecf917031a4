using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A list of items from an IGuiListDataProvider. Its first child node is the item renderer (the
/// template, kept hidden); the list makes copies of it named "ItemRenderer0", "ItemRenderer1"... for
/// the rows that reach into its rectangle, lays them out one after another (down, or to the right when
/// m_Horizontal) and has the provider fill each with UpdateRenderer (Invalidate refills them all; a new
/// provider fills them in the list's next update). A tap on a row selects it
/// (ItemChanged when the selection changes) and raises ItemReleased; the touch that starts on a row
/// raises ItemPressed. Setting Selection from code raises nothing.
/// </summary>
public class GuiCoreList : GuiWidget
{
	public delegate void ItemChangedHandler(GuiWidget widget, int prevValue, int currValue);
	public delegate void ItemHandler(GuiCoreList list, GuiBehaviour renderer, int index);

	private const string RENDERER_NAME = "ItemRenderer";

	public event ItemChangedHandler ItemChanged;
	public event ItemHandler ItemPressed;
	public event ItemHandler ItemReleased;

	[SerializeField]
	private bool m_Horizontal;

	private IGuiListDataProvider m_DataProvider;
	private GuiBehaviour m_ItemRenderer;
	private List<GuiBehaviour> m_Renderers = new List<GuiBehaviour>();
	private List<int> m_Indices = new List<int>();
	private int m_Selection = -1;
	private int m_PressedIndex = -1;
	private bool m_Invalid = true;

	public IGuiListDataProvider DataProvider
	{
		get { return m_DataProvider; }
		set
		{
			m_DataProvider = value;
			m_Invalid = true;
		}
	}

	public int Selection
	{
		get { return m_Selection; }
		set
		{
			m_Selection = value;
			UpdateSelection();
		}
	}

	/// <summary>
	/// The template row (hidden); its size is the size of every row.
	/// </summary>
	public GuiBehaviour ItemRenderer
	{
		get
		{
			if (m_ItemRenderer == null)
			{
				for (int i = 0; i < transform.childCount && m_ItemRenderer == null; i++)
				{
					GuiBehaviour child = transform.GetChild(i).GetComponent<GuiBehaviour>();
					if (child != null && !m_Renderers.Contains(child))
						m_ItemRenderer = child;
				}
				if (m_ItemRenderer != null)
					m_ItemRenderer.IsVisible = false;
			}
			return m_ItemRenderer;
		}
	}

	public int ItemsCount
	{
		get { return m_DataProvider != null ? m_DataProvider.ItemsCount : 0; }
	}

	public int FirstVisible
	{
		get { return Mathf.Max(0, Mathf.FloorToInt(ScrollOffset)); }
	}

	public int LastVisible
	{
		get { return EndVisible - 1; }
	}

	/// <summary>
	/// One past the last item whose row reaches into the list's rectangle.
	/// </summary>
	private int EndVisible
	{
		get
		{
			float item = ItemLength;
			if (item <= 0)
				return ItemsCount;
			return Mathf.Min(ItemsCount, Mathf.CeilToInt(ScrollOffset + ListLength / item - 0.01f));
		}
	}

	public bool IsHorizontal
	{
		get { return m_Horizontal; }
	}

	/// <summary>
	/// How far the list is scrolled, in items.
	/// </summary>
	protected virtual float ScrollOffset
	{
		get { return 0; }
	}

	/// <summary>
	/// Size of one row along the list.
	/// </summary>
	protected float ItemLength
	{
		get
		{
			Vector2 size = ItemSize;
			return m_Horizontal ? size.x : size.y;
		}
	}

	/// <summary>
	/// Length of the list's own rectangle along the list.
	/// </summary>
	protected float ListLength
	{
		get
		{
			Rect position = GuiTransform.LocalPosition;
			return m_Horizontal ? position.width : position.height;
		}
	}

	private Vector2 ItemSize
	{
		get
		{
			GuiBehaviour template = ItemRenderer;
			Vector2 size = template != null ? template.GuiTransform.LocalPosition.size : Vector2.zero;
			if (size.x <= 0 || size.y <= 0)
				size = GuiTransform.LocalPosition.size;
			return size;
		}
	}

	/// <summary>
	/// Refills every visible row from the data provider.
	/// </summary>
	public void Invalidate()
	{
		m_Invalid = true;
		Refresh();
	}

	/// <summary>
	/// The canvas rectangle of an item's row at the current scroll position.
	/// </summary>
	public Rect GetItemPosition(int index)
	{
		Rect local = GetItemLocalPosition(index);
		Rect position = GuiTransform.Position;
		return new Rect(position.x + local.x, position.y + local.y, local.width, local.height);
	}

	private Rect GetItemLocalPosition(int index)
	{
		GuiBehaviour template = ItemRenderer;
		Rect origin = template != null ? template.GuiTransform.LocalPosition : new Rect();
		Vector2 size = ItemSize;
		float offset = (index - ScrollOffset) * (m_Horizontal ? size.x : size.y);
		return m_Horizontal
			? new Rect(origin.x + offset, origin.y, size.x, size.y)
			: new Rect(origin.x, origin.y + offset, size.x, size.y);
	}

	/// <summary>
	/// Lays the rows out at the current scroll position. Item i is shown by row i % rows, so when the
	/// list scrolls only the rows that come into view are refilled.
	/// </summary>
	protected void Refresh()
	{
		GuiBehaviour template = ItemRenderer;
		if (template == null)
			return;

		int first = FirstVisible;
		// Only the rows that reach into the rectangle are made and filled: a row is filled as it
		// comes into view.
		int end = EndVisible;
		while (m_Renderers.Count < end - first)
			CreateRenderer(template);

		bool fillAll = m_Invalid;
		m_Invalid = false;

		int rows = m_Renderers.Count;
		for (int index = first; index < first + rows; index++)
		{
			int k = index % rows;
			GuiBehaviour renderer = m_Renderers[k];
			if (index < end)
			{
				renderer.GuiTransform.LocalPosition = GetItemLocalPosition(index);
				if (!fillAll && m_Indices[k] == index && renderer.IsVisible)
					continue;
				renderer.IsVisible = true;
				SetRendererItem(k, index);
				m_DataProvider.UpdateRenderer(index, renderer);
			}
			else
			{
				SetRendererItem(k, -1);
				renderer.IsVisible = false;
			}
		}
		UpdateSelection();
	}

	private void CreateRenderer(GuiBehaviour template)
	{
		GameObject copy = (GameObject)Object.Instantiate(template.gameObject);
		copy.name = RENDERER_NAME + m_Renderers.Count;
		copy.transform.SetParent(transform, false);
		GuiBehaviour renderer = (GuiBehaviour)copy.GetComponent(template.GetType());
		m_Renderers.Add(renderer);
		m_Indices.Add(-1);
		renderer.InitializeTree();
	}

	private void SetRendererItem(int slot, int index)
	{
		m_Indices[slot] = index;
		GuiListItemRenderer item = m_Renderers[slot] as GuiListItemRenderer;
		if (item != null)
			item.SetItem(index);
	}

	private void UpdateSelection()
	{
		for (int k = 0; k < m_Renderers.Count; k++)
		{
			GuiListItemRenderer item = m_Renderers[k] as GuiListItemRenderer;
			if (item != null)
				item.SetSelected(m_Indices[k] >= 0 && m_Indices[k] == m_Selection);
		}
	}

	/// <summary>
	/// Whether the child is one of the list's rows (or their template), not another widget of the list.
	/// </summary>
	public bool IsRow(Transform child)
	{
		GuiBehaviour row = child.GetComponent<GuiBehaviour>();
		return row != null && (row == ItemRenderer || m_Renderers.Contains(row));
	}

	/// <summary>
	/// The row under a canvas point, or null.
	/// </summary>
	private GuiBehaviour RendererAt(Vector2 point, out int index)
	{
		for (int k = 0; k < m_Renderers.Count; k++)
		{
			GuiBehaviour renderer = m_Renderers[k];
			if (m_Indices[k] >= 0 && renderer.IsVisible && renderer.GuiTransform.Position.Contains(point))
			{
				index = m_Indices[k];
				return renderer;
			}
		}
		index = -1;
		return null;
	}

	protected void RaiseItemChanged(int prevValue, int currValue)
	{
		if (ItemChanged != null)
			ItemChanged(this, prevValue, currValue);
	}

	/// <summary>
	/// Forgets the row pressed by the current touch, so its end selects nothing.
	/// </summary>
	protected void CancelPress()
	{
		m_PressedIndex = -1;
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();
		if (m_Invalid)
			Refresh();
	}

	protected override void OnHandleEvent()
	{
		GuiEvent e = GuiEvent.Current;
		int index;
		GuiBehaviour renderer;
		switch (e.EventType)
		{
			case GuiEvent.Type.TouchBegin:
				renderer = RendererAt(e.Point, out index);
				m_PressedIndex = index;
				if (renderer != null && ItemPressed != null)
					ItemPressed(this, renderer, index);
				break;

			case GuiEvent.Type.TouchEnd:
				renderer = RendererAt(e.Point, out index);
				if (renderer != null && index == m_PressedIndex)
				{
					if (index != m_Selection)
					{
						int prev = m_Selection;
						Selection = index;
						RaiseItemChanged(prev, index);
					}
					if (ItemReleased != null)
						ItemReleased(this, renderer, index);
					e.Used = true;
				}
				m_PressedIndex = -1;
				break;

			case GuiEvent.Type.TouchCanceled:
				m_PressedIndex = -1;
				break;
		}
	}
}
