// Stand-in for UnityEngine.Bounds: an axis-aligned 3D box given by centre and size, computed for real.
using System;
using System.Globalization;

namespace UnityEngine
{
	[Serializable]
	public struct Bounds : IEquatable<Bounds>
	{
		private Vector3 m_center;
		private Vector3 m_extents;

		public Bounds(Vector3 center, Vector3 size) { m_center = center; m_extents = size * 0.5f; }

		public Vector3 center { get { return m_center; } set { m_center = value; } }
		public Vector3 size { get { return m_extents * 2f; } set { m_extents = value * 0.5f; } }
		// Half the size.
		public Vector3 extents { get { return m_extents; } set { m_extents = value; } }
		public Vector3 min { get { return m_center - m_extents; } }
		public Vector3 max { get { return m_center + m_extents; } }

		// Faces inclusive.
		public bool Contains(Vector3 point)
		{
			Vector3 lo = min, hi = max;
			return point.x >= lo.x && point.x <= hi.x && point.y >= lo.y && point.y <= hi.y && point.z >= lo.z && point.z <= hi.z;
		}

		// Grows the size by "amount" on every axis (half of it on each side).
		public void Expand(float amount)
		{
			float half = amount * 0.5f;
			m_extents += new Vector3(half, half, half);
		}

		public bool Equals(Bounds other) { return m_center.Equals(other.m_center) && m_extents.Equals(other.m_extents); }
		public override bool Equals(object other) { return other is Bounds b && Equals(b); }
		public override int GetHashCode() { return HashCode.Combine(m_center, m_extents); }
		public override string ToString() { return "Center: " + m_center + ", Extents: " + m_extents; }
	}
}
