// Stand-in for UnityEngine.Matrix4x4: 4x4 transform matrices (mRC = row R, column C; points are columns), computed for real.
using System;
using System.Globalization;

namespace UnityEngine
{
	[Serializable]
	public struct Matrix4x4 : IEquatable<Matrix4x4>
	{
		public float m00, m01, m02, m03;
		public float m10, m11, m12, m13;
		public float m20, m21, m22, m23;
		public float m30, m31, m32, m33;

		// Matrix that scales by s, then rotates by q, then moves by pos.
		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			Vector3 r = q * new Vector3(s.x, 0f, 0f);
			Vector3 u = q * new Vector3(0f, s.y, 0f);
			Vector3 f = q * new Vector3(0f, 0f, s.z);
			Matrix4x4 m = new Matrix4x4();
			m.m00 = r.x; m.m01 = u.x; m.m02 = f.x; m.m03 = pos.x;
			m.m10 = r.y; m.m11 = u.y; m.m12 = f.y; m.m13 = pos.y;
			m.m20 = r.z; m.m21 = u.z; m.m22 = f.z; m.m23 = pos.z;
			m.m33 = 1f;
			return m;
		}

		// Object-to-world matrix placed at "from", its forward (Z) looking at "to", its up as close to "up" as it can be.
		public static Matrix4x4 LookAt(Vector3 from, Vector3 to, Vector3 up)
		{
			return TRS(from, Quaternion.LookRotation(to - from, up), Vector3.one);
		}

		private float Get(int r, int c)
		{
			switch (r * 4 + c)
			{
				case 0: return m00; case 1: return m01; case 2: return m02; case 3: return m03;
				case 4: return m10; case 5: return m11; case 6: return m12; case 7: return m13;
				case 8: return m20; case 9: return m21; case 10: return m22; case 11: return m23;
				case 12: return m30; case 13: return m31; case 14: return m32; default: return m33;
			}
		}

		private static Matrix4x4 FromArray(double[] a)
		{
			Matrix4x4 m = new Matrix4x4();
			m.m00 = (float)a[0]; m.m01 = (float)a[1]; m.m02 = (float)a[2]; m.m03 = (float)a[3];
			m.m10 = (float)a[4]; m.m11 = (float)a[5]; m.m12 = (float)a[6]; m.m13 = (float)a[7];
			m.m20 = (float)a[8]; m.m21 = (float)a[9]; m.m22 = (float)a[10]; m.m23 = (float)a[11];
			m.m30 = (float)a[12]; m.m31 = (float)a[13]; m.m32 = (float)a[14]; m.m33 = (float)a[15];
			return m;
		}

		public static Matrix4x4 operator *(Matrix4x4 lhs, Matrix4x4 rhs)
		{
			double[] a = new double[16];
			for (int r = 0; r < 4; r++)
				for (int c = 0; c < 4; c++)
				{
					double sum = 0.0;
					for (int k = 0; k < 4; k++) sum += (double)lhs.Get(r, k) * rhs.Get(k, c);
					a[r * 4 + c] = sum;
				}
			return FromArray(a);
		}

		// Full projective transform of a point (divides by w).
		public Vector3 MultiplyPoint(Vector3 p)
		{
			float x = m00 * p.x + m01 * p.y + m02 * p.z + m03;
			float y = m10 * p.x + m11 * p.y + m12 * p.z + m13;
			float z = m20 * p.x + m21 * p.y + m22 * p.z + m23;
			float w = m30 * p.x + m31 * p.y + m32 * p.z + m33;
			w = 1f / w;
			return new Vector3(x * w, y * w, z * w);
		}

		// Affine transform of a point (ignores the bottom row).
		public Vector3 MultiplyPoint3x4(Vector3 p)
		{
			return new Vector3(
				m00 * p.x + m01 * p.y + m02 * p.z + m03,
				m10 * p.x + m11 * p.y + m12 * p.z + m13,
				m20 * p.x + m21 * p.y + m22 * p.z + m23);
		}

		// Transform of a direction (no translation).

		// The inverse by cofactors; the zero matrix when this one is singular.
		public Matrix4x4 inverse
		{
			get
			{
				double[] m = new double[16];
				for (int i = 0; i < 16; i++) m[i] = Get(i / 4, i % 4);
				double[] inv = new double[16];
				for (int r = 0; r < 4; r++)
					for (int c = 0; c < 4; c++)
					{
						// inv[r][c] = cofactor(c, r) / det
						double minor = Minor3(m, c, r);
						inv[r * 4 + c] = ((r + c) % 2 == 0 ? 1.0 : -1.0) * minor;
					}
				double det = m[0] * inv[0] + m[1] * inv[4] + m[2] * inv[8] + m[3] * inv[12];
				if (Math.Abs(det) < 1e-30) return new Matrix4x4();
				for (int i = 0; i < 16; i++) inv[i] /= det;
				return FromArray(inv);
			}
		}

		// Determinant of the 3x3 matrix left when row "skipRow" and column "skipCol" are removed.
		private static double Minor3(double[] m, int skipRow, int skipCol)
		{
			double[] s = new double[9];
			int k = 0;
			for (int r = 0; r < 4; r++)
			{
				if (r == skipRow) continue;
				for (int c = 0; c < 4; c++)
				{
					if (c == skipCol) continue;
					s[k++] = m[r * 4 + c];
				}
			}
			return s[0] * (s[4] * s[8] - s[5] * s[7]) - s[1] * (s[3] * s[8] - s[5] * s[6]) + s[2] * (s[3] * s[7] - s[4] * s[6]);
		}

		public bool Equals(Matrix4x4 other)
		{
			for (int i = 0; i < 16; i++) if (!Get(i / 4, i % 4).Equals(other.Get(i / 4, i % 4))) return false;
			return true;
		}
		public override bool Equals(object other) { return other is Matrix4x4 m && Equals(m); }
		public override int GetHashCode()
		{
			HashCode h = new HashCode();
			for (int i = 0; i < 16; i++) h.Add(Get(i / 4, i % 4));
			return h.ToHashCode();
		}

		public override string ToString()
		{
			CultureInfo c = CultureInfo.InvariantCulture;
			string s = "";
			for (int r = 0; r < 4; r++)
				s += Get(r, 0).ToString("F5", c) + "\t" + Get(r, 1).ToString("F5", c) + "\t" + Get(r, 2).ToString("F5", c) + "\t" + Get(r, 3).ToString("F5", c) + "\n";
			return s;
		}
	}
}
