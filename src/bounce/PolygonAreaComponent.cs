/*
 * Rebuilds a PolygonArea from the world positions of the assigned transforms at Awake and again
 * every frame, projecting each onto the XZ plane, so moving the vertex objects reshapes the area
 * live.
 */
using System;
using UnityEngine;

namespace bounce {
    public class PolygonAreaComponent : MonoBehaviour {
        private readonly PolygonArea m_oPolygonArea = new PolygonArea();

        [SerializeField]
        private Transform[] m_aoVertices;

        //--------------------------------------------------------------------
        private void Awake() {
            updateVertices();
        }

        //--------------------------------------------------------------------
        private void Update() {
            updateVertices();
        }

        //--------------------------------------------------------------------
        private void updateVertices() {
            // With fewer than three vertices, the previous polygon is kept.
            if (m_aoVertices != null && m_aoVertices.Length >= 3) {
                m_oPolygonArea.setVertices(getVertexPositions(m_aoVertices));
            }
        }

        //--------------------------------------------------------------------
        private static Vector2[] getVertexPositions(ReadOnlySpan<Transform> _aoVertices) {
            int count = _aoVertices.Length;
            Vector2[] result = new Vector2[count];
            for (int i = 0; i < count; i++) {
                // Height is dropped; the 2D point comes from x and z.
                result[i] = UnityUtils.toVector2xz(_aoVertices[i].position);
            }
            return result;
        }
    }
}
