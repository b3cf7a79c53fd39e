/*
 * Animates one pooled text label. play stores the start position, records the owning group, zeroes
 * the timer and activates the object. Each Update then advances the timer and hides the object
 * once the timer reaches m_fTime. Until then it lifts the text along the camera's up axis by the
 * group's curve and turns it toward the camera.
 */
using TMPro;
using UnityEngine;

namespace bounce
{
	public class FloatingText : MonoBehaviour
	{
		public float m_fUnitsY = 1.0f;
		public float m_fTime;
		[HideInInspector]
		public FloatingTextGroup m_oGroup;
		[HideInInspector]
		public Vector3 m_vInitialPosition;
		public TextMeshPro m_oTMPro;

		//------------------------------------------------------------------
		private float m_fTimer;
		private Transform m_oCamera;
		//------------------------------------------------------------------
		public void play(FloatingTextGroup _oGroup)
		{
			m_vInitialPosition = transform.position;

			m_oGroup = _oGroup;
			m_fTimer = 0.0f;
			gameObject.SetActive(true);
		}
		//------------------------------------------------------------------
		private void Update()
		{
			// The tagged camera is searched again every frame until one is found, so text spawned
			// before the camera exists still attaches later.
			if (m_oCamera == null)
			{
				var oCamera = GameObject.FindGameObjectWithTag("Camera3d");
				m_oCamera = oCamera != null ? oCamera.transform : null;
			}

			m_fTimer += Time.deltaTime;

			if (m_fTimer / m_fTime >= 1.0f)
			{
				gameObject.SetActive(false);
				return;
			}

			if (m_oCamera != null)
			{
				// m_oGroup must have been set by play. As an example, a curve value of 0.5 with
				// m_fUnitsY 2 raises the text 1 unit from its start.
				m_oTMPro.transform.position = m_vInitialPosition + m_oCamera.up * m_oGroup.m_oPositionY.Evaluate(m_fTimer) * m_fUnitsY;
				m_oTMPro.transform.LookAt(m_oCamera, Vector3.up);
				// LookAt aims forward at the camera, and negating it leaves forward pointing away
				// from the camera instead.
				m_oTMPro.transform.forward = -m_oTMPro.transform.forward;
			}
		}
	}
}
