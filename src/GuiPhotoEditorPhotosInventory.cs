/*
 * Drives two scrollers over one flat list of ItemPhoto loaded from a package's PhotoMeta. Grid
 * groups the flat list into rows of PHOTO_EDITOR_GRID_ITEMS_PER_LINE photos. Inline shows one
 * entry per photo, tracks scrolling for its renderers, and after each scroll loads full textures
 * for the current photo and its neighbours while clearing them on the rest. OnInitialize must come
 * first, because CreateItems, DestroyItems and DeleteItem use the grid provider. Show(true) builds
 * the items, and Show(false) or OnDeinitialize destroys them. The grid rows are rebuilt after
 * every load or delete, so flat and row indices stay in step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GuiPhotoEditorPhotosInventory : MonoBehaviour
{
	const int invalidIndex = -1;

	/// <summary>
	/// Static and writable. Both Grid.GetItem and Grid.FillInternalStructure read it, so the row
	/// layout and the flat-index math agree only while it stays unchanged between a fill and a
	/// lookup.
	/// </summary>
	public static int PHOTO_EDITOR_GRID_ITEMS_PER_LINE = 4;

	private GuiTransform m_GuiTransform = null;
	private GuiPhotoEditorPhotosRendererGrid m_CurrentItem;

	[SerializeField]
	public GuiScroller m_ScrollerGrid;
	[SerializeField]
	public GuiScroller m_ScrollerInline;

	[HideInInspector] public GuiFrontend Frontend          = null;
	
	[HideInInspector]
	public GuiMenuPhotoEditor GuiPhotoEditor = null;
	/// <summary>
	/// Set by Show, and CreateItems loads the photo metadata for this package.
	/// </summary>
	private string m_PackageName;

	/// <summary>
	/// Owned here. Both providers read it through their m_Parent reference.
	/// </summary>
	private List<ItemPhoto> m_AllPhotoItems = new List<ItemPhoto>();

	private Grid   m_GridDataProvider = null;
	private Inline m_InlineDataProvider = null;

	public GuiTransform GuiTransform
	{
		get { return m_GuiTransform; }
	}

	public GuiPhotoEditorPhotosRendererGrid currentItem
	{
		get { return m_CurrentItem; }
	}
	
	public GuiScroller scrollerGrid { get { return m_ScrollerGrid; } }
	public GuiScroller scrollerInline { get { return m_ScrollerInline; } }

	//---------------------------------------------------------------------
	private void Start()
	{
		m_GuiTransform = GetComponent<GuiTransform>();
	}

	//---------------------------------------------------------------------
	private void OnDestroy()
	{
	}

	//---------------------------------------------------------------------
	public void OnInitialize()
	{
		// Either scroller may be absent at this point, but CreateItems, DestroyItems and
		// OnDeinitialize use both scrollers and both providers without checks.
		if (m_ScrollerGrid != null)
		{
			m_GridDataProvider = new Grid(this, m_ScrollerGrid);
			m_ScrollerGrid.DataProvider = m_GridDataProvider;
			m_ScrollerGrid.Selection = invalidIndex;
		}
		if (m_ScrollerInline != null)
		{
			m_InlineDataProvider = new Inline(this, m_ScrollerInline);
			m_ScrollerInline.DataProvider = m_InlineDataProvider;
			m_ScrollerInline.Selection = invalidIndex;
		}

		// Looked up on this same GameObject, not on a parent.
		GuiPhotoEditor = this.gameObject.GetComponent<GuiMenuPhotoEditor>();
	}

	//---------------------------------------------------------------------
	public void OnDeinitialize()
	{
		m_ScrollerGrid.DataProvider = null;
		m_ScrollerInline.DataProvider = null;

		m_GridDataProvider.Destroy();
		m_InlineDataProvider.Destroy();

		DestroyItems();
	}

	//---------------------------------------------------------------------
	void CreateItems()
	{
		// Destroys the existing items first, so calling Show(true) again reloads the list instead
		// of appending to it.
		DestroyItems();
		PhotoMeta photoMeta = PhotoMeta.Load(m_PackageName);
		m_AllPhotoItems.Capacity = photoMeta.ItemsCount();
		for (int i = 0, count = photoMeta.ItemsCount(); i < count; ++i)
		{
			m_AllPhotoItems.Add(new ItemPhoto(photoMeta.GetExistingItem(i), m_PackageName));
		}
		
		// The rows must be rebuilt from the new flat list before the scrollers redraw.
		m_GridDataProvider.FillInternalStructure();
		m_ScrollerGrid.Invalidate();
		m_ScrollerInline.Invalidate();
	}

	//--------------------------------
	public void DeleteItem(ItemPhotos item, int index)
	{
		// Matches the exact object in that row slot. If it is not found, nothing is removed, but
		// the all-deleted check below still runs.
		ItemPhoto photoItem = m_AllPhotoItems.Find(x => x == item.m_PhotosSubItems[index]);
		if (photoItem != null)
		{
			m_AllPhotoItems.Remove(photoItem);
			// Deletes the texture files from disk before destroying the object. After that, the
			// rows are rebuilt and the editor's selected photo is cleared.
			photoItem.DeleteTextureFilesFromDisc();
			photoItem.Destroy();
			m_GridDataProvider.FillInternalStructure();
			PhotoEditor.Instance.selectedItemPhoto = null;
			m_ScrollerGrid.Invalidate();
		}
		// Tells the menu once the last photo is gone.
		if (m_AllPhotoItems.Count <= 0)
		{
			GuiPhotoEditor.AllPhotosDeleted();
		}
	}

	//---------------------------------------------------------------------
	public void DestroyItems()
	{
		// Empties the rows first, so they do not keep references to photos that are about to be
		// destroyed.
		m_GridDataProvider.ClearInternalStructure();

		for (int i = 0, count = m_AllPhotoItems.Count; i < count; ++i)
		{
			m_AllPhotoItems[i].Destroy();
		}
		m_AllPhotoItems.Clear();
		
		m_ScrollerGrid.Invalidate();
	}
	
	//---------------------------------------------------------------------
	public void Show(bool show, string packageName)
	{
		m_PackageName = packageName;
		if (show)
		{
			CreateItems();
		}
		else
		{
			DestroyItems();
		}
	}
	
	public void RefreshItems()
	{
		CreateItems();
		m_ScrollerGrid.Invalidate();
		m_ScrollerInline.Invalidate();
	}
	
	public void RefreshState()
	{
		m_ScrollerGrid.Invalidate();
		m_ScrollerInline.Invalidate();
	}
	
	public void ShowPhotoEdit(ItemPhotos item, int index)
	{
		int itemIndex = m_GridDataProvider.GetItem(item, index);
		if (itemIndex >= 0)
		{
			// Drops the photo's cached render material and texture before the editor opens it at
			// its flat index.
			item.m_PhotosSubItems[index].materialRender = null;
			item.m_PhotosSubItems[index].textureRender = null;
			GuiPhotoEditor.ShowPhotoEdit(itemIndex);
		}
	}

	public class ItemPhotos
	{
		public List<ItemPhoto> m_PhotosSubItems;
		public ItemPhotos(List<ItemPhoto> subItems)
		{
			m_PhotosSubItems = subItems;
		}
	}

	/// <summary>
	/// Row provider for the grid. Each ItemPhotos row holds up to PHOTO_EDITOR_GRID_ITEMS_PER_LINE
	/// photos taken in flat-list order.
	/// </summary>
	public class Grid : IGuiListDataProvider
	{
		public Grid(GuiPhotoEditorPhotosInventory parent, GuiScroller scroller)
		{
			m_Parent = parent;
		}

		public void Destroy()
		{
			ClearInternalStructure();
			m_Parent = null;
		}

		/// <summary>
		/// Gets the flat index of the item
		/// </summary>
		/// <param name="item">Item.</param>
		/// <param name="index">Index.</param>
		public int GetItem(ItemPhotos item, int index)
		{
			for (int idx = 0, count = m_Items.Count; idx < count; ++idx)
			{
				if (item == m_Items[idx])
				{
					// Flat index = row × per-line + slot. For example, row 2, slot 1 with 4 per
					// line gives 9. -1 is returned when the row is not in the list.
					return idx * PHOTO_EDITOR_GRID_ITEMS_PER_LINE + index; // flat index
				}
			}
			return -1;
		}

		public void FillInternalStructure()
		{
			ClearInternalStructure();

			if (m_Parent.m_AllPhotoItems.Count > 0)
			{
				// Integer division gives only a first guess at capacity. For example, 10 photos
				// give 2, and the list grows to hold the third row.
				m_Items.Capacity = m_Parent.m_AllPhotoItems.Count / PHOTO_EDITOR_GRID_ITEMS_PER_LINE;
				List<ItemPhoto> subItems = new List<ItemPhoto>();
				for (int idx = 0, count = m_Parent.m_AllPhotoItems.Count; idx < count; ++idx)
				{
					subItems.Add(m_Parent.m_AllPhotoItems[idx]);
					// A row is closed once it holds 4 photos. For example, 10 photos become rows
					// of 4, 4 and 2, and the trailing 2 are added below.
					if (subItems.Count > PHOTO_EDITOR_GRID_ITEMS_PER_LINE - 1)
					{
						m_Items.Add(new ItemPhotos(subItems));
						subItems = new List<ItemPhoto>();
					}
				}
				if (subItems.Count > 0)
				{
					m_Items.Add(new ItemPhotos(subItems));
				}
			}
		}

		public void ClearInternalStructure()
		{
			if (m_Items != null)
			{
				if (m_Items.Count > 0)
				{
					for (int i = 0; i < m_Items.Count; i++)
					{
						// Clears each row's own list of photos. The photos stay in the flat list,
						// but any renderer still holding an old row sees it empty.
						m_Items[i].m_PhotosSubItems.Clear();
					}
				}
				m_Items.Clear();
			}
			else 
			{
				m_Items = new List<ItemPhotos>();
			}
		}

		void IGuiListDataProvider.UpdateRenderer(int index, GuiBehaviour renderer)
		{
			GuiPhotoEditorPhotosRendererGrid rend = renderer as GuiPhotoEditorPhotosRendererGrid;

			if (rend != null)
			{
				rend.Inventory = m_Parent;
				// With no photos, every renderer gets the same empty row, to match the count of at
				// least 1.
				if (m_Items.Count > 0)
				{	
					ItemPhotos item = m_Items[index];
					rend.Data = item;
				}
				else
				{
					rend.Data = m_FakeItems;
				}
			}
		}

		int IGuiListDataProvider.ItemsCount
		{
			// Never below 1, so the grid shows one empty row when there are 0 photos.
			get { return Mathf.Max(m_Items.Count, 1); } // for empty items
		}
		private GuiPhotoEditorPhotosInventory m_Parent;

		private List<ItemPhotos> m_Items = new List<ItemPhotos>();
		private ItemPhotos m_FakeItems = new ItemPhotos(new List<ItemPhoto>());
	}

	/// <summary>
	/// Inline provider: one entry per photo in the flat list. It keeps the scroll state that
	/// renderers query through IsScrolling, CanRender and RenderDone.
	/// </summary>
	public class Inline : IGuiListDataProvider
	{
		private GuiPhotoEditorPhotosInventory m_Parent;
		private GuiScroller m_Scroller;
		private bool m_IsScrolling;
		private bool m_FirstRendered;
		/// <summary>
		/// Slot 0 holds the photo at the first visible index, and the other slots hold its
		/// neighbours in list order. Empty slots are null.
		/// </summary>
		private ItemPhoto[] m_PhotoItemsForPrerender = new ItemPhoto[PRERENDERED_ITEMS_COUNT];

		public Inline(GuiPhotoEditorPhotosInventory parent, GuiScroller scroller)
		{
			m_Parent = parent;

			m_Scroller = scroller;
			m_Scroller.Scrolled += ImageScrolled;
			m_Scroller.Scrolling += ImageScrolling;
		}

		/// <summary>
		/// The array size is read when each Inline is created, so changing this later does not
		/// resize existing arrays.
		/// </summary>
		public static int PRERENDERED_ITEMS_COUNT = 3;

		public void Destroy()
		{
			m_Scroller.Scrolled -= ImageScrolled;
			m_Scroller.Scrolling -= ImageScrolling;
			m_Parent = null;
		}

		private void ImageScrolling()
		{
			m_IsScrolling = true;
		}

		/// <summary>
		/// Returns null for any index outside the flat list.
		/// </summary>
		public ItemPhoto GetItem(int index)
		{
			if (index >= 0 && index < m_Parent.m_AllPhotoItems.Count)
			{
				return m_Parent.m_AllPhotoItems[index];
			}
			return null;
		}

		void IGuiListDataProvider.UpdateRenderer(int index, GuiBehaviour renderer)
		{
			GuiPhotoEditorPhotosRendererInline rend = renderer as GuiPhotoEditorPhotosRendererInline;
			
			if (null != rend)
			{
				rend.Inventory = this;
				rend.Index = index;
				// index is expected to be within the flat list.
				rend.Data = m_Parent.m_AllPhotoItems[index];
			}
		}
		
		int IGuiListDataProvider.ItemsCount
		{
			get { return m_Parent.m_AllPhotoItems.Count; }
		}

		public bool IsScrolling { get { return m_IsScrolling; } }
		public bool IsDragging { get { return m_Scroller.IsDragging; } }

		public bool CanRender
		{
			get
			{
				// Reading this changes state. While scrolling, the first read returns true and
				// sets m_FirstRendered, and later reads return false until RenderDone or the end
				// of the scroll resets it. When not scrolling, it returns true and clears the
				// flag.
				bool result = (!m_FirstRendered) || (!m_IsScrolling);
				m_FirstRendered = m_IsScrolling;
				return result;
			}
		}

		public GuiMenuPhotoEditor GuiPhotoEditor { get { return m_Parent.GuiPhotoEditor; } }

		/// <summary>
		/// Inverts the flag that CanRender sets, so the result of the next CanRender depends on the
		/// order of these calls.
		/// </summary>
		public void RenderDone() { m_FirstRendered = !m_FirstRendered; }
		
		private void ImageScrolled()
		{
			m_IsScrolling = false;
			m_FirstRendered = false;

			// The first visible entry becomes both the selection and the centre of the prerender
			// window.
			int index = m_Scroller.FirstVisible;

			m_Scroller.SetSelection(index, false);
			// The previously selected photo saves its thumbnail before the coroutine replaces the
			// selection.
			if (PhotoEditor.Instance.selectedItemPhoto != null)
			{
				PhotoEditor.Instance.selectedItemPhoto.UpgradeAndSaveThumbnail();
			}

			int newIndex = 1;
			// With 3 slots this is 1, so photos from index−1 to index+1 are kept. For example, at
			// index 5, photo 5 goes to slot 0, photos 4 and 6 fill slots 1 and 2, and every other
			// photo loses its full texture and material.
			int visibleRangeIndex = PRERENDERED_ITEMS_COUNT / 2;
			for (int idx = 0; idx < m_Parent.m_AllPhotoItems.Count; ++idx)
			{
				if (idx < index - visibleRangeIndex || idx > index + visibleRangeIndex)
				{
					m_Parent.m_AllPhotoItems[idx].materialFull = null;
					m_Parent.m_AllPhotoItems[idx].textureFull = null;
				}
				else if (idx == index)
				{
					m_PhotoItemsForPrerender[0] = m_Parent.m_AllPhotoItems[idx];
				}
				else
				{
					m_PhotoItemsForPrerender[newIndex++] = m_Parent.m_AllPhotoItems[idx];
				}
			}

			// Nulls the unused slots, for example slot 2 when index is 0, so photos from an
			// earlier scroll are not loaded again.
			for (; newIndex < PRERENDERED_ITEMS_COUNT; ++newIndex)
			{
				m_PhotoItemsForPrerender[newIndex] = null;
			}
			
			// Started on the parent MonoBehaviour, because Inline itself cannot run coroutines.
			m_Parent.StartCoroutine(PrerenderPhoto_Coroutine());
		}

		private IEnumerator PrerenderPhoto_Coroutine()
		{
			// Slot 0 becomes the editor's selection, along with its border and effect ids. Its
			// full texture is loaded first and the menu is refreshed before any neighbour is
			// loaded.
			PhotoEditor.Instance.selectedItemPhoto = m_PhotoItemsForPrerender[0];
			PhotoEditor.Instance.selectedPhotoBorderId = m_PhotoItemsForPrerender[0].borderId;
			PhotoEditor.Instance.selectedPhotoEffectId = m_PhotoItemsForPrerender[0].effectId;
			PhotoEditor.Instance.LoadFullTextureOnItem(m_PhotoItemsForPrerender[0]);
			GuiPhotoEditor.RefreshState();
			// Yielding after each load spreads the texture loads over separate frames, one photo
			// per frame.
			yield return null;
			for (int i = 1; i < m_PhotoItemsForPrerender.Length; i++)
			{
				if (m_PhotoItemsForPrerender[i] != null)
				{
					PhotoEditor.Instance.LoadFullTextureOnItem(m_PhotoItemsForPrerender[i]);
					yield return null;
				}
			}
		}
	}
}
