using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;

/// <summary>
/// The game's texts: one JSON object per language, {"id": "text", ...} (the shape of the cloud's
/// translation reply), shipped as the resource Texts/&lt;Language&gt;. With loadFromPCC the copy
/// cached in the persistent data folder (Texts/&lt;Language&gt;.json) is read first.
/// </summary>
public class TextDatabaseTelrotroDataProvider : TextDatabaseDataProvider
{
	private const string FOLDER = "Texts";

	private bool m_LoadFromPCC;

	public TextDatabaseTelrotroDataProvider(bool loadFromPCC)
	{
		m_LoadFromPCC = loadFromPCC;
	}

	public override TextDatabase.Record[] Load(GameLanguage language)
	{
		string json = null;

		if (m_LoadFromPCC)
		{
			string path = string.Format("{0}/{1}/{2}.json", Application.persistentDataPath, FOLDER, language);
			if (File.Exists(path))
			{
				json = File.ReadAllText(path);
			}
		}

		if (json == null)
		{
			TextAsset asset = Resources.Load<TextAsset>(string.Format("{0}/{1}", FOLDER, language));
			if (asset == null)
			{
				return null;
			}
			json = asset.text;
		}

		JsonData texts = JsonMapper.ToObject(json);
		List<TextDatabase.Record> records = new List<TextDatabase.Record>();
		foreach (string key in texts.Keys)
		{
			records.Add(new TextDatabase.Record() { Index = int.Parse(key), Text = (string)texts[key] });
		}
		return records.ToArray();
	}
}
