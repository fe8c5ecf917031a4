using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's achievements on Google Play games (Prime31 Play Game Services). Progress is a
/// fraction from 0 to 1 per E_AchievementID. SetAchievementProgress keeps it here;
/// UploadAchievements sends the changed ones while the player is signed in: an unlock at 1, the
/// steps of an incremental achievement below it. The player's state on Google Play is read
/// ("downloaded") once signed in. An achievement's Google Play id is its E_AchievementID name.
/// </summary>
public static class Achievements
{
	private const int STATE_UNLOCKED = 0;

	private static E_ServiceType m_ServiceType = E_ServiceType.NONE;
	private static Action<bool> m_LogCallback;
	private static bool m_Downloaded;

	private static Dictionary<E_AchievementID, GPGAchievementMetadata> m_DownloadedData = new Dictionary<E_AchievementID, GPGAchievementMetadata>();
	private static Dictionary<E_AchievementID, float> m_Progress = new Dictionary<E_AchievementID, float>();
	private static List<E_AchievementID> m_Changed = new List<E_AchievementID>();

	public static void Init()
	{
		if (m_ServiceType != E_ServiceType.NONE)
			return;

		m_ServiceType = E_ServiceType.GOOGLE_PLAY;
		GPGManager.authenticationSucceededEvent += OnAuthenticationSucceeded;
		GPGManager.authenticationFailedEvent += OnAuthenticationFailed;
	}

	public static void Done()
	{
		if (m_ServiceType == E_ServiceType.NONE)
			return;

		GPGManager.authenticationSucceededEvent -= OnAuthenticationSucceeded;
		GPGManager.authenticationFailedEvent -= OnAuthenticationFailed;
		m_ServiceType = E_ServiceType.NONE;
		m_LogCallback = null;
	}

	public static E_ServiceType GetServiceType()
	{
		return m_ServiceType;
	}

	/// <summary>
	/// Signs the player in; the callback gets the result once Google Play answers. A player who is
	/// already signed in gets the progress downloaded and the callback at once.
	/// </summary>
	public static void LogUser(Action<bool> callback)
	{
		if (IsUserLogged())
		{
			Download();
			if (null != callback)
				callback(true);
			return;
		}

		m_LogCallback = callback;
		PlayGameServices.authenticate();
	}

	public static bool IsUserLogged()
	{
		return PlayGameServices.isSignedIn();
	}

	public static bool IsDownloadedAchievementsProgresses()
	{
		return m_Downloaded;
	}

	public static bool IsAchievementUnlocked(E_AchievementID achievementID)
	{
		return GetAchievementProgress(achievementID) >= 1.0f;
	}

	public static void SetAchievementProgress(E_AchievementID achievementID, float progress)
	{
		m_Progress[achievementID] = Mathf.Clamp01(progress);
		if (!m_Changed.Contains(achievementID))
			m_Changed.Add(achievementID);
	}

	/// <summary>
	/// The larger of the downloaded and the locally set progress.
	/// </summary>
	public static float GetAchievementProgress(E_AchievementID achievementID)
	{
		float progress = 0.0f;

		GPGAchievementMetadata data;
		if (m_DownloadedData.TryGetValue(achievementID, out data))
		{
			if (data.state == STATE_UNLOCKED)
				progress = 1.0f;
			else if (data.numberOfSteps > 0)
				progress = (float)data.completedSteps / data.numberOfSteps;
		}

		float local;
		if (m_Progress.TryGetValue(achievementID, out local) && local > progress)
			progress = local;

		return progress;
	}

	/// <summary>
	/// Sends the progress set since the last upload, downloading first when asked. Signed out,
	/// nothing is sent and the changes wait for a later upload. Partial progress of an achievement
	/// that has no steps on Google Play cannot be shown there and is not sent.
	/// </summary>
	public static void UploadAchievements(bool download, bool showNotification)
	{
		if (!IsUserLogged())
			return;

		if (download)
			Download();

		foreach (E_AchievementID achievementID in m_Changed)
		{
			float progress = m_Progress[achievementID];
			GPGAchievementMetadata data;
			if (progress >= 1.0f)
			{
				PlayGameServices.unlockAchievement(achievementID.ToString(), showNotification);
			}
			else if (m_DownloadedData.TryGetValue(achievementID, out data) && data.numberOfSteps > 0)
			{
				PlayGameServices.setAchievementSteps(achievementID.ToString(), Mathf.FloorToInt(progress * data.numberOfSteps));
			}
		}
		m_Changed.Clear();
	}

	public static void ShowAchievements()
	{
		PlayGameServices.showAchievements();
	}

	/// <summary>
	/// Reads the player's achievements that the plugin loaded at sign-in. Ids that are no
	/// E_AchievementID are skipped.
	/// </summary>
	private static void Download()
	{
		foreach (GPGAchievementMetadata data in PlayGameServices.getAllAchievementMetadata())
		{
			E_AchievementID achievementID;
			if (Enum.TryParse(data.achievementId, out achievementID))
				m_DownloadedData[achievementID] = data;
		}
		m_Downloaded = true;
	}

	private static void OnAuthenticationSucceeded(string playerId)
	{
		Download();
		Answer(true);
	}

	private static void OnAuthenticationFailed(string error)
	{
		Answer(false);
	}

	/// <summary>
	/// Each LogUser call is answered once.
	/// </summary>
	private static void Answer(bool logged)
	{
		Action<bool> callback = m_LogCallback;
		m_LogCallback = null;
		if (null != callback)
			callback(logged);
	}
}
