using System.Collections.Generic;
using LitJson;

/// <summary>
/// The list of one model's photos, kept as JSON through GameSave.LoadPhotoMeta/SavePhotoMeta. Each
/// item's Guid names the photo and thumbnail files; it also keeps the effect and frame chosen for
/// the photo in the editor (-1 until one is chosen).
/// </summary>
public class PhotoMeta
{
	public class ItemData
	{
		public string Guid;
		public int EffectId = -1;
		public int BorderId = -1;
	}

	private class Data
	{
		public List<ItemData> Items = new List<ItemData>();
	}

	private string m_ModelName;
	private Data m_Data;

	private PhotoMeta(string modelName, string json)
	{
		m_ModelName = modelName;
		m_Data = JsonMapper.ToObject<Data>(json);
		if (m_Data.Items == null)
		{
			m_Data.Items = new List<ItemData>();
		}
	}

	public static PhotoMeta Load(string modelName)
	{
		return new PhotoMeta(modelName, GameSave.LoadPhotoMeta(modelName));
	}

	/// <summary>
	/// The meta of every model folder that has one, as GameSave.LoadPhotoMetas reads them.
	/// </summary>
	public static PhotoMeta Parse(string modelName, string json)
	{
		return new PhotoMeta(modelName, json);
	}

	public string modelName { get { return m_ModelName; } }

	public int ItemsCount()
	{
		return m_Data.Items.Count;
	}

	/// <summary>
	/// Adds an item for a new photo; it is written with the next Save.
	/// </summary>
	public ItemData GetNewItem()
	{
		ItemData item = new ItemData();
		item.Guid = System.Guid.NewGuid().ToString("N");
		m_Data.Items.Add(item);
		return item;
	}

	public ItemData GetExistingItem(int index)
	{
		return m_Data.Items[index];
	}

	public ItemData FindItem(string guid)
	{
		return m_Data.Items.Find(item => item.Guid == guid);
	}

	public void RemoveItem(string guid)
	{
		m_Data.Items.RemoveAll(item => item.Guid == guid);
	}

	public void Save()
	{
		GameSave.SavePhotoMeta(m_ModelName, JsonMapper.ToJson(m_Data));
	}
}
