// Stand-in for UnityEngine.Quaternion (the engine is not here): written from the game's callers.
using System;
using System.Globalization;

namespace UnityEngine
{
	// A rotation in the engine's left-handed axes; a * b turns by b first, then by a.
	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		const float Deg2Rad = (float)(Math.PI / 180.0);
		const float Rad2Deg = (float)(180.0 / Math.PI);

		public Quaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		static float Dot(Quaternion a, Quaternion b) { return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w; }

		// Rotation by angle degrees about axis (clockwise seen from the tip of the axis, as in the engine).
		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			Vector3 n = axis.normalized;
			if (n.sqrMagnitude == 0f)
				return identity;
			double half = angle * Deg2Rad * 0.5;
			float s = (float)Math.Sin(half);
			return new Quaternion(n.x * s, n.y * s, n.z * s, (float)Math.Cos(half));
		}

		// Degrees about z, then about x, then about y: the same as AngleAxis(y, up) * AngleAxis(x, right) * AngleAxis(z, forward).
		public static Quaternion Euler(float x, float y, float z)
		{
			double hx = x * Deg2Rad * 0.5, hy = y * Deg2Rad * 0.5, hz = z * Deg2Rad * 0.5;
			float sx = (float)Math.Sin(hx), cx = (float)Math.Cos(hx);
			float sy = (float)Math.Sin(hy), cy = (float)Math.Cos(hy);
			float sz = (float)Math.Sin(hz), cz = (float)Math.Cos(hz);
			return new Quaternion(
				cy * sx * cz + sy * cx * sz,
				sy * cx * cz - cy * sx * sz,
				cy * cx * sz - sy * sx * cz,
				cy * cx * cz + sy * sx * sz);
		}

		public static Quaternion Euler(Vector3 euler) { return Euler(euler.x, euler.y, euler.z); }

		// The Euler angles (degrees, each in 0..360) that Euler() turns back into this rotation.
		public Vector3 eulerAngles
		{
			get
			{
				Quaternion q = Normalized(this);
				float xx = q.x * q.x, yy = q.y * q.y, zz = q.z * q.z;
				float xy = q.x * q.y, xz = q.x * q.z, yz = q.y * q.z;
				float wx = q.w * q.x, wy = q.w * q.y, wz = q.w * q.z;
				// Matrix terms of Ry * Rx * Rz: m12 = -sin(x), m02 / m22 = tan(y), m10 / m11 = tan(z).
				float m12 = 2f * (yz - wx);
				float ex, ey, ez;
				if (Math.Abs(m12) < 0.99999f)
				{
					ex = (float)Math.Asin(-m12);
					ey = (float)Math.Atan2(2f * (xz + wy), 1f - 2f * (xx + yy));
					ez = (float)Math.Atan2(2f * (xy + wz), 1f - 2f * (xx + zz));
				}
				else
				{
					// Looking straight up or down: only y + z (or y - z) is defined, so z is taken as 0.
					ex = m12 < 0f ? Mathf.PI * 0.5f : -Mathf.PI * 0.5f;
					ey = (float)Math.Atan2(-2f * (xz - wy), 1f - 2f * (yy + zz));
					ez = 0f;
				}
				return new Vector3(WrapDegrees(ex * Rad2Deg), WrapDegrees(ey * Rad2Deg), WrapDegrees(ez * Rad2Deg));
			}
			set { this = Euler(value); }
		}

		static float WrapDegrees(float a)
		{
			a %= 360f;
			if (a < 0f) a += 360f;
			if (a >= 360f) a -= 360f;
			return a;
		}

		static Quaternion Normalized(Quaternion q)
		{
			float len = (float)Math.Sqrt(Dot(q, q));
			if (len < 1e-12f)
				return identity;
			return new Quaternion(q.x / len, q.y / len, q.z / len, q.w / len);
		}

		public static Quaternion Inverse(Quaternion q)
		{
			float lenSq = Dot(q, q);
			if (lenSq < 1e-24f)
				return identity;
			float inv = 1f / lenSq;
			return new Quaternion(-q.x * inv, -q.y * inv, -q.z * inv, q.w * inv);
		}

		// The angle in degrees between two rotations.
		public static float Angle(Quaternion a, Quaternion b)
		{
			float dot = Math.Min(Math.Abs(Dot(a, b)), 1f);
			if (dot > 0.999999f)
				return 0f;
			return (float)Math.Acos(dot) * 2f * Rad2Deg;
		}

		public static Quaternion LookRotation(Vector3 forward) { return LookRotation(forward, Vector3.up); }

		// The rotation whose z axis points along forward and whose y axis is as close to upwards as it can be.
		public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
		{
			Vector3 f = forward.normalized;
			if (f.sqrMagnitude == 0f)
				return identity;
			Vector3 r = Vector3.Cross(upwards, f);
			if (r.sqrMagnitude < 1e-12f)
			{
				// Up and forward are parallel: turn the z axis onto forward by the shortest way.
				return FromToRotation(Vector3.forward, f);
			}
			r = r.normalized;
			Vector3 u = Vector3.Cross(f, r);
			return FromAxes(r, u, f);
		}

		public void SetLookRotation(Vector3 view, Vector3 up) { this = LookRotation(view, up); }

		// The shortest rotation that turns the direction from onto the direction to.
		public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
		{
			Vector3 a = fromDirection.normalized;
			Vector3 b = toDirection.normalized;
			if (a.sqrMagnitude == 0f || b.sqrMagnitude == 0f)
				return identity;
			float dot = Vector3.Dot(a, b);
			if (dot < -0.999999f)
			{
				// Opposite directions: half a turn about any axis at right angles to a.
				Vector3 axis = Vector3.Cross(Mathf.Abs(a.x) < 0.9f ? Vector3.right : Vector3.up, a).normalized;
				return new Quaternion(axis.x, axis.y, axis.z, 0f);
			}
			Vector3 c = Vector3.Cross(a, b);
			return Normalized(new Quaternion(c.x, c.y, c.z, 1f + dot));
		}

		// A rotation from the three columns of its matrix (the images of right, up and forward).
		static Quaternion FromAxes(Vector3 r, Vector3 u, Vector3 f)
		{
			float m00 = r.x, m10 = r.y, m20 = r.z;
			float m01 = u.x, m11 = u.y, m21 = u.z;
			float m02 = f.x, m12 = f.y, m22 = f.z;
			float trace = m00 + m11 + m22;
			Quaternion q;
			if (trace > 0f)
			{
				float s = (float)Math.Sqrt(trace + 1f) * 2f;
				q = new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s);
			}
			else if (m00 > m11 && m00 > m22)
			{
				float s = (float)Math.Sqrt(1f + m00 - m11 - m22) * 2f;
				q = new Quaternion(0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s);
			}
			else if (m11 > m22)
			{
				float s = (float)Math.Sqrt(1f + m11 - m00 - m22) * 2f;
				q = new Quaternion((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s);
			}
			else
			{
				float s = (float)Math.Sqrt(1f + m22 - m00 - m11) * 2f;
				q = new Quaternion((m02 + m20) / s, (m12 + m21) / s, 0.25f * s, (m10 - m01) / s);
			}
			return Normalized(q);
		}

		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		// Turns the point (or direction) v by the rotation.
		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			float x2 = q.x * 2f, y2 = q.y * 2f, z2 = q.z * 2f;
			float xx = q.x * x2, yy = q.y * y2, zz = q.z * z2;
			float xy = q.x * y2, xz = q.x * z2, yz = q.y * z2;
			float wx = q.w * x2, wy = q.w * y2, wz = q.w * z2;
			return new Vector3(
				(1f - (yy + zz)) * v.x + (xy - wz) * v.y + (xz + wy) * v.z,
				(xy + wz) * v.x + (1f - (xx + zz)) * v.y + (yz - wx) * v.z,
				(xz - wy) * v.x + (yz + wx) * v.y + (1f - (xx + yy)) * v.z);
		}

		// As in the engine: two rotations are equal when their dot product is above 0.999999.
		public static bool operator ==(Quaternion a, Quaternion b) { return Dot(a, b) > 0.999999f; }
		public static bool operator !=(Quaternion a, Quaternion b) { return !(a == b); }

		public override bool Equals(object other)
		{
			if (!(other is Quaternion)) return false;
			Quaternion o = (Quaternion)other;
			return x.Equals(o.x) && y.Equals(o.y) && z.Equals(o.z) && w.Equals(o.w);
		}

		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1); }

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
		}
	}
}
