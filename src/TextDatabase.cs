using System.Collections.Generic;

/// <summary>
/// Localized texts by numeric id. The table of the current Language is loaded from the
/// DataProvider whenever either of them changes; an id with no text reads as "#id".
/// </summary>
public static class TextDatabase
{
	/// <summary>
	/// One text of the table, as a data provider or the cloud's translation download hands it over.
	/// </summary>
	public class Record
	{
		public int Index;
		public string Text;
	}

	/// <summary>
	/// Indexer object, so texts read as TextDatabase.Localize[id].
	/// </summary>
	public sealed class Localizer
	{
		public string this[int id]
		{
			get
			{
				string text;
				return m_Texts.TryGetValue(id, out text) ? text : "#" + id;
			}
		}
	}

	private static readonly Localizer m_Localize = new Localizer();
	private static Dictionary<int, string> m_Texts = new Dictionary<int, string>();
	private static TextDatabaseDataProvider m_DataProvider;
	private static GameLanguage m_Language = GameLanguage.English;

	public static Localizer Localize
	{
		get { return m_Localize; }
	}

	public static TextDatabaseDataProvider DataProvider
	{
		get { return m_DataProvider; }
		set
		{
			m_DataProvider = value;
			Reload();
		}
	}

	/// <summary>
	/// Auto stands for the device's system language, so the language read back is always a real
	/// one.
	/// </summary>
	public static GameLanguage Language
	{
		get { return m_Language; }
		set
		{
			m_Language = (value == GameLanguage.Auto) ? RegionalizableText.GameLanguageExtension.ToGameLanguage(UnityEngine.Application.systemLanguage) : value;
			Reload();
		}
	}

	public static bool Contains(int id)
	{
		return m_Texts.ContainsKey(id);
	}

	private static void Reload()
	{
		Dictionary<int, string> texts = new Dictionary<int, string>();
		Record[] records = (m_DataProvider != null) ? m_DataProvider.Load(m_Language) : null;
		if (records != null)
		{
			foreach (Record record in records)
			{
				texts[record.Index] = record.Text;
			}
		}
		m_Texts = texts;

		Log.Info(LogGroup.TextDatabase, string.Format("TextDatabase: {0} texts for {1}", texts.Count, m_Language));
	}
}
