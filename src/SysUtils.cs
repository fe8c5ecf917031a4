using UnityEngine;

public static class SysUtils
{
	/// <summary>
	/// This device's id, the same on every start.
	/// </summary>
	public static string GetUniqueDeviceID()
	{
		return SystemInfo.deviceUniqueIdentifier;
	}
}
