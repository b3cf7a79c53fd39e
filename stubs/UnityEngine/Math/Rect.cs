// Stand-in for UnityEngine.Rect: an axis-aligned 2D rectangle (x, y = minimum corner), computed for real.
using System;
using System.Globalization;

namespace UnityEngine
{
	[Serializable]
	public struct Rect : IEquatable<Rect>
	{
		private float m_x;
		private float m_y;
		private float m_width;
		private float m_height;

		public Rect(float x, float y, float width, float height) { m_x = x; m_y = y; m_width = width; m_height = height; }

		public float x { get { return m_x; } set { m_x = value; } }
		public float y { get { return m_y; } set { m_y = value; } }
		public float width { get { return m_width; } set { m_width = value; } }
		public float height { get { return m_height; } set { m_height = value; } }

		public Vector2 size { get { return new Vector2(m_width, m_height); } set { m_width = value.x; m_height = value.y; } }

		// Setting a minimum edge keeps the opposite edge where it is.
		public float xMin { get { return m_x; } set { float xMax = this.xMax; m_x = value; m_width = xMax - m_x; } }
		public float yMin { get { return m_y; } set { float yMax = this.yMax; m_y = value; m_height = yMax - m_y; } }
		public float xMax { get { return m_x + m_width; } set { m_width = value - m_x; } }
		public float yMax { get { return m_y + m_height; } set { m_height = value - m_y; } }

		// Minimum edges inclusive, maximum edges exclusive; a negative width or height is allowed.
		public bool Contains(Vector2 point)
		{
			// Unlike here, the engine's Contains(Vector2) and Contains(Vector3) do not swap the
			// edges: a rect with negative width or height contains no point there unless
			// Contains(Vector3, true) is used.
			return point.x >= Math.Min(xMin, xMax) && point.x < Math.Max(xMin, xMax)
				&& point.y >= Math.Min(yMin, yMax) && point.y < Math.Max(yMin, yMax);
		}

		public bool Contains(Vector3 point) { return Contains(new Vector2(point.x, point.y)); }

		public bool Equals(Rect other)
		{
			return m_x.Equals(other.m_x) && m_y.Equals(other.m_y) && m_width.Equals(other.m_width) && m_height.Equals(other.m_height);
		}
		public override bool Equals(object other) { return other is Rect r && Equals(r); }
		public override int GetHashCode() { return HashCode.Combine(m_x, m_y, m_width, m_height); }

		public override string ToString()
		{
			CultureInfo c = CultureInfo.InvariantCulture;
			return "(x:" + m_x.ToString("F2", c) + ", y:" + m_y.ToString("F2", c) + ", width:" + m_width.ToString("F2", c) + ", height:" + m_height.ToString("F2", c) + ")";
		}
	}
}
