/*
 * Moves each vertex of a counter-clockwise polygon in place along the bisector of its two adjacent
 * edge normals, so that every edge shifts by the same offset.
 */
using System;
using UnityEngine;

namespace bounce
{
    public static class PolygonOffsetingUtils
    {

        public static void offsetPolygonCounterClock(Span<Vector2> _aoVertices, float _fOffset)
        {
            Vector2[] normals = getEdgeNormalsCounterClockWise(_aoVertices);
            int length = _aoVertices.Length;
            // Vertex i sits between edge i−1 and edge i, so starting from the last edge's normal
            // closes the loop at vertex 0.
            Vector2 previousNormal = normals[normals.Length - 1];
            for (int i = 0; i < length; i++)
            {
                Vector2 normal = normals[i];
                Vector2 bisectrice = (previousNormal + normal).normalized;
                // Dividing by the cosine of half the angle between normals keeps each edge exactly
                // _fOffset from its old line: at a right-angle corner the dot is 0, giving offset
                // / √0.5 ≈ 1.414 × offset.
                float hypothenus = _fOffset / (float)Math.Sqrt((1 + Vector2.Dot(previousNormal, normal)) / 2);
                _aoVertices[i] += bisectrice * hypothenus;

                previousNormal = normal;
            }
        }


        //Assumes that the polygon is counterclockWise
        private static Vector2[] getEdgeNormalsCounterClockWise(ReadOnlySpan<Vector2> _aoVertices)
        {
            int numberOfVertices = _aoVertices.Length;
            Vector2[] normals = new Vector2[numberOfVertices];
            Vector2 previousVertex = _aoVertices[0];
            for (int i = 0; i < numberOfVertices; i++)
            {
                // normals[i] belongs to the edge from vertex i to vertex i+1, and the modulo wraps
                // the last edge back to vertex 0.
                Vector2 vertex = _aoVertices[(i + 1) % numberOfVertices];
                // Perpendicular rotates counter-clockwise, so for counter-clockwise order these
                // normals point into the polygon and a positive offset shrinks it.
                normals[i] = Vector2.Perpendicular(vertex - previousVertex).normalized;
                previousVertex = vertex;
            }
            return normals;
        }
    }
}
