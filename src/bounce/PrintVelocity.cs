/*
 * Logs this object's speed as the distance moved per step, in either the regular or the fixed
 * update depending on m_bFixedOrRegularFrames.
 */
using UnityEngine;

namespace bounce {
    public class PrintVelocity : Behavior {
        /// <summary>
        /// Starts at the origin, so the first logged speed is measured from there.
        /// </summary>
        private Vector3 m_vLastPosition;
        public bool m_bFixedOrRegularFrames = true;


        //--------------------------------------------------------------------
        public override void update() {
            if (!m_bFixedOrRegularFrames) {
                base.update();
                Vector3 pos = transform.position;
                float dist = Utils.distance(m_vLastPosition, pos);
                Debug.Log(gameObject.name + " speed is " + (dist / Time.deltaTime));
                m_vLastPosition = pos;
            }
        }

        //--------------------------------------------------------------------
        public override void fixedUpdate() {
            if (m_bFixedOrRegularFrames) {
                base.fixedUpdate();
                Vector3 pos = transform.position;
                float dist = Utils.distance(m_vLastPosition, pos);
                // Example: moving 0.1 units over a 0.02 s fixed step logs 5.
                Debug.Log(gameObject.name + " speed is " + (dist / Time.fixedDeltaTime));
                m_vLastPosition = pos;
            }
        }
    }
}
