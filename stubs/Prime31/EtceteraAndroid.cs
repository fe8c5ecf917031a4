// Stand-in for Prime31's Etcetera plugin for Android (EtceteraAndroid: native dialogs, the rate-this-app prompt):
// written from the game's callers. The prompt's button titles are kept; nothing is shown.
public static class EtceteraAndroid {
	public static string[] ReviewButtonTitles { get; private set; }

	public static void askForReviewSetButtonTitles(string openMarketButton, string remindLaterButton, string dontAskButton) {
		ReviewButtonTitles = new string[] { openMarketButton, remindLaterButton, dontAskButton };
	}
}
