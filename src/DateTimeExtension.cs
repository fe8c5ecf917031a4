/*
 * Formats DateTime values as localized text and converts them to and from Unix epoch seconds. The
 * integer constants are keys into TextDatabase.Localize. Some keys give text used directly or
 * through string.Format. Others give .NET format strings, which DateFormatString and
 * TimeFormatString choose by GameLanguage and GeoRegion and which ToDateString and ToTimeString
 * pass to DateTime.ToString. Relative forms compare against CloudDateTime.Today or
 * CloudDateTime.UtcNow, and ToTimeFromDateString hands its span to
 * TimeSpanExtension.ToAdaptiveString.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;
// ReSharper disable CognitiveComplexity

public static class DateTimeExtension
{
	/// <summary>
	/// Kind is Utc, so FromEpoch returns UTC values.
	/// </summary>
	public static readonly DateTime EpochStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	/// <summary>
	/// These are lookup keys, not numbers to compute with; ToDaysString relies on SUNDAY through
	/// SATURDAY being consecutive, adding DayOfWeek (Sunday 0 to Saturday 6) to SUNDAY.
	/// </summary>
	public const int NOW 		= 99900500;
	public const int X_Y_AGO 	= 99900501;
	public const int TODAY      = 99900502;
	public const int YESTERDAY  = 99900503;
	public const int TOMORROW   = 99900504;

	public const int SECOND     = 99900505;
	public const int SECONDS    = 99900506;
	public const int MINUTE     = 99900507;
	public const int MINUTES    = 99900508;
	public const int HOUR       = 99900509;
	public const int HOURS      = 99900510;
	public const int DAY        = 99900511;
	public const int DAYS       = 99900512;
	public const int WEEK  	    = 99900513;
	public const int WEEKS      = 99900514;
	public const int MONTH      = 99900515;
	public const int MONTHS     = 99900516;

	public const int DAY_AGO    = 99900517;
	public const int DAYS_AGO   = 99900518;
	public const int WEEK_AGO   = 99900519;
	public const int WEEKS_AGO  = 99900520;
	public const int MONTH_AGO  = 99900521;
	public const int MONTHS_AGO = 99900522;
	public const int YEAR_AGO   = 99900523;
	public const int YEARS_AGO  = 99900524;

	public const int SUNDAY     = 99900600;
	public const int MONDAY     = 99900601;
	public const int TUESDAY    = 99900602;
	public const int WEDNESDAY  = 99900603;
	public const int THURSDAY   = 99900604;
	public const int FRIDAY     = 99900605;
	public const int SATURDAY   = 99900606;

	/// <summary>
	/// Each pair holds the long-date key at index 0 and the short-date key at index 1, matching the
	/// index DateFormatString picks.
	/// </summary>
	public static readonly int[] DATE_INVARIANT       = new[] { 99900000, 99900100 };
	public static readonly int[] DATE_ENGLISH_EUROPE  = new[] { 99900001, 99900101 };
	public static readonly int[] DATE_ENGLISH_AMERICA = new[] { 99900002, 99900102 };
	public static readonly int[] DATE_GERMAN          = new[] { 99900003, 99900103 };
	public static readonly int[] DATE_FRENCH_EUROPE   = new[] { 99900004, 99900104 };
	public static readonly int[] DATE_FRENCH_CANADA   = new[] { 99900005, 99900105 };
	public static readonly int[] DATE_ITALIAN         = new[] { 99900006, 99900106 };
	public static readonly int[] DATE_SPANISH_EUROPE  = new[] { 99900007, 99900107 };
	public static readonly int[] DATE_SPANISH_AMERICA = new[] { 99900008, 99900108 };
	public static readonly int[] DATE_RUSSIAN         = new[] { 99900009, 99900109 };
	public static readonly int[] DATE_JAPANESE        = new[] { 99900010, 99900110 };
	public static readonly int[] DATE_CHINESE         = new[] { 99900011, 99900111 };
	public static readonly int[] DATE_KOREAN          = new[] { 99900012, 99900112 };

	public const int TIME_INVARIANT       = 99900200;
	public const int TIME_ENGLISH_EUROPE  = 99900201;
	public const int TIME_ENGLISH_AMERICA = 99900202;
	public const int TIME_GERMAN          = 99900203;
	public const int TIME_FRENCH_EUROPE   = 99900204;
	public const int TIME_FRENCH_CANADA   = 99900205;
	public const int TIME_ITALIAN         = 99900206;
	public const int TIME_SPANISH_EUROPE  = 99900207;
	public const int TIME_SPANISH_AMERICA = 99900208;
	public const int TIME_RUSSIAN         = 99900209;
	public const int TIME_JAPANESE        = 99900210;
	public const int TIME_CHINESE         = 99900211;
	public const int TIME_KOREAN          = 99900212;

	/// <summary> Timestamp → Epoch </summary>
	public static double ToEpoch(this DateTime @this)
	{
		// DateTime subtraction compares ticks without converting Kind, so a Local value is
		// measured as though it were UTC; times before 1970 give a negative result.
		return (@this - EpochStart).TotalSeconds;
	}

	/// <summary> Epoch → Timestamp </summary>
	public static DateTime FromEpoch(double epoch)
	{
		return EpochStart + TimeSpan.FromSeconds(epoch);
	}

	/// <summary>
	/// The Optional and DefaultParameterValue attributes make showTime default to true and region
	/// to Europe, as ordinary default parameters would; date and time are joined as "date, time".
	/// </summary>
	public static string ToLongString(this DateTime @this, [Optional, DefaultParameterValue(true)] bool showTime, [Optional, DefaultParameterValue(GeoRegion.Europe)] GeoRegion region)
	{
		return showTime ? string.Format("{0}, {1}", @this.ToDateString(true, region), @this.ToTimeString(region)) : @this.ToDateString(true, region);	
	}

	public static string ToShortString(this DateTime @this, [Optional, DefaultParameterValue(true)] bool showTime, [Optional, DefaultParameterValue(GeoRegion.Europe)] GeoRegion region)
	{
		return showTime ? string.Format("{0}, {1}", @this.ToDateString(false, region), @this.ToTimeString(region)) : @this.ToDateString(false, region);	
	}

	public static string ToDateString(this DateTime @this, bool longDate, [Optional, DefaultParameterValue(GeoRegion.Europe)] GeoRegion region)
	{
		// Only the format pattern follows TextDatabase.Language; month and day names the pattern
		// produces still follow the current .NET culture.
		return @this.ToString(DateFormatString(TextDatabase.Language, longDate, region));
	}

	public static string ToTimeString(this DateTime @this, [Optional, DefaultParameterValue(GeoRegion.Europe)] GeoRegion region)
	{
		return @this.ToString(TimeFormatString(TextDatabase.Language, region));
	}

	public static string ToDaysString(this DateTime @this)
	{
		// Whole days from today, negative for the past: a date three days ago gives -3 and returns
		// its weekday name, while one eight days ahead falls through to the short date.
		var days = Mathf.RoundToInt((float) (@this.Date - CloudDateTime.Today).TotalDays);
		if (days >= -7 && days < -1) return TextDatabase.Localize[SUNDAY+(int) @this.DayOfWeek];
		if (days == -1) return TextDatabase.Localize[YESTERDAY];
		if (days ==  0) return TextDatabase.Localize[TODAY    ];
		if (days ==  1) return TextDatabase.Localize[TOMORROW ];
		// Weekday names cover -7 to -2 and 2 to 7, so a date exactly a week away on either side
		// still shows a weekday.
		if (days >   1 && days <= 7) return TextDatabase.Localize[SUNDAY+(int)@this.DayOfWeek];

		return @this.ToShortString(false, GeoRegion.Europe);
	}

	public static string ToTimeUnitsAgoString(this DateTime @this)
	{
		// Truncated whole days since the date; future dates give zero or less and read as today.
		var days = (int)(CloudDateTime.Today - @this.Date).TotalDays;
		if (days <= 0) return TextDatabase.Localize[TODAY    ];
		// Example: 1 day uses DAY_AGO, 5 days uses DAYS_AGO with 5 filled into the text.
		if (days <   7) return days > 1 ? string.Format(TextDatabase.Localize[DAYS_AGO ], days) : string.Format(TextDatabase.Localize[DAY_AGO ], days);
		if (days <  28)
		{
			// Example: 20 days gives 20 / 7 = 2, so WEEKS_AGO with 2.
			var weeks = Mathf.Clamp(days / 7, 1, 4);
			return weeks > 1 ? string.Format(TextDatabase.Localize[WEEKS_AGO], weeks) : string.Format(TextDatabase.Localize[WEEK_AGO], weeks);
		}
		if (days < 365)
		{
			// Integer division by 30, then clamped: 28 days gives 0, raised to 1 month, and 364
			// days gives 12, held to 11.
			var months = Mathf.Clamp(days / 30, 1, 11);
			return months > 1 ? string.Format(TextDatabase.Localize[MONTHS_AGO], months) : string.Format(TextDatabase.Localize[MONTH_AGO], months);
		}
		else
		{
			// Example: 800 days gives 2 and YEARS_AGO; 365 to 729 days give 1 and YEAR_AGO.
			var years = days / 365;
			return years > 1 ? string.Format(TextDatabase.Localize[YEARS_AGO], years) : string.Format(TextDatabase.Localize[YEAR_AGO], years);
		}
	}

	public static string ToTimeOrDateString(this DateTime @this, [Optional, DefaultParameterValue(GeoRegion.Europe)] GeoRegion region)
	{
		var days = Mathf.RoundToInt((float) (@this.Date - CloudDateTime.Today).TotalDays);
		// Shows only the time when the date is today, otherwise the short date.
		return days == 0 ? @this.ToTimeString(region) : @this.ToDateString(false, region);
	}

	public static string ToTimeFromNowString(this DateTime @this, [Optional, DefaultParameterValue(GeoRegion.Europe)] GeoRegion region)
	{
		return ToTimeFromDateString(@this, CloudDateTime.UtcNow, region);
	}

	public static string ToTimeFromDateString(this DateTime @this, DateTime date, [Optional, DefaultParameterValue(GeoRegion.Europe)] GeoRegion region)
	{
		var ago = @this > date;
		// The span is never negative, so past and future times at equal distance give the same
		// text.
		var span = ago ? @this - date : date - @this;
		return TimeSpanExtension.ToAdaptiveString(span, region);
	}

	public static string DateFormatString(GameLanguage language, bool longDate, [Optional, DefaultParameterValue(GeoRegion.Europe)] GeoRegion region)
	{
		// Long dates read slot 0 of the chosen pair, short dates slot 1.
		var index = longDate ? 0 : 1;
		int format;
		// Languages with regional variants use the first key only when region is exactly Europe;
		// any other region takes the second. Unlisted languages fall to the invariant keys.
		switch (language)
		{
			case GameLanguage.English: format = region == GeoRegion.Europe ? DATE_ENGLISH_EUROPE [index] : DATE_ENGLISH_AMERICA[index]; break;
			case GameLanguage.German : format = DATE_GERMAN         [index]; break;
			case GameLanguage.French : format = region == GeoRegion.Europe ? DATE_FRENCH_EUROPE [index] : DATE_FRENCH_CANADA [index]; break;
			case GameLanguage.Italian: format = DATE_ITALIAN        [index]; break;
			case GameLanguage.Spanish: format = region == GeoRegion.Europe ? DATE_SPANISH_EUROPE[index] : DATE_SPANISH_AMERICA[index]; break;
			case GameLanguage.Portuguese: format = region == GeoRegion.Europe ? DATE_SPANISH_EUROPE[index] : DATE_SPANISH_AMERICA[index]; break;
			case GameLanguage.Russian: format = DATE_RUSSIAN        [index]; break;
			case GameLanguage.Japanese: format = DATE_JAPANESE       [index]; break;
			case GameLanguage.Chinese: format = DATE_CHINESE        [index]; break;
			case GameLanguage.Korean : format = DATE_KOREAN         [index]; break;
			case GameLanguage.Czech : format = region == GeoRegion.Europe ? DATE_ENGLISH_EUROPE[index] : DATE_ENGLISH_AMERICA[index]; break;
			default:                      format = DATE_INVARIANT       [index]; break;
		}
		// Returns the localized format pattern itself, not a formatted date.
		return TextDatabase.Localize[format];
	}

	public static string TimeFormatString(GameLanguage language, [Optional, DefaultParameterValue(GeoRegion.Europe)] GeoRegion region)
	{
		int format;
		// Same language and region choice as DateFormatString, with one key per language.
		switch (language)
		{
			case GameLanguage.English: format = region == GeoRegion.Europe ? TIME_ENGLISH_EUROPE : TIME_ENGLISH_AMERICA; break;
			case GameLanguage.German : format = TIME_GERMAN;          break;
			case GameLanguage.French : format = region == GeoRegion.Europe ? TIME_FRENCH_EUROPE : TIME_FRENCH_CANADA ; break;
			case GameLanguage.Italian: format = TIME_ITALIAN;         break;
			case GameLanguage.Spanish: format = region == GeoRegion.Europe ? TIME_SPANISH_EUROPE : TIME_SPANISH_AMERICA; break;
			case GameLanguage.Portuguese: format = region == GeoRegion.Europe ? TIME_SPANISH_EUROPE : TIME_SPANISH_AMERICA; break;
			case GameLanguage.Russian: format = TIME_RUSSIAN;         break;
			case GameLanguage.Japanese: format = TIME_JAPANESE;         break;
			case GameLanguage.Chinese: format = TIME_CHINESE;         break;
			case GameLanguage.Korean : format = TIME_KOREAN;          break;
			case GameLanguage.Czech : format = region == GeoRegion.Europe ? TIME_ENGLISH_EUROPE : TIME_ENGLISH_AMERICA; break;
			default:                      format = TIME_INVARIANT;          break;
		}

		return TextDatabase.Localize[format];
	}
}
