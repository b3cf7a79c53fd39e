/*
 * Orbit camera that keeps this object a set distance from a target object. Keys change the yaw,
 * pitch and distance while the optional activation key is held. Every active frame, the angles and
 * the distance are clamped and the position is rebuilt from them. Start loads the default values
 * and places the camera once. setTarget only swaps the target, so the camera does not move to the
 * new target until the next active Update.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace bounce
{
    public class OrbitController : MonoBehaviour
    {
        [Header("Input")]
        [FormerlySerializedAs("activationKey")] public KeyCode m_iActivationKey;
        [FormerlySerializedAs("moveForward")] public KeyCode m_iMoveForward;
        [FormerlySerializedAs("moveBackward")] public KeyCode m_iMoveBackward;
        [FormerlySerializedAs("rotateLeft")] public KeyCode m_iRotateLeft;
        [FormerlySerializedAs("rotateRight")] public KeyCode m_iRotateRight;
        [FormerlySerializedAs("rotateUp")] public KeyCode m_iRotateUp;
        [FormerlySerializedAs("rotateDown")] public KeyCode m_iRotateDown;
        [Header("Configuration")]
        [FormerlySerializedAs("defaultYaw")] public float m_fDefaultYaw;
        [FormerlySerializedAs("minYaw")] public float m_fMinYaw;
        [FormerlySerializedAs("maxYaw")] public float m_fMaxYaw;
        [FormerlySerializedAs("defaultPitch")] public float m_fDefaultPitch;
        [FormerlySerializedAs("minPitch")] public float m_fMinPitch;
        [FormerlySerializedAs("maxPitch")] public float m_fMaxPitch;
        [FormerlySerializedAs("defaultDistance")] public float m_fDefaultDistance = 1.0f;
        [FormerlySerializedAs("minDistance")] public float m_fMinDistance = 1.0f;
        [FormerlySerializedAs("maxDistance")] public float m_fMaxDistance = 1.0f;
        [FormerlySerializedAs("yawSensibility")] public float m_fYawSensibility = 1.0f;
        [FormerlySerializedAs("pitchSensibility")] public float m_fPitchSensibility = 1.0f;
        [FormerlySerializedAs("moveSensibility")] public float m_fMoveSensibility = 1.0f;
        [FormerlySerializedAs("offset")] public Vector3 m_vOffset;
        [Header("State")]
        [FormerlySerializedAs("target")] public GameObject m_oTarget;
        private float m_fYaw;
        private float m_fPitch;
        private float m_fDistance = 1.0f;
        #region HOOKS
        /// <summary>
        /// The default values are not clamped here; a default outside its min/max is corrected on
        /// the first active Update.
        /// </summary>
        private void Start()
        {
            m_fYaw = m_fDefaultYaw;
            m_fPitch = m_fDefaultPitch;
            m_fDistance = m_fDefaultDistance;
            updatePosition();
        }

        void Update()
        {
            // With no activation key set, the camera always responds; with one set and not held,
            // the camera does not reposition at all, even if the target moves.
            if (m_iActivationKey != KeyCode.None && Input.GetKey(m_iActivationKey) == false) { return; }
            if (m_iRotateRight != KeyCode.None && Input.GetKey(m_iRotateRight))
            {
                // Yaw wraps after a full turn so it stays inside (-360, 360); holding left and
                // right together cancels out.
                m_fYaw -= Time.deltaTime * m_fYawSensibility;
                if (m_fYaw <= -360.0f) { m_fYaw += 360.0f; }
            }
            if (m_iRotateLeft != KeyCode.None && Input.GetKey(m_iRotateLeft))
            {
                m_fYaw += Time.deltaTime * m_fYawSensibility;
                if (m_fYaw >= 360.0f) { m_fYaw -= 360.0f; }
            }
            if (m_iRotateDown != KeyCode.None && Input.GetKey(m_iRotateDown))
            {
                // Pitch wraps the same way as yaw, unless the clamp below limits it first.
                m_fPitch -= Time.deltaTime * m_fPitchSensibility;
                if (m_fPitch <= -360.0f) { m_fPitch += 360.0f; }
            }
            if (m_iRotateUp != KeyCode.None && Input.GetKey(m_iRotateUp))
            {
                m_fPitch += Time.deltaTime * m_fPitchSensibility;
                if (m_fPitch >= 360.0f) { m_fPitch -= 360.0f; }
            }
            // Forward moves closer by shrinking the distance; backward moves away.
            if (m_iMoveForward != KeyCode.None && Input.GetKey(m_iMoveForward)) { m_fDistance -= Time.deltaTime * m_fMoveSensibility; }
            if (m_iMoveBackward != KeyCode.None && Input.GetKey(m_iMoveBackward)) { m_fDistance += Time.deltaTime * m_fMoveSensibility; }

            // Equal bounds turn the clamp off, so the default 0/0 range leaves yaw free to spin.
            if (m_fMinYaw != m_fMaxYaw)
            {
                m_fYaw = UnityEngine.Mathf.Clamp(m_fYaw, m_fMinYaw, m_fMaxYaw);
            }
            if (m_fMinPitch != m_fMaxPitch)
            {
                m_fPitch = UnityEngine.Mathf.Clamp(m_fPitch, m_fMinPitch, m_fMaxPitch);
            }
            // Distance is always clamped; with the default 1/1/1 values it stays locked at 1 until
            // the inspector bounds are widened.
            m_fDistance = UnityEngine.Mathf.Clamp(m_fDistance, m_fMinDistance, m_fMaxDistance);
            updatePosition();
        }
        #endregion HOOKS

        /// <summary>
        /// Only stores the reference; the camera moves there on the next active Update.
        /// </summary>
        public void setTarget(GameObject _gameObject)
        {
            m_oTarget = _gameObject;
        }

        private void updatePosition()
        {
            // Without a target nothing moves, but Update still changes and clamps the angles.
            if (m_oTarget == null) { return; }
            Quaternion rotation = Quaternion.identity;
            rotation.eulerAngles = new Vector3(m_fPitch, m_fYaw, 0.0f);
            transform.rotation = rotation;
            // The camera is placed behind the target along its own forward axis. Example: target
            // at (0,0,0) with yaw and pitch 0 gives forward (0,0,1), so distance 2 puts the camera
            // at (0,0,-2). The offset is added afterwards, so the camera is shifted without
            // changing where it points.
            transform.position = (m_oTarget.transform.position - (transform.forward * m_fDistance)) + m_vOffset; 
        }
    }
}
