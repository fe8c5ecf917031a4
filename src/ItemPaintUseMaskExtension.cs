/// <summary>
/// Flag tests on ItemPaint.UseMask.
/// </summary>
public static class ItemPaintUseMaskExtension
{
	/// <summary>
	/// True when the mask has any bit of the flag.
	/// </summary>
	public static bool HasFlag(this ItemPaint.UseMask value, ItemPaint.UseMask flag)
	{
		return (value & flag) != ItemPaint.UseMask.None;
	}

	/// <summary>
	/// True when something uses the paint.
	/// </summary>
	public static bool HasAny(this ItemPaint.UseMask value)
	{
		return value != ItemPaint.UseMask.None;
	}
}
