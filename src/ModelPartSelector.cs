using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Picks the model's parts from the screen and makes materials shine. It sits on the Game object.
/// The area scan is the screen picture of the work group the picking reads: it is prepared again
/// (after the given number of frames) whenever the camera or the geometry has changed.
/// </summary>
public class ModelPartSelector : MonoBehaviour
{
	/// <summary>
	/// A box in the scene (e.g. a tap point's mesh) whose visibility on the screen is asked for;
	/// m_VisiblePixels receives how many pixels of it can be seen.
	/// </summary>
	public class AdditionalBound
	{
		public Transform m_Transform;
		public Vector3 m_Size;
		public int m_VisiblePixels;
	}

	struct ScanEntry
	{
		public Part m_Part;
		public SubPart m_SubPart;
		public Renderer m_Renderer;
	}

	/// <summary>
	/// How long a material shines, in seconds.
	/// </summary>
	public float m_ShineDuration = 0.5f;

	private List<ScanEntry> m_Scan = new List<ScanEntry>();
	private Coroutine m_ScanRequest;

	private Material m_ShineTarget;
	private Color m_ShineOriginalColor;
	private Coroutine m_Shine;

	private Model model { get { return Game.Instance != null ? Game.Instance.Model : null; } }

	private Camera worldCamera { get { return GameCamera.Instance != null ? GameCamera.Instance.WorldCamera : Camera.main; } }

	/// <summary>
	/// Prepares the area scan of the work group after the given number of frames.
	/// </summary>
	public void PrepareRenderTextureForAreaScan(int delayFrames)
	{
		if (m_ScanRequest != null)
		{
			StopCoroutine(m_ScanRequest);
		}

		if (delayFrames <= 0 || !gameObject.activeInHierarchy)
		{
			m_ScanRequest = null;
			PrepareAreaScan();
			return;
		}

		m_ScanRequest = StartCoroutine(_PrepareRenderTextureForAreaScan(delayFrames));
	}

	/// <summary>
	/// The scan takes the parts of the given group (the work group for null) as they are drawn
	/// now.
	/// </summary>
	public void PrepareTelrotroModelCurrentVisibility(Group group)
	{
		PrepareAreaScan(group);
	}

	/// <summary>
	/// The visible part under a screen position, with the sub-part and material slot hit; null
	/// when no part of the work group is there.
	/// </summary>
	public Part GetClosestPart(Vector3 screenPos, out SubPart subPart, out int materialIndex)
	{
		subPart = null;
		materialIndex = -1;

		Camera camera = worldCamera;
		if (camera == null)
			return null;

		if (m_Scan.Count == 0)
		{
			PrepareAreaScan();
		}

		Ray ray = camera.ScreenPointToRay(screenPos);

		Part closest = null;
		float closestDistance = float.MaxValue;

		for (int i = 0; i < m_Scan.Count; ++i)
		{
			ScanEntry entry = m_Scan[i];
			if (entry.m_Part == null || entry.m_Renderer == null || !entry.m_Renderer.enabled)
				continue;

			Bounds rendererBounds = entry.m_Renderer.bounds;
			if (!rendererBounds.IntersectRay(ray))
				continue;

			float distance = (rendererBounds.center - ray.origin).sqrMagnitude;
			if (distance < closestDistance)
			{
				closestDistance = distance;
				closest = entry.m_Part;
				subPart = entry.m_SubPart;
				materialIndex = 0;
			}
		}

		return closest;
	}

	/// <summary>
	/// The target material takes the shine's colour (white without one, as for the animated parts'
	/// highlight) for a moment and gets its own back.
	/// </summary>
	public void ShineOnMaterial(Material target, Material shine)
	{
		StopAllEffects();

		if (target == null || !gameObject.activeInHierarchy)
			return;

		m_ShineTarget = target;
		m_ShineOriginalColor = target.color;
		m_Shine = StartCoroutine(_Shine(shine != null ? shine.color : Color.white));
	}

	public void StopAllEffects()
	{
		if (m_Shine != null)
		{
			StopCoroutine(m_Shine);
			m_Shine = null;
		}

		if (m_ShineTarget != null)
		{
			m_ShineTarget.color = m_ShineOriginalColor;
			m_ShineTarget = null;
		}
	}

	/// <summary>
	/// Fills m_VisiblePixels of each box: the pixels its projection covers on the screen, or 0 when
	/// it is behind the camera, off the screen, or hidden behind a part of the work group.
	/// </summary>
	public Coroutine CheckAdditionalPartsVisibility(List<AdditionalBound> additionalBounds)
	{
		return StartCoroutine(_CheckAdditionalPartsVisibility(additionalBounds));
	}

	IEnumerator _CheckAdditionalPartsVisibility(List<AdditionalBound> additionalBounds)
	{
		// The scan is read once the frame's drawing is done.
		yield return new WaitForEndOfFrame();

		Camera camera = worldCamera;
		PrepareAreaScan();

		for (int i = 0; i < additionalBounds.Count; ++i)
		{
			AdditionalBound ab = additionalBounds[i];
			ab.m_VisiblePixels = 0;

			if (camera == null || ab.m_Transform == null)
				continue;

			Vector3 center = ab.m_Transform.position;
			Vector3 screen = camera.WorldToScreenPoint(center);
			if (screen.z <= 0.0f || screen.x < 0.0f || screen.y < 0.0f || screen.x > Screen.width || screen.y > Screen.height)
				continue;

			if (IsHidden(camera, center))
				continue;

			Vector3 edge = camera.WorldToScreenPoint(center + camera.transform.right * ab.m_Size.magnitude * 0.5f);
			float radius = Mathf.Max(1.0f, (edge - screen).magnitude);
			ab.m_VisiblePixels = Mathf.Max(1, Mathf.RoundToInt(Mathf.PI * radius * radius));
		}
	}

	IEnumerator _PrepareRenderTextureForAreaScan(int delayFrames)
	{
		for (int i = 0; i < delayFrames; ++i)
		{
			yield return null;
		}

		m_ScanRequest = null;
		PrepareAreaScan();
	}

	IEnumerator _Shine(Color shineColor)
	{
		float time = 0.0f;
		while (time < m_ShineDuration && m_ShineTarget != null)
		{
			// Up to the shine's colour and back down.
			float t = Mathf.Sin(Mathf.PI * time / m_ShineDuration);
			m_ShineTarget.color = m_ShineOriginalColor * (1.0f - t) + shineColor * t;
			time += Time.deltaTime;
			yield return null;
		}

		m_Shine = null;
		StopAllEffects();
	}

	void PrepareAreaScan()
	{
		PrepareAreaScan(null);
	}

	void PrepareAreaScan(Group group)
	{
		m_Scan.Clear();

		if (group == null)
		{
			group = model != null ? model.WorkGroup : null;
		}

		if (group == null)
			return;

		for (int i = 0; i < group.parts.Count; ++i)
		{
			Part part = group.parts[i];
			if (part == null)
				continue;

			m_Scan.Add(new ScanEntry { m_Part = part, m_SubPart = null, m_Renderer = part.renderer });

			for (int j = 0; j < part.SubParts.Count; ++j)
			{
				m_Scan.Add(new ScanEntry { m_Part = part, m_SubPart = part.SubParts[j], m_Renderer = part.SubParts[j].renderer });
			}
		}
	}

	/// <summary>
	/// A point is hidden when the line from the camera to it passes through a part of the scan
	/// that lies nearer.
	/// </summary>
	bool IsHidden(Camera camera, Vector3 point)
	{
		Vector3 origin = camera.transform.position;
		Vector3 toPoint = point - origin;
		float distance = toPoint.magnitude;
		Ray ray = new Ray(origin, toPoint / Mathf.Max(distance, 0.0001f));

		for (int i = 0; i < m_Scan.Count; ++i)
		{
			if (m_Scan[i].m_Renderer == null || !m_Scan[i].m_Renderer.enabled)
				continue;

			Bounds rendererBounds = m_Scan[i].m_Renderer.bounds;
			Vector3 min = rendererBounds.min;
			Vector3 max = rendererBounds.max;
			// The box the point sits in does not hide it.
			if (point.x >= min.x && point.x <= max.x && point.y >= min.y && point.y <= max.y && point.z >= min.z && point.z <= max.z)
				continue;

			if (rendererBounds.IntersectRay(ray) && (rendererBounds.center - origin).magnitude < distance)
				return true;
		}

		return false;
	}
}
