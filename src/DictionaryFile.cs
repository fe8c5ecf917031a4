using System.Collections.Generic;
using System.Globalization;
using System.IO;
using LitJson;
using UnityEngine;

/// <summary>
/// A small key/value file, kept as one JSON object of strings. The path is relative to the
/// persistent data folder; Load reads it (a missing file is empty), Save writes it, making its
/// folder when needed.
/// </summary>
public class DictionaryFile
{
	private readonly string m_Path;
	private Dictionary<string, string> m_Values = new Dictionary<string, string>();

	public DictionaryFile(string relativePath)
	{
		m_Path = Path.Combine(Application.persistentDataPath, relativePath);
	}

	public void Load()
	{
		m_Values = File.Exists(m_Path) ? JsonMapper.ToObject<Dictionary<string, string>>(File.ReadAllText(m_Path)) : new Dictionary<string, string>();
	}

	public void Save()
	{
		Directory.CreateDirectory(Path.GetDirectoryName(m_Path));
		File.WriteAllText(m_Path, JsonMapper.ToJson(m_Values));
	}

	public int GetInt(string key, int defaultValue)
	{
		string value;
		return m_Values.TryGetValue(key, out value) ? int.Parse(value, CultureInfo.InvariantCulture) : defaultValue;
	}

	public void SetInt(string key, int value)
	{
		m_Values[key] = value.ToString(CultureInfo.InvariantCulture);
	}

	public string GetString(string key, string defaultValue)
	{
		string value;
		return m_Values.TryGetValue(key, out value) ? value : defaultValue;
	}

	public void SetString(string key, string value)
	{
		m_Values[key] = value;
	}

	public void DeleteKey(string key)
	{
		m_Values.Remove(key);
	}
}
