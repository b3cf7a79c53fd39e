using UnityEngine;


namespace bounce
{
    /// <summary>
    /// Circles its start position in the current camera's plane.
    /// </summary>
    public class MovingFX : MonoBehaviour
    {
        public float m_fRadius = 1;
        public float m_fSpeed = 1;
        Vector3 m_v3InitialPos;

        void Start()
        {
            m_v3InitialPos = transform.position;
        }

        void Update()
        {
            float fTime = Time.time * m_fSpeed;
            // Camera.current depends on which camera is rendering, so the orbit plane follows that
            // camera.
            transform.position = m_v3InitialPos + Camera.current.transform.right * Mathf.Sin(fTime) * m_fRadius +
                Camera.current.transform.up * Mathf.Cos(fTime) * m_fRadius;
        }
    }
}
