using UnityEngine;

/// <summary>
/// One photo of the swiping list, shown large. It shows the thumbnail until the editor has drawn
/// the photo with its effect and frame (PhotoEditor.UpdateFilterAndBorderOnItem), which it asks for
/// once per photo, when the list lets it render. A tap shows the photo full screen.
/// </summary>
public class GuiPhotoEditorPhotosRendererInline : GuiListItemRenderer
{
	private ItemPhoto m_Data = null;
	private GuiImage m_Image = null;
	private bool m_Rendered = false;
	private bool m_Pressed = false;

	public GuiPhotoEditorPhotosInventory.Inline Inventory { get; set; }

	/// <summary>
	/// Index of the shown photo in the list.
	/// </summary>
	public int Index { get; set; }

	public ItemPhoto Data
	{
		get { return m_Data; }
		set
		{
			if (m_Data != value)
			{
				m_Rendered = false;
			}
			m_Data = value;
			OnData();
		}
	}

	protected override void OnClearData()
	{
		Data = null;
	}

	protected override void OnInitialize()
	{
		base.OnInitialize();

		m_Image = GetChild<GuiImage>(false);
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();

		// The editor draws next to the selected photo, so nothing is drawn before one is selected; a photo
		// whose render texture was let go (the grid does so as it opens the photo) is drawn again.
		if (m_Data == null || (m_Rendered && m_Data.textureRender != null) || PhotoEditor.Instance.selectedItemPhoto == null || Inventory.IsDragging)
		{
			return;
		}

		if (Inventory.CanRender)
		{
			PhotoEditor.Instance.UpdateFilterAndBorderOnItem(m_Data);
			m_Rendered = true;
			OnData();
			Inventory.RenderDone();
		}
	}

	protected override void OnHandleEvent()
	{
		GuiEvent e = GuiEvent.Current;
		switch (e.EventType)
		{
			case GuiEvent.Type.TouchBegin:
				m_Pressed = true;
				break;

			case GuiEvent.Type.TouchEnd:
				// A touch that swiped to another photo is not a tap.
				if (m_Pressed && m_Data != null && !Inventory.IsDragging && !Inventory.IsScrolling)
				{
					Inventory.GuiPhotoEditor.ShowFullscreenImage(m_Data);
				}
				m_Pressed = false;
				break;

			case GuiEvent.Type.TouchCanceled:
				m_Pressed = false;
				break;
		}

		base.OnHandleEvent();
	}

	private void OnData()
	{
		if (m_Image == null)
		{
			return;
		}

		if (m_Data != null)
		{
			m_Image.Material = m_Rendered && m_Data.materialRender != null ? m_Data.materialRender : m_Data.materialThumbnail;
		}
		m_Image.IsVisible = m_Data != null;
	}
}
