using UnityEngine;

/// <summary>
/// Placing the sticker projector (an orthographic camera whose view is the sticker) under a screen
/// point of the model.
/// </summary>
public static class StickerUtility
{
	/// <summary>
	/// Distance along the view ray of the model's surface found last; kept while the pointer is off
	/// the model.
	/// </summary>
	private static float m_IntersectionDistance = -1.0f;

	/// <summary>
	/// Puts the projector on the ray through the screen point at the model's surface (the work
	/// group's bounds), turned by rotation degrees about its view and sized to size. alignToModel
	/// projects along the model's axis nearest to the view instead of along the view; keepInFront
	/// steps the projector back out of the bounds so the whole depth of the model is in front of it.
	/// resetIntersectionData forgets the last surface distance (the camera moved).
	/// </summary>
	public static void AlignProjector(Camera projector, Camera camera, Bounds bounds, Vector2 screenPoint, float rotation,
									  float size, bool alignToModel, bool keepInFront, bool resetIntersectionData)
	{
		Ray ray = camera.ScreenPointToRay(screenPoint);

		float distance;
		if (bounds.IntersectRay(ray, out distance))
		{
			m_IntersectionDistance = distance;
		}
		else if (resetIntersectionData || m_IntersectionDistance < 0.0f)
		{
			// Off the model: the depth of the model's centre.
			m_IntersectionDistance = Vector3.Dot(bounds.center - ray.origin, ray.direction);
		}

		Vector3 direction = alignToModel ? NearestAxis(ray.direction) : ray.direction;
		Vector3 position = ray.origin + ray.direction * m_IntersectionDistance;
		if (keepInFront)
		{
			position -= direction * bounds.extents.magnitude;
		}

		projector.orthographic = true;
		projector.orthographicSize = size;
		projector.transform.position = position;
		projector.transform.rotation = Quaternion.LookRotation(direction, camera.transform.up) * Quaternion.Euler(0.0f, 0.0f, rotation);
	}

	static Vector3 NearestAxis(Vector3 direction)
	{
		float x = Mathf.Abs(direction.x);
		float y = Mathf.Abs(direction.y);
		float z = Mathf.Abs(direction.z);
		if (x >= y && x >= z)
		{
			return new Vector3(direction.x < 0.0f ? -1.0f : 1.0f, 0.0f, 0.0f);
		}
		if (y >= z)
		{
			return new Vector3(0.0f, direction.y < 0.0f ? -1.0f : 1.0f, 0.0f);
		}
		return new Vector3(0.0f, 0.0f, direction.z < 0.0f ? -1.0f : 1.0f);
	}
}
