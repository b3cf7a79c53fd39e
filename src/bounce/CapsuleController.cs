/*
 * Moves and turns the object it sits on from held keys, using a fixed speed for movement and a
 * fixed turn amount each frame; a binding set to KeyCode.None is ignored.
 */
using UnityEngine;

namespace bounce
{
    public class CapsuleController : MonoBehaviour
    {
        public KeyCode m_iMoveForward;
        public KeyCode m_iMoveBackward;
        public KeyCode m_iMoveLeft;
        public KeyCode m_iMoveRight;
        public KeyCode m_iRotateLeft;
        public KeyCode m_iRotateRight;
        public float m_fSpeed = 5.0f;
        public float m_fRotationSpeed = 5.0f;
        #region HOOKS
        void Update()
        {
            Vector3 movement = Vector3.zero;
            // The held directions are added together, so holding forward and right moves about
            // 1.41 times m_fSpeed per second, and opposite keys cancel out.
            if (m_iMoveForward != KeyCode.None && Input.GetKey(m_iMoveForward)) { movement += Vector3.forward * (m_fSpeed * Time.deltaTime); }
            if (m_iMoveBackward != KeyCode.None && Input.GetKey(m_iMoveBackward)) { movement += Vector3.back * (m_fSpeed * Time.deltaTime); }
            if (m_iMoveLeft != KeyCode.None && Input.GetKey(m_iMoveLeft)) { movement += Vector3.left * (m_fSpeed * Time.deltaTime); }
            if (m_iMoveRight != KeyCode.None && Input.GetKey(m_iMoveRight)) { movement += Vector3.right * (m_fSpeed * Time.deltaTime); }
            float rotation = 0.0f;
            // If both rotate keys are held, the right one wins because it is assigned last; the
            // turn is in degrees per frame and is not scaled by deltaTime.
            if (m_iRotateLeft != KeyCode.None && Input.GetKey(m_iRotateLeft)) { rotation = -m_fRotationSpeed; }
            if (m_iRotateRight != KeyCode.None && Input.GetKey(m_iRotateRight)) { rotation = m_fRotationSpeed; }
            // Translate uses the object's local axes, so "forward" follows the current facing.
            transform.Translate(movement);
            transform.Rotate(Vector3.up, rotation);
        }
        #endregion HOOKS
    }
}
