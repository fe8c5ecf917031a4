/*
 * Holds generic settings and the player's country code, loaded lazily from two GlobalSettings
 * files and then refreshed from the cloud. The first access to Generic or CountryCode calls Load.
 * Load restores cached settings only when they were saved by the same app version and otherwise
 * uses defaults, then starts SyncFromCloud as a coroutine. The sync fetches settings and region
 * info in one batch, writes what changed back to the files and raises Changed.
 */
using System;
using System.Collections;
using static BuildInfo;
using LitJson;
using UnityEngine;

public class GameSettings
{
    private const int INVALID_VER = -1;
    private const string GENERIC_FILE = "generic";
    private const string APP_VER = "appVersion";
    private const string VERSION = "version";
    private const string DATA = "data";
    private const string USER_FILE = "user";
    private const string COUNTRY = "country";
    /// <summary>
    /// Country code used when none is stored or when the server reports ZZ.
    /// </summary>
    private const string INVALID_COUNTRY_CODE = "O1";

    private static GenericSettings m_GenericSettings;
    /// <summary>
    /// Settings version of the cached data, passed to the Fetch request. It stays INVALID_VER when
    /// the cache was written by another app version.
    /// </summary>
    private static int m_Version = INVALID_VER;
    private static string m_CountryCode;

    public static event Action Changed;

    public static GenericSettings Generic
    {
        get
        {
            if (m_GenericSettings == null)
            {
                Load();
            }
            return m_GenericSettings;
        }
    }

    public static string CountryCode
    {
        get
        {
            if (m_CountryCode == null)
            {
                Load();
            }
            return m_CountryCode;
        }
    }

    public static void Load()
    {
        // Once m_GenericSettings is filled, later calls return here, so the cloud sync is not
        // started again.
        if (m_GenericSettings != null)
        {
            return;
        }

        GlobalSettings generic = GlobalSettings.Load(GENERIC_FILE);

        string appVersion = generic.GetString(APP_VER, String.Empty);
        // The cache is used only when this build's version wrote it, it holds a version other than
        // INVALID_VER, and its JSON parses; a parse failure falls back to defaults.
        bool fromCache = BuildInfo.Version.Version().Equals(appVersion);
        if (fromCache)
        {
            m_Version = generic.GetInt(VERSION, INVALID_VER);
            fromCache = m_Version != INVALID_VER;
            if (fromCache)
            {
                string data = generic.GetString(DATA, null);
                try
                {
                    m_GenericSettings = JsonMapper.ToObject<GenericSettings>(data);
                }
                catch (Exception)
                {
                    fromCache = false;
                }
            }
        }

        GlobalSettings user = GlobalSettings.Load(USER_FILE);

        m_CountryCode = user.GetString(COUNTRY, INVALID_COUNTRY_CODE);

        if (!fromCache)
        {
            m_GenericSettings = new GenericSettings();
        }

        // The sync starts after cached or default settings are in place, so Generic can already be
        // read while it runs.
        Coroutines.Start(SyncFromCloud(generic, user), true);
    }

    private static IEnumerator SyncFromCloud(GlobalSettings currentGeneric, GlobalSettings currentUser)
    {
        CloudAction.Batch batch = new CloudAction.Batch("settings");

        CloudAction.Settings.Fetch settings = new CloudAction.Settings.Fetch(m_Version);
        CloudAction.Common.GetRegionInfo regionInfo = new CloudAction.Common.GetRegionInfo();

        batch.Add(settings);
        batch.Add(regionInfo);

        yield return CloudActionExtension.SendQueuedExt(batch);

        bool changed = false;

        // Cloud settings replace the current ones only when the fetch succeeded, returned a
        // different version and carried data. The cache is then stamped with this build's version
        // so the next Load accepts it.
        if (settings.IsSuccess && (settings.Version != m_Version) && (settings.Generic != null))
        {
            changed = true;
            m_GenericSettings = settings.Generic;

            currentGeneric.SetString(APP_VER, BuildInfo.Version.Version());
            currentGeneric.SetInt(VERSION, settings.Version);
            currentGeneric.SetString(DATA, JsonMapper.ToJson(settings.Generic));
            currentGeneric.Save();
        }

        if (regionInfo.IsSuccess)
        {
            // The check compares the raw server code before ZZ is mapped to O1, so a ZZ reply
            // while O1 is stored still counts as a change.
            changed |= !regionInfo.CoutryCode.Equals(m_CountryCode);
            m_CountryCode = "ZZ".Equals(regionInfo.CoutryCode) ? INVALID_COUNTRY_CODE : regionInfo.CoutryCode;
            currentUser.SetString(COUNTRY, m_CountryCode);
            currentUser.Save();
        }

        // Listeners are notified at most once per sync, after both settings and region info have
        // been applied.
        if (Changed != null && changed)
        {
            Changed();
        }

        yield break;
    }
} // class GameSettings

[Serializable]
public class GenericSettings
{
    public int NewsInSocialClub = 0;
    public bool UseAnalyticsDeltaDNA = true;
    public bool UseAnalyticsUpsight = true;
    public string DLCPublicURLRoot = "http://cdn.example/dlc/public/";
} // class GenericSettings
