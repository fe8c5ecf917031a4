using LitJson;

/// <summary>
/// Reading helpers for LitJson's JsonData, in the global namespace so that every file sees them.
/// </summary>
public static class JsonDataExtension
{
	/// <summary>
	/// Whether the object has the key with a value other than null.
	/// </summary>
	public static bool HasValue(this JsonData data, string key)
	{
		return data.IsObject && data.ContainsKey(key) && data[key] != null;
	}

	/// <summary>
	/// The JSON converted into T by JsonMapper.
	/// </summary>
	public static T GetValue<T>(this JsonData data)
	{
		return JsonMapper.ToObject<T>(data.ToJson());
	}

	/// <summary>
	/// The value of the key as the given type: a number is widened (int to long or double, long
	/// to double); a missing key or another type gives that type's empty value (0, "", false...).
	/// </summary>
	public static JsonData TryGet(this JsonData data, string key, JsonType type)
	{
		JsonData value = data.HasValue(key) ? data[key] : null;
		if (value != null)
		{
			if (value.GetJsonType() == type)
			{
				return value;
			}
			if (type == JsonType.Long && value.IsInt)
			{
				return new JsonData((long)(int)value);
			}
			if (type == JsonType.Double && (value.IsInt || value.IsLong))
			{
				return new JsonData(value.IsInt ? (double)(int)value : (double)(long)value);
			}
		}

		JsonData empty = new JsonData();
		empty.SetJsonType(type);
		return empty;
	}
}
