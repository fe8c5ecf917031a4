namespace Cloud
{
	/// <summary>
	/// The HTTP status of a request's reply. None means no reply came (no connection or a timeout);
	/// any other status keeps its number.
	/// </summary>
	public enum E_HttpResultCode
	{
		None = 0,
		OK = 200,
		Forbidden = 403,
		ExpectationFailed = 417,
	}
}
