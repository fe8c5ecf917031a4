// Stand-in for the wrapper over Prime31's Etcetera plugin (Etcetera: a web page in an in-app browser, the
// rate-this-app prompt): written from the game's callers. Nothing opens: each page (its URL) and each prompt (its
// texts and EtceteraAndroid's button titles) is shown in the program's output, as a player would see where it goes.
using System;

public static class Etcetera {
	public static void ShowWeb(string url) { Console.WriteLine("web page: " + url); }

	public static void AskForReview(string title, string message, int launchesUntilPrompt, int hoursUntilFirstPrompt, bool isAmazonAppStore) {
		string[] buttons = EtceteraAndroid.ReviewButtonTitles;
		Console.WriteLine("review prompt: " + title + ": " + message + (buttons != null ? " [" + string.Join(" | ", buttons) + "]" : ""));
	}
}
