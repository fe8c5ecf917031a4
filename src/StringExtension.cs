/// <summary>
/// Ordinal prefix and suffix tests: no culture rules, so they are fast and give the same answer
/// on every device.
/// </summary>
public static class StringExtension
{
	public static bool FastStartsWith(this string s, string prefix)
	{
		return s.StartsWith(prefix, System.StringComparison.Ordinal);
	}

	public static bool FastEndsWith(this string s, string suffix)
	{
		return s.EndsWith(suffix, System.StringComparison.Ordinal);
	}
}
