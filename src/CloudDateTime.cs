using System;

/// <summary>
/// The clock the cloud's dates are compared with. No reply of the cloud carries the server's time, so it is the
/// device clock.
/// </summary>
public static class CloudDateTime
{
	public static DateTime UtcNow
	{
		get { return DateTime.UtcNow; }
	}

	public static DateTime Today
	{
		get { return DateTime.Today; }
	}
}
