using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Logging by group: the messages of a group are written only while the group is enabled.
/// </summary>
public static class Log
{
	private static readonly HashSet<LogGroup> m_EnabledGroups = new HashSet<LogGroup>();

	public static bool IsGroupEnabled(LogGroup group)
	{
		return m_EnabledGroups.Contains(group);
	}

	public static void EnableGroup(LogGroup group)
	{
		m_EnabledGroups.Add(group);
	}

	public static void DisableGroup(LogGroup group)
	{
		m_EnabledGroups.Remove(group);
	}

	public static void Info(LogGroup group, string message)
	{
		if (IsGroupEnabled(group))
		{
			Debug.Log(string.Format("[{0}] {1}", group, message));
		}
	}
}
