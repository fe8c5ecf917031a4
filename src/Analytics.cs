/*
 * Static hub that sends each analytics event to two backends, DeltaDNA and Upsight, each gated by
 * its own enabled flag. Init must run first: it subscribes to settings changes, reads both flags,
 * builds both backend objects, and then starts whichever backends are enabled. DeltaDNA receives
 * callbacks for play time and owned-product counts. Upsight receives a user ID derived from the
 * device identifier. After Init, each Report method checks the flags and forwards its arguments
 * unchanged; a few events go to Upsight alone. Before Init both flags are false, so every Report
 * call does nothing.
 */
using System;
using UnityEngine;

public static class Analytics
{
    /// <summary>
    /// Fields for one purchase, handed unchanged to both backends' ReportTransaction.
    /// </summary>
    public struct TransactionEvent
    {
        public string ProductID;
        public int RealCurrencyAmount;
        public string RealCurrencyType;
        public string TransactionName;
        public string TransactionID;
        public string ItemType;
        public string ItemName;
    }

    /// <summary>
    /// Assigned only in Init and stays null until then; every use below sits behind
    /// IsDeltaDNAEnabled, which is also false until Init.
    /// </summary>
    private static Analytics_DeltaDNA m_DeltaDNA;
    public static Analytics_DeltaDNA DeltaDNA
    {
        get
        {
            return Analytics.m_DeltaDNA;
        }
    }

    private static Analytics_Upsight m_Upsight;
    public static Analytics_Upsight Upsight
    {
        get
        {
            return Analytics.m_Upsight;
        }
    }
    /// <summary>
    /// Computed once in Init from the device identifier; also resent by KeepMeAlive.
    /// </summary>
    private static ulong m_userID;

    /// <summary>
    /// Both flags copy GameSettings.Generic and are refreshed on every GameSettings.Changed, so
    /// events can be switched on or off at runtime without calling Init again.
    /// </summary>
    public static bool IsDeltaDNAEnabled { get; private set; }
    public static bool IsUpsightEnabled { get; private set; }

    public static void Init()
    {
        // Removing the handler before adding it keeps exactly one subscription even if Init runs
        // more than once; removing a handler that is not attached has no effect.
        GameSettings.Changed -= OnGameSettingsChanged;
        GameSettings.Changed += OnGameSettingsChanged;
        // Called directly because the event fires only on later changes; the flags must hold
        // current settings before InitializeAnalytics reads them.
        OnGameSettingsChanged();

        // A saved time of zero is treated as the first launch.
        bool firstRun = GameSave.TimeSinceFirstRun == 0;
        // Passes method delegates rather than values, so DeltaDNA can read fresh play time and
        // product counts whenever it needs them.
        Analytics.m_DeltaDNA = new Analytics_DeltaDNA(GetTimeSinceFirstRun, GetProductCount, GameSettings.CountryCode, firstRun);
        m_userID = GetUserID(SystemInfo.deviceUniqueIdentifier);
        // Built after m_userID is computed, because the constructor takes the ID.
        Analytics.m_Upsight = new Analytics_Upsight(m_userID, GameSettings.CountryCode);

        // Must follow both constructors, since it calls into the backend objects.
        InitializeAnalytics();
    }

    private static void OnGameSettingsChanged()
    {
        Analytics.IsDeltaDNAEnabled = GameSettings.Generic.UseAnalyticsDeltaDNA;
        Analytics.IsUpsightEnabled = GameSettings.Generic.UseAnalyticsUpsight;
    }

    /// <summary>
    /// Starts only the backends enabled when Init runs; a backend enabled later by a settings
    /// change is gated on again but not started here.
    /// </summary>
    private static void InitializeAnalytics()
    {
        // init analytics tools
        if (IsDeltaDNAEnabled)
        {
            Analytics.m_DeltaDNA.Init(null, null);
        }

        if (IsUpsightEnabled)
        {
            const string registrationID = "";
            m_Upsight.SendInit(m_Upsight.UserID, registrationID, GameSettings.CountryCode);
        }
    }

    #region general ups
    // Not implemented for DeltaDNA
    public static void ReportNewPlayer()
    {
        if (IsUpsightEnabled)
            Analytics.m_Upsight.ReportNewPlayer();
    }

    // Not implemented for DeltaDNA
    public static void ReportClientDevice(string device)
    {
        if (IsUpsightEnabled)
            Analytics.m_Upsight.ReportClientDevice(device);
    }

    // Not implemented for DeltaDNA
    public static void ReportGameStarted()
    {
        if (IsUpsightEnabled)
            Analytics.m_Upsight.ReportGameStarted();
    }

    public static void ReportGameEnded()
    {
        if (IsDeltaDNAEnabled)
            Analytics.m_DeltaDNA.ReportGameEnded();

        if (IsUpsightEnabled)
            Analytics.m_Upsight.ReportGameEnded();
    }
    #endregion

    #region UI
    /// <summary>
    /// Upsight is always given null for the location, so uiLocation reaches DeltaDNA only.
    /// </summary>
    public static void ReportUIInteraction(string uiName, string uiAction, string uiType, string uiLocation = null)
    {
        if (IsDeltaDNAEnabled)
            Analytics.m_DeltaDNA.ReportUIInteraction(uiName, uiAction, uiType, uiLocation);

        if (IsUpsightEnabled)
            Analytics.m_Upsight.ReportUIInteraction(uiName, uiAction, uiType, null);
    }

    public static void ReportOptions(string option, string action)
    {
        if (IsDeltaDNAEnabled)
            Analytics.m_DeltaDNA.ReportOptions(option, action);

        if (IsUpsightEnabled)
            Analytics.m_Upsight.ReportOptions(option, action);
    }

    public static void ReportAchievement(string achievementID, string achievementName)
    {
        if (IsDeltaDNAEnabled)
            Analytics.m_DeltaDNA.ReportAchievement(achievementID, achievementName);

        if (IsUpsightEnabled)
            Analytics.m_Upsight.ReportAchievement(achievementID, achievementName);
    }

    public static void ReportFeatureUnlocked(int tutorialProgress, string featureName, string featureType, int timeSinceBuildStarted)
    {
        if (IsDeltaDNAEnabled)
            Analytics.m_DeltaDNA.ReportFeatureUnlocked(tutorialProgress, featureName, featureType, timeSinceBuildStarted);

        if (IsUpsightEnabled)
            Analytics.m_Upsight.ReportFeatureUnlocked(tutorialProgress, featureName, featureType, timeSinceBuildStarted);
    }

    public static void ReportProductViewed(string viewedProductType, string viewedProductID)
    {
        if (IsDeltaDNAEnabled)
            Analytics.m_DeltaDNA.ReportProductViewed(viewedProductType, viewedProductID);

        if (IsUpsightEnabled)
            Analytics.m_Upsight.ReportProductViewed(viewedProductType, viewedProductID);
    }

    public static void ReportShopEntered(string shopID, string shopType, string shopName)
    {
        if (IsDeltaDNAEnabled)
            Analytics.m_DeltaDNA.ReportShopEntered(shopID, shopType, shopName);

        if (IsUpsightEnabled)
            Analytics.m_Upsight.ReportShopEntered(shopID, shopType, shopName);
    }

    public static void ReportShopClosed(int duration, bool boxArtLoaded)
    {
        if (IsDeltaDNAEnabled)
            Analytics.m_DeltaDNA.ReportShopClosed(duration, boxArtLoaded);

        if (IsUpsightEnabled)
            Analytics.m_Upsight.ReportShopClosed(duration, boxArtLoaded);
    }

    public static void ReportTransaction(Analytics.TransactionEvent transactionData)
    {
        if (IsDeltaDNAEnabled)
            Analytics.m_DeltaDNA.ReportTransaction(transactionData);

        if (IsUpsightEnabled)
            Analytics.m_Upsight.ReportTransaction(transactionData);
    }

    /// <summary>
    /// Unless the caller supplies them, the photo effect and frame are sent as the string "none"
    /// rather than null.
    /// </summary>
    public static void ReportSocial(string socialType, string productID, string photoEffectName = "none", string photoFrameName = "none")
    {
        if (IsDeltaDNAEnabled)
            Analytics.m_DeltaDNA.ReportSocial(socialType, productID, photoEffectName, photoFrameName);

        if (IsUpsightEnabled)
            Analytics.m_Upsight.ReportSocial(socialType, productID, photoEffectName, photoFrameName);
    }
    #endregion

    #region gameplay
    /// <summary>
    /// missionID defaults to null and is forwarded as null to both backends.
    /// </summary>
    public static void ReportMissionStarted(string missionName, bool isTutorial, string missionID = null)
    {
        if (IsDeltaDNAEnabled)
            Analytics.m_DeltaDNA.ReportMissionStarted(missionName, isTutorial, missionID);

        if (IsUpsightEnabled)
            Analytics.m_Upsight.ReportMissionStarted(missionName, isTutorial, missionID);
    }

    public static void ReportMissionCompleted(string missionName, bool isTutorial, string missionID = null)
    {
        if (IsDeltaDNAEnabled)
            Analytics.m_DeltaDNA.ReportMissionCompleted(missionName, isTutorial, missionID);

        if (IsUpsightEnabled)
            Analytics.m_Upsight.ReportMissionCompleted(missionName, isTutorial, missionID);
    }

    public static void ReportProductDownloaded(string productID, int downloadTime)
    {
        if (IsDeltaDNAEnabled)
            Analytics.m_DeltaDNA.ReportProductDownloaded(productID, downloadTime);

        if (IsUpsightEnabled)
            Analytics.m_Upsight.ReportProductDownloaded(productID, downloadTime);
    }

    public static void ReportProductDownloadFailed(string url, int version, int progress, string error)
    {
        if (IsDeltaDNAEnabled)
            Analytics.m_DeltaDNA.ReportProductDownloadFailed(url, version, progress, error);

        if (IsUpsightEnabled)
            Analytics.m_Upsight.ReportProductDownloadFailed(url, version, progress, error);
    }

    public static void ReportBuildStarted(string productID, string bagId)
    {
        if (IsDeltaDNAEnabled)
            Analytics.m_DeltaDNA.ReportBuildStarted(productID, bagId);

        if (IsUpsightEnabled)
            Analytics.m_Upsight.ReportBuildStarted(productID, bagId);
    }

    public static void ReportBuildCompleted(string productID, string bagId, int timeSinceBuildStarted)
    {
        if (IsDeltaDNAEnabled)
            Analytics.m_DeltaDNA.ReportBuildCompleted(productID, bagId, timeSinceBuildStarted);

        if (IsUpsightEnabled)
            Analytics.m_Upsight.ReportBuildCompleted(productID, bagId, timeSinceBuildStarted);
    }

    public static void ReportBagStarted(string productID, string bagId, int timeSinceBuildStarted)
    {
        if (IsDeltaDNAEnabled)
            Analytics.m_DeltaDNA.ReportBagStarted(productID, bagId, timeSinceBuildStarted);

        if (IsUpsightEnabled)
            Analytics.m_Upsight.ReportBagStarted(productID, bagId, timeSinceBuildStarted);
    }

    public static void ReportBagCompleted(string productID, string bagId, int timeSinceBuildStarted)
    {
        if (IsDeltaDNAEnabled)
            Analytics.m_DeltaDNA.ReportBagCompleted(productID, bagId, timeSinceBuildStarted);

        if (IsUpsightEnabled)
            Analytics.m_Upsight.ReportBagCompleted(productID, bagId, timeSinceBuildStarted);
    }

    public static void ReportPaintUsed(string productID, string paintId, string categoryName, bool paintAll, int timeSinceBuildStarted)
    {
        if (IsDeltaDNAEnabled)
            Analytics.m_DeltaDNA.ReportPaintUsed(productID, paintId, categoryName, paintAll, timeSinceBuildStarted);

        if (IsUpsightEnabled)
            Analytics.m_Upsight.ReportPaintUsed(productID, paintId, categoryName, paintAll, timeSinceBuildStarted);
    }

    public static void ReportStickerUsed(string productID, string stickerId, string categoryName, int timeSinceBuildStarted)
    {
        if (IsDeltaDNAEnabled)
            Analytics.m_DeltaDNA.ReportStickerUsed(productID, stickerId, categoryName, timeSinceBuildStarted);

        if (IsUpsightEnabled)
            Analytics.m_Upsight.ReportStickerUsed(productID, stickerId, categoryName, timeSinceBuildStarted);
    }

    public static void ReportPhotoTaken(string productID, int photosTaken, int timeSinceBuildStarted)
    {
        if (IsDeltaDNAEnabled)
            Analytics.m_DeltaDNA.ReportPhotoTaken(productID, photosTaken, timeSinceBuildStarted);

        if (IsUpsightEnabled)
            Analytics.m_Upsight.ReportPhotoTaken(productID, photosTaken, timeSinceBuildStarted);
    }

    public static void ReportCollectionEntered()
    {
        if (IsDeltaDNAEnabled)
            Analytics.m_DeltaDNA.ReportCollectionEntered();

        if (IsUpsightEnabled)
            Analytics.m_Upsight.ReportCollectionEntered();
    }

    public static void ReportAskForReview(int status)
    {
        if (IsDeltaDNAEnabled)
            Analytics.m_DeltaDNA.ReportAskForReview(status);

        if (IsUpsightEnabled)
            Analytics.m_Upsight.ReportAskForReview(status);
    }
    #endregion

    /// <summary>
    /// Sends the message, stack trace and whether the error came from inside Unity to each enabled
    /// backend.
    /// </summary>
    public static void ReportException(string message, string stackTrace, bool isErrorInsideUnity)
    {
        if (IsDeltaDNAEnabled)
            Analytics.m_DeltaDNA.ReportException(message, stackTrace, isErrorInsideUnity);

        if (IsUpsightEnabled)
            Analytics.m_Upsight.ReportException(message, stackTrace, isErrorInsideUnity);
    }

    // Not implemeted for DeltaDNA
    public static void KeepMeAlive()
    {
        // GameSettings.CountryCode is read on each call, so a changed country reaches Upsight on
        // the next keep-alive.
        if (IsUpsightEnabled)
            Analytics.m_Upsight.KeepMeAlive(m_userID, GameSettings.CountryCode);
    }

    // -------------
    // private stuff
    // -------------
    private static int GetTimeSinceFirstRun()
    {
        // Rounds the stored time up to a whole number; for example, 12.2 becomes 13, and an exact
        // 12.0 stays 12.
        return Mathf.CeilToInt(PersistentInfo.Instance.timeSinceFirstRun);
    }

    /// <summary>
    /// Fills the counts struct in place for DeltaDNA. When the owned-product list or the index
    /// loader is missing, every count is set to -1, so the receiver can tell "unknown" apart from
    /// zero.
    /// </summary>
    private static void GetProductCount(ref Analytics_DeltaDNA.ProductCounts productCounts)
    {
        var productIndexLoader = SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance;
        if (Shop.ownedProducts == null || productIndexLoader == null)
        {
            productCounts.m_Total = -1;
            productCounts.m_Models = -1;
            productCounts.m_PaintSets = -1;
            productCounts.m_StickerSets = -1;
            productCounts.m_Bargains = -1;
            return;
        }

        // The total is always set here, but the four per-category counts are written only once the
        // index has loaded; until then they keep whatever values the caller's struct already held.
        productCounts.m_Total = Shop.ownedProducts.Length;
        if (productIndexLoader.isLoaded)
        {
            // Each count is the number of entries in that category list that the loader reports as
            // purchased; for example, 10 models with 3 purchased gives 3.
            productCounts.m_Models = productIndexLoader.modelInfo.FindAll(info => productIndexLoader.IsPurchased(info)).Count;
            productCounts.m_PaintSets = productIndexLoader.paintInfo.FindAll(info => productIndexLoader.IsPurchased(info)).Count;
            productCounts.m_StickerSets = productIndexLoader.stickerInfo.FindAll(info => productIndexLoader.IsPurchased(info)).Count;
            productCounts.m_Bargains = productIndexLoader.bargainInfo.FindAll(info => productIndexLoader.IsPurchased(info)).Count;
        }
    }

    /// <summary>
    /// Turns the device identifier into a 64-bit ID. It hashes the identifier to a hex string,
    /// splits the string in half, parses each half as base-16, and XORs the two numbers. The same
    /// identifier always yields the same ID, so the ID stays stable across sessions on one device.
    /// </summary>
    private static ulong GetUserID(string id)
    {
        // Calculate Md5 hash of given device id
        string hash = CryptoUtils.CalcMD5Hash(id);
        // With a 32-digit hex digest, each half is 16 digits. With an odd length, the integer
        // division gives the extra digit to the second half.
        int stringHalf = hash.Length / 2;
        string firstHash = hash.Substring(0, stringHalf);
        string secondHash = hash.Substring(stringHalf, hash.Length - stringHalf);

        // Convert both hashes from string to ulong
        ulong firstHashAsInteger = (ulong)Convert.ToInt64(firstHash, 16);
        // Convert.ToInt64 with base 16 reads a full 16-digit value as two's complement. For
        // example, "FFFFFFFFFFFFFFFF" parses to -1 and the ulong cast restores 0xFFFFFFFFFFFFFFFF,
        // so no bits are lost. A half longer than 16 digits would throw OverflowException.
        ulong secondHashAsInteger = (ulong)Convert.ToInt64(secondHash, 16);

        // XOR both values together
        ulong userID = firstHashAsInteger ^ secondHashAsInteger;
        return userID;
    }
}
