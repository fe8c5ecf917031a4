/*
 * Exposes PhotoEditor's photo border list to a GuiScroller and forwards each in-range selection to
 * PhotoEditor.SelectPhotoBorder. The item list is the effect manager's own List object, held by
 * reference rather than copied. OnInitialize must run before the scroller reads ItemsCount,
 * because m_Items is null until then. OnDeinitialize unhooks the provider and the event, and
 * SelectScrollerItemByBorderId moves the scroller to a border given its id.
 */
using System.Collections.Generic;
using UnityEngine;

public class GuiPhotoBorderInventory : MonoBehaviour,
										   IGuiListDataProvider
{
	/// <summary>
	/// Null until OnInitialize, and after that the same list object as
	/// photoEffectManager.photoBorders.
	/// </summary>
	private List<ItemPhotoBorder>          m_Items;
	private GuiScroller                   m_Scroller;
	private GuiPhotoBorderRenderer	  m_CurrentItem;

	void IGuiListDataProvider.UpdateRenderer(int          index,
											 GuiBehaviour renderer)
	{
		GuiPhotoBorderRenderer rend = renderer as GuiPhotoBorderRenderer;

		if (null != rend)
		{
			// index is expected to be below ItemsCount. Renderers of any other type are skipped.
			ItemPhotoBorder item = m_Items[index];
			rend.Data = item;
		}
	}

	int IGuiListDataProvider.ItemsCount
	{
		get { return m_Items.Count; }
	}
	

	public GuiPhotoBorderRenderer currentItem
	{
		get { return m_CurrentItem; }
	}
	
	public GuiScroller scroller { get { return m_Scroller; } }
	
	//---------------------------------------------------------------------
	private void Start()
	{
	}

	//---------------------------------------------------------------------
	private void OnDestroy()
	{
	}

	//---------------------------------------------------------------------
	public void OnInitialize()
	{
		// Looked up once and reused on later initializations.
		if (null == m_Scroller) m_Scroller = GetComponent<GuiScroller>();
			
		// use the photo border list of the effect manager
		m_Items = PhotoEditor.Instance.photoEffectManager.photoBorders;

		m_Scroller.DataProvider = this;
		m_Scroller.ItemChanged += OnPhotoBorderChanged;	
		m_Scroller.Selection = -1;

	}

	//---------------------------------------------------------------------
	public void OnDeinitialize()
	{
		m_Scroller.DataProvider = null;
		m_Scroller.ItemChanged -= OnPhotoBorderChanged;
	}

	//---------------------------------------------------------------------
	private void OnPhotoBorderChanged(GuiWidget widget,int prevValue,int currValue)
	{
		// Unlike the background list, picking the same index again is forwarded again. Only
		// out-of-range values such as -1 are dropped.
		if ((0 <= currValue) && (m_Items.Count > currValue))
		{
			// select the photo border
			PhotoEditor.Instance.SelectPhotoBorder(currValue);
		}
	}

	//---------------------------------------------------------------------
	public void Show(bool show)
	{
		if (m_Scroller.IsVisible != show)
		{
			m_Scroller.IsVisible   = show;
			// A list that is hidden and then shown again starts with nothing selected.
			m_Scroller.Selection   = -1;
		}
	}

	/// <summary>
	/// Finds the scroller item by border identifier and passes it to the scroller.
	/// </summary>
	/// <param name="borderId">Border identifier.</param>
	public void SelectScrollerItemByBorderId(int borderId)
	{
		// A linear search where the first matching id wins. If no border matches, the selection
		// stays as it was.
		for (int i=0, count = m_Items.Count; i < count; i++) 
		{
			// compares the identifiers
			if(m_Items[i].photoBorder.id == borderId)
			{
				m_Scroller.SetSelection(i, false);
				break;
			}
		}
	}
	
}
