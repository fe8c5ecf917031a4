using System.Collections.Generic;
using System.Globalization;
using System.IO;
using LitJson;
using UnityEngine;

/// <summary>
/// A named set of key/value settings kept in a file of its own under the data folder
/// (persistentDataPath/name.settings, a JSON object of strings). Changes are written by Save.
/// </summary>
public class GlobalSettings
{
	const string FILE_EXT = ".settings";

	string m_Path;
	Dictionary<string, string> m_Values;

	GlobalSettings(string path, Dictionary<string, string> values)
	{
		m_Path = path;
		m_Values = values;
	}

	/// <summary> A set that has never been saved loads empty. </summary>
	public static GlobalSettings Load(string name)
	{
		string path = Path.Combine(Application.persistentDataPath, name + FILE_EXT);

		Dictionary<string, string> values = File.Exists(path)
			? JsonMapper.ToObject<Dictionary<string, string>>(File.ReadAllText(path))
			: new Dictionary<string, string>();

		return new GlobalSettings(path, values);
	}

	public string GetString(string key, string defaultValue)
	{
		string value;
		return m_Values.TryGetValue(key, out value) ? value : defaultValue;
	}

	/// <summary> A value that is not a number gives the default. </summary>
	public int GetInt(string key, int defaultValue)
	{
		int value;
		return int.TryParse(GetString(key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
	}

	public void SetString(string key, string value)
	{
		m_Values[key] = value;
	}

	public void SetInt(string key, int value)
	{
		SetString(key, value.ToString(CultureInfo.InvariantCulture));
	}

	public void Save()
	{
		File.WriteAllText(m_Path, JsonMapper.ToJson(m_Values));
	}
}
