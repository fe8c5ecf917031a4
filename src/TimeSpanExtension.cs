using UnityEngine;

public static class TimeSpanExtension
{
	/// <summary>
	/// The span in its largest whole unit: the count, then the unit's singular or plural text of
	/// DateTimeExtension (e.g. 3 and the HOURS text); under a second, the NOW text.
	/// </summary>
	public static string ToAdaptiveString(this System.TimeSpan span, GeoRegion region)
	{
		double seconds = System.Math.Abs(span.TotalSeconds);
		if (seconds < 1.0) return TextDatabase.Localize[DateTimeExtension.NOW];
		if (seconds < 60.0) return Format((int)seconds, DateTimeExtension.SECOND, DateTimeExtension.SECONDS);

		double minutes = seconds / 60.0;
		if (minutes < 60.0) return Format((int)minutes, DateTimeExtension.MINUTE, DateTimeExtension.MINUTES);

		double hours = minutes / 60.0;
		if (hours < 24.0) return Format((int)hours, DateTimeExtension.HOUR, DateTimeExtension.HOURS);

		double days = hours / 24.0;
		if (days < 7.0) return Format((int)days, DateTimeExtension.DAY, DateTimeExtension.DAYS);
		if (days < 30.0) return Format((int)(days / 7.0), DateTimeExtension.WEEK, DateTimeExtension.WEEKS);

		return Format((int)(days / 30.0), DateTimeExtension.MONTH, DateTimeExtension.MONTHS);
	}

	private static string Format(int count, int singularID, int pluralID)
	{
		return string.Format("{0} {1}", count, TextDatabase.Localize[count == 1 ? singularID : pluralID]);
	}
}
