/*
 * Turns this object to face a target, which is either set in the inspector or found by name in
 * Awake. It aims once on each enable and, unless m_bOnlyOnEnable is set, again every frame.
 * limitToXZ restricts the turn to yaw only.
 */
using UnityEngine;

namespace bounce
{
    public class LookAtTarget : MonoBehaviour
    {
        public bool      limitToXZ;
        public string    targetName;
        public Transform target;

        public bool      m_bOnlyOnEnable;

        void Awake()
        {
            // If the name lookup finds nothing, any inspector-assigned target is left in place.
            if (!targetName.isNullOrEmpty())
            {
                GameObject targetObj = GameObject.Find(targetName);
                if (targetObj)
                {
                    target = targetObj.transform;
                }
            }
        }

        /// <summary>
        /// Like Update, this runs only when target is set.
        /// </summary>
        private void OnEnable() {
            if (target != null)
            {
                updateRotation();
            }
        }

        void Update()
        {
            // With m_bOnlyOnEnable set, the rotation applied in OnEnable stays fixed until the
            // next enable.
            if (!m_bOnlyOnEnable && target != null)
            { 
                updateRotation();
            }
        }

        private void updateRotation() {
            if (limitToXZ)
            {
                // Looks at the target's position projected onto this object's height.
                Vector3 lookPos = target.position;
                lookPos.y = transform.position.y;
                transform.LookAt(lookPos);
            }
            else
            {
                transform.LookAt(target);
            }
        }
    }
}
