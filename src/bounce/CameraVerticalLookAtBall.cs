/*
 * Applies the same vertical smoothing as CameraVerticalLookAt, but the target is the first
 * BallEntity found in Awake, so one must exist when this camera wakes.
 */
using UnityEngine;

namespace bounce {
    public class CameraVerticalLookAtBall : MonoBehaviour {
        private Transform m_oT;
        private float     m_fAngleY;
        private float     m_fAngleYVelocity;

        public float   m_fSmoothTime;

        public Vector2 m_vXRange;
        public Vector2 m_vYRange;

        void Awake() {
            // The target is resolved only once here, and Update reads m_oT every frame, so this
            // lookup must succeed.
            m_oT = GameObject.FindFirstObjectByType<BallEntity>().transform;
        }
        void Update() 
        {
            Vector3 s_vDirVector = (m_oT.position - transform.position).normalized;
            Vector3 s_vProjVector = (transform.forward).toYAt(0);

            float s_fAngleY = Vector3.Angle(s_vProjVector, s_vDirVector);

            s_fAngleY = Mathf.Clamp(s_fAngleY, m_vYRange.x, m_vYRange.y);

            // m_fAngleYVelocity carries SmoothDamp's rate of change from one frame to the next,
            // and m_fSmoothTime sets roughly how long the angle takes to catch up.
            m_fAngleY = Mathf.SmoothDampAngle(m_fAngleY, s_fAngleY, ref m_fAngleYVelocity, m_fSmoothTime);

            Vector3 rot = s_vProjVector.rotateAroundAxis(transform.right, -m_fAngleY * Mathf.Deg2Rad);

            transform.LookAt(transform.position + rot, Vector3.up);
        }
    }
}
