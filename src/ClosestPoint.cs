using UnityEngine;

public static class ClosestPoint
{
	/// <summary>
	/// The point of the segment a-b nearest to p.
	/// </summary>
	public static Vector3 PointSegment(Vector3 p, Vector3 a, Vector3 b)
	{
		Vector3 ab = b - a;
		float sqrLength = ab.sqrMagnitude;
		if (sqrLength <= 0.0f)
		{
			return a;
		}
		float t = Mathf.Clamp01(Vector3.Dot(p - a, ab) / sqrLength);
		return a + ab * t;
	}

	/// <summary>
	/// The point of the ray (from its origin on, along dir) nearest to p.
	/// </summary>
	public static Vector3 PointRay(Vector3 p, Vector3 origin, Vector3 dir)
	{
		float sqrLength = dir.sqrMagnitude;
		if (sqrLength <= 0.0f)
		{
			return origin;
		}
		float t = Mathf.Max(Vector3.Dot(p - origin, dir) / sqrLength, 0.0f);
		return origin + dir * t;
	}
}
