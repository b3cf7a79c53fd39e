/*
 * Tweens its local position and rotation toward a target over a given duration. The component
 * stays disabled until Animate records the start pose and time and enables it. Update then
 * interpolates by GetProgress and disables the component once progress reaches 1.
 */
using UnityEngine;

namespace bounce
{
	public class GoldenAxe : MonoBehaviour
	{
		void Awake()
		{
			enabled = false;
		}

		public void Animate(Vector3 _vPosition, Quaternion _qRotation, float _fDuration)
		{
			m_vWantedPosition = _vPosition;
			m_qWantedRotation = _qRotation;
			m_fDuration = _fDuration;
			m_vInitialPosition = transform.localPosition;
			m_qInitialRotation = transform.localRotation;
			m_fStartTime = Time.time;
			enabled = true;
		}

		void Update()
		{
			float fProgress = GetProgress();
			transform.localPosition = Vector3.Lerp(m_vInitialPosition, m_vWantedPosition, fProgress);
			transform.localRotation = Quaternion.Lerp(m_qInitialRotation, m_qWantedRotation, fProgress);
			if (fProgress >= 1)
			{
				enabled = false;
			}
		}

		public float GetProgress()
		{
			// Elapsed time divided by duration, clamped at 1: started at time 10 with duration 2,
			// time 11 gives 0.5 and any time from 12 onward gives 1.
			return Mathf.Min(1, (Time.time - m_fStartTime) / m_fDuration);
		}

		private Vector3 m_vWantedPosition;
		private Quaternion m_qWantedRotation;
		private float m_fDuration;
		private Vector3 m_vInitialPosition;
		private Quaternion m_qInitialRotation;
		private float m_fStartTime;
	}
}
