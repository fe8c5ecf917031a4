/// <summary>
/// Steps a camera alignment back and forth through its enum. Next wraps Bottom to Left, or to
/// Custom when allowCustom is set. Previous maps Custom to Bottom, and Left to Bottom unless
/// allowCustom is set. Every other step adds or subtracts one. ToTextID returns the raw integer
/// value.
/// </summary>
public static class E_CameraAlignExtension
{
	public static E_CameraAlign Previous(this E_CameraAlign @this, bool allowCustom = false)
	{
		if (@this == E_CameraAlign.Custom) {
			return E_CameraAlign.Bottom;
		}

		if (!allowCustom && @this == E_CameraAlign.Left) {
			return E_CameraAlign.Bottom;
		}

		return @this - 1;
	}

	public static E_CameraAlign Next(this E_CameraAlign @this, bool allowCustom = false)
	{
		if (@this == E_CameraAlign.Bottom) {
			return (allowCustom) ? E_CameraAlign.Custom : E_CameraAlign.Left;
		}

		return @this + 1;
	}

	public static int ToTextID(this E_CameraAlign @this)
	{
		return (int)@this;
	}
}
