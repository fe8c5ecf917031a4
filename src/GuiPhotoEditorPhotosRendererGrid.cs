using UnityEngine;

/// <summary>
/// One row of the photo grid: up to GuiPhotoEditorPhotosInventory.PHOTO_EDITOR_GRID_ITEMS_PER_LINE
/// thumbnails in the child images "Photo0", "Photo1", ... A tap on a thumbnail opens the photo in
/// the editor, or deletes it while the editor is in its delete mode.
/// </summary>
public class GuiPhotoEditorPhotosRendererGrid : GuiListItemRenderer
{
	private GuiPhotoEditorPhotosInventory.ItemPhotos m_Data = null;
	private GuiImage[] m_Images = null;
	private bool m_Pressed = false;

	public GuiPhotoEditorPhotosInventory Inventory { get; set; }

	public GuiPhotoEditorPhotosInventory.ItemPhotos Data
	{
		get { return m_Data; }
		set
		{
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

		m_Images = new GuiImage[GuiPhotoEditorPhotosInventory.PHOTO_EDITOR_GRID_ITEMS_PER_LINE];
		for (int i = 0; i < m_Images.Length; i++)
		{
			m_Images[i] = GetChild<GuiImage>("Photo" + i, false);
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
				// A touch that scrolled the grid opens nothing.
				if (m_Pressed && !Inventory.scrollerGrid.IsDragging)
				{
					OnPhotoTapped(e.Point);
				}
				m_Pressed = false;
				break;

			case GuiEvent.Type.TouchCanceled:
				m_Pressed = false;
				break;
		}

		base.OnHandleEvent();
	}

	private void OnPhotoTapped(Vector2 point)
	{
		if (m_Data == null)
		{
			return;
		}

		for (int i = 0; i < m_Images.Length && i < m_Data.m_PhotosSubItems.Count; i++)
		{
			if (m_Images[i] != null && m_Images[i].IsVisible && m_Images[i].GuiTransform.Position.Contains(point))
			{
				if (Inventory.GuiPhotoEditor.tapToDeletePhoto)
				{
					Inventory.DeleteItem(m_Data, i);
				}
				else
				{
					Inventory.ShowPhotoEdit(m_Data, i);
				}
				return;
			}
		}
	}

	private void OnData()
	{
		if (m_Images == null)
		{
			return;
		}

		for (int i = 0; i < m_Images.Length; i++)
		{
			if (m_Images[i] == null)
			{
				continue;
			}

			bool hasPhoto = m_Data != null && i < m_Data.m_PhotosSubItems.Count;
			if (hasPhoto)
			{
				m_Images[i].Material = m_Data.m_PhotosSubItems[i].materialThumbnail;
			}
			m_Images[i].IsVisible = hasPhoto;
		}
	}
}
