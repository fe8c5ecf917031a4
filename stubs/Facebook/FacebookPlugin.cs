// Stand-in for the studio's Facebook plugin (FacebookPlugin, login and posting through the Facebook SDK): written from
// the game's callers (GuiViewPopupShare, GuiMenuFbTest). Nobody is ever logged in: Init succeeds, Login fails, and
// every request fails with the state FAILED (a post tells its callback so). Nothing goes to the network. The calls
// are yielded by coroutines, so each returns an IEnumerator that ends at once.
using System;
using System.Collections;

public class FacebookPlugin : SocialPlugin {
	const string NOT_AVAILABLE = "Facebook is not available in this build";

	static FacebookPlugin s_Instance;

	public static FacebookPlugin Instance {
		get {
			if (s_Instance == null)
				s_Instance = new FacebookPlugin();
			return s_Instance;
		}
	}

	public bool IsLoggedIn { get { return false; } }

	public bool HasPermission(string permission) { return false; }

	public IEnumerator Init() {
		PluginState = State.SUCCESS;
		LastError = null;
		yield break;
	}

	public IEnumerator Login(string scopes) {
		Fail();
		yield break;
	}

	public IEnumerator LoadFriends() {
		Fail();
		yield break;
	}

	public IEnumerator PostStatus(string text) {
		Fail();
		yield break;
	}

	public IEnumerator PostImage(string text, byte[] png) {
		Fail();
		yield break;
	}

	public IEnumerator PostImage(string text, byte[] image, string target, Action<State, string> callback) {
		Fail();
		if (callback != null)
			callback(PluginState, LastError);
		yield break;
	}

	public IEnumerator AppRequest(string text, int maxRecipients) {
		Fail();
		yield break;
	}

	void Fail() {
		PluginState = State.FAILED;
		LastError = NOT_AVAILABLE;
	}
}
