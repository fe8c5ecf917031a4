using DeltaDNA;

/// <summary>
/// Drives the DeltaDNA SDK: Init starts it once with the live or the test environment key, and
/// SendEvent records an event through it (the SDK sends its queue itself). Before Init the SDK
/// drops events.
/// </summary>
public abstract class Analytics_DeltaDNABase
{
	private string m_EnvironmentKey;
	private string m_EnvironmentTestKey;
	private string m_CollectUrl;
	private string m_EngageUrl;

	/// <summary>
	/// Turns on the SDK's debug logging.
	/// </summary>
	public bool IsDebugMode { get; set; }

	/// <summary>
	/// Starts the SDK with the test environment key instead of the live one.
	/// </summary>
	public bool Test { get; set; }

	/// <summary>
	/// Lets the SDK send its own newPlayer event on the first run.
	/// </summary>
	public bool OnFirstRunSendNewPlayerEvent { get; set; }

	protected Analytics_DeltaDNABase(string envKey, string envTestKey, string collectUrl, string engageUrl)
	{
		m_EnvironmentKey = envKey;
		m_EnvironmentTestKey = envTestKey;
		m_CollectUrl = collectUrl;
		m_EngageUrl = engageUrl;
	}

	/// <summary>
	/// A null user id lets the SDK generate one; a null version sends the game's build version.
	/// The settings are read here, so they must be set before Init.
	/// </summary>
	public virtual void Init(string userID, string version)
	{
		SDK sdk = Singleton<SDK>.Instance;
		if (sdk.IsInitialised)
			return;

		sdk.ClientVersion = string.IsNullOrEmpty(version) ? BuildInfo.Version.Version() : version;
		sdk.Settings.DebugMode = IsDebugMode;
		sdk.Settings.OnFirstRunSendNewPlayerEvent = OnFirstRunSendNewPlayerEvent;
		sdk.StartSDK(Test ? m_EnvironmentTestKey : m_EnvironmentKey, m_CollectUrl, m_EngageUrl, string.IsNullOrEmpty(userID) ? SDK.AUTO_GENERATED_USER_ID : userID);
	}

	protected void SendEvent(string name, EventBuilder eventBuilder)
	{
		Singleton<SDK>.Instance.RecordEvent(name, eventBuilder);
	}
}
