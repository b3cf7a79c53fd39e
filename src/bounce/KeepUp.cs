/*
 * Forces the chosen local axis of this object to point at world up, or at world down when
 * m_bInvert is set, every frame.
 */
using UnityEngine;

namespace bounce
{
    public class KeepUp : MonoBehaviour
    {
        public enum eUp
        {
            forward,
            up,
            right
        }

        public eUp  m_eUp = eUp.up;
        public bool m_bInvert;

        // Update is called once per frame
        void Update()
        {
            switch (m_eUp)
            {
                case eUp.forward:   transform.forward   = m_bInvert ? Vector3.down : Vector3.up; break;
                case eUp.up:        transform.up        = m_bInvert ? Vector3.down : Vector3.up; break;
                case eUp.right:     transform.right     = m_bInvert ? Vector3.down : Vector3.up; break;
            }
        }

        private void LateUpdate()
        {
            // Running again in LateUpdate makes the axis hold even if the object was turned during
            // this frame's Update calls.
            Update();
        }
    }
}
