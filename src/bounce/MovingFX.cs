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
            // Camera.current is only set while a camera is rendering, so the orbit plane falls back
            // to the main camera.
            Camera cam = Camera.current != null ? Camera.current : Camera.main;
            if (cam == null)
                return;
            transform.position = m_v3InitialPos + cam.transform.right * Mathf.Sin(fTime) * m_fRadius +
                cam.transform.up * Mathf.Cos(fTime) * m_fRadius;
        }
    }
}
