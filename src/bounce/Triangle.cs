using System;
using UnityEngine;



namespace bounce
{
	/// <summary>
	/// Implementation of a triangle that can generate a random point inside itself.
	/// </summary>
	public struct Triangle
	{
		#region MEMBERS

		/// <summary>
		/// Vertices of the triangle (A, B, C).
		/// </summary>
		private readonly Vector2[] m_aoVertices;

		#endregion



		#region PROPERTIES

		/// <summary>
		/// Gets the vertices (A, B, C) of the triangle.
		/// </summary>
		public ReadOnlySpan<Vector2> Vertices => m_aoVertices;



		/// <summary>
		/// True when the cross product of AB and AC is negative; collinear vertices give false.
		/// </summary>
		public bool IsClockwise => isClockwise( m_aoVertices[0], m_aoVertices[1], m_aoVertices[2] );



		/// <summary>
		/// Gets the area of the triangle.
		/// </summary>
		public float Area => getArea( m_aoVertices[0], m_aoVertices[1], m_aoVertices[2] );



		/// <summary>
		/// Gets a valid random point inside the triangle.
		/// </summary>
		public Vector2 RandomPoint => getRandomPoint( m_aoVertices[0], m_aoVertices[1], m_aoVertices[2] );

		#endregion



		#region CONSTRUCTORS

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="_v2Vertex1">Point A of the triangle.</param>
		/// <param name="_v2Vertex2">Point B of the triangle.</param>
		/// <param name="_v2Vertex3">Point C of the triangle.</param>
		public Triangle(
			Vector2 _v2Vertex1,
			Vector2 _v2Vertex2,
			Vector2 _v2Vertex3 )
		{
			// A fresh array per instance; copies of this struct share it, so writing through it
			// would affect every copy.
			m_aoVertices = new Vector2[3];
			m_aoVertices[0] = _v2Vertex1;
			m_aoVertices[1] = _v2Vertex2;
			m_aoVertices[2] = _v2Vertex3;
		}

		#endregion



		#region METHODS

		/// <summary>
		/// Checks if point is inside triangle.
		/// </summary>
		/// <param name="_v2Point">Point to check.</param>
		/// <returns>'True' if point is inside triangle, 'false' if it is outside or on the limits.</returns>
		public bool isInside(
			Vector2 _v2Point )
		{
			return isInside( m_aoVertices[0], m_aoVertices[1], m_aoVertices[2], _v2Point );
		}



		#region STATIC METHODS

		/// <summary>
		/// Checks if triangle vertices are setup in clockwise order.
		/// </summary>
		/// <param name="_v2Vertex1">Point A.</param>
		/// <param name="_v2Vertex2">Point B.</param>
		/// <param name="_v2Vertex3">Point C.</param>
		/// <returns>'True' if vertices are setup in clockwise order.</returns>
		public static bool isClockwise(
			Vector2 _v2Vertex1,
			Vector2 _v2Vertex2,
			Vector2 _v2Vertex3 )
		{
			// Sign of the 2D cross product (B-A)x(C-A). Negative means clockwise in a y-up frame.
			// Example: A(0,0), B(0,1), C(1,0) gives 0*0 - 1*1 = -1, so clockwise.
			return ( _v2Vertex2.x - _v2Vertex1.x ) * ( _v2Vertex3.y - _v2Vertex1.y ) - ( _v2Vertex3.x - _v2Vertex1.x ) * ( _v2Vertex2.y - _v2Vertex1.y ) < 0.0f;
		}



		/// <summary>
		/// Calculates the signed area of a triangle - positive value == clockwise, negative value == counter-clockwise.
		/// </summary>
		/// <param name="_v2Vertex1">Point A.</param>
		/// <param name="_v2Vertex2">Point B.</param>
		/// <param name="_v2Vertex3">Point C.</param>
		/// <returns>Signed area of triangle.</returns>
		public static float getSignedArea(
			Vector2 _v2Vertex1,
			Vector2 _v2Vertex2,
			Vector2 _v2Vertex3 )
		{
			// Half the cross product of AB and AC. This gives a negative value for clockwise
			// order, which is the same sign rule isClockwise uses.
			Vector2 v2U = _v2Vertex2 - _v2Vertex1;
			Vector2 v2V = _v2Vertex3 - _v2Vertex1;

			float fCrossProduct = v2U.x * v2V.y - v2U.y * v2V.x;
			return fCrossProduct / 2.0f;
		}



		/// <summary>
		/// Calculates the area of a triangle.
		/// </summary>
		/// <param name="_v2Vertex1">Point A.</param>
		/// <param name="_v2Vertex2">Point B.</param>
		/// <param name="_v2Vertex3">Point C.</param>
		/// <returns>Area of triangle.</returns>
		public static float getArea(
			Vector2 _v2Vertex1,
			Vector2 _v2Vertex2,
			Vector2 _v2Vertex3 )
		{
			return Mathf.Abs( getSignedArea( _v2Vertex1, _v2Vertex2, _v2Vertex3 ) );
		}



		/// <summary>
		/// Checks if point is inside triangle.
		/// </summary>
		/// <param name="_v2Vertex1">Triangle vertex A.</param>
		/// <param name="_v2Vertex2">Triangle vertex B.</param>
		/// <param name="_v2Vertex3">Triangle vertex C.</param>
		/// <param name="_v2Point">Point to check.</param>
		/// <returns>'True' if point is inside triangle, 'false' if it is outside or on the limits.</returns>
		public static bool isInside(
			Vector2 _v2Vertex1,
			Vector2 _v2Vertex2,
			Vector2 _v2Vertex3,
			Vector2 _v2Point )
		{
			// The point is inside when the three sub-triangles it forms add up to the whole area.
			// Mathf.Approximately uses a tiny tolerance, so in practice points on an edge also
			// pass. A degenerate triangle of area 0 only passes for points whose sub-areas are all
			// about 0.
			float fA = Triangle.getArea( _v2Vertex1, _v2Vertex2, _v2Vertex3 );

			float fA1 = Triangle.getArea( _v2Vertex1, _v2Vertex2, _v2Point );
			float fA2 = Triangle.getArea( _v2Vertex1, _v2Vertex3, _v2Point );
			float fA3 = Triangle.getArea( _v2Vertex2, _v2Vertex3, _v2Point );
			float fSumAs = fA1 + fA2 + fA3;

			return Mathf.Approximately( fA, fSumAs );
		}



		/// <summary>
		/// Creates a random point in barycentric coordinates form (u, v, w) that can be used to create a point inside a triangle.
		/// </summary>
		/// <returns>Random barycentric coordinates that can be used to create a point inside a triangle.</returns>
		public static Vector3 getRandomPointBarycentric()
		{
			// The first weight is uniform in [0,1] and the second is scaled by what remains, so
			// the three weights are never negative and always sum to 1. The resulting points are
			// not uniformly spread over the area. Example: 0.5 and 0.4 give (0.5, 0.2, 0.3).
			float fRandomFirst = UnityEngine.Random.value;
			float fFirst = ( 1 - fRandomFirst ) * UnityEngine.Random.value;
			float fSecond = 1 - fRandomFirst - fFirst;

			return new Vector3(
				fRandomFirst,
				fFirst,
				fSecond );
		}



		/// <summary>
		/// Creates a random point inside the triangle.
		/// </summary>
		/// <param name="_v2Vertex1">Point A.</param>
		/// <param name="_v2Vertex2">Point B.</param>
		/// <param name="_v2Vertex3">Point C.</param>
		public static Vector2 getRandomPoint(
			Vector2 _v2Vertex1,
			Vector2 _v2Vertex2,
			Vector2 _v2Vertex3)
		{
			// A weighted sum of the vertices whose weights sum to 1, so the result always lies in
			// the triangle.
			Vector3 v3BarycentricPoint = getRandomPointBarycentric();
			return _v2Vertex1 * v3BarycentricPoint.x + _v2Vertex2 * v3BarycentricPoint.y + _v2Vertex3 * v3BarycentricPoint.z;
		}

		#endregion // STATIC METHODS

		#endregion // METHODS
	}
}
