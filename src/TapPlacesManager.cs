using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The book's hit areas, in the book's own space (centred on the spine):
/// the resize and close buttons at the top corners, the two pages, and a margin at each side of
/// the book where a swipe can start. An area can be moved, scaled and switched off; a point is
/// given the first active area it falls in, buttons before pages, and the last answer is kept.
/// </summary>
public class TapPlacesManager
{
	public enum E_TapPlaceType
	{
		None,
		MovePlace,
		ClosePlace,
		PageLeft,
		PageRight,
		BookLeft,
		BookRightTouch
	}

	class TapPlace
	{
		public E_TapPlaceType m_Type;
		public Rect m_Rect;
		public Vector2 m_Shift = Vector2.zero;
		public float m_Scale = 1.0f;
		public bool m_Active = true;

		/// <summary>
		/// The area moved by its shift and scaled about its centre.
		/// </summary>
		public Rect rect
		{
			get
			{
				Vector2 size = m_Rect.size * m_Scale;
				Vector2 center = m_Rect.center + m_Shift;
				return new Rect(center.x - size.x * 0.5f, center.y - size.y * 0.5f, size.x, size.y);
			}
		}
	}

	// Buttons are a square of 8% of the book width; the side margins 10% of it.
	private const float buttonSizeFactor = 0.08f;
	private const float marginFactor = 0.1f;

	private List<TapPlace> m_Places = new List<TapPlace>();
	private E_TapPlaceType m_LastRequestResult = E_TapPlaceType.None;

	public void InitPlaces(Bounds inBookBounds)
	{
		float width = inBookBounds.size.x;
		float height = inBookBounds.size.y;
		float halfWidth = width * 0.5f;
		float halfHeight = height * 0.5f;
		float button = width * buttonSizeFactor;
		float margin = width * marginFactor;

		m_Places.Clear();
		// Order matters: the buttons lie over the pages' corners and win.
		AddPlace(E_TapPlaceType.MovePlace, new Rect(halfWidth - button * 0.5f, halfHeight - button * 0.5f, button, button));
		AddPlace(E_TapPlaceType.ClosePlace, new Rect(-halfWidth - button * 0.5f, halfHeight - button * 0.5f, button, button));
		AddPlace(E_TapPlaceType.PageLeft, new Rect(-halfWidth, -halfHeight, halfWidth, height));
		AddPlace(E_TapPlaceType.PageRight, new Rect(0.0f, -halfHeight, halfWidth, height));
		AddPlace(E_TapPlaceType.BookLeft, new Rect(-halfWidth - margin, -halfHeight, margin, height));
		AddPlace(E_TapPlaceType.BookRightTouch, new Rect(halfWidth, -halfHeight, margin, height));

		// The close button belongs to the open book; the book switches it on when it opens.
		ActiveTapPlace(E_TapPlaceType.ClosePlace, false);

		m_LastRequestResult = E_TapPlaceType.None;
	}

	public void SetTapPlaceShift(E_TapPlaceType type, Vector2 shift)
	{
		TapPlace place = FindPlace(type);
		if (place != null)
		{
			place.m_Shift = shift;
		}
	}

	public void SetTapPlaceScale(E_TapPlaceType type, float scale)
	{
		TapPlace place = FindPlace(type);
		if (place != null)
		{
			place.m_Scale = scale;
		}
	}

	public void ActiveTapPlace(E_TapPlaceType type, bool active)
	{
		TapPlace place = FindPlace(type);
		if (place != null)
		{
			place.m_Active = active;
		}
	}

	/// <summary>
	/// The area under a point of the book's space (z is ignored).
	/// </summary>
	public E_TapPlaceType GetTapPlaceType(Vector3 localPos)
	{
		m_LastRequestResult = E_TapPlaceType.None;

		Vector2 point = new Vector2(localPos.x, localPos.y);
		for (int i = 0; i < m_Places.Count; ++i)
		{
			if (m_Places[i].m_Active && m_Places[i].rect.Contains(point))
			{
				m_LastRequestResult = m_Places[i].m_Type;
				break;
			}
		}

		return m_LastRequestResult;
	}

	public E_TapPlaceType GetLastRequestResult()
	{
		return m_LastRequestResult;
	}

	/// <summary>
	/// Outlines the active areas, transformed to the world by the book's matrix.
	/// </summary>
	public void DebugRender(Matrix4x4 localToWorld)
	{
		for (int i = 0; i < m_Places.Count; ++i)
		{
			if (!m_Places[i].m_Active)
				continue;

			Rect r = m_Places[i].rect;
			Vector3 a = localToWorld.MultiplyPoint(new Vector3(r.xMin, r.yMin));
			Vector3 b = localToWorld.MultiplyPoint(new Vector3(r.xMax, r.yMin));
			Vector3 c = localToWorld.MultiplyPoint(new Vector3(r.xMax, r.yMax));
			Vector3 d = localToWorld.MultiplyPoint(new Vector3(r.xMin, r.yMax));

			Debug.DrawLine(a, b, Color.green);
			Debug.DrawLine(b, c, Color.green);
			Debug.DrawLine(c, d, Color.green);
			Debug.DrawLine(d, a, Color.green);
		}
	}

	void AddPlace(E_TapPlaceType type, Rect rect)
	{
		TapPlace place = new TapPlace();
		place.m_Type = type;
		place.m_Rect = rect;
		m_Places.Add(place);
	}

	TapPlace FindPlace(E_TapPlaceType type)
	{
		return m_Places.Find(p => p.m_Type == type);
	}
}
