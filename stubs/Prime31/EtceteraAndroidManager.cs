// Stand-in for Prime31's EtceteraAndroidManager (Etcetera plugin for Android): the static events the rate-this-app
// prompt raises with the player's answer; written from the game's callers. No prompt is shown, so none is raised.
using System;

public static class EtceteraAndroidManager {
	public static event Action askForReviewWillOpenMarketEvent;
	public static event Action askForReviewRemindMeLaterEvent;
	public static event Action askForReviewDontAskAgainEvent;
}
