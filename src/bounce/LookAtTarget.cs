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
            // A found object overrides any target set in the Inspector; if none is found, the
            // existing target stays.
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
        /// Unlike Update, this runs without a null check on target.
        /// </summary>
        private void OnEnable() {
            updateRotation();
        }

        void Update()
        {
            if (!m_bOnlyOnEnable && target != null)
            { 
                updateRotation();
            }
        }

        private void updateRotation() {
            if (limitToXZ)
            {
                // Uses the target's own up as the up vector.
                transform.LookAt(target, target.up);
            }
            else
            {
                transform.LookAt(target);
            }
        }
    }
}
