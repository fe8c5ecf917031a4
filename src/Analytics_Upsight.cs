/*
 * Maps the same set of game events onto the base class's SendEvent. That method takes an event
 * name, the user ID, three text slots, an integer value and a final integer. Each Report method
 * decides which of its arguments fill the slots. It turns booleans and numbers into text such as
 * isTutorial_True where a slot needs a string, and passes 0 as the value when there is nothing to
 * count. UserID and the country code come from the two-argument constructor; the parameterless one
 * leaves UserID at 0 and the country null.
 */
using UnityEngine;

public class Analytics_Upsight : Analytics_UpsightBase
{
	/// <summary>
	/// The key is a static property because the constructor initializer below cannot reach instance
	/// members when passing it to the base.
	/// </summary>
	public static string APIKey {
		get {
			return "YOUR_UPSIGHT_API_KEY";
		}
	}

	public ulong UserID { get; set; }

	private const string SERVER_URL = "http://api.geo.kontagent.net/api/v1/";
	private const string TEST_SERVER_URL = "http://test-server.kontagent.com/api/v1/";

	private string m_CountryCode;  

	/// <summary>
	/// Every instance passes through this constructor, including the two-argument one via this(),
	/// so Test is always set to false.
	/// </summary>
	public Analytics_Upsight() : base(SERVER_URL, TEST_SERVER_URL, APIKey)
	{
		Test = false;
	}

	/// <summary>
	/// Base setup runs first through this(); UserID and the country code are assigned afterwards.
	/// </summary>
	public Analytics_Upsight(ulong userID, string countryCode) : this() 
    {       
        UserID = userID;
		m_CountryCode = countryCode;
    }

    public void ReportNewPlayer()
    {
		// The country code goes in the second text slot; it is null if the parameterless
		// constructor was used.
		SendEvent("newPlayer", UserID, "countryCode", m_CountryCode, null, 0, 1); 
    }

    public void ReportClientDevice(string device)
    {        
        SendEvent("clientDevice", UserID, "device", device, null, 0, 1);
    }
	
	public void ReportGameStarted()
	{
		SendEvent("gameStarted", UserID, "root", null, null, 0, 1);
	}

    public void ReportGameEnded()
    {
		SendEvent("gameEnded", UserID, "root", null, null, 0, 1);
    }

    public void ReportUIInteraction(string uiName, string uiAction, string uiType, string uiLocation = null)
    {
		SendEvent("uiInteraction", UserID, uiName, uiAction, uiLocation, 0, 1);
    }

    public void ReportOptions(string option, string action)
    {
		SendEvent("options", UserID, option, action, null, 0, 1);
    }

    public void ReportAchievement(string achievementID, string achievementName)
    {
		SendEvent("achievement", UserID, achievementID, achievementName, null, 0, 1);
    }

    public void ReportFeatureUnlocked(int tutorialProgress, string featureName, string featureType, int timeSinceBuildStarted)
    {
		// tutorialProgress becomes the numeric value, and featureType and featureName fill the
		// first two text slots in that order.
		SendEvent("featureUnlocked", UserID, featureType, featureName, null, tutorialProgress, 1);
    }

    public void ReportProductViewed(string viewedProductType, string viewedProductID)
    {
		SendEvent("productViewed", UserID, viewedProductType, viewedProductID, null, 0, 1);
    }

    public void ReportShopEntered(string shopID, string shopType, string shopName)
    {
		SendEvent("shopEntered", UserID, shopName, shopType, null, 0, 1);
    }

    public void ReportShopClosed(int duration, bool boxArtLoaded)
    {
		// The boolean is folded into the first text slot, for example boxArtLoaded_True, while
		// duration takes the numeric slot with the literal "duration" as its label.
		SendEvent("shopClosed", UserID, "boxArtLoaded_"+boxArtLoaded.ToString(), "duration", null, duration, 1);
    }

    public void ReportTransaction(Analytics.TransactionEvent transactionData)
    {
		// The transaction ID goes in the third text slot, and the numeric slot is 0.
		SendEvent("transaction", UserID, transactionData.ProductID, transactionData.TransactionName, transactionData.TransactionID, 0, 1);
    }

    public void ReportSocial(string socialType, string productID, string photoEffect, string photoFrame)
    {
		SendEvent("social", UserID, socialType, productID, photoEffect, 0, 1);
    }

    public void ReportMissionStarted(string missionName, bool isTutorial, string missionID = null)
    {
		SendEvent("missionStarted", UserID, missionName, "isTutorial_"+isTutorial.ToString(), null, 0, 1);
    }

    public void ReportMissionCompleted(string missionName, bool isTutorial, string missionID = null)
    {
		SendEvent("missionCompleted", UserID, missionName, "isTutorial_"+isTutorial.ToString(), null, 0, 1);
    }

    public void ReportProductDownloaded(string productID, int downloadTime)
    {
		SendEvent("productDownloaded", UserID, productID, null, null, downloadTime, 1);
    }

    public void ReportProductDownloadFailed(string url, int version, int progress, string error)
    {
		// version becomes text such as version_3, the error goes in the third slot and progress
		// takes the numeric slot.
		SendEvent("productDownloadFailed", UserID, url, "version_"+version.ToString(), error, progress, 1);
    }

    public void ReportBuildStarted(string productID, string bagId)
    {
		SendEvent("buildStarted", UserID, productID, bagId, null, 0, 1);
    }

    public void ReportBuildCompleted(string productID, string bagId, int timeSinceBuildStarted)
    {
		SendEvent("buildCompleted", UserID, productID, bagId, null, timeSinceBuildStarted, 1);
    }

    public void ReportBagStarted(string productID,string bagId, int timeSinceBuildStarted)
    {
		SendEvent("bagStarted", UserID, productID, bagId, null, timeSinceBuildStarted, 1);
    }

    public void ReportBagCompleted(string productID, string bagId, int timeSinceBuildStarted)
    {        
        SendEvent("bagCompleted", UserID, productID, bagId, null, timeSinceBuildStarted, 1);
    }

    public void ReportPaintUsed(string productID, string paintId, string categoryName, bool paintAll, int timeSinceBuildStarted)
    {
		SendEvent("paintUsed", UserID, productID, categoryName, paintId, timeSinceBuildStarted, 1);
    }

    public void ReportStickerUsed(string productID, string stickerId, string categoryName, int timeSinceBuildStarted)
    {
		SendEvent("stickerUsed", UserID, productID, categoryName, stickerId, timeSinceBuildStarted, 1);
    }

    public void ReportPhotoTaken(string productID, int photosTaken, int timeSinceBuildStarted)
    {
		// photosTaken is the numeric value; the build time is not sent.
		SendEvent("photoTaken", UserID, productID, null, null, photosTaken, 1);
    }
	
    public void ReportCollectionEntered()
    {
		SendEvent("collectionEntered", UserID, "root", null, null, 0, 1);
    }

    public void ReportAskForReview(int status)
    {
		// This is the only event whose final argument is 0 instead of 1, and status is sent as the
		// numeric value.
		SendEvent("askForReview", UserID, "askForReview", null, null, status, 0);
    }

    public void ReportException (string message, string stackTrace, bool isErrorInsideUnity)
    {
        
    }    
}
