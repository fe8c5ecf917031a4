/*
 * Runs the photo gallery menu and keeps its inventory in step with the hub and the photo editor.
 * The hub's album event shows or hides the inventory. When the photo editor is hidden, the gallery
 * reloads its items and reopens through the hub. Back and key-up escape close the menu, hide the
 * photo album if one exists, and return to the hub.
 */
using UnityEngine;

public class GuiMenuPhotoGallery : GuiMenu
{
	GuiPhotoGalleryInventory m_PhotoGalleryInventory;
	
	protected override void	OnInitialize()
	{
		base.OnInitialize();

		// The back button is wired only if the base menu provides one.
		if (m_buttonBack)
		{
			m_buttonBack.Released = (GuiButton button) => { ButtonBack(); };
		}
		
		GuiPhotoGalleryInventory[] inventory = GetComponentsInChildren<GuiPhotoGalleryInventory>(true);
		m_PhotoGalleryInventory = inventory.Length > 0 ? inventory[0] : null;
		if(null != m_PhotoGalleryInventory)
		{
			m_PhotoGalleryInventory.OnInitialize();
		}

		Hub.Instance.ShowPhotoAlbum += OnShowPhotoAlbum;
		PhotoEditor.Instance.ShowPhotoEditor += OnShowPhotoEditor;
	}
	
	protected override void OnDeinitialize()
	{
		if (null != Hub.Instance)
		{
			Hub.Instance.ShowPhotoAlbum -= OnShowPhotoAlbum;
		}
		
		if (null != PhotoEditor.Instance)
		{
			PhotoEditor.Instance.ShowPhotoEditor -= OnShowPhotoEditor;
		}

		base.OnDeinitialize();
	}

	protected override void OnVisible()
	{
		base.OnVisible();
		// Items are reloaded on every show, before the hub opens the gallery.
		m_PhotoGalleryInventory.RefreshItems();

		Hub.Instance.OpenPhotoGallery();
	}

	protected override void OnHidden()
	{
		base.OnHidden();
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();
	}

	void OnShowPhotoAlbum(bool show)
	{
		m_PhotoGalleryInventory.Show(show, Frontend);
	}

	void OnShowPhotoEditor(bool show, int modelNameId, string packageName)
	{
		// Only the hide event triggers a refresh, and a missing inventory is skipped.
		if (!show && null != m_PhotoGalleryInventory)
		{
			m_PhotoGalleryInventory.RefreshItems();
			Hub.Instance.OpenPhotoGallery();
		}
		
	}

	void ButtonBack()
	{
		Close(true);	 
		if (PhotoAlbum.Instance != null)
			PhotoAlbum.Instance.Show(false);
		Hub.Instance.OpenHub();
	}

	protected override bool OnEscape()
	{
		if(GuiEvent.Current.EventType == GuiEvent.Type.KeyUp)
		{
			ButtonBack();
			return true;
		}

		return false;
	}
}
