using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// Cloud에서 데이터를 읽어와서 로컬데이터와 머지 하는 클래스
/// </summary>
/// <remarks>
/// 동적 생성 방지를 위해 MonoBehaviour를 제거하고 클래스로 작성
/// </remarks>
public abstract class CloudDataReslover
{
	/// <summary>현재 지표가 초기화 되었는지 알려주는 플래그 입니다.</summary>
	private bool IsInit;

	/// <summary>
	/// Stays true until Init succeeds or MergeByUserChoice is called.
	/// </summary>
	public bool NeedInit()
	{
		return !IsInit;
	}

	/// <summary>
	/// Cloud에 저장된 JSON 데이터를 획득합니다.
	/// </summary>
	protected abstract string GetDataFromCloud();

	/// <summary>
	/// A first login is detected only by the JSON_KEY preference being absent, not by anything in
	/// the cloud.
	/// </summary>
	public bool IsFirstTimeLogin()
	{
		return !PlayerPrefs.HasKey(JSON_KEY);
	}

	/// <summary>
	/// Each existing key is stored under the first type that reads nonzero: float, then int, then
	/// string. A key holding 0 or "" is left out.
	/// </summary>
	public void FirstTimeInit(IEnumerable<string> allGameKeys)
	{
		Dictionary<string, float> fPrefsData = new Dictionary<string, float>();
		Dictionary<string, int> iPrefsData = new Dictionary<string, int>();
		Dictionary<string, string> sPrefsData = new Dictionary<string, string>();

		foreach (string key in allGameKeys)
		{
			if (!PlayerPrefs.HasKey(key))
			{
				continue;
			}

			float fVal = PlayerPrefs.GetFloat(key);
			if (fVal != 0f)
			{
				fPrefsData.Add(key, fVal);
				continue;
			}

			int iVal = PlayerPrefs.GetInt(key);
			if (iVal != 0f)
			{
				iPrefsData.Add(key, iVal);
				continue;
			}

			string sVal = PlayerPrefs.GetString(key);
			if (sVal != string.Empty)
			{
				sPrefsData.Add(key, sVal);
				continue;
			}
		}

		string initData = StoreToCloud.SerializePrefsToJson(DateTime.Now.ToString(), fPrefsData, iPrefsData, sPrefsData);
		PlayerPrefs.SetString(JSON_KEY, initData);
	}

	//Cloud나 Local에 InitData가 없을 경우 Init 해야 합니다.
	public bool Init()
	{
		string cloudData = GetDataFromCloud();
		string cloudVersion = GetVersion(cloudData);
        bool validCloudVersion = IsValidVersion(cloudVersion);

		//Local Data는 Progress 파일이 예외적으로 로컬에 저장 되고 있습니다.
		//JSON_KEY 특별히 추가하였습니다.
		string localData = PlayerPrefs.GetString(JSON_KEY);
		string localVesion = GetVersion(localData);

		// Returns false only when the cloud has a version that differs from the local one. The
		// caller must then call MergeByUserChoice. An empty or unreadable cloud save counts as no
		// conflict.
		if (validCloudVersion && cloudVersion != localVesion)
		{
			return false;
		}

		IsInit = true;
		return true;
	}

	public void MergeByUserChoice(bool useCloudDataOverLocalData)
	{
		IsInit = true;

		// Choosing local data only marks init as done and leaves the local prefs as they are.
		if (useCloudDataOverLocalData)
		{
			string cloudData = GetDataFromCloud();
			PlayerPrefs.SetString(JSON_KEY, cloudData);
		}
	}

	/// <summary>
	/// The version is the first property of the saved object, read by index. Malformed JSON gives
	/// an empty string.
	/// </summary>
	public static string GetVersion(string json)
	{
		if (!string.IsNullOrEmpty(json))
		{
			JsonData jsonData = null;

			try
			{
				JsonData jd = JsonMapper.ToObject(json);
				jsonData = jd[VERSION_INDEX];
			}
			catch (JsonException)
			{

			}

			if (jsonData != null)
			{
				return jsonData.ToString();
			}
		}

		return string.Empty;
	}

	private bool IsValidVersion(string version)
	{
		return !string.IsNullOrEmpty(version);
	}

    public const string JSON_KEY = "JsonData";
    private const int VERSION_INDEX = 0;
}
