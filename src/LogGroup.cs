/// <summary>
/// Groups of log messages that can be switched on and off one by one (Log.EnableGroup).
/// </summary>
public enum LogGroup
{
	Telrotro,
	TextDatabase,
	AnimEvents,
}
