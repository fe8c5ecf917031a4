/*
 * Feeds a GuiScroller with one ItemBackground for each background in PhotoStudio's background
 * manager, sorted by id, and applies the chosen background to the game camera when the selection
 * changes. OnInitialize registers this object as the scroller's data provider, subscribes to
 * ItemChanged and builds the list. OnDeinitialize undoes that wiring and destroys the items, so
 * the two are meant to be called in pairs. The scroller reads ItemsCount and calls UpdateRenderer
 * to bind items to rows. Each item's isPressed flag is shared with the row renderers, which clear
 * it on every item through TouchEndOnItem.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GuiPhotoBackgroudsInventory : MonoBehaviour,
										   IGuiListDataProvider
{
	/// <summary>
	/// Selection value meaning nothing is chosen. OnBackgroundChanged ignores it because it fails
	/// the 0 &lt;= currValue check.
	/// </summary>
	private const int invalidIndex = -1;

	private List<ItemBackground>          m_Items = new List<ItemBackground>();
	private GuiScroller                   m_Scroller;
	private GuiPhotoBackgroudsRenderer	  m_CurrentItem;
	private GuiTransform				  m_GuiTransform;
	private GuiMenuPhotoStudio			  GuiPhotoStudio;

	/// <summary>
	/// The scroller calls this for each row it shows, and index is expected to be below ItemsCount.
	/// Renderers of any other type are left untouched.
	/// </summary>
	void IGuiListDataProvider.UpdateRenderer(int          index,
											 GuiBehaviour renderer)
	{
		GuiPhotoBackgroudsRenderer rend = renderer as GuiPhotoBackgroudsRenderer;

		if (null != rend)
		{
			ItemBackground item = m_Items[index];
			rend.Data = item;
		}
	}

	int IGuiListDataProvider.ItemsCount
	{
		get { return m_Items.Count; }
	}
	
	private float btnWidth  { get {return m_Scroller.GuiTransform.Position.width;}}
	/// <summary>
	/// Buttons are square: their height follows the scroller's width.
	/// </summary>
	private float btnHeight { get {return btnWidth;} }

	public GuiTransform GuiTransform
	{
		get { return m_GuiTransform; }
	}

	public GuiPhotoBackgroudsRenderer currentItem
	{
		get { return m_CurrentItem; }
	}
	
	public GuiScroller scroller { get { return m_Scroller; } }

	/// <summary>
	/// When set, picking an item still updates PhotoStudio's selected background, but the camera
	/// and reflection changes are skipped.
	/// </summary>
	public bool tutorialMode { get; set; }
	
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
		// The scroller is looked up only on the first call, and later initializations reuse it.
		if (null == m_Scroller) m_Scroller = GetComponent<GuiScroller>();
			
		m_Scroller.DataProvider = this;
		m_Scroller.ItemChanged += OnBackgroundChanged;	
		m_Scroller.Selection = invalidIndex;

		// The parent menu may be absent, so OnBackgroundChanged checks it for null before using
		// it.
		GuiPhotoStudio = transform.parent.GetComponent<GuiMenuPhotoStudio>();
	
		CreateItems();
	}

		//---------------------------------------------------------------------
	public void OnDeinitialize()
	{
		GuiPhotoStudio = null;

		m_Scroller.DataProvider = null;
		m_Scroller.ItemChanged -= OnBackgroundChanged;

		DestroyItems();
	}

	//---------------------------------------------------------------------
	private void OnBackgroundChanged(GuiWidget widget,
									 int       prevValue,
									 int       currValue)
	{
		// A change is applied only when the index is in range and differs from the previous one.
		// For example, -1 set by Show or OnInitialize is ignored, and so is picking the same index
		// again.
		if ((0 <= currValue)    &&
			(m_Items.Count > currValue) &&
			(prevValue != currValue))
		{
			PhotoStudio.Instance.selectedBackground = m_Items[currValue];

			if (tutorialMode)
			{
				return;
			}
			
			// E_CPhoto backgrounds use the live camera feed with reflection lightness 0. Every
			// other category turns the live feed off, sets the camera's background texture by its
			// full name and uses lightness 1.
			if (PhotoStudio.Instance.selectedBackground.background.category == BackgroundBase.E_Category.E_CPhoto)
			{
				ReflectionPlaneManager.m_GlobalReflectionLightnessCoeff = 0.0f;
				
				bool isLiveBackgroundOn = GameCamera.Instance.Background.IsLiveBackgroundOn();
				// The menu switch runs only when the live background is not already on.
				if (!isLiveBackgroundOn && null != GuiPhotoStudio)
				{
					GuiPhotoStudio.DisableResetFOV();
					GuiPhotoStudio.SwitchToLiveBackground(true, false);
				}
			}
			else
			{
				GameCamera.Instance.Background.TurnOnLiveBackground(false, false);
				GameCamera.Instance.Background.BackgroundTextureName = PhotoStudio.Instance.selectedBackground.background.textureFullName;
				ReflectionPlaneManager.m_GlobalReflectionLightnessCoeff = 1.0f;
			}
		}
	}

	//---------------------------------------------------------------------
	private void CreateItems()
	{
		// A new list replaces the old one here without destroying the old items; DestroyItems does
		// that.
		m_Items = new List<ItemBackground>();
		if (PhotoStudio.Instance != null)
		{
			for (int i = 0; i < PhotoStudio.Instance.backgroundManager.backgrounds.Count; i++)
			{
	 			m_Items.Add(new ItemBackground(PhotoStudio.Instance.backgroundManager.backgrounds[i]));
			}
			// Sorting by background id fixes the order shown, whatever order the manager uses. For
			// example, ids 7, 2 and 5 appear as 2, 5, 7, so scroller index 0 maps to id 2.
			m_Items.Sort((ItemBackground p1, ItemBackground p2) => { return p1.background.id.CompareTo(p2.background.id); });
		}
		
		// Runs even when PhotoStudio is missing, so the scroller redraws with an empty list.
		m_Scroller.Invalidate();
	}

	//---------------------------------------------------------------------
	public void DestroyItems()
	{
		if (m_Items != null)
		{
			if (0 < m_Items.Count)
			{
			
				for (int i = 0; i < m_Items.Count; i++)
				{
					m_Items[i].Destroy();
				}
				m_Items.Clear();
			}
		}
				
		m_Scroller.Invalidate();
	}

	//---------------------------------------------------------------------
	public void Show(bool show)
	{
		// Acts only on a real change. The selection is reset, so a list that is hidden and then
		// shown again starts with nothing selected.
		if (m_Scroller.IsVisible != show)
		{
			m_Scroller.IsVisible   = show;
			m_Scroller.Selection   = invalidIndex;
		}
	}

	//---------------------------------------------------------------------
	public void TouchEndOnItem()
	{
		// Clears the pressed state of every item, not only the touched one.
		for (int i = 0; i < m_Items.Count; i++)
		{
			m_Items[i].isPressed = false;
		}
	}
}
