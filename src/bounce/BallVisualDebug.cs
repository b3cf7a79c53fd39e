/*
 * Debug label that floats 0.6 units above the ball, turns to face the gameplay camera and shows
 * the ball's current state.
 */
using UnityEngine;
using TMPro;

namespace bounce
{
    public class BallVisualDebug : MonoBehaviour
    {
        private TextMeshPro m_oText;
        private BallEntity m_oBall;
        public void Awake()
        {
            m_oText = GetComponent<TextMeshPro>();
            m_oBall = this.GetComponentInParent<BallEntity>();
            
        }

        /// <summary>
        /// Runs in LateUpdate so the label follows the ball after the ball has moved for the frame.
        /// </summary>
        public void LateUpdate()
        {
            var oCamera = SceneSingleton<CameraManager>.Instance.getCamera();
            transform.position = m_oBall.transform.position + Vector3.up * 0.6f;
            transform.LookAt(oCamera.transform.position, oCamera.transform.up);
            m_oText.text = m_oBall.BallState.ToString();

        }
    }
}
