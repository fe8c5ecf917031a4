using UnityEngine;

/// <summary>
/// Screen-space helpers for a bounds' eight corners.
/// </summary>
public static class CameraUtils
{
	/// <summary>
	/// Writes the eight world corners of the bounds into vertices (made when it has not eight).
	/// </summary>
	public static void GetBoundingVertices(Bounds bounds, ref Vector3[] vertices)
	{
		if (vertices == null || vertices.Length != 8)
		{
			vertices = new Vector3[8];
		}
		for (int i = 0; i < 8; ++i)
		{
			vertices[i] = bounds.center + Vector3.Scale(bounds.size, DebugDraw.BOX_CORNER[i]);
		}
	}

	/// <summary>
	/// Turns each world point into screen pixels, z being its depth in front of the camera.
	/// </summary>
	public static void ProjectBoundsIntoScreenCoords(ref Vector3[] vertices, Camera camera)
	{
		for (int i = 0; i < vertices.Length; ++i)
		{
			vertices[i] = camera.WorldToScreenPoint(vertices[i]);
		}
	}

	/// <summary>
	/// The lowest and the highest screen point.
	/// </summary>
	public static void FindMinAndMaxFromScreenAABBsVertical(Vector3[] vertices, out Vector3 min, out Vector3 max)
	{
		min = max = vertices[0];
		for (int i = 1; i < vertices.Length; ++i)
		{
			if (vertices[i].y < min.y) min = vertices[i];
			if (vertices[i].y > max.y) max = vertices[i];
		}
	}

	/// <summary>
	/// The leftmost and the rightmost screen point.
	/// </summary>
	public static void FindMinAndMaxFromScreenAABBsHorizontal(Vector3[] vertices, out Vector3 min, out Vector3 max)
	{
		min = max = vertices[0];
		for (int i = 1; i < vertices.Length; ++i)
		{
			if (vertices[i].x < min.x) min = vertices[i];
			if (vertices[i].x > max.x) max = vertices[i];
		}
	}

	/// <summary>
	/// The screen point deepest in the view.
	/// </summary>
	public static Vector3 FindFurthermostPoint(Vector3[] vertices)
	{
		Vector3 furthest = vertices[0];
		for (int i = 1; i < vertices.Length; ++i)
		{
			if (vertices[i].z > furthest.z) furthest = vertices[i];
		}
		return furthest;
	}

	/// <summary>
	/// The vertical field of view (degrees) that takes in size at distance, looking at center.
	/// </summary>
	public static float GetFOVtoObserve(Vector3 center, float size, float distance)
	{
		return 2.0f * Mathf.Atan2(size * 0.5f, distance) * Mathf.Rad2Deg;
	}
}
