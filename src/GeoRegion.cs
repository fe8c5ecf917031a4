/// <summary>
/// Selects the regional variant of date and time formats: Europe, or the American one (for
/// French, the Canadian one).
/// </summary>
public enum GeoRegion
{
	Europe,
	America,
}
