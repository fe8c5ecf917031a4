// Stand-in for the wrapper over Prime31's Etcetera plugin (Etcetera: a web page in an in-app browser, the
// rate-this-app prompt): written from the game's callers. The calls are recorded; nothing opens.
using System.Collections.Generic;

public static class Etcetera {
	// One line a call: "ShowWeb URL", "AskForReview TITLE".
	public static readonly List<string> Calls = new List<string>();

	public static void ShowWeb(string url) { Calls.Add("ShowWeb " + url); }

	public static void AskForReview(string title, string message, int launchesUntilPrompt, int hoursUntilFirstPrompt, bool isAmazonAppStore) {
		Calls.Add("AskForReview " + title);
	}
}
