using UnityEngine;
using System;

namespace bounce {
    static class PolygonUtils {
        //--------------------------------------------------------------------
        public static bool isClockwise(ReadOnlySpan<Vector2> _aoVertices) {
            int iConvexHullVertexIndex = getConvexHullVertexIndex(_aoVertices);

            Vector2 a = _aoVertices[iConvexHullVertexIndex];
            int count = _aoVertices.Length;
            Vector2 c = _aoVertices[iConvexHullVertexIndex == 0 ? count - 1 : iConvexHullVertexIndex - 1];
            Vector2 b = _aoVertices[(iConvexHullVertexIndex + 1) % count];

            return Triangle.isClockwise(c, a, b);
        }

        //--------------------------------------------------------------------
        private static int getConvexHullVertexIndex(ReadOnlySpan<Vector2> _aoVertices) {
            int result = 0;
            float minX = float.PositiveInfinity;
            float minY = float.PositiveInfinity;
            for(int i = 0; i < _aoVertices.Length; i++) {
                Vector2 vertex = _aoVertices[i];
                // Ties on x are broken by lower y.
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
