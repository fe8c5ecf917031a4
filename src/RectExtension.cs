using UnityEngine;

public static class RectExtension
{
	/// <summary>
	/// The rectangle grown by d on every side; the centre stays.
	/// </summary>
	public static Rect Inflate(this Rect rect, float d)
	{
		return new Rect(rect.x - d, rect.y - d, rect.width + 2.0f * d, rect.height + 2.0f * d);
	}

	/// <summary>
	/// The rectangle shrunk by d on every side; the centre stays.
	/// </summary>
	public static Rect Deflate(this Rect rect, float d)
	{
		return rect.Inflate(-d);
	}
}
