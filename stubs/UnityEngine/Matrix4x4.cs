// Stand-in for UnityEngine.Matrix4x4 (the engine is not here): written from the game's callers.
using System;

namespace UnityEngine
{
	// mRC is row R, column C; points are column vectors (M * p), as in the engine.
	public struct Matrix4x4
	{
		public float m00, m10, m20, m30;
		public float m01, m11, m21, m31;
		public float m02, m12, m22, m32;
		public float m03, m13, m23, m33;

		public static Matrix4x4 identity
		{
			get
			{
				Matrix4x4 m = new Matrix4x4();
				m.m00 = 1f; m.m11 = 1f; m.m22 = 1f; m.m33 = 1f;
				return m;
			}
		}

		/// <summary>
		/// The flat 0..15 indexer below is private in this stub, unlike Unity, where this[int
		/// index] is public, so callers here can reach the elements only through this row and
		/// column form.
		/// </summary>
		public float this[int row, int column]
		{
			get { return this[row + column * 4]; }
			set { this[row + column * 4] = value; }
		}

		// Column-major index: 0..3 is the first column.
		float this[int index]
		{
			get
			{
				switch (index)
				{
					case 0: return m00; case 1: return m10; case 2: return m20; case 3: return m30;
					case 4: return m01; case 5: return m11; case 6: return m21; case 7: return m31;
					case 8: return m02; case 9: return m12; case 10: return m22; case 11: return m32;
					case 12: return m03; case 13: return m13; case 14: return m23; case 15: return m33;
					default: throw new IndexOutOfRangeException("Invalid matrix index!");
				}
			}
			set
			{
				switch (index)
				{
					case 0: m00 = value; break; case 1: m10 = value; break; case 2: m20 = value; break; case 3: m30 = value; break;
					case 4: m01 = value; break; case 5: m11 = value; break; case 6: m21 = value; break; case 7: m31 = value; break;
					case 8: m02 = value; break; case 9: m12 = value; break; case 10: m22 = value; break; case 11: m32 = value; break;
					case 12: m03 = value; break; case 13: m13 = value; break; case 14: m23 = value; break; case 15: m33 = value; break;
					default: throw new IndexOutOfRangeException("Invalid matrix index!");
				}
			}
		}

		// Translation * rotation * scale.
		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			float x2 = q.x * 2f, y2 = q.y * 2f, z2 = q.z * 2f;
			float xx = q.x * x2, yy = q.y * y2, zz = q.z * z2;
			float xy = q.x * y2, xz = q.x * z2, yz = q.y * z2;
			float wx = q.w * x2, wy = q.w * y2, wz = q.w * z2;
			Matrix4x4 m = new Matrix4x4();
			m.m00 = (1f - (yy + zz)) * s.x; m.m01 = (xy - wz) * s.y; m.m02 = (xz + wy) * s.z; m.m03 = pos.x;
			m.m10 = (xy + wz) * s.x; m.m11 = (1f - (xx + zz)) * s.y; m.m12 = (yz - wx) * s.z; m.m13 = pos.y;
			m.m20 = (xz - wy) * s.x; m.m21 = (yz + wx) * s.y; m.m22 = (1f - (xx + yy)) * s.z; m.m23 = pos.z;
			m.m33 = 1f;
			return m;
		}

		// Perspective projection as the engine builds it (OpenGL clip space, the camera looking down -z).
		public static Matrix4x4 Perspective(float fov, float aspect, float zNear, float zFar)
		{
			float f = 1f / (float)Math.Tan(fov * Mathf.Deg2Rad * 0.5f);
			float depth = zNear - zFar;
			Matrix4x4 m = new Matrix4x4();
			m.m00 = f / aspect;
			m.m11 = f;
			m.m22 = (zFar + zNear) / depth;
			m.m23 = 2f * zFar * zNear / depth;
			m.m32 = -1f;
			return m;
		}

		// Orthographic projection as the engine builds it (OpenGL clip space, the camera looking down -z).
		public static Matrix4x4 Ortho(float left, float right, float bottom, float top, float zNear, float zFar)
		{
			Matrix4x4 m = new Matrix4x4();
			m.m00 = 2f / (right - left);
			m.m03 = -(right + left) / (right - left);
			m.m11 = 2f / (top - bottom);
			m.m13 = -(top + bottom) / (top - bottom);
			m.m22 = -2f / (zFar - zNear);
			m.m23 = -(zFar + zNear) / (zFar - zNear);
			m.m33 = 1f;
			return m;
		}

		// The general inverse (cofactors over the determinant); a singular matrix gives the zero matrix, as in the engine.
		public Matrix4x4 inverse
		{
			get
			{
				double a00 = m00, a01 = m01, a02 = m02, a03 = m03;
				double a10 = m10, a11 = m11, a12 = m12, a13 = m13;
				double a20 = m20, a21 = m21, a22 = m22, a23 = m23;
				double a30 = m30, a31 = m31, a32 = m32, a33 = m33;

				double b00 = a00 * a11 - a01 * a10;
				double b01 = a00 * a12 - a02 * a10;
				double b02 = a00 * a13 - a03 * a10;
				double b03 = a01 * a12 - a02 * a11;
				double b04 = a01 * a13 - a03 * a11;
				double b05 = a02 * a13 - a03 * a12;
				double b06 = a20 * a31 - a21 * a30;
				double b07 = a20 * a32 - a22 * a30;
				double b08 = a20 * a33 - a23 * a30;
				double b09 = a21 * a32 - a22 * a31;
				double b10 = a21 * a33 - a23 * a31;
				double b11 = a22 * a33 - a23 * a32;

				double det = b00 * b11 - b01 * b10 + b02 * b09 + b03 * b08 - b04 * b07 + b05 * b06;
				Matrix4x4 r = new Matrix4x4();
				if (det == 0.0 || double.IsNaN(det))
					return r;
				double inv = 1.0 / det;

				r.m00 = (float)((a11 * b11 - a12 * b10 + a13 * b09) * inv);
				r.m01 = (float)((-a01 * b11 + a02 * b10 - a03 * b09) * inv);
				r.m02 = (float)((a31 * b05 - a32 * b04 + a33 * b03) * inv);
				r.m03 = (float)((-a21 * b05 + a22 * b04 - a23 * b03) * inv);
				r.m10 = (float)((-a10 * b11 + a12 * b08 - a13 * b07) * inv);
				r.m11 = (float)((a00 * b11 - a02 * b08 + a03 * b07) * inv);
				r.m12 = (float)((-a30 * b05 + a32 * b02 - a33 * b01) * inv);
				r.m13 = (float)((a20 * b05 - a22 * b02 + a23 * b01) * inv);
				r.m20 = (float)((a10 * b10 - a11 * b08 + a13 * b06) * inv);
				r.m21 = (float)((-a00 * b10 + a01 * b08 - a03 * b06) * inv);
				r.m22 = (float)((a30 * b04 - a31 * b02 + a33 * b00) * inv);
				r.m23 = (float)((-a20 * b04 + a21 * b02 - a23 * b00) * inv);
				r.m30 = (float)((-a10 * b09 + a11 * b07 - a12 * b06) * inv);
				r.m31 = (float)((a00 * b09 - a01 * b07 + a02 * b06) * inv);
				r.m32 = (float)((-a30 * b03 + a31 * b01 - a32 * b00) * inv);
				r.m33 = (float)((a20 * b03 - a21 * b01 + a22 * b00) * inv);
				return r;
			}
		}

		// The full 4x4 transform with the divide by w (for projection matrices).
		public Vector3 MultiplyPoint(Vector3 p)
		{
			float x = m00 * p.x + m01 * p.y + m02 * p.z + m03;
			float y = m10 * p.x + m11 * p.y + m12 * p.z + m13;
			float z = m20 * p.x + m21 * p.y + m22 * p.z + m23;
			float w = m30 * p.x + m31 * p.y + m32 * p.z + m33;
			w = 1f / w;
			return new Vector3(x * w, y * w, z * w);
		}

		// An affine transform: the bottom row is taken as (0, 0, 0, 1).
		public Vector3 MultiplyPoint3x4(Vector3 p)
		{
			return new Vector3(
				m00 * p.x + m01 * p.y + m02 * p.z + m03,
				m10 * p.x + m11 * p.y + m12 * p.z + m13,
				m20 * p.x + m21 * p.y + m22 * p.z + m23);
		}

		// A direction: the translation is ignored.
		public Vector3 MultiplyVector(Vector3 v)
		{
			return new Vector3(
				m00 * v.x + m01 * v.y + m02 * v.z,
				m10 * v.x + m11 * v.y + m12 * v.z,
				m20 * v.x + m21 * v.y + m22 * v.z);
		}

		public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
		{
			Matrix4x4 r = new Matrix4x4();
			for (int i = 0; i < 4; i++)
				for (int j = 0; j < 4; j++)
					r[i, j] = a[i, 0] * b[0, j] + a[i, 1] * b[1, j] + a[i, 2] * b[2, j] + a[i, 3] * b[3, j];
			return r;
		}
	}
}
