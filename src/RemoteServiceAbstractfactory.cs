/// <summary>
/// Hands out a new Google Play service on every call.
/// </summary>
static public class RemoteServiceAbstractfactory
{
	static public IRemoteService GetService()
	{
		return new GooglePlayService();
	}
}
