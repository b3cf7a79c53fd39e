/*
 * Polygon helpers giving the winding order, judged from the turn at the lowest-x vertex, and the
 * axis-aligned bounding rectangle.
 */
using UnityEngine;
using System;

namespace bounce {
    static class PolygonUtils {
        //--------------------------------------------------------------------
        public static bool isClockwise(ReadOnlySpan<Vector2> _aoVertices) {
            // The lowest-x vertex, with ties broken by lowest y, lies on the convex hull, so for a
            // simple polygon the turn there has the polygon's winding sign.
            int iConvexHullVertexIndex = getConvexHullVertexIndex(_aoVertices);

            Vector2 a = _aoVertices[iConvexHullVertexIndex];
            int count = _aoVertices.Length;
            // Neighbours wrap around: the vertex before index 0 is the last one.
            Vector2 c = _aoVertices[iConvexHullVertexIndex == 0 ? count - 1 : iConvexHullVertexIndex - 1];
            Vector2 b = _aoVertices[(iConvexHullVertexIndex + 1) % count];

            return Triangle.isClockwise(c, a, b);
        }

        //--------------------------------------------------------------------
        public static Rect getBounds(ReadOnlySpan<Vector2> _aoVertices) {
            // The bounds start from the first vertex, so an empty span throws. For (0,0), (4,1)
            // and (2,3) the result is Rect(0, 0, 4, 3).
            Vector2 vMin = _aoVertices[0], vMax = _aoVertices[0];
            foreach (Vector2 vertex in _aoVertices) {
                vMin = new Vector2(Mathf.Min(vMin.x, vertex.x), Mathf.Min(vMin.y, vertex.y));
                vMax = new Vector2(Mathf.Max(vMax.x, vertex.x), Mathf.Max(vMax.y, vertex.y));
            }
            return new Rect(vMin.x, vMin.y, vMax.x - vMin.x, vMax.y - vMin.y);
        }

        //--------------------------------------------------------------------
        private static int getConvexHullVertexIndex(ReadOnlySpan<Vector2> _aoVertices) {
            int result = 0;
            float minX = float.PositiveInfinity;
            float minY = float.PositiveInfinity;
            for(int i = 0; i < _aoVertices.Length; i++) {
                Vector2 vertex = _aoVertices[i];
                // Approximately treats near-equal x values as a tie, so the lower y decides.
                if (vertex.x < minX || (Mathf.Approximately(vertex.x, minX) && vertex.y < minY)) {
                    result = i;
                    minX = vertex.x;
                    minY = vertex.y;
                }
            }
            return result;
        }
    }
}
