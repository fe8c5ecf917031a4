// Stand-in for UnityEngine.Collider, BoxCollider, SphereCollider, CapsuleCollider and RaycastHit (the engine is not here): written from the game's callers; ray casts against the shapes are real maths.
using System;

namespace UnityEngine {
	public struct RaycastHit {
		internal Vector3 m_Point, m_Normal;
		internal float m_Distance;
		internal Collider m_Collider;

		public Vector3 point { get { return m_Point; } }
		public Vector3 normal { get { return m_Normal; } }
		public float distance { get { return m_Distance; } }
		public Collider collider { get { return m_Collider; } }
	}

	public class Collider : Component {
		[SerializeField] bool m_Enabled = true;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

		// A ray that starts inside the shape does not hit it, as in the player.
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) {
			hitInfo = new RaycastHit();
			if (!m_Enabled || !gameObject.activeInHierarchy) return false;
			Vector3 dir = ray.direction.normalized;
			if (dir == Vector3.zero) return false;
			float t;
			Vector3 normal;
			if (!Intersect(ray.origin, dir, out t, out normal) || t < 0f || t > maxDistance) return false;
			hitInfo.m_Distance = t;
			hitInfo.m_Point = ray.origin + dir * t;
			hitInfo.m_Normal = normal;
			hitInfo.m_Collider = this;
			return true;
		}

		// The nearest entry along origin + dir * t (dir unit length, world space).
		internal virtual bool Intersect(Vector3 origin, Vector3 dir, out float t, out Vector3 normal) {
			t = 0f;
			normal = Vector3.zero;
			return false;
		}

		// A normal of the collider's local space carried to world space (by the inverse transpose).
		internal Vector3 NormalToWorld(Vector3 n) {
			Matrix4x4 w2l = transform.worldToLocalMatrix;
			return new Vector3(
				w2l.m00 * n.x + w2l.m10 * n.y + w2l.m20 * n.z,
				w2l.m01 * n.x + w2l.m11 * n.y + w2l.m21 * n.z,
				w2l.m02 * n.x + w2l.m12 * n.y + w2l.m22 * n.z).normalized;
		}

		internal static float MaxAbs(float a, float b) { return Math.Max(Math.Abs(a), Math.Abs(b)); }

		// Ray against a sphere; false when the origin is inside.
		internal static bool RaySphere(Vector3 origin, Vector3 dir, Vector3 center, float radius, out float t) {
			t = 0f;
			Vector3 oc = origin - center;
			float c = Vector3.Dot(oc, oc) - radius * radius;
			if (c <= 0f) return false;
			float b = Vector3.Dot(oc, dir);
			float h = b * b - c;
			if (h < 0f) return false;
			t = -b - (float)Math.Sqrt(h);
			return t >= 0f;
		}
	}

	// An oriented box: the ray is carried into the collider's local space, where the box is axis-aligned.
	public class BoxCollider : Collider {
		[SerializeField] Vector3 m_Center = Vector3.zero;
		[SerializeField] Vector3 m_Size = Vector3.one;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public Vector3 size { get { return m_Size; } set { m_Size = value; } }

		internal override bool Intersect(Vector3 origin, Vector3 dir, out float t, out Vector3 normal) {
			t = 0f;
			normal = Vector3.zero;
			Matrix4x4 w2l = transform.worldToLocalMatrix;
			// The local direction is not normalised, so the parameter t stays the world distance.
			Vector3 o = w2l.MultiplyPoint3x4(origin) - m_Center;
			Vector3 d = w2l.MultiplyVector(dir);
			Vector3 half = new Vector3(Math.Abs(m_Size.x), Math.Abs(m_Size.y), Math.Abs(m_Size.z)) * 0.5f;
			float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
			int axis = -1;
			float sign = 0f;
			for (int i = 0; i < 3; i++) {
				float oi = o[i], di = d[i], hi = half[i];
				if (Math.Abs(di) < 1e-12f) {
					if (oi < -hi || oi > hi) return false;
					continue;
				}
				float t1 = (-hi - oi) / di, t2 = (hi - oi) / di;
				float s = -1f;
				if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; s = 1f; }
				if (t1 > tMin) { tMin = t1; axis = i; sign = s; }
				if (t2 < tMax) tMax = t2;
				if (tMin > tMax) return false;
			}
			if (axis < 0 || tMin < 0f) return false;
			t = tMin;
			Vector3 n = Vector3.zero;
			n[axis] = sign;
			normal = NormalToWorld(n);
			return true;
		}
	}

	// A sphere stays a sphere: its radius grows with the largest scale axis.
	public class SphereCollider : Collider {
		[SerializeField] Vector3 m_Center = Vector3.zero;
		[SerializeField] float m_Radius = 0.5f;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public float radius { get { return m_Radius; } set { m_Radius = value; } }

		internal override bool Intersect(Vector3 origin, Vector3 dir, out float t, out Vector3 normal) {
			normal = Vector3.zero;
			Vector3 s = transform.lossyScale;
			Vector3 c = transform.TransformPoint(m_Center);
			float r = Math.Abs(m_Radius) * Math.Max(Math.Abs(s.x), MaxAbs(s.y, s.z));
			if (!RaySphere(origin, dir, c, r, out t)) return false;
			normal = (origin + dir * t - c).normalized;
			return true;
		}
	}

	// A capsule along the local axis `direction` (0 x, 1 y, 2 z): the height follows that axis's scale, the radius the
	// larger of the other two.
	public class CapsuleCollider : Collider {
		[SerializeField] Vector3 m_Center = Vector3.zero;
		[SerializeField] float m_Radius = 0.5f;
		[SerializeField] float m_Height = 2f;
		[SerializeField] int m_Direction = 1;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public float radius { get { return m_Radius; } set { m_Radius = value; } }
		public float height { get { return m_Height; } set { m_Height = value; } }
		public int direction { get { return m_Direction; } set { m_Direction = value; } }

		internal override bool Intersect(Vector3 origin, Vector3 dir, out float t, out Vector3 normal) {
			t = 0f;
			normal = Vector3.zero;
			int ax = m_Direction < 0 || m_Direction > 2 ? 1 : m_Direction;
			Vector3 s = transform.lossyScale;
			float axisScale = Math.Abs(s[ax]);
			float r = Math.Abs(m_Radius) * MaxAbs(s[(ax + 1) % 3], s[(ax + 2) % 3]);
			float halfSegment = Math.Max(0f, Math.Abs(m_Height) * axisScale * 0.5f - r);
			Vector3 localAxis = Vector3.zero;
			localAxis[ax] = 1f;
			Vector3 axisWorld = transform.TransformDirection(localAxis).normalized;
			Vector3 c = transform.TransformPoint(m_Center);
			Vector3 pa = c - axisWorld * halfSegment, pb = c + axisWorld * halfSegment;

			if ((origin - ClosestOnSegment(origin, pa, pb)).sqrMagnitude <= r * r) return false;

			float best = float.PositiveInfinity;
			float ts;
			if (RaySphere(origin, dir, pa, r, out ts) && ts < best) best = ts;
			if (RaySphere(origin, dir, pb, r, out ts) && ts < best) best = ts;
			// The side of the cylinder between the two end spheres.
			Vector3 ba = pb - pa, oa = origin - pa;
			float baba = Vector3.Dot(ba, ba), bard = Vector3.Dot(ba, dir), baoa = Vector3.Dot(ba, oa);
			float rdoa = Vector3.Dot(dir, oa), oaoa = Vector3.Dot(oa, oa);
			float a = baba - bard * bard;
			if (baba > 0f && a > 1e-12f) {
				float b = baba * rdoa - baoa * bard;
				float cc = baba * oaoa - baoa * baoa - r * r * baba;
				float h = b * b - a * cc;
				if (h >= 0f) {
					float tc = (-b - (float)Math.Sqrt(h)) / a;
					float y = baoa + tc * bard;
					if (tc >= 0f && y > 0f && y < baba && tc < best) best = tc;
				}
			}
			if (float.IsPositiveInfinity(best)) return false;
			t = best;
			Vector3 p = origin + dir * t;
			normal = (p - ClosestOnSegment(p, pa, pb)).normalized;
			return true;
		}

		static Vector3 ClosestOnSegment(Vector3 p, Vector3 a, Vector3 b) {
			Vector3 ab = b - a;
			float len2 = Vector3.Dot(ab, ab);
			if (len2 <= 0f) return a;
			float k = Math.Max(0f, Math.Min(1f, Vector3.Dot(p - a, ab) / len2));
			return a + ab * k;
		}
	}
}
