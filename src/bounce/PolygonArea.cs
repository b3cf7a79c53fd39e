/*
 * Represents a 2D polygon as triangles so it can test points and sample uniformly distributed
 * random points inside it. setVertices triangulates and, when that succeeds, stores the bounding
 * rectangle and each triangle's share of the total area. IsValid reports whether a triangulation
 * exists, and getRandomPoint and isInside depend on one.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;

namespace bounce {
    public class PolygonArea {

        public bool IsValid => m_aoTriangles != null;


        private Rect m_oBounds;
        private List<Triangle> m_aoTriangles;
        /// <summary>
        /// These sum to about 1; weight i is triangle i's area divided by the polygon's area.
        /// </summary>
        private float[] m_afTriangleWeights;        // Probability distribution across all our triangles


        //--------------------------------------------------------------------
        public void setVertices(ReadOnlySpan<Vector2> _av2Vertices) {
            
            m_aoTriangles = TriangulationUtils.getTriangulation(_av2Vertices);

            if (m_aoTriangles != null) {
                m_oBounds = PolygonUtils.getBounds(_av2Vertices);
                m_afTriangleWeights = getTriangleWeights(m_aoTriangles);
            }
        }


        //--------------------------------------------------------------------
        public Vector2 getRandomPoint() {
            float random = UnityEngine.Random.value;
            int index = -1;
            // Subtracts weights until the draw is used up. With weights [0.5, 0.3, 0.2] and a draw
            // of 0.6, index 0 leaves 0.1 and index 1 goes negative, so triangle 1 is picked. The
            // index cap stops rounding error from running past the last triangle.
            while ( random > 0 && index < m_afTriangleWeights.Length - 1 ) {
                random -= m_afTriangleWeights[++index];
            }
            // A draw of exactly 0 never enters the loop and leaves -1, so Max clamps it to
            // triangle 0.
            return m_aoTriangles[Mathf.Max(index, 0)].RandomPoint;
        }

        //--------------------------------------------------------------------
        public bool isInside(Vector2 _v2Position) {
            // The rectangle test rejects far points before any triangle is checked.
            bool bInside = m_oBounds.Contains(_v2Position);
            if (bInside) {
                bInside = false;
                int iCount = m_aoTriangles.Count;
                for (int i = 0; !bInside && i < iCount; ++i) {
                    bInside = m_aoTriangles[i].isInside(_v2Position);
                }
            }
            return bInside;
        }

        //--------------------------------------------------------------------
        private static float[] getTriangleWeights(List<Triangle> _aoTriangles) {
            float[] triangleAreas = getTriangleAreas(_aoTriangles);
            int triangleCount = _aoTriangles.Count;

            float[] result = new float[triangleCount];
            var polygonArea = getPolygonArea(triangleAreas);
            for (int i = 0; i < triangleCount; i++) {
                result[i] = triangleAreas[i] / polygonArea;
            }
            return result;
        }

        //--------------------------------------------------------------------
        private static float[] getTriangleAreas(List<Triangle> _aoTriangles) {
            int triangleCount = _aoTriangles.Count;

            float[] result = new float[triangleCount];
            for (int i = 0; i < triangleCount; i++) {
                result[i] = _aoTriangles[i].Area;
            }
            return result;
        }

        //--------------------------------------------------------------------
        private static float getPolygonArea(ReadOnlySpan<float> _afTriangleAreas) {
            float result = 0;
            foreach (var eTriangleArea in _afTriangleAreas) {
                result += eTriangleArea;
            }
            return result;
        }
    }
}
