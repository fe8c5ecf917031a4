using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The hub's list of photo albums, one for each model with saved photos. A row shows the album's
/// newest thumbnail (child image) and the model's name (child text "Label"); tapping it opens the
/// album in the photo editor.
/// </summary>
public class GuiPhotoGalleryInventory : MonoBehaviour,
										IGuiListDataProvider
{
	/// <summary>
	/// The data for one row. Its material and thumbnail belong to it, and DestroyItems frees both.
	/// </summary>
	private class Album
	{
		public string packageName;
		public int nameId;
		public Texture2D thumbnail;
		public Material material;
	}

	private List<Album> m_Albums = new List<Album>();
	private GuiScroller m_Scroller;
	private GuiFrontend m_Frontend;

	void IGuiListDataProvider.UpdateRenderer(int index, GuiBehaviour renderer)
	{
		Album album = m_Albums[index];

		GuiImage image = renderer.GetChild<GuiImage>(false);
		if (null != image && null != image.Material)
		{
			// Cloned once per album, so each row shows its own thumbnail without changing the
			// shared material. Rows are reused, so the material is set again on every update.
			if (null == album.material)
			{
				album.material = new Material(image.Material);
				album.material.name = image.Material.name + "_" + album.packageName;
				album.material.mainTexture = album.thumbnail;
			}
			image.Material = album.material;
		}

		GuiText label = renderer.GetChild<GuiText>("Label", false);
		if (null != label)
		{
			// Zero means the product index has no name for this package, so the package name is
			// shown instead.
			if (album.nameId != 0)
			{
				label.TextID = album.nameId;
			}
			else
			{
				label.Text = album.packageName;
			}
		}
	}

	int IGuiListDataProvider.ItemsCount
	{
		get { return m_Albums.Count; }
	}

	public void OnInitialize()
	{
		if (null == m_Scroller) m_Scroller = GetComponent<GuiScroller>();

		// Show uses m_Scroller, so this has to run first.
		m_Scroller.DataProvider = this;
		m_Scroller.ItemReleased += OnAlbumReleased;
		m_Scroller.Selection = -1;
	}

	public void Show(bool show, GuiFrontend frontend)
	{
		m_Frontend = frontend;
		m_Scroller.IsVisible = show;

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
	}

	private void OnAlbumReleased(GuiCoreList list, GuiBehaviour renderer, int index)
	{
		if (0 <= index && index < m_Albums.Count)
		{
			PhotoEditor.Instance.Show(true, m_Frontend, m_Albums[index].nameId, m_Albums[index].packageName);
		}
	}

	private void CreateItems()
	{
		// Clears first, so a refresh rebuilds the list rather than adding to it.
		DestroyItems();

		// GameSave.LoadPhotoMetas reads the model folders, which don't exist before anything was
		// saved.
		if (System.IO.Directory.Exists(Application.persistentDataPath + "/Models/"))
		{
			string[] names;
			string[] data;
			GameSave.LoadPhotoMetas(out names, out data);

			for (int i = 0; i < names.Length; i++)
			{
				PhotoMeta meta = PhotoMeta.Parse(names[i], data[i]);
				int count = meta.ItemsCount();
				// Albums with no photos get no row. The thumbnail is the last existing item's.
				if (count == 0)
				{
					continue;
				}

				Album album = new Album();
				album.packageName = names[i];
				album.nameId = GetNameId(names[i]);
				album.thumbnail = GameSave.LoadPhotoThumbnail(names[i], meta.GetExistingItem(count - 1).Guid);
				m_Albums.Add(album);
			}
		}

		m_Scroller.Selection = -1;
		m_Scroller.Invalidate();
	}

	private void DestroyItems()
	{
		for (int i = 0; i < m_Albums.Count; i++)
		{
			if (null != m_Albums[i].material)
			{
				Destroy(m_Albums[i].material);
			}
			Destroy(m_Albums[i].thumbnail);
		}
		m_Albums.Clear();

		m_Scroller.Invalidate();
	}

	private static int GetNameId(string packageName)
	{
		if (ProductIndexLoader.Instance.productIndex != null)
		{
			ModelInfo modelInfo = ProductIndexLoader.Instance.modelInfo.Find(mi => mi.PackageName == packageName);
			if (modelInfo != null)
			{
				return modelInfo.DisplayNameId;
			}
		}
		return 0;
	}
}
