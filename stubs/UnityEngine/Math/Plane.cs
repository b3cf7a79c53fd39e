// Stand-in for UnityEngine.Plane: an infinite plane given by unit normal and distance (points p with Dot(normal, p) + distance = 0), computed for real.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Plane
	{
		private Vector3 m_normal;
		private float m_distance;

		// Plane through "inPoint", facing "inNormal".
		public Plane(Vector3 inNormal, Vector3 inPoint)
		{
			m_normal = inNormal.normalized;
			m_distance = -Vector3.Dot(m_normal, inPoint);
		}


		public float GetDistanceToPoint(Vector3 point) { return Vector3.Dot(m_normal, point) + m_distance; }

		// True when the point is on the side the normal points to.
		public bool GetSide(Vector3 point) { return GetDistanceToPoint(point) > 0f; }

		// Distance along the ray to the plane. False when the ray is parallel to the plane or the plane is
		// behind the ray's origin; then enter is 0 if parallel, else the (negative) distance backwards.
		public bool Raycast(Ray ray, out float enter)
		{
			float vdot = Vector3.Dot(ray.direction, m_normal);
			float ndot = -Vector3.Dot(ray.origin, m_normal) - m_distance;
			if (Math.Abs(vdot) < 1e-6f)
			{
				enter = 0f;
				return false;
			}
			enter = ndot / vdot;
			return enter > 0f;
		}

		public override string ToString() { return "(normal:" + m_normal + ", distance:" + m_distance.ToString("F2", System.Globalization.CultureInfo.InvariantCulture) + ")"; }
	}
}
