using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// <see cref="PlayerPrefs"/> 저장 대신 클라우드 Save를 사용하는 실질적인 데이터 지표 입니다.
/// </summary>
/// <remarks>
/// <para>MonoBehaviour 제거, 동적생성방지</para>
/// </remarks>
public abstract class StoreToCloud
{
	//Cloud에 리렉터리 구조 형태의 Json을 만들어 전송하기 때문에 아래와 같은 상수가 필요합니다.
	protected const int FLOAT_PREFS_INDEX = 1;
	protected const int INT_PREFS_INDEX = 2;
	protected const int STRING_PREFS_INDEX = 3;

	/// <summary>
	/// Loads the last saved JSON from PlayerPrefs, so each new instance starts from the most recent
	/// Save or FirstTimeInit.
	/// </summary>
	public StoreToCloud()
	{
		//이건 migration 용으로 사용하므로 매번 로드 된다.
		var initData = PlayerPrefs.GetString(CloudDataReslover.JSON_KEY);
		InitPrefsData(initData);
	}

	public float GetFloat(string key, float defaultValue = 0)
	{
		return floatPrefs.ContainsKey(key) ? floatPrefs[key] : defaultValue;
	}

	public int GetInt(string key, int defaultValue = 0)
	{
		return intPrefs.ContainsKey(key) ? intPrefs[key] : defaultValue;
	}

	public string GetString(string key, string defaultValue = "")
	{
		return stringPrefs.ContainsKey(key) ? stringPrefs[key] : defaultValue;
	}

	/// <summary>
	/// A key lives in only one of the three maps, so setting it under one type removes it from the
	/// other two. For example, SetInt("a",1) followed by SetFloat("a",2) leaves only the float.
	/// </summary>
	public void SetFloat(string key, float val)
	{
		if (floatPrefs.ContainsKey(key))
		{
			floatPrefs[key] = val;
		}
		else
		{
			floatPrefs.Add(key, val);
		}

		intPrefs.Remove(key);
		stringPrefs.Remove(key);
	}

	public void SetInt(string key, int val)
	{
		if (intPrefs.ContainsKey(key))
		{
			intPrefs[key] = val;
		}
		else
		{
			intPrefs.Add(key, val);
		}

		floatPrefs.Remove(key);
		stringPrefs.Remove(key);
	}

	public void SetString(string key, string val)
	{
		if (stringPrefs.ContainsKey(key))
		{
			stringPrefs[key] = val;
		}
		else
		{
			stringPrefs.Add(key, val);
		}

		floatPrefs.Remove(key);
		intPrefs.Remove(key);
	}

	public bool HasKey(string key)
	{
		return (intPrefs.ContainsKey(key) ||
			floatPrefs.ContainsKey(key) ||
			stringPrefs.ContainsKey(key));
	}

	/// <summary>
	/// The version is the current local time as text. The JSON goes to the cloud and is also copied
	/// into PlayerPrefs, so Init can compare the two.
	/// </summary>
	public void Save()
	{
		string version = DateTime.Now.ToString();
		string json = SerializePrefsToJson(version, floatPrefs, intPrefs, stringPrefs);

		SaveDataToCloud(json);
		//이건 migration 용으로 사용하므로 매번 로드 된다.
		PlayerPrefs.SetString(CloudDataReslover.JSON_KEY, json);
	}

	/// <summary>
	/// Changes stay in memory only until Save is called.
	/// </summary>
	public void DeleteKey(string key)
	{
		floatPrefs.Remove(key);
		intPrefs.Remove(key);
		stringPrefs.Remove(key);
	}

	public void DeleteAll()
	{
		floatPrefs.Clear();
		intPrefs.Clear();
		stringPrefs.Clear();
	}

	/// <summary>
	/// 파라미터로 넘어온 데이터를 JSON으로 스트링화 하여 리턴시킵니다.
	/// </summary>
	/// <param name="version">스트링화 된 버젼.</param>
	/// <param name="fPrefs">Float Prefs.</param>
	/// <param name="iPrefs"> Int Prefs.</param>
	/// <param name="sPrefs"> String Prefs. </param>
	public static string SerializePrefsToJson(string version, IDictionary<string, float> fPrefs, IDictionary<string, int> iPrefs, IDictionary<string, string> sPrefs)
	{
		// The property order sets the indices: version 0, fPrefs 1, iPrefs 2, sPrefs 3. Reordering
		// them breaks InitPrefsData and GetVersion.
		var data = new { version, fPrefs, iPrefs, sPrefs };
		return JsonMapper.ToJson(data);
	}

	/// <summary>
	/// Initialize data with json.
	/// </summary>
	/// <param name="json">JSON</param>
	private void InitPrefsData(string json)
	{
		// Empty JSON leaves the maps empty. Reading is by position, so the JSON must have the
		// layout written by SerializePrefsToJson.
		if (!string.IsNullOrEmpty(json))
		{
			JsonData jd = JsonMapper.ToObject(json);
			floatPrefs = JsonMapper.ToObject<Dictionary<string, float>>(jd[FLOAT_PREFS_INDEX].ToJson());
			intPrefs = JsonMapper.ToObject<Dictionary<string, int>>(jd[INT_PREFS_INDEX].ToJson());
			stringPrefs = JsonMapper.ToObject<Dictionary<string, string>>(jd[STRING_PREFS_INDEX].ToJson());
		}
	}

	/// <summary>
	/// 데이터를 클라우드에 저장할 경우. 확장된 함수
	/// </summary>
	/// <param name="json">json 스트링.</param>
	protected abstract void SaveDataToCloud(string json);

	private IDictionary<string, float> floatPrefs = new Dictionary<string, float>();
	private IDictionary<string, int> intPrefs = new Dictionary<string, int>();
	private IDictionary<string, string> stringPrefs = new Dictionary<string, string>();
}
