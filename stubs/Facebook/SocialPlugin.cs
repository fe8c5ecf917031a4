// Stand-in for the studio's social plugin base (SocialPlugin, the state of the last call into a social network's
// native SDK): written from the game's callers (GuiViewPopupShare, GuiMenuFbTest).
public abstract class SocialPlugin {
	public enum State {
		SUCCESS,
		USER_CANCELED,
		FAILED
	}

	// How the last call ended, and its error text.
	public State PluginState { get; protected set; }
	public string LastError { get; protected set; }
}
