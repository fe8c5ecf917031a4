// Stand-in for Prime31's Play Game Services plugin (PlayGameServices, the calls into Google Play games on Android):
// written from the game's callers. Nobody is ever signed in: authenticate answers through
// GPGManager.authenticationFailedEvent on a later frame, as the plugin answers from the native side. The achievement
// calls are recorded and send nothing. Cloud state data is kept in memory, one string per key.
using System.Collections.Generic;

public static class PlayGameServices {
	static readonly Dictionary<int, string> s_StateData = new Dictionary<int, string>();

	// What the game asked of the plugin, one line a call ("unlockAchievement ID", "showAchievements", ...).
	public static readonly List<string> Calls = new List<string>();

	public static void authenticate() {
		Calls.Add("authenticate");
		GPGManager.RaiseLater(GPGManager.RaiseAuthenticationFailed, "Google Play games sign-in is not available in this build");
	}

	public static bool isSignedIn() { return false; }

	public static void showAchievements() { Calls.Add("showAchievements"); }

	public static void unlockAchievement(string achievementId, bool showsCompletionNotification) { Calls.Add("unlockAchievement " + achievementId); }

	public static void setAchievementSteps(string achievementId, int numSteps) { Calls.Add("setAchievementSteps " + achievementId + " " + numSteps); }

	// The achievements loaded at sign-in: none, as nobody signs in.
	public static List<GPGAchievementMetadata> getAllAchievementMetadata() { return new List<GPGAchievementMetadata>(); }

	public static string stateDataForKey(int key) {
		string data;
		return s_StateData.TryGetValue(key, out data) ? data : null;
	}

	public static void setStateData(string data, int key) { s_StateData[key] = data; }

	public static void updateCloudDataForKey(int key, bool useRemoteDataForConflictResolution) { Calls.Add("updateCloudDataForKey " + key); }
}
