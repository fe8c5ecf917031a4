/*
 * Turns game happenings into named events for the DeltaDNA SDK. Each public Report method gets an
 * EventBuilder from GetCommonParams, adds its own fields and hands the builder to the inherited
 * SendEvent. GetCommonParams calls the two host-supplied delegates, and the product-count delegate
 * refills m_ProductCountsCached. Methods that also append the per-category counts therefore read
 * the values fetched in that same call. Init forwards to the base class first and only then may
 * send the first-run event. The static Analytics_DeltaDNAExtension builds an event's JSON payload
 * as a string without sending it, which SerializeTransaction uses.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using MiniJSON;
using System.Globalization;
using DeltaDNA;

/// <summary>
/// DeltaDNA implementation
/// </summary>
public class Analytics_DeltaDNA : Analytics_DeltaDNABase {
	
	/// <summary>
	/// These four values go, in this order, to the base constructor as the live key, the test key,
	/// the collect endpoint and the engage endpoint.
	/// </summary>
	const string ENVIRONMENT_KEY = "YOUR_DELTADNA_ENVIRONMENT_KEY";
	const string ENVIRONMENT_TEST_KEY = "YOUR_DELTADNA_ENVIRONMENT_TEST_KEY";
	const string COLLECT_URL = "http://collectYOUR_ENVIRONMENT_ID.deltadna.net/collect/api";
	const string ENGAGE_URL = "http://engageYOUR_ENVIRONMENT_ID.deltadna.net";
	
	/// <summary>
	/// These are the parameter names written into event fields; PRODUCT_COUNT carries the total
	/// product count under the field name userLevel.
	/// </summary>
	const string TIME_SINCE_FIRST_RUN = "timeSinceFirstRun";
	const string PRODUCT_COUNT = "userLevel";
	const string MODEL_COUNT = "modelCount";
	const string PAINTSET_COUNT = "paintSetCount";
	const string STICKERSET_COUNT = "stickerSetCount";
	const string BARGAIN_COUNT = "bargainCount";
	/// <summary>
	/// Every transaction built by BuildTransaction carries this fixed transactionType, whatever the
	/// TransactionEvent holds.
	/// </summary>
	public const string TRANSACTION_TYPE = "PURCHASE";
	public const int ITEM_AMOUNT = 1;
	
	public delegate int GetIntegerValueDelegate();
	/// <summary>
	/// Holds the per-category counts that the host fills through GetProductCountsDelegate. Every
	/// field starts at -1, so a -1 in an event means the delegate left that field unset or no
	/// delegate was supplied.
	/// </summary>
	public class ProductCounts {
		public int m_Total, m_Models, m_PaintSets, m_StickerSets, m_Bargains;
		public ProductCounts() {
			m_Total = m_Models = m_PaintSets = m_StickerSets = m_Bargains = -1;
		}
	}
	/// <summary>
	/// The delegate receives the cached instance by ref, so it can fill fields in place or assign a
	/// new object; either way the result ends up in m_ProductCountsCached.
	/// </summary>
	public delegate void GetProductCountsDelegate(ref ProductCounts productCounts);
	GetIntegerValueDelegate m_GetTimeSinceFirstRun;
	GetProductCountsDelegate m_GetProductCount;
	/// <summary>
	/// This object is shared across calls and refreshed only inside GetCommonParams. The count
	/// fields added after that call in a Report method reflect the latest refresh, or stay -1 when
	/// no product delegate was given.
	/// </summary>
	ProductCounts m_ProductCountsCached = new ProductCounts();
	
	string m_CountryCode;
	bool m_IsFirstRun;
	
	public Analytics_DeltaDNA(GetIntegerValueDelegate getTimeSinceFirstRun, GetProductCountsDelegate getProductCount, string countryCode, bool isFirstRun) :
		base(ENVIRONMENT_KEY, ENVIRONMENT_TEST_KEY, COLLECT_URL, ENGAGE_URL)
	{
		// The base class reads these settings. The first-run newPlayer event in this class is sent
		// by ReportNewPlayer, which adds the country code.
		IsDebugMode = false;
		Test = false;
		OnFirstRunSendNewPlayerEvent = false;
		
		m_GetTimeSinceFirstRun = getTimeSinceFirstRun;
		m_GetProductCount = getProductCount;
		m_CountryCode = countryCode;
		m_IsFirstRun = isFirstRun;
	}
	
	/// <summary>
	/// Builds a fresh EventBuilder holding the fields shared by most events. Each delegate is
	/// optional, and its field is simply left out when the delegate is null. Calling the product
	/// delegate also refreshes m_ProductCountsCached, which is why every Report method that appends
	/// counts calls this first. Example: a time delegate returning 120 and a total of 7 give
	/// timeSinceFirstRun=120 and userLevel=7.
	/// </summary>
	EventBuilder GetCommonParams() {
		EventBuilder eventBuilder = new EventBuilder();
		if (m_GetTimeSinceFirstRun != null) {
			eventBuilder.AddParam(TIME_SINCE_FIRST_RUN, m_GetTimeSinceFirstRun());
		}
		if (m_GetProductCount != null) {
			m_GetProductCount(ref m_ProductCountsCached);
			eventBuilder.AddParam(PRODUCT_COUNT, m_ProductCountsCached.m_Total);
		}
		return eventBuilder;
	}
		
	/// <summary>
	/// The base initialisation receives the user ID and version before ReportNewPlayer runs, so the
	/// newPlayer event goes out only after the base has been set up.
	/// </summary>
	public override void Init(string userID, string version)
	{	
		base.Init(userID, version);
		
		ReportNewPlayer();
    }
	
	/// <summary>
	/// Sent only when the constructor was told this is the first run. It skips GetCommonParams, so
	/// it carries only userCountry and leaves the cached counts untouched.
	/// </summary>
	void ReportNewPlayer() {
		if (m_IsFirstRun) {
			var eventBuilder = new EventBuilder();
			eventBuilder.AddParam("userCountry", m_CountryCode);
			SendEvent("newPlayer", eventBuilder);
		}
	}
	public void ReportGameEnded()
    {
		var eventBuilder = GetCommonParams();
		SendEvent("gameEnded", eventBuilder);
	}
    
    public void ReportUIInteraction(string uiName, string uiAction, string uiType, string uiLocation = null)
    {
	    var eventBuilder = GetCommonParams();
        eventBuilder.AddParam("UIName", uiName); 
        eventBuilder.AddParam("UIAction", uiAction); 
        eventBuilder.AddParam("UIType", uiType);

		// uiLocation is optional: null or an empty string leaves the UILocation field out instead
		// of sending an empty value.
		if(!string.IsNullOrEmpty(uiLocation))
			eventBuilder.AddParam("UILocation", uiLocation);
        SendEvent("uiInteraction", eventBuilder);
    }

    public void ReportOptions(string option, string action)
    {
	    var eventBuilder = GetCommonParams();
        eventBuilder.AddParam("option", option);
        eventBuilder.AddParam("action", action);
        SendEvent("options", eventBuilder);
    }

    public void ReportAchievement(string achievementID, string achievementName)
    {
	    var eventBuilder = GetCommonParams();
        eventBuilder.AddParam("achievementID", achievementID);
        eventBuilder.AddParam("achievementName", achievementName);
		// These counts come from the cache that GetCommonParams refreshed at the top of this
		// method; they are -1 when no product delegate was supplied.
		eventBuilder.AddParam(MODEL_COUNT, m_ProductCountsCached.m_Models);
		eventBuilder.AddParam(PAINTSET_COUNT, m_ProductCountsCached.m_PaintSets);
		eventBuilder.AddParam(STICKERSET_COUNT, m_ProductCountsCached.m_StickerSets);
		eventBuilder.AddParam(BARGAIN_COUNT, m_ProductCountsCached.m_Bargains);
        SendEvent("achievement", eventBuilder);
    }

    public void ReportFeatureUnlocked(int tutorialProgress, string featureName, string featureType, int timeSinceBuildStarted)
    {
	    var eventBuilder = GetCommonParams();
        eventBuilder.AddParam("featureName", featureName);
        eventBuilder.AddParam("featureType", featureType);
        eventBuilder.AddParam("timeSinceBuildStarted", timeSinceBuildStarted);

        eventBuilder.AddParam("tutorialProgress", tutorialProgress);
        SendEvent("featureUnlocked", eventBuilder);
    }

    public void ReportProductViewed(string viewedProductType, string viewedProductID)
    {
	    var eventBuilder = GetCommonParams();
        eventBuilder.AddParam("viewedProductName", viewedProductID);
        eventBuilder.AddParam("viewedProductID", viewedProductID);
        eventBuilder.AddParam("viewedProductType", viewedProductType);
		eventBuilder.AddParam(MODEL_COUNT, m_ProductCountsCached.m_Models);
		eventBuilder.AddParam(PAINTSET_COUNT, m_ProductCountsCached.m_PaintSets);
		eventBuilder.AddParam(STICKERSET_COUNT, m_ProductCountsCached.m_StickerSets);
		eventBuilder.AddParam(BARGAIN_COUNT, m_ProductCountsCached.m_Bargains);
        SendEvent("productViewed", eventBuilder);
    }

    public void ReportShopEntered(string shopID, string shopType, string shopName)
    {
	    var eventBuilder = GetCommonParams();
		eventBuilder.AddParam("shopID", shopID);
        eventBuilder.AddParam("shopType", shopType);
        eventBuilder.AddParam("shopName", shopName);
		eventBuilder.AddParam(MODEL_COUNT, m_ProductCountsCached.m_Models);
		eventBuilder.AddParam(PAINTSET_COUNT, m_ProductCountsCached.m_PaintSets);
		eventBuilder.AddParam(STICKERSET_COUNT, m_ProductCountsCached.m_StickerSets);
		eventBuilder.AddParam(BARGAIN_COUNT, m_ProductCountsCached.m_Bargains);
        SendEvent("shopEntered", eventBuilder);
    }

	/// <summary>
	/// The duration is sent under the name timeSinceShopEntered.
	/// </summary>
	public void ReportShopClosed(int duration, bool boxArtLoaded)
    {
	    var eventBuilder = GetCommonParams();
        eventBuilder.AddParam("timeSinceShopEntered", duration);
        eventBuilder.AddParam("boxArtLoaded", boxArtLoaded);
        SendEvent("shopClosed", eventBuilder);
    }
	
	/// <summary>
	/// ReportTransaction and SerializeTransaction both call this method, so the live event and the
	/// serialized string carry identical fields. Those fields are the common params, the
	/// transaction identifiers, the fixed type and the four category counts.
	/// </summary>
	public DeltaDNA.EventBuilder BuildTransaction(Analytics.TransactionEvent transaction) {
		var eventBuilder = GetCommonParams();
		eventBuilder.AddParam("productID", transaction.ProductID);
		eventBuilder.AddParam("transactionID", transaction.TransactionID);
		eventBuilder.AddParam("transactionType", TRANSACTION_TYPE);
		eventBuilder.AddParam("transactionName", transaction.TransactionName);
		eventBuilder.AddParam("itemType", transaction.ItemType);
		eventBuilder.AddParam("itemName", transaction.ItemName);
		
		eventBuilder.AddParam(MODEL_COUNT, m_ProductCountsCached.m_Models);
		eventBuilder.AddParam(PAINTSET_COUNT, m_ProductCountsCached.m_PaintSets);
		eventBuilder.AddParam(STICKERSET_COUNT, m_ProductCountsCached.m_StickerSets);
		eventBuilder.AddParam(BARGAIN_COUNT, m_ProductCountsCached.m_Bargains);
		return eventBuilder;
	}
    /// <summary>
    /// Returns the event as a JSON string instead of sending it. clientSide picks the event name:
    /// transactionApp, the same name ReportTransaction sends, or transaction when it is false.
    /// </summary>
    public string SerializeTransaction(Analytics.TransactionEvent transaction, bool clientSide=true) {
		var eventBuilder = BuildTransaction(transaction);
        return Analytics_DeltaDNAExtension.SerializeEvent(clientSide ? "transactionApp" : "transaction", eventBuilder);
    }
    public void ReportTransaction(Analytics.TransactionEvent transaction)
    {
		var eventBuilder = BuildTransaction(transaction);
        SendEvent("transactionApp", eventBuilder);
    }

    public void ReportSocial(string socialType, string productID, string photoEffectName, string photoFrameName)
    {
	    var eventBuilder = GetCommonParams();
        eventBuilder.AddParam("socialType", socialType);
        eventBuilder.AddParam("productID", productID);
        eventBuilder.AddParam("photoEffectName", photoEffectName);
        eventBuilder.AddParam("photoFrameName", photoFrameName);
        SendEvent("social", eventBuilder);
    }

    public void ReportMissionStarted(string missionName, bool isTutorial, string missionID = null)
    {
	    var eventBuilder = GetCommonParams();
        eventBuilder.AddParam("missionName", missionName);
        eventBuilder.AddParam("isTutorial", isTutorial);
		// missionID is optional; null or empty leaves the field out of the event.
		if(!string.IsNullOrEmpty(missionID))
        eventBuilder.AddParam("missionID", missionID);
        SendEvent("missionStarted", eventBuilder);
    }

    public void ReportMissionCompleted(string missionName, bool isTutorial, string missionID = null)
    {
	    var eventBuilder = GetCommonParams();
        eventBuilder.AddParam("missionName", missionName);
        eventBuilder.AddParam("isTutorial", isTutorial);
		if(!string.IsNullOrEmpty(missionID))
        	eventBuilder.AddParam("missionID", missionID);

        SendEvent("missionCompleted", eventBuilder);
    }

    public void ReportProductDownloaded(string productID, int downloadTime)
    {
	    var eventBuilder = GetCommonParams();
        eventBuilder.AddParam("productID", productID);
        eventBuilder.AddParam("downloadTime", downloadTime);
        SendEvent("productDownloaded", eventBuilder);
    }

    public void ReportProductDownloadFailed(string url, int version, int progress, string error)
    {
	    var eventBuilder = GetCommonParams();
        eventBuilder.AddParam("url", url);
        eventBuilder.AddParam("version", version);
        eventBuilder.AddParam("progress", progress);
        eventBuilder.AddParam("error", error);
        SendEvent("productDownloadFailed", eventBuilder);
    }

    public void ReportBuildStarted(string productID, string bagId)
    {
	    var eventBuilder = GetCommonParams();
        eventBuilder.AddParam("productID", productID);
        eventBuilder.AddParam("bagId", bagId);
        SendEvent("buildStarted", eventBuilder);
    }

    public void ReportBuildCompleted(string productID, string bagId, int timeSinceBuildStarted)
    {
	    var eventBuilder = GetCommonParams();
        eventBuilder.AddParam("productID", productID);
        eventBuilder.AddParam("bagId", bagId);
        eventBuilder.AddParam("timeSinceBuildStarted", timeSinceBuildStarted);
        SendEvent("buildCompleted", eventBuilder);
    }

    public void ReportBagStarted(string productID, string bagId, int timeSinceBuildStarted)
    {
	    var eventBuilder = GetCommonParams();
        eventBuilder.AddParam("productID", productID);
        eventBuilder.AddParam("bagId", bagId);
        eventBuilder.AddParam("timeSinceBuildStarted", timeSinceBuildStarted);        
        SendEvent("bagStarted", eventBuilder);
    }

    public void ReportBagCompleted(string productID, string bagId, int timeSinceBuildStarted)
    {
	    var eventBuilder = GetCommonParams();
        eventBuilder.AddParam("productID", productID);
        eventBuilder.AddParam("bagId", bagId);
        eventBuilder.AddParam("timeSinceBuildStarted", timeSinceBuildStarted);        
        SendEvent("bagCompleted", eventBuilder);
    }

    public void ReportPaintUsed(string productID, string paintId, string categoryName, bool paintAll, int timeSinceBuildStarted)
    {
	    var eventBuilder = GetCommonParams();
        eventBuilder.AddParam("productID", productID);
        eventBuilder.AddParam("paintId", paintId);
        eventBuilder.AddParam("categoryName", categoryName);
        eventBuilder.AddParam("paintAll", paintAll);
        eventBuilder.AddParam("timeSinceBuildStarted", timeSinceBuildStarted);        
        SendEvent("paintUsed", eventBuilder);
    }

    public void ReportStickerUsed(string productID, string stickerId, string categoryName, int timeSinceBuildStarted)
    {
	    var eventBuilder = GetCommonParams();
        eventBuilder.AddParam("productID", productID);
        eventBuilder.AddParam("stickerId", stickerId);
        eventBuilder.AddParam("categoryName", categoryName);
        eventBuilder.AddParam("timeSinceBuildStarted", timeSinceBuildStarted);        
        SendEvent("stickerUsed", eventBuilder);
    }

    public void ReportPhotoTaken(string productID, int photosTaken, int timeSinceBuildStarted)
    {
	    var eventBuilder = GetCommonParams();
        eventBuilder.AddParam("productID", productID);
        eventBuilder.AddParam("photosTaken", photosTaken);
        eventBuilder.AddParam("timeSinceBuildStarted", timeSinceBuildStarted);        
        SendEvent("photoTaken", eventBuilder);
    }

    public void ReportCollectionEntered()
    {
	    var eventBuilder = GetCommonParams();
		eventBuilder.AddParam(MODEL_COUNT, m_ProductCountsCached.m_Models);
		eventBuilder.AddParam(PAINTSET_COUNT, m_ProductCountsCached.m_PaintSets);
		eventBuilder.AddParam(STICKERSET_COUNT, m_ProductCountsCached.m_StickerSets);
		eventBuilder.AddParam(BARGAIN_COUNT, m_ProductCountsCached.m_Bargains);
        SendEvent("collectionEntered", eventBuilder);
    }

    public void ReportAskForReview(int status)
    {
	    var eventBuilder = GetCommonParams();
        eventBuilder.AddParam("askForReviewStatus", status);
        SendEvent("askForReview", eventBuilder);
    }

    /// <summary>
    /// Both strings are percent-encoded, and parentheses are then encoded by hand because
    /// Uri.EscapeDataString may leave them unescaped. For example, "Foo(x) failed" becomes
    /// "Foo%28x%29%20failed". A null message or stackTrace makes EscapeDataString throw
    /// ArgumentNullException before anything is sent.
    /// </summary>
    public void ReportException(string message, string stackTrace, bool isErrorInsideUnity)
    {
        message = Uri.EscapeDataString(message);
        message = message.Replace("(", "%28");
        message = message.Replace(")", "%29");
        stackTrace = Uri.EscapeDataString(stackTrace);
        stackTrace = stackTrace.Replace("(", "%28");
        stackTrace = stackTrace.Replace(")", "%29");
		
	    var eventBuilder = GetCommonParams();
        eventBuilder.AddParam("message", message);
        eventBuilder.AddParam("stackTrace", stackTrace);
        eventBuilder.AddParam("isErrorInsideUnity", isErrorInsideUnity);
        SendEvent("exception", eventBuilder);
    }

    /// <summary>
    /// Sends one sample of most event types, one after another, with fixed values. The download
    /// time is a random whole number from 1 to 9, because Unity's integer Random.Range excludes its
    /// upper bound.
    /// </summary>
    public void ReportTest()
    {
        ReportGameEnded();
        ReportUIInteraction("MainMenu", "Selected", "GUI");
        ReportOptions("GraphicDetails", "changed");
        ReportAchievement("GoldColor", "Gold color");
        ReportFeatureUnlocked(0,"Print", "Output",-1);
        ReportProductViewed("Milenium Falcon", "SW_MileniumFalcon_Hard");
        ReportShopEntered("ModelShop", "Models", "Models");
        ReportSocial("Facebook", "player.sample", "03_BlackAndWhite", "02_ThinBlack");
        ReportMissionStarted("Skoda Octavia", false);
        ReportMissionCompleted("Skoda Octavia", false);

        ReportProductDownloaded("SkodaOctavia_III", UnityEngine.Random.Range(1,10));
        ReportBuildStarted("SkodaOctavia_III", "TestBag");
        ReportBuildCompleted("SkodaOctavia_III", "TestBag",-1);
        ReportPaintUsed("SkodaOctavia_III", "YellowPaint","test_paints" ,false,-1);
        ReportStickerUsed("SkodaOctavia_III", "TestTicket","test_stickers",-1);
        ReportPhotoTaken("SkodaOctavia_III", 1,-1);
        ReportCollectionEntered();

		var transaction = new Analytics.TransactionEvent();
		transaction.ItemName ="Skoda";
		transaction.ItemType="Car";
		transaction.ProductID = "Skoda_Octavia_III";
		transaction.RealCurrencyAmount = 2000;
		transaction.RealCurrencyType = "CZK";
		transaction.TransactionName = "InApp";
        ReportTransaction(transaction);		
    }
}

/// <summary>
/// Builds the envelope of an event without sending it: event name, user ID, session ID and UTC
/// timestamp, with the params nested under eventParams. The user, session and platform values are
/// read from the SDK singleton at the moment of serializing.
/// </summary>
static class Analytics_DeltaDNAExtension {
	static readonly string EV_KEY_NAME = "eventName";

	static readonly string EV_KEY_USER_ID = "userID";
	
	static readonly string EV_KEY_SESSION_ID = "sessionID";
	
	static readonly string EV_KEY_TIMESTAMP = "eventTimestamp";
	
	static readonly string EV_KEY_PARAMS = "eventParams";

	static readonly string EP_KEY_PLATFORM = "platform";
	
	static readonly string EP_KEY_SDK_VERSION = "sdkVersion";
	/// <summary>
	/// Gives year-month-day, 24-hour time and milliseconds. GetCurrentTimestamp applies it with the
	/// invariant culture, so digits and separators do not change with the device locale.
	/// </summary>
	static readonly string EVENT_TIMESTAMP_FORMAT = "yyyy-MM-dd HH:mm:ss.fff";
	
	/// <summary>
	/// Written as sdkVersion only when the params do not already contain that key.
	/// </summary>
	static readonly string SDK_VERSION = "Unity SDK v3.1.3";
	public static string SerializeEvent(string eventName, DeltaDNA.EventBuilder eventParams)
	{	
		// A null builder is treated as having no parameters, which gives an eventParams object
		// holding only platform and sdkVersion.
		return SerializeEvent(eventName, eventParams==null ? new Dictionary<string, object> () : eventParams.ToDictionary());
	}
		
	public static string SerializeEvent(string eventName, Dictionary<string, object> eventParams)
	{	
		Dictionary<string, object> payload = new Dictionary<string, object>();

		payload[EV_KEY_NAME] = eventName;
		payload[EV_KEY_USER_ID] = Singleton<SDK>.Instance.UserID;
		payload[EV_KEY_SESSION_ID] = Singleton<SDK>.Instance.SessionID;
		payload[EV_KEY_TIMESTAMP] = GetCurrentTimestamp();
		
		// platform and sdkVersion are added only when missing, so values the caller already set
		// are kept. The dictionary passed in is changed in place and placed into the payload as it
		// is.
		if (!eventParams.ContainsKey(EP_KEY_PLATFORM))
		{
			eventParams.Add(EP_KEY_PLATFORM, Singleton<SDK>.Instance.Platform);
		}
		
		if (!eventParams.ContainsKey(EP_KEY_SDK_VERSION))
		{
			eventParams.Add(EP_KEY_SDK_VERSION, SDK_VERSION);
		}
			
		payload[EV_KEY_PARAMS] = eventParams;
		return Json.Serialize(payload);	
	}	
	
	private static string GetCurrentTimestamp()
	{
		return DateTime.UtcNow.ToString(EVENT_TIMESTAMP_FORMAT, CultureInfo.InvariantCulture); 
	}
}
