/*
 * Each frame, tilts this camera vertically toward the inspector-assigned transform m_oT. It
 * measures the angle between its flattened forward and the direction to the target, clamps that
 * angle into m_vYRange, smooths it, and re-aims with a world-up LookAt.
 */
using UnityEngine;

namespace bounce {
    public class CameraVerticalLookAt : MonoBehaviour {
        public  Transform m_oT;
        private float    m_fAngleY;
        private float    m_fAngleYVelocity;

        public float   m_fSmoothTime;

        public Vector2 m_vXRange;
        public Vector2 m_vYRange;

        void Update()
        {
            Vector3 s_vDirVector = (m_oT.position - transform.position).normalized;
            Vector3 s_vProjVector = (transform.forward).toYAt(0);

            float s_fAngleY = Vector3.Angle(s_vProjVector, s_vDirVector);

            // Vector3.Angle is unsigned (0 to 180), so with a range of (0, 30) a reading of 45
            // becomes 30.
            s_fAngleY = Mathf.Clamp(s_fAngleY, m_vYRange.x, m_vYRange.y);

            m_fAngleY = Mathf.SmoothDampAngle(m_fAngleY, s_fAngleY, ref m_fAngleYVelocity, m_fSmoothTime);

            Vector3 rot = s_vProjVector.rotateAroundAxis(transform.right, -m_fAngleY * Mathf.Deg2Rad);

            transform.LookAt(transform.position + rot, Vector3.up);
        }
    }
}
