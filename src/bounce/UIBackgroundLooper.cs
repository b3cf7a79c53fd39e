/*
 * Scrolls a UI element's lower-left offset away from its starting value along m_vDirection for an
 * endless loop, jumping back by m_fMaxDistance once it passes that distance.
 */
using UnityEngine;

namespace bounce
{
    public class UIBackgroundLooper : MonoBehaviour
    {
        public Vector2 m_vDirection = Vector2.up;
        public float m_fSpeed = 1.0f;
        public float m_fMaxDistance = 10.0f;


        private Vector2 m_vOriginalPosition;
        private RectTransform m_oRT;
        private float m_fDistance;

        private void Awake()
        {
            m_oRT = gameObject.GetComponent<RectTransform>();
            m_vOriginalPosition = m_oRT.offsetMin;
        }

        private void Update()
        {
            m_fDistance += m_fSpeed * Time.deltaTime;
            if (m_fDistance > m_fMaxDistance)
            {
                // Subtracting keeps the overshoot: with speed 1 and max 10, a distance of 10.3
                // becomes 0.3.
                m_fDistance -= m_fMaxDistance;
            }

            Vector2 newPosition = m_vOriginalPosition + (m_vDirection * m_fDistance);
            m_oRT.offsetMin = newPosition;
        }
    }
}
