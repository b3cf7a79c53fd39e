using System;
using System.Collections.Generic;
using UnityEngine;



namespace bounce
{
	/// <summary>
	/// Utility class to generate a list of triangle inside a concave polygon using Ear Clipping algorithm
	/// </summary>
	public static class TriangulationUtils
	{
		#region METHODS

		/// <summary>
		/// Generates triangulation for polygons counter-clockwise.
		/// </summary>
		/// <param name="_aoVertices">List of vertices of polygon.</param>
		/// <returns>A list of triangles.</returns>
		public static List<Triangle> getTriangulation( ReadOnlySpan<Vector2> _aoVertices )
		{
			// Returns null, not an empty list, for fewer than 3 vertices.
			List<Triangle> aoTrianglesList = null;

			int iVerticesCount = _aoVertices.Length;
			if ( iVerticesCount >= 3 )
			{
				// Clockwise input is reversed so the ear clipper always receives counter-clockwise
				// order, which its concave test depends on.
				if ( PolygonUtils.isClockwise( _aoVertices ) )
				{
					Vector2[] aoClockwiseVertices = new Vector2[iVerticesCount];
					for ( int iVertexIndex = 0; iVertexIndex < iVerticesCount; ++iVertexIndex )
					{
						aoClockwiseVertices[iVertexIndex] = _aoVertices[iVerticesCount - 1 - iVertexIndex];
					}

					aoTrianglesList = getTriangulationCounterClockwise( aoClockwiseVertices );
				}
				else
				{
					aoTrianglesList = getTriangulationCounterClockwise( _aoVertices );
				}
			}

			return aoTrianglesList;
		}



		/// <summary>
		/// Generates triangle from polygon using Ear Clipping algorithm **counter-clockwise**
		/// </summary>
		/// <param name="_aoVertices">List of vertices of the polygon.</param>
		/// <returns>The list of triangles generated from polygon.</returns>
		public static List<Triangle> getTriangulationCounterClockwise( ReadOnlySpan<Vector2> _aoVertices )
		{
			// Returns null when no ear can be cut or the vertex classification fails, so callers
			// must handle null.
			List<Triangle> aoTrianglesList = null;

			bool bHaveEar = true;
			int iVerticesCount = _aoVertices.Length;
			if ( iVerticesCount == 3 )
			{
				aoTrianglesList = new List<Triangle>()
				{
					new Triangle( _aoVertices[0], _aoVertices[1], _aoVertices[2] )
				};
			}
			else if ( iVerticesCount > 3 )
			{
				// 1) Add inside the polygon vertices of the polygon and classify them between convex vertices and concave vertices.
				List<PolygonVertex> aoPolygonVertices = computePolygonVertices( _aoVertices );
				( List<PolygonVertex> aoConvexVertices, List<PolygonVertex> aoConcaveVertices ) = classifyVertices( aoPolygonVertices );

				bool bCheckNext = false;
				int iCheckingVertex = 0;
				// The loop runs only while concave vertices remain. Once none are left, the rest
				// is convex and is fanned out in one step.
				while ( bHaveEar && aoConvexVertices.Count > 0 && aoConcaveVertices.Count > 0 )
				{
					// 2) Iterate on polygon vertices.
					PolygonVertex oVertex = aoConvexVertices[iCheckingVertex];
					
					// A convex vertex is an ear when no concave vertex other than its neighbours
					// lies inside its triangle. Only concave vertices can block an ear, so they
					// are the only ones tested.
					if ( oVertex.isEar( aoConcaveVertices ) )
					{
						// 3) Convex vertex and ear!
						bHaveEar = cutEar( oVertex, aoConvexVertices, aoConcaveVertices );
						if ( bHaveEar )
						{
							// 5) Remove ear from polygon.
							bCheckNext = true;
							// The index is not advanced after a removal; the next convex vertex
							// shifts into this slot.
							aoConvexVertices.RemoveAt( iCheckingVertex );

							// 6) Add ear triangle.
							aoTrianglesList = aoTrianglesList.addTriangle( oVertex.Previous, oVertex, oVertex.Next );
						}
					}
					else
					{
						// 7) Convex vertex and not ear or concave vertex, check the next vertex.
						++iCheckingVertex;
					}

					// 8) Shortening loop, if we reach the end of polygon and it has changed, start over.
					if ( bHaveEar && iCheckingVertex >= aoConvexVertices.Count )
					{
						// A full pass with no cut means no ear was found, so the loop ends with a
						// failure. Otherwise it starts again from the beginning.
						bHaveEar = bCheckNext;
						bCheckNext = false;
						iCheckingVertex = 0;
					}
				}

				// The triangles already cut are discarded so that only a complete triangulation or
				// null is returned.
				if ( !bHaveEar )
				{
					// No more ears or weird polygon, guess we are done
					aoTrianglesList = null;
				}
				else if ( aoConvexVertices.Count > 0 )
				{
					// 9) All remaining vertices are convex. 
					aoTrianglesList = aoTrianglesList.addConvexTriangulation( aoConvexVertices[0] );
				}
			}

			return aoTrianglesList;
		}



		/// <summary>
		/// Adds a new triangle in the triangles list.
		/// </summary>
		/// <param name="_aoTrianglesList">Current triangles list, can be 'null'</param>
		/// <param name="_v2Vertex1">Triangle Vertex 1</param>
		/// <param name="_v2Vertex2">Triangle Vertex 2</param>
		/// <param name="_v2Vertex3">Triangle Vertex 3</param>
		/// <returns>Updated triangles list.</returns>
		private static List<Triangle> addTriangle(
			this List<Triangle> _aoTrianglesList,
			Vector2 _v2Vertex1,
			Vector2 _v2Vertex2,
			Vector2 _v2Vertex3 )
		{
			_aoTrianglesList = _aoTrianglesList == null ? new List<Triangle>() : _aoTrianglesList;
			_aoTrianglesList.Add( new Triangle( _v2Vertex1, _v2Vertex2, _v2Vertex3 ) );

			return _aoTrianglesList;
		}



		/// <summary>
		/// Extension to add the remaining vertices of a convex polygon.
		/// </summary>
		/// <param name="_aoTrianglesList">Current triangles list, can be 'null'</param>
		/// <param name="_oFirstVertex">First vertex of the convex polygon.</param>
		/// <returns>Updated triangles list.</returns>
		private static List<Triangle> addConvexTriangulation(
			this List<Triangle> _aoTrianglesList,
			PolygonVertex _oFirstVertex )
		{
			_aoTrianglesList = _aoTrianglesList == null ? new List<Triangle>() : _aoTrianglesList;

			// Fans triangles out from one vertex around the remaining ring. This is valid only
			// because every remaining vertex is convex. It needs at least 3 vertices in the ring;
			// with fewer, the loop never returns to the start.
			Vector2 v2First = _oFirstVertex;
			var oSecondVertex = _oFirstVertex.Next;
			var oThirdVertex = oSecondVertex.Next;
			do
			{
				_aoTrianglesList.Add( new Triangle( v2First, oSecondVertex, oThirdVertex ) );

				oSecondVertex = oThirdVertex;
				oThirdVertex = oSecondVertex.Next;
			}
			while ( oThirdVertex != _oFirstVertex );

			return _aoTrianglesList;
		}



		/// <summary>
		/// Computes the polygon vertices and sets the polygon
		/// </summary>
		/// <param name="_aoVertices">List of world polygon vertices.</param>
		/// <returns>List of polygon vertices.</returns>
		private static List<PolygonVertex> computePolygonVertices( ReadOnlySpan<Vector2> _aoVertices )
		{
			// 1) Compose polygon linking vertices
			int iVerticesCount = _aoVertices.Length;
			var aoPolygonVertices = new List<PolygonVertex>( iVerticesCount );

			foreach ( var v2Vertex in _aoVertices )
			{
				aoPolygonVertices.Add( new PolygonVertex( v2Vertex ) );
			}

			// 2) Set previous and next for each vertex.
			for ( int iVertexIndex = 0; iVertexIndex < iVerticesCount; ++iVertexIndex )
			{
				// Linking happens only after every vertex exists, so the neighbour at index 0 and
				// at the last index can wrap around.
				aoPolygonVertices[iVertexIndex].setup( aoPolygonVertices, iVertexIndex );
			}

			return aoPolygonVertices;
		}



		/// <summary>
		/// Cuts the ear from the polygon, removing it and re-arranging the neighbours vertices.
		/// </summary>
		/// <param name="_oEarVertex">Ear to remove.</param>
		/// <param name="_aoConvexVertices">Current list of convex vertices.</param>
		/// <param name="_aoConcaveVertices">Current list of concave vertices.</param>
		/// <returns>'True' if the ear was correctly updated, otherwise 'false'.</returns>
		private static bool cutEar( PolygonVertex _oEarVertex, List<PolygonVertex> _aoConvexVertices, List<PolygonVertex> _aoConcaveVertices )
		{
			// 1) Get neighbours.
			var oPreviousVertex = _oEarVertex.Previous;
			var oNextVertex = _oEarVertex.Next;

			// 2) Store old concave status.
			bool bPreviousConcaveStatus = oPreviousVertex.IsConcave;
			bool bNextConcaveStatus = oNextVertex.IsConcave;

			// 3) Link neighbours.
			oPreviousVertex.Next = oNextVertex;
			oNextVertex.Previous = oPreviousVertex;

			// 4) Update vertices status in list if necessary.
			bool bOk = updateVerticesClassification( oPreviousVertex, bPreviousConcaveStatus, _aoConvexVertices, _aoConcaveVertices )
						&&
						updateVerticesClassification( oNextVertex, bNextConcaveStatus, _aoConvexVertices, _aoConcaveVertices );

			return bOk;
		}



		/// <summary>
		/// Updates the vertex classification if it is necessary.
		/// </summary>
		/// <param name="_oVertex">Vertex to check whether or not it needs an update.</param>
		/// <param name="_bOldIsConcave">Old concave status.</param>
		/// <param name="_aoConvexVertices">Updated list of convex vertices.</param>
		/// <param name="_aoConcaveVertices">Updated list of concave vertices.</param>
		/// <returns>'True' if the vertex was correctly updated, otherwise 'false'.</returns>
		private static bool updateVerticesClassification( PolygonVertex _oVertex, bool _bOldIsConcave, List<PolygonVertex> _aoConvexVertices, List<PolygonVertex> _aoConcaveVertices )
		{
			bool bOk = true;

			// Convex and not concave
			if ( _bOldIsConcave && !_oVertex.IsConcave )
			{
				_aoConcaveVertices.Remove( _oVertex );
				_aoConvexVertices.Add( _oVertex );
			}
			// Should not be concave. Error!
			else if ( !_bOldIsConcave && _oVertex.IsConcave )
			{
				bOk = false;
			}

			return bOk;
		}



		/// <summary>
		/// Classifies polygon vertices in convex and concave lists.
		/// </summary>
		/// <param name="_aoPolygonVertices">Polygon vertices.</param>
		/// <returns>Two lists. First is a list of convex vertices. Second is a list of concave vertices.</returns>
		private static (List<PolygonVertex> aoConvexVertices, List<PolygonVertex> aoConcaveVertices) classifyVertices( List<PolygonVertex> _aoPolygonVertices )
		{
			var aoConvexVertices = new List<PolygonVertex>();
			var aoConcaveVertices = new List<PolygonVertex>();

			foreach ( var oPolygonVertex in _aoPolygonVertices )
			{
				if ( oPolygonVertex.IsConcave )
				{
					aoConcaveVertices.Add( oPolygonVertex );
				}
				else
				{
					aoConvexVertices.Add( oPolygonVertex );
				}

			}

			return (aoConvexVertices, aoConcaveVertices);
		}

		#endregion // METHODS



		#region NESTED CLASSES

		/// <summary>
		/// Vertex of a polygon linked to its neighbours.
		/// </summary>
		private class PolygonVertex
		{
			/// <summary>
			/// Position of the vertex.
			/// </summary>
			private readonly Vector2 m_v2Position;

			/// <summary>
			/// Previous vertex in the polygon.
			/// </summary>
			private PolygonVertex m_oPrevious;

			/// <summary>
			/// Next vertex in the polygon.
			/// </summary>
			private PolygonVertex m_oNext;

			/// <summary>
			/// Whether the vertex is concave.
			/// </summary>
			private bool m_bIsConcave;



			/// <summary>
			/// Gets or sets the previous vertex, updating the concave status.
			/// </summary>
			public PolygonVertex Previous
			{
				get { return m_oPrevious; }
				set
				{
					m_oPrevious = value;
					updateIsConcave();
				}
			}



			/// <summary>
			/// Gets or sets the next vertex, updating the concave status.
			/// </summary>
			public PolygonVertex Next
			{
				get { return m_oNext; }
				set
				{
					m_oNext = value;
					updateIsConcave();
				}
			}



			/// <summary>
			/// Gets whether the vertex is concave.
			/// </summary>
			public bool IsConcave => m_bIsConcave;



			/// <summary>
			/// Constructor.
			/// </summary>
			/// <param name="_v2Position">Position of the vertex.</param>
			public PolygonVertex( Vector2 _v2Position )
			{
				m_v2Position = _v2Position;
			}



			/// <summary>
			/// Lets a vertex be passed wherever a Vector2 is expected, such as the Triangle
			/// constructor and the geometry helpers.
			/// </summary>
			public static implicit operator Vector2( PolygonVertex _oPolygonVertex )
			{
				return _oPolygonVertex.m_v2Position;
			}



			/// <summary>
			/// Links the vertex with its neighbours in the polygon.
			/// </summary>
			/// <param name="_aoPolygonVertices">Polygon vertices.</param>
			/// <param name="_iVertexIndex">Index of this vertex.</param>
			public void setup( List<PolygonVertex> _aoPolygonVertices, int _iVertexIndex )
			{
				int iVerticesCount = _aoPolygonVertices.Count;
				// The index wraps around: index 0 links to the last vertex, and the last vertex
				// links to 0.
				m_oPrevious = _aoPolygonVertices[_iVertexIndex == 0 ? iVerticesCount - 1 : _iVertexIndex - 1];
				m_oNext = _aoPolygonVertices[( _iVertexIndex + 1 ) % iVerticesCount];
				updateIsConcave();
			}



			/// <summary>
			/// Checks if the vertex is an ear: convex and without concave vertices inside its triangle.
			/// </summary>
			/// <param name="_aoConcaveVertices">Current list of concave vertices.</param>
			/// <returns>'True' if the vertex is an ear.</returns>
			public bool isEar( List<PolygonVertex> _aoConcaveVertices )
			{
				return !m_bIsConcave && !hasVertexInside( _aoConcaveVertices );
			}



			private void updateIsConcave()
			{
				// With the ring in counter-clockwise order, a clockwise turn at prev→this→next
				// marks a reflex (concave) vertex. A collinear vertex counts as convex.
				m_bIsConcave = Triangle.isClockwise( m_oPrevious, m_v2Position, m_oNext );
			}



			private bool hasVertexInside( List<PolygonVertex> _aoConcaveVertices )
			{
				bool bHasVertexInside = false;

				Vector2 v2Previous = m_oPrevious;
				Vector2 v2Next = m_oNext;
				foreach ( var oConcaveVertex in _aoConcaveVertices )
				{
					if ( !isNeighbour( oConcaveVertex ) && Triangle.isInside( v2Previous, m_v2Position, v2Next, oConcaveVertex ) )
					{
						bHasVertexInside = true;
						break;
					}
				}

				return bHasVertexInside;
			}



			private bool isNeighbour( PolygonVertex _oOtherPolygonVertex )
			{
				// The neighbours are corners of the ear triangle, so they would always test as
				// inside; they are skipped here.
				return ReferenceEquals( _oOtherPolygonVertex, m_oPrevious ) || ReferenceEquals( _oOtherPolygonVertex, m_oNext );
			}
		}

		#endregion // NESTED CLASSES
	}
}
