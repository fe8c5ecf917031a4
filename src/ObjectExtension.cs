/// <summary>
/// Reference tests that skip UnityEngine.Object's overloaded == (which also asks whether the
/// object was destroyed).
/// </summary>
public static class ObjectExtension
{
	public static bool FastIsNull(this UnityEngine.Object o)
	{
		return ReferenceEquals(o, null);
	}

	public static bool FastEquals(this UnityEngine.Object a, UnityEngine.Object b)
	{
		return ReferenceEquals(a, b);
	}
}
