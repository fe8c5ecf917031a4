/*
 * Shows one paint swatch in the inventory list: a data setter tints the image, toggles the
 * category separator and sets the name label, and touch down tells the parent inventory which
 * swatch a drag may start from.
 */
using UnityEngine;

public class GuiPaintsRenderer : GuiListItemRenderer
{
	private GuiPaintsInventory m_Inventory;
	private ItemPaint m_Data;
	private GuiImage m_Image;
	private GuiImage m_Separator;
	private GuiText m_PaintName;
	
	public ItemPaint Data
	{ 
		get { return m_Data; }
		set {
			m_Data = value;
			OnData();
		}
	}
	
	protected override void OnClearData ()
	{
		Data = null;
	}

	protected override void OnInitialize()
	{
		base.OnInitialize();

		m_Image = this.GetChild<GuiImage>("Image", false);
		m_Separator = this.GetChild<GuiImage>("Separator", false);
		m_PaintName = this.GetChild<GuiText>("Label", false);
		m_Inventory = this.Parent.GetComponent<GuiPaintsInventory>();
	}
	
	protected override void OnDeinitialize()
	{
		base.OnDeinitialize();
	}
	
	/// <summary>
	/// Touch down records this swatch as current; other events use the base handling.
	/// </summary>
	protected override void OnHandleEvent()
	{
		switch (GuiEvent.Current.EventType)
		{
		case GuiEvent.Type.TouchBegin:
			if (GuiEvent.Current.EventPhase == GuiEvent.Phase.Down)
			{
				m_Inventory.SetCurrentItem(this);
			}
			break;
		default:
			base.OnHandleEvent();
			break;
		}
	}
	
	private void OnData()
	{
		if (m_Data != null)
		{
			if (m_Image.Material)
			{
				m_Image.Color = m_Data.color;
			}

			m_Image.IsVisible = true;

			// Separators show only when the inventory has no category filter.
			m_Separator.IsVisible = m_Data.showSeparator && m_Inventory.filterCategory == null;

			m_PaintName.IsVisible = Data.paint.nameTextId > 0;
			m_PaintName.TextID = Data.paint.nameTextId;
		}
	}
}
