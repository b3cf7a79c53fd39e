// Stand-in for UnityEngine.Vector2Int: a 2D integer vector (grid coordinates, sizes).
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Vector2Int : IEquatable<Vector2Int>
	{
		public int x;
		public int y;

		public Vector2Int(int x, int y) { this.x = x; this.y = y; }

		public static Vector2Int operator +(Vector2Int a, Vector2Int b) { return new Vector2Int(a.x + b.x, a.y + b.y); }
		// Integer division of each component.
		public static Vector2Int operator /(Vector2Int a, int d) { return new Vector2Int(a.x / d, a.y / d); }
		public static bool operator ==(Vector2Int a, Vector2Int b) { return a.x == b.x && a.y == b.y; }
		public static bool operator !=(Vector2Int a, Vector2Int b) { return !(a == b); }

		public bool Equals(Vector2Int other) { return x == other.x && y == other.y; }
		public override bool Equals(object other) { return other is Vector2Int v && Equals(v); }
		/// <summary>
		/// HashCode.Combine is seeded per process, so the hash changes between runs, unlike the
		/// engine's.
		/// </summary>
		public override int GetHashCode() { return HashCode.Combine(x, y); }
		public override string ToString() { return "(" + x + ", " + y + ")"; }
	}
}
