/*
 * Drives a scrolling list of paint swatches for the paint shop. Items are built from the PaintShop
 * paint manager into a static list shared by every instance, and FilterCategory copies a
 * category's slice into the filtered list that the scroller reads through IGuiListDataProvider.
 * Selection changes keep the scroller index, PaintShop.Instance.selectedPaint and a per-category
 * memory in step. Drag calls move an air brush icon, preview or paint the part under its
 * crosshair, and push the part's previous paint onto an undo stack. Handlers on the current model
 * track which paints are in use, kept as extra items with a non-None use mask that the "Recent"
 * category lists. OnInitialize must run first because it fetches the scroller that most members
 * use.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GuiPaintsInventory : MonoBehaviour, IGuiListDataProvider
{
	[System.Serializable]
	public class SoundInfo
	{
		public AudioClip DragStart;
		public AudioClip DragCancel;
		public AudioClip DragPaint;
	}

	/// <summary>
	/// Where one paint action landed and the paint that spot had before it; a null paint means it
	/// was unpainted, so undo resets it as thinner does.
	/// </summary>
	private class PaintUndoRecord
	{
		public Part part;
		public SubPart subPart;
		public int materialIndex;
		public Paint paint; // Used to determine thinner paint

		public PaintUndoRecord(Part part, SubPart subPart, int materialIndex, Paint paint)
		{
			this.part = part;
			this.subPart = subPart;
			this.materialIndex = materialIndex;
			this.paint = paint;
		}
	}

	private const string AIRBRUSH_PAINT = "/Image";
	private const string AIRBRUSH_CROSS = "/Crosshair";
	private const string AIRBRUSH_BODY  = "/Body";
	private const string DEFAULT_COLOR = "BaseWhite";
	/// <summary>
	/// Marks both "no scroller selection" and "no drag in progress".
	/// </summary>
	private const int	 invalidIndex = -1;

	private GuiDragScroller m_Scroller;
	private GuiPaintsRenderer m_CurrentItem;
	private Category m_FilterCategory;
	private ItemPaint m_DefaultPaint;
	private int m_DraggedButtonIndex = invalidIndex;
	private List<ItemPaint> m_FilteredItems = new List<ItemPaint>();
	/// <summary>
	/// Instance alias of the static list, so every inventory reads, adds to and clears the same
	/// items.
	/// </summary>
	private List<ItemPaint> m_Items {get{ return sm_Items; }}
	/// <summary>
	/// Last item picked in each category; SelectLastSelectedPaint restores it when the category is
	/// shown again.
	/// </summary>
	private Dictionary<Category, ItemPaint> m_CategorySelection = new Dictionary<Category, ItemPaint>();
	private static List<ItemPaint> sm_Items = new List<ItemPaint>();

	public GuiImage m_AirBrushIcon;
	private GuiImage m_AirBrushPaint;
	private GuiImage m_AirBrushCross;
	private GuiImage m_AirBrushBody;

	/// <summary>
	/// Renderers of other types are skipped; index must be within the filtered list.
	/// </summary>
	void IGuiListDataProvider.UpdateRenderer(int index, GuiBehaviour renderer)
	{
		GuiPaintsRenderer itemRenderer = renderer as GuiPaintsRenderer;
		if (itemRenderer == null)
		{
			return;
		}
		ItemPaint colorItem = m_FilteredItems[index];	
		itemRenderer.Data = colorItem;
	}

	int IGuiListDataProvider.ItemsCount { get { return m_FilteredItems.Count; } }

	Model model
	{
		get { return Game.Instance ? Game.Instance.Model : null; }
	}

	/// <summary>
	/// Swatch buttons are square and as wide as the scroller.
	/// </summary>
	float btnWidth {get {return m_Scroller.GuiTransform.Position.width; }}
	float btnHeight {get {return btnWidth; }}

	/// <summary>
	/// Which kind of use this inventory tracks; it decides which model events are handled, the mask
	/// given to new used items and whether the default item leads the filtered list.
	/// </summary>
	public ItemPaint.UseMask UseMask = ItemPaint.UseMask.Paint;

	public bool AllowUnselectItem = true;

	public SoundInfo SoundSetup = new SoundInfo();
	public AudioClip SoundDragStart {get{return SoundSetup.DragStart;}}
	public AudioClip SoundDragCancel {get{return SoundSetup.DragCancel;}}
	public AudioClip SoundDragPaint {get{return SoundSetup.DragPaint;}}

	private Stack<PaintUndoRecord> m_PaintUndo = new Stack<PaintUndoRecord>();

	public GuiTransform GuiTransform { get { return m_Scroller.GuiTransform; } }
	public GuiPaintsRenderer currentItem { get { return m_CurrentItem; } }
	public GuiDragScroller scroller { get { return m_Scroller; } }
	public bool isDragging {get {return m_DraggedButtonIndex != invalidIndex;}}
	public Category filterCategory { get { return m_FilterCategory; } }


	public bool isAnyPaintUsed
	{
		get
		{
			// Tested with ItemPaintUseMaskExtension.HasFlag against this inventory's UseMask.
			return m_Items.Exists((item) => ItemPaintUseMaskExtension.HasFlag(item.useMask, UseMask));
		}
	}

	private void OnDestroy()
	{
	}
	
	/// <summary>
	/// Scroller first, since everything after uses it. Calling OnModelPreChange with a null old
	/// model attaches to a model that is already loaded without dropping undo or used paints.
	/// </summary>
	public void OnInitialize()
	{
		if (m_Scroller == null)
		{
			m_Scroller = GetComponent<GuiDragScroller>();
		}
		m_Scroller.DataProvider = this;
		m_Scroller.ItemChanged += OnColorsChanged;
		m_Scroller.ItemPressed += OnColorsPressed;

		m_Scroller.Selection = invalidIndex;

		if (m_AirBrushIcon != null)
		{
			m_AirBrushPaint = m_AirBrushIcon.GetChild<GuiImage>(AIRBRUSH_PAINT, false);
			m_AirBrushCross = m_AirBrushIcon.GetChild<GuiImage>(AIRBRUSH_CROSS, false);
			m_AirBrushBody = m_AirBrushIcon.GetChild<GuiImage>(AIRBRUSH_BODY, false);

			m_AirBrushBody.IsVisible = false;
			m_AirBrushPaint.IsVisible = false;
		}
			
		CreateItems();

		if (Game.Instance != null)
		{
			Game.Instance.ModelPreChange += OnModelPreChange;
			if (model != null)
			{
				OnModelPreChange(null, model);
			}
		}
	}

	/// <summary>
	/// Undoes OnInitialize, and also clears the item list shared by all instances.
	/// </summary>
	public void OnDeinitialize()
	{
		m_Scroller.DataProvider = null;
		m_Scroller.ItemChanged -= OnColorsChanged;
		m_Scroller.ItemPressed -= OnColorsPressed;
		DestroyItems();

		if (Game.Instance != null)
		{
			Game.Instance.ModelPreChange -= OnModelPreChange;
			if (model != null)
			{
				model.PaintPart -= OnPaintPart;
				model.ApplySticker -= OnApplySticker;
				model.DeleteSticker -= OnDeleteSticker;
				model.PartTapped -= OnPartTapped;
			}
		}
	}

	/// <summary>
	/// In sticker mode the first filtered item is the default item that FilterCategory puts first.
	/// </summary>
	public void SelectDefaultColor ()
	{		
		if (m_FilteredItems.Count > 0)
		{
			SetSelectedPaint(m_FilteredItems[0]);
		}
	}

	/// <summary>
	/// Looked up lazily by the item name DEFAULT_COLOR; null when no item has that name.
	/// </summary>
	public Category GetDefaultColorCategory ()
	{
		if (m_DefaultPaint == null)
		{
			LoadDefaultPaint();
		}
		if (m_DefaultPaint != null)
		{
			return m_DefaultPaint.paint.category;
		}
		return null;
	}

	/// <summary>
	/// Takes the first match and leaves m_DefaultPaint unchanged when none is found.
	/// </summary>
	private void LoadDefaultPaint()
	{
		for (int i = 0; i < m_Items.Count; i++)
		{
			if (m_Items[i].name == DEFAULT_COLOR)
			{
				m_DefaultPaint = m_Items[i];
				break;
			}
		}
	}

	private void OnModelPreChange(Model oldModel, Model newModel)
	{
		if (oldModel != null)
		{
			oldModel.PaintPart -= OnPaintPart;
			oldModel.ApplySticker -= OnApplySticker;
			oldModel.DeleteSticker  -= OnDeleteSticker;
			oldModel.PartTapped -= OnPartTapped;
		}
		if (newModel != null)
		{
			// PartTapped is hooked in both modes; paint and sticker events only for the matching
			// UseMask bits.
			if ((UseMask & ItemPaint.UseMask.Paint) != 0)
			{
				newModel.PaintPart += OnPaintPart;
			}
			if ((UseMask & ItemPaint.UseMask.Sticker) != 0)
			{
				newModel.ApplySticker += OnApplySticker;
				newModel.DeleteSticker += OnDeleteSticker;
			}
			newModel.PartTapped += OnPartTapped;
		}

		// Undo records and used paints belong to the old model, so they are dropped whenever a
		// model is unloaded or swapped, but not on first load.
		if (oldModel != null)
		{
			m_PaintUndo.Clear();
			DiscardUsedPaints(true);
			FilterCategory(m_FilterCategory);
		}
	}

	private void OnColorsChanged(GuiWidget widget, int prevValue, int currValue)
	{
		// An index outside the filtered list selects null, which clears the selection.
		SetSelectedPaint(currValue >= 0 && currValue < m_FilteredItems.Count ? m_FilteredItems[currValue] : null);
	}
	
	private void OnColorsPressed(GuiCoreList list, GuiBehaviour renderer, int index)
	{
		GuiPaintsRenderer colorRenderer = renderer as GuiPaintsRenderer;
		// Tapping the swatch that is already selected deselects it when AllowUnselectItem is set.
		if (AllowUnselectItem && colorRenderer.IsSelected)
		{
			SetSelectedPaint((ItemPaint)null);
		}
		else
		{
			SetSelectedPaint(index >= 0 && index < m_FilteredItems.Count ? m_FilteredItems[index] : null);
		}
	}

	private void OnPartTapped(Part part, SubPart subPart, int materialIndex)
	{
		// Taps paint only while the list is shown, a swatch is selected and the game is in
		// PaintShop mode.
		if (!m_Scroller.IsVisible || m_Scroller.Selection == invalidIndex) 
		{
			return;
		}

		if (Game.Instance == null || Game.Instance.mode != Game.E_Mode.PaintShop)
		{
			return;
		}

		PaintPart(part, subPart, materialIndex, PaintShop.Instance.selectedPaint.paint);
	}

	/// <summary>
	/// Adds one item per paint through ContainersUtils.AddUnique. A separator marks the first item
	/// of a new category compared with entry i-1, e.g. paints A1, A2, B1 give a separator only on
	/// B1.
	/// </summary>
	private void CreateItems()
	{
		if (PaintShop.Instance == null)
		{
			return;
		}

		if (m_Items == null)
		{
			sm_Items = new List<ItemPaint>();
		}
		for (int i = 0; i < PaintShop.Instance.paintManager.paints.Count; i++)
		{
			ItemPaint itemPaint = new ItemPaint(PaintShop.Instance.paintManager.paints[i]);
			ContainersUtils.AddUnique(m_Items, itemPaint);
			itemPaint.showSeparator = i > 0 && m_Items[i-1].paint.category != itemPaint.paint.category;
		}
	}

	/// <summary>
	/// Destroys every item and the default item, and ends any drag state.
	/// </summary>
	private void DestroyItems()
	{
		if (m_Items != null && m_Items.Count > 0)
		{
			for (int i = 0; i < m_Items.Count; i++)
			{
				m_Items[i].Destroy();
			}
			m_Items.Clear();
		}
		m_FilteredItems.Clear();
		if (m_DefaultPaint != null)
		{
			m_DefaultPaint.Destroy();
		}
		m_DraggedButtonIndex = invalidIndex;

		m_Scroller.Invalidate();
	}

	/// <summary>
	/// Does nothing when visibility is unchanged. On show, items are rebuilt if the paint count
	/// differs and the last selection for the current category is restored; on hide, the selection
	/// is cleared.
	/// </summary>
	public void Show(bool show)
	{
		if (m_Scroller.IsVisible == show)
		{
			return;
		}
			
		m_Scroller.IsVisible = show;

		if (show && PaintShop.Instance.paintManager.paints.Count != m_Items.Count)
		{
			CreateItems();
		}

		if (show)
		{
			SelectLastSelectedPaint(m_FilterCategory);
		}
		else
		{
			m_Scroller.Selection = invalidIndex;
		}
	}

	/// <summary>
	/// Sets the selected colour based on the Paint parameter
	/// </summary>
	/// <param name="paint">Paint.</param>
	public void SetSelectedPaint(Paint paint)
	{
		// Matched by reference; a paint not in the filtered list changes nothing.
		ItemPaint selectedItem = m_FilteredItems.Find((obj) => obj.paint == paint);
		if (selectedItem == null)
		{
			return;
		}

		// The scroller index is set before PaintChanged fires so listeners see the new selection.
		m_Scroller.Selection = m_FilteredItems.IndexOf(selectedItem);

		if (PaintShop.Instance.selectedPaint != selectedItem)
		{
			PaintShop.Instance.selectedPaint = selectedItem;

			//--- perform this action after scroller change
			if (Game.Instance.PaintChanged != null)
			{
				Game.Instance.PaintChanged(paint);
			}
		}
		//--- remember the last selection for current category
		m_CategorySelection[m_FilterCategory] = selectedItem;
	}

	/// <summary>
	/// saveSelection is false when a remembered or fallback item is restored, so the fallback first
	/// item is not stored as the user's pick.
	/// </summary>
	public void SetSelectedPaint(ItemPaint item, bool saveSelection = true)
	{
		// The list shows the item even when it is reselected; reselecting the same item then
		// returns early, so PaintChanged fires only on a real change. Passing null clears the
		// selection because IndexOf gives -1.
		m_Scroller.Selection = m_FilteredItems.IndexOf(item);
		if (PaintShop.Instance.selectedPaint == item)
		{
			return;
		}

		PaintShop.Instance.selectedPaint = item;

		//--- perform this action after scroller change
		if (Game.Instance.PaintChanged != null)
		{
			Game.Instance.PaintChanged(item != null ? item.paint : null);
		}
		if (item != null && saveSelection && m_FilterCategory != null)
		{
			// Remember the last selection for current category
			m_CategorySelection[m_FilterCategory] = item;
		}
	}

	/// <summary>
	/// Set by a renderer on touch down; the position-only BeginDrag uses it.
	/// </summary>
	public void SetCurrentItem(GuiPaintsRenderer itemRenderer)
	{
		m_CurrentItem = itemRenderer;
	}

	public void BeginDrag(Vector3 screenPos)
	{
		if (m_CurrentItem == null)
		{
			return;
		}
		BeginDrag(m_CurrentItem, screenPos);
	}

	public void BeginDrag(GuiPaintsRenderer itemRenderer, Vector3 screenPos)
	{
		// The dragged index makes isDragging true until EndDrag.
		int index = itemRenderer.ItemIndex;

		m_DraggedButtonIndex = index;

		SetSelectedPaint(index >= 0 && index < m_FilteredItems.Count ? m_FilteredItems[index] : null);

		if (m_AirBrushPaint != null)
		{
			m_AirBrushPaint.Color = m_FilteredItems[index].color;
		}

		if (Game.Instance.PaintDragBegins != null)
		{
			Game.Instance.PaintDragBegins(PaintShop.Instance.selectedPaint.paint);
		}
		Player.Instance.PlaySound(SoundDragStart, false);
	}

	/// <summary>
	/// Without paintPartNow the air brush is shown and the part under it is only highlighted; with
	/// it the icon is parked off screen and the part is painted. The crosshair position is computed
	/// either way.
	/// </summary>
	public void UpdateDrag(Vector2 screenPos, bool paintPartNow)
	{
		if (!isDragging)
		{
			return;
		}
					
		Vector3 crossPos = Vector3.zero;

		UpdateAirBrush(!paintPartNow, screenPos, out crossPos);

		SubPart subPart = null;
		int materialIndex = -1;

		Part part = Game.Instance.ModelPartSelector.GetClosestPart(crossPos, out subPart, out materialIndex);

		if (!paintPartNow)
		{
			if (part != null)
			{
				// A paint named "Thinner" removes paint, so the preview shows the material the
				// part had before painting, and nothing when the part has no paint record.
				if (PaintShop.Instance.selectedPaint.paint.name == "Thinner")
				{
					Part.PaintRecord record = part.GetPaintRecord(subPart, materialIndex);
					if (record != null)
					{
						Material material = TelrotroUtils.GetMaterial(part, subPart, materialIndex);
						Game.Instance.ModelPartSelector.ShineOnMaterial(material, record.originalMaterial);
					}
				}
				else
				{
					Game.Instance.ModelPartSelector.ShineOnMaterial(TelrotroUtils.GetMaterial(part, subPart,materialIndex), PaintShop.Instance.selectedPaint.paint.material);
				}
			}
		}
		else if (part != null)
		{
			Game.Instance.ModelPartSelector.StopAllEffects();
			PaintPart (part, subPart, materialIndex, PaintShop.Instance.selectedPaint.paint);
		}
	}

	/// <summary>
	/// Reports the paint still selected after the drag.
	/// </summary>
	public void EndDrag()
	{
		m_DraggedButtonIndex = invalidIndex;

		ItemPaint itemPaint = PaintShop.Instance.selectedPaint;

		if (Game.Instance.PaintDragEnds != null)
		{
			Game.Instance.PaintDragEnds(itemPaint.paint);
		}
	}

	/// <summary>
	/// For a real category the index is the first paint of that category in the paint manager's
	/// list; "Recent" gives 0 only when the first filtered item is in use. Returns false when
	/// nothing matches.
	/// </summary>
	public bool ScrollToCategory(Category category)
	{
		if (PaintShop.Instance == null)
		{
			return false;
		}
		int index = -1;
		if (category.Id != "Recent")
		{
			index = PaintShop.Instance.paintManager.paints.FindIndex((Paint p) => p.category == category);
		}
		else if (m_FilteredItems.Count > 0 && ItemPaintUseMaskExtension.HasFlag(m_FilteredItems[0].useMask, UseMask))
		{
			index = 0;
		}
		if (index < 0)
		{
			return false;
		}
		m_Scroller.Selection = index;
		m_Scroller.Invalidate();
		return true;
	}

	/// <summary>
	/// Rebuilds the filtered list. "Recent" lists every used item (mask not None); any other
	/// category lists its base items (mask None), so used items appear only under "Recent". In
	/// sticker mode the default item leads the list once and is skipped in the loop. Returns
	/// whether anything is listed.
	/// </summary>
	public bool FilterCategory(Category category)
	{
		if (PaintShop.Instance == null)
		{
			return false;
		}

		if (m_FilteredItems == null)
		{
			m_FilteredItems = new List<ItemPaint>(m_Items.Count);
		}
		else
		{
			m_FilteredItems.Clear();
		}

		ItemPaint defaultItem = m_Items.Find((ip) => ip.paint.name.Equals(DEFAULT_COLOR));

		if ((UseMask & ItemPaint.UseMask.Sticker) != 0)
		{
			m_FilteredItems.Add(defaultItem);
		}
			
		for (int i = 0; i < m_Items.Count; i++)
		{
			if ((category.Id == "Recent" && (m_Items[i].useMask != ItemPaint.UseMask.None)) || 
				((category == m_Items[i].paint.category) && m_Items[i].useMask == ItemPaint.UseMask.None)
			   )
			{
				if (((UseMask & ItemPaint.UseMask.Sticker) == 0) || (!m_Items[i].Equals(defaultItem)))
				{
					m_FilteredItems.Add(m_Items[i]);
				}
			}
		}

		// Moving between two non-null categories restores that category's last pick; any other
		// change clears the selection.
		if (m_FilterCategory != category)
		{
			if (m_FilterCategory != null && category != null)
			{
				SelectLastSelectedPaint(category);
			}
			else
			{
				m_Scroller.Selection = invalidIndex;
			}
			m_FilterCategory = category;
		}
		else if (category != null && category.Id == "Recent" && m_Scroller.Selection != invalidIndex)
		{
			if (m_Scroller.Selection >= m_FilteredItems.Count)
			{
				m_Scroller.Selection =  m_FilteredItems.Count - 1;
			}
			else if (PaintShop.Instance.selectedPaint != null)
			{
				m_Scroller.Selection = m_FilteredItems.IndexOf(PaintShop.Instance.selectedPaint);
			}
		}

		m_Scroller.Invalidate();
		return m_FilteredItems.Count > 0;
	}

	/// <summary>
	/// Updates air brush.
	/// </summary>
	/// <param name="screenPos">Screen position.</param>
	private void UpdateAirBrush(bool show, Vector2 screenPos, out Vector3 crossPos)
	{
		if (m_AirBrushIcon == null)
		{
			crossPos = Vector3.zero;
			return;
		}

		if (!m_AirBrushIcon.IsVisible)
		{
			m_AirBrushIcon.IsVisible = true;
		}

		// Move the air brush to the mouse position
		Vector2 canvasMousePos = m_AirBrushIcon.GuiTransform.Canvas.ScreenToCanvasPoint(screenPos);

		m_AirBrushIcon.GuiTransform.MoveCenterTo(canvasMousePos.x, canvasMousePos.y);

		// Calculate the positon at which paint is applied
		Vector2 crossCanvasPos = m_AirBrushCross.GuiTransform.Position.center;

		// Transform it to TARGET screen
		crossPos = m_AirBrushCross.GuiTransform.Canvas.CanvasToScreenPoint(crossCanvasPos);

		if (!show)
		{
			m_AirBrushIcon.GuiTransform.MoveCenterTo(-100.0f, -100.0f);
		}
	}


	// Paint raycasted part on model
	private void PaintPart(Part part, SubPart subPart, int materialIndex, Paint paint, bool playSound = true)
	{
		bool isThinnerPaint = paint.name == "Thinner";

		// Record original part paint for undo
		Part.PaintRecord record = part.GetPaintRecord(subPart, materialIndex);
		if (PaintRecordEquals(record, subPart, materialIndex, paint, isThinnerPaint))
		{
			return; // Click on the same material again
		}
		m_PaintUndo.Push(new PaintUndoRecord(part, subPart, materialIndex, record != null ? record.paint : null));

		PaintOrUnpaintPart(part, subPart, materialIndex, paint, isThinnerPaint, playSound);
	}

	/// <summary>
	/// Thinner resets the material, then prunes the used list, refiltering and raising
	/// UsedPaintCountChanged when an item changed. Sound and analytics follow only when playSound
	/// is set.
	/// </summary>
	private void PaintOrUnpaintPart(Part part, SubPart subPart, int materialIndex, Paint paint, bool isThinnerPaint, bool playSound = true)
	{
		if (isThinnerPaint)
		{
			MultiPaint(part, subPart, materialIndex, null);
			if (RemoveUnusedPaint())
			{
				FilterCategory(m_FilterCategory);
				if (UsedPaintCountChanged!= null)
				{
					UsedPaintCountChanged();
				}
			}
		}
		else
		{
			MultiPaint(part, subPart, materialIndex, paint);
		}

		if (playSound)
		{
			Player.Instance.PlaySound(SoundDragPaint, false);

			if (PaintShop.Instance.selectedPaint != null)
			{
				Analytics.ReportPaintUsed(model.ProductInfo.ProductId, PaintShop.Instance.selectedPaint.paint.name, PaintShop.Instance.selectedPaint.paint.category.name, false, model.TimeSinceBuildStarted);
			}
		}
	}

	/// <summary>
	/// When the model finds a multi-material group for this material, every member is painted or
	/// reset, walked from last to first. Members with a part go through the part; members without
	/// one only get material parameters copied from the paint or from the owner's original.
	/// Otherwise only the given material changes.
	/// </summary>
	private void MultiPaint(Part part, SubPart subPart, int materialIndex, Paint paint)
	{
		Material material = null;
		if (subPart != null)
		{
			material = subPart.materials[materialIndex];
		}
		else
		{
			material = part.materials[materialIndex];
		}

		List<Model.MultiMaterialPaintRecord> multiRecords = new List<Model.MultiMaterialPaintRecord>();

		if (model.FindMultiMaterialGroupToPaint(material, ref multiRecords))
		{
			int recordIndex = multiRecords.Count;
			while (recordIndex-- > 0) 
			{
				if (null != multiRecords[recordIndex].m_Part)
				{
					if (null == paint)
					{
						multiRecords[recordIndex].m_Part.ResetPaint(multiRecords[recordIndex].m_SubPart, multiRecords[recordIndex].m_MaterialIndex);
					}
					else
					{
						multiRecords[recordIndex].m_Part.PaintMaterial(multiRecords[recordIndex].m_SubPart, multiRecords[recordIndex].m_MaterialIndex, paint);
					}
				}
				else
				{
					if (null == paint)
					{
						TelrotroUtils.CopyMaterialParams_TelrotroLit_LM_env_opt(multiRecords[recordIndex].m_Owner.m_Original, multiRecords[recordIndex].m_Instance, false);
					}
					else
					{
						TelrotroUtils.CopyMaterialParams_TelrotroLit_LM_env_opt(paint.material, multiRecords[recordIndex].m_Instance, false);
					}
				}
			}
		}
		else
		{
			if (null == paint)
			{
				part.ResetPaint(subPart, materialIndex);
			}
			else
			{
				part.PaintMaterial(subPart, materialIndex, paint);
			}
		}
	}

	/// <summary>
	/// With a record: true when subpart, index and paint all match. Without one: true only for
	/// thinner, since the spot is already unpainted.
	/// </summary>
	private bool PaintRecordEquals(Part.PaintRecord paintRecord, SubPart subPart, int materialIndex, Paint paint, bool isThinnerPaint)
	{
		if (paintRecord != null)
		{
			return paintRecord.subPart == subPart && paintRecord.index == materialIndex && paintRecord.paint == paint;
		}
		return isThinnerPaint;
	}

	/// <summary>
	/// Reapplies the popped paint, or resets when it was null. No new record is pushed, so undo
	/// cannot be redone.
	/// </summary>
	public void UndoPaint()
	{
		if (m_PaintUndo.Count == 0)
		{
			return;
		}

		PaintUndoRecord record = m_PaintUndo.Pop();

		PaintOrUnpaintPart(record.part, record.subPart, record.materialIndex, record.paint, record.paint == null, true);
	}

	/// <summary>
	/// Looks the paint up by name, rebuilds items once if it is missing, then marks it used.
	/// </summary>
	private void OnPaintPart(Part part, SubPart subPart, int materialIndex, Material paintedMaterial, MaterialGroup materialGroup, ref Paint paint)
	{
		string paint_name = paint.name;
		ItemPaint itemPaint = m_Items.Find((ip) => ip.paint.name == paint_name);
		if (itemPaint == null)
		{
			CreateItems();
			itemPaint = m_Items.Find((ip) => ip.paint.name == paint_name);
			if (itemPaint == null)
			{
				return;
			}
		}
		AddUsedPaint(itemPaint);
	}

	/// <summary>
	/// Stickers are matched by paint reference; thinner stickers are not counted as used.
	/// </summary>
	private void OnApplySticker(Model.StickerRecord record)
	{
		ItemPaint itemPaint = m_Items.Find((ip) => ip.paint == record.Paint);
		if (itemPaint == null)
		{
			CreateItems();
			itemPaint = m_Items.Find((ip) => ip.paint == record.Paint);
			if (itemPaint == null)
			{
				return;
			}
		}

		if (itemPaint.paint.name != "Thinner")
		{
			AddUsedPaint(itemPaint);
		}
	}

	private void OnDeleteSticker(Model.StickerRecord record)
	{
		if (RemoveUnusedPaint())
		{
			FilterCategory(m_FilterCategory);
		}
	}

	public delegate void PaintCountChangedDelegate();
	public PaintCountChangedDelegate UsedPaintCountChanged;

	/// <summary>
	/// The non-short-circuit |= makes RemoveUnusedPaint run even when the add changed something.
	/// </summary>
	private bool AddUsedPaint(ItemPaint itemPaint)
	{
		bool isChanged = false;
		isChanged |= AddUsedPaint(itemPaint.paint);
		isChanged |= RemoveUnusedPaint();
		if (isChanged)
		{
			FilterCategory(m_FilterCategory);
		}
		return isChanged;
	}

	/// <summary>
	/// Finds an existing used item by paint name. With none, a new item carrying this UseMask is
	/// inserted at index 1; with one lacking this flag, the flag is added. Both raise
	/// UsedPaintCountChanged and return true.
	/// </summary>
	private bool AddUsedPaint(Paint paint)
	{
		ItemPaint itemPaint = m_Items.Find((ip) => (ip.useMask != ItemPaint.UseMask.None) && (ip.paint.name == paint.name));
		if (itemPaint == null)
		{
			ItemPaint newItem = new ItemPaint(paint);
			newItem.useMask |= UseMask;

			//--- insert new item after 0 element which is (None)
			int itemsCount = m_Items.Count;
			m_Items.Insert(1, newItem);
			if (itemsCount < m_Items.Count && UsedPaintCountChanged != null)
			{
				UsedPaintCountChanged();
			}
			return true;
		}
		if (!ItemPaintUseMaskExtension.HasFlag(itemPaint.useMask, UseMask))
		{
			itemPaint.useMask |= UseMask;
			if (UsedPaintCountChanged != null)
			{
				UsedPaintCountChanged();
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Walks used items from the end and recomputes each mask: paint use from any part's paint
	/// memory by name, sticker use from the model's stickers by reference. It stops at the first
	/// item it removes or narrows, so one call fixes at most one item; e.g. Paint|Sticker used only
	/// by a sticker becomes Sticker and returns true.
	/// </summary>
	private bool RemoveUnusedPaint()
	{
		for (int i = m_Items.Count - 1; i >= 0; i--)
		{
			ItemPaint itemPaint = m_Items[i];

			// If useMask is None the paint is always present in the list and its location should always remain unchanged.
			if (itemPaint.useMask == ItemPaint.UseMask.None)
			{
				continue;
			}

			ItemPaint.UseMask useMask = ItemPaint.UseMask.None;

			if ((itemPaint.useMask & ItemPaint.UseMask.Paint) != 0)
			{
				for (int j = 0; j < model.AllParts.Count; j++)
				{
					List<Part.PaintRecord> paintMemory = model.AllParts[j].paintMemory;
					for (int p = 0; p < paintMemory.Count; p++)
					{
						Paint usedPaint = paintMemory[p].paint;
						if (usedPaint.name == itemPaint.paint.name)
						{
							useMask |= ItemPaint.UseMask.Paint;
							break;
						}
					}
					if ((useMask & ItemPaint.UseMask.Paint) != 0)
					{
						break;
					}
				}
			}

			if ((itemPaint.useMask & ItemPaint.UseMask.Sticker) != 0)
			{
				for (int j = 0; j < model.Stickers.Count; j++)
				{
					if (model.Stickers[j].Paint == itemPaint.paint)
					{
						useMask |= ItemPaint.UseMask.Sticker;
						break;
					}
				}
			}

			if (useMask == ItemPaint.UseMask.None)
			{
				m_Items.RemoveAt(i);
				return true;
			}

			if (itemPaint.useMask != useMask)
			{
				itemPaint.useMask = useMask;
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// true drops every used item. false drops items used only as paint and strips the Paint flag
	/// from those stickers still use.
	/// </summary>
	private void DiscardUsedPaints(bool discardStickerPaints = true)
	{
		if (m_Items == null || m_Items.Count == 0)
		{
			return;
		}

		if (discardStickerPaints)
		{
			m_Items.RemoveAll((item) => ItemPaintUseMaskExtension.HasAny(item.useMask));
		}
		else
		{
			for (int i = m_Items.Count - 1; i >= 0; i--)
			{
				ItemPaint paint = m_Items[i];
				if ((paint.useMask & ItemPaint.UseMask.Paint) != 0)
				{
					if ((paint.useMask & ItemPaint.UseMask.Sticker) == 0)
					{
						m_Items.RemoveAt(i);
					}
					else
					{
						paint.useMask &= ~ItemPaint.UseMask.Paint;
					}
				}
			}
		}

		if (m_Items.Count > 0)
		{
			m_Items[0].showSeparator = false;
		}

		if (UsedPaintCountChanged != null)
		{
			UsedPaintCountChanged();
		}
	}

	/// <summary>
	/// Resets paint without undo records and keeps sticker usage, since stickers stay on the model.
	/// </summary>
	public void UnpaintModel()
	{			
		// Replace paint for every part with the default one
		model.ResetPaints();

		DiscardUsedPaints(false);

		FilterCategory(m_FilterCategory);

		Player.Instance.PlaySound(SoundDragPaint, false);
	}

	/// <summary>
	/// Paints every paintable material of each work-group part, subparts before the part itself,
	/// through PaintPart, so each change gets its own undo record and unchanged spots are skipped.
	/// Sound and analytics run once at the end.
	/// </summary>
	public void PaintModelCurrentColor()
	{
		List<int> paintableMaterials = new List<int>();

		List<Part> allParts = model.WorkGroup.parts;
		for (int i = 0; i < allParts.Count; i ++)
		{
			// Paint all subparts first
			for (int j = 0; j < allParts[i].SubParts.Count; j ++)
			{
				paintableMaterials.Clear();
				allParts[i].SubParts[j].GetPaintableMaterials(paintableMaterials);
				for (int notArray = 0; notArray < paintableMaterials.Count; notArray ++)
				{
					PaintPart (allParts[i], allParts[i].SubParts[j], paintableMaterials [notArray], PaintShop.Instance.selectedPaint.paint, false);
				}
			}

			// Paint all parts
			paintableMaterials.Clear();
			allParts[i].GetPaintableMaterials(paintableMaterials);
			for (int notArray = 0; notArray < paintableMaterials.Count; notArray ++)
			{
				PaintPart (allParts[i], null, paintableMaterials [notArray], PaintShop.Instance.selectedPaint.paint, false);
			}
		}

		Player.Instance.PlaySound(SoundDragPaint, false);

		Analytics.ReportPaintUsed(model.ProductInfo.ProductId, PaintShop.Instance.selectedPaint.paint.name, PaintShop.Instance.selectedPaint.paint.category.name, true, model.TimeSinceBuildStarted);
	}

	/// <summary>
	/// Restores the remembered item if it is still listed, else the first; an empty list or null
	/// category clears the selection.
	/// </summary>
	private void SelectLastSelectedPaint(Category category)
	{
		if (m_FilteredItems.Count > 0 && category != null)
		{
			ItemPaint categorySelection = null;
			m_CategorySelection.TryGetValue(category, out categorySelection);
			if (categorySelection != null && m_FilteredItems.Contains(categorySelection))
			{
				SetSelectedPaint(categorySelection, false);
			}
			else
			{
				SetSelectedPaint(m_FilteredItems[0], false);
			}
		}
		else
		{
			m_Scroller.Selection = invalidIndex;
		}
	}
}
