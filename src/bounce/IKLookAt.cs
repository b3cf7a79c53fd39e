/*
 * Turns a character's head toward the ball, its holder or a chosen transform, after animation has
 * posed it each frame. LateUpdate steps two stored angles, horizontal and vertical, toward targets
 * from CalculateLookAt at a capped rate. It then ramps a blend weight and points the head along
 * the blend of its animated forward and the rotated vector. setup must supply the player and ball
 * before anything runs; SetActive and LookAt switch the effect, and the public m_bDribbling flag
 * eases the angles back to zero.
 */
using UnityEngine;

namespace bounce
{
	[RequireComponent (typeof(Animator))]
	public class IKLookAt : MonoBehaviour
	{
		//-----------------------------------------------------
		// Editor
		//-----------------------------------------------------
		[SerializeField]
		private Transform m_oHead = null;
		[SerializeField]
		private AnimationCurve m_oCurve = null;

		// profile
		[SerializeField]
		private float m_fWeightSpeed = 4;
		[SerializeField]
		private float m_fAngleSpeed = 250;
		[SerializeField]
		private float m_fMaxAngleLookHorizontal = 65;
		/// <summary>
		/// Hysteresis: an active look stops beyond 100 degrees and resumes only within 90, so a
		/// target near the edge does not flicker.
		/// </summary>
		[SerializeField]
		private float m_fMaxAngleLookHorizontal_Enable = 90;
		[SerializeField]
		private float m_fMaxAngleLookHorizontal_Disable = 100;
		[SerializeField]
		private float m_fMaxAngleLookUp = 30;
		[SerializeField]
		private float m_fMaxAngleLookDown = 15;

		//-----------------------------------------------------
		// Members
		//-----------------------------------------------------
		private PlayerEntity m_oPlayer;
		private BallEntity m_oBall;

		private Transform m_oLookAtOther;
		private Vector3 m_v3LookAtOtherOffset;

		private bool m_bActive;
		private bool m_bActiveByFrustum = true;
		[System.NonSerialized]
		public bool m_bDribbling;

		private float m_fCurrentWeight;

		private float m_fCurrentAngleHorizontal;
		private float m_fCurrentAngleVertical;

		private Vector3 HeadPosition => m_oHead.position + m_oHead.up * 0.2f;
		private Vector3 ReferenceForward => m_oHead.forward;
		private Vector3 ReferenceRight => m_oHead.right;
		private Vector3 ReferenceUp => Vector3.up;

		private Vector3 LookAtVector =>
			Utils.rotateAroundAxis(Utils.rotateAroundAxis(ReferenceForward, ReferenceRight, Mathf.Deg2Rad * m_fCurrentAngleVertical), ReferenceUp, Mathf.Deg2Rad * m_fCurrentAngleHorizontal);

		public void setup(PlayerEntity _oPlayer)
		{
			m_oPlayer = _oPlayer;
			m_oBall = GameUtils.ms_oBall;
		}

		void LateUpdate()
		{
			if (m_oPlayer is null || m_oBall == null)
			{
				return;
			}

			if (m_bActive && !m_bDribbling)
			{
				CalculateLookAt();
			}
			else
			{
				m_fCurrentAngleHorizontal = updateAngles(0, m_fCurrentAngleHorizontal);
				m_fCurrentAngleVertical = updateAngles(0, m_fCurrentAngleVertical);
			}
			// Weight moves by m_fWeightSpeed per second within 0..1, so the default 4 fades fully
			// in a quarter second; dribbling alone does not lower it, it only zeroes the angles.
			m_fCurrentWeight = Mathf.Clamp01(m_fCurrentWeight + m_fWeightSpeed * Time.deltaTime * (m_bActive && m_bActiveByFrustum ? 1 : -1));
			float fCurveWeight = m_oCurve.Evaluate(m_fCurrentWeight);
			Vector3 v3LookAtVector = Vector3.Lerp(ReferenceForward, LookAtVector, fCurveWeight);
			// Looks at a point 1000 units along the blended direction, keeping the head's own up
			// vector.
			m_oHead.LookAt(HeadPosition + v3LookAtVector * 1000, m_oHead.up);
		}

		/// This method calculates the parameters that are needed for the final calculation. 
		void CalculateLookAt()
		{
			// Look at other objetive
			Vector3 v3HeadToObjetive = (getTargetPosition() - HeadPosition).normalized;
			Vector3 v3HeadForward = ReferenceForward;

			float fHorizontalAngleRef = UnityUtils.signedAngleXZ(v3HeadForward, v3HeadToObjetive);

			float fMaxAngle = m_bActiveByFrustum ? m_fMaxAngleLookHorizontal_Disable : m_fMaxAngleLookHorizontal_Enable;
			m_bActiveByFrustum = Mathf.Abs(fHorizontalAngleRef) <= fMaxAngle;

			float fVerticalAngleRef;
			if (m_bActiveByFrustum)
			{
				// Removes the horizontal turn by rotating about world up, so the signed angle
				// about head right measures only pitch.
				Vector3 v3LookAtVectorWithoutVertical = Utils.rotateAroundAxis(v3HeadToObjetive, ReferenceUp, -fHorizontalAngleRef * Mathf.Deg2Rad);
				fVerticalAngleRef = Vector3.SignedAngle(v3HeadForward, v3LookAtVectorWithoutVertical, ReferenceRight);

				// Defaults clamp pitch to -30..15 and yaw to ±65; outside the frustum both targets
				// become 0.
				fVerticalAngleRef = Mathf.Clamp(fVerticalAngleRef, -m_fMaxAngleLookUp, m_fMaxAngleLookDown);
				fHorizontalAngleRef = Mathf.Clamp(fHorizontalAngleRef, -m_fMaxAngleLookHorizontal, m_fMaxAngleLookHorizontal);
			}
			else
			{
				fHorizontalAngleRef = 0;
				fVerticalAngleRef = 0;
			}

			m_fCurrentAngleHorizontal = updateAngles(fHorizontalAngleRef, m_fCurrentAngleHorizontal);
			m_fCurrentAngleVertical = updateAngles(fVerticalAngleRef, m_fCurrentAngleVertical);
		}

		float updateAngles(float _fWantedAngle, float _fCurrent)
		{
			// Limits each step to m_fAngleSpeed times delta time: 250 deg/s at 0.02 s allows 5
			// degrees, so current 0 toward 30 returns 5.
			float fCurrentMaxAngle = m_fAngleSpeed * Time.deltaTime;
			float fHorSign = _fWantedAngle - _fCurrent;
			if (Mathf.Abs(fHorSign) > fCurrentMaxAngle)
			{
				_fWantedAngle = _fCurrent + fCurrentMaxAngle * Mathf.Sign(fHorSign);
			}

			return _fWantedAngle;
		}

		Vector3 getTargetPosition()
		{
			Vector3 v3TargetPosition;
			// Priority: explicit transform plus offset, then one unit above the ball holder, then
			// the ball itself.
			if (m_oLookAtOther != null)
			{
				v3TargetPosition = m_oLookAtOther.position + m_v3LookAtOtherOffset;
			}
			else if (m_oBall.PlayerOwner != null)
			{
				v3TargetPosition = m_oBall.PlayerOwner.transform.position + Vector3.up;
			}
			else
			{
				v3TargetPosition = m_oBall.transform.position;
			}
			return v3TargetPosition;
		}

		public void SetActive(bool _bValue)
		{
			m_bActive = _bValue;
		}

		public void LookAt(Transform _oLookAt, Vector3 _v3LookAtOtherOffset)
		{
			// Passing null both clears the target and deactivates the look.
			m_bActive = _oLookAt != null;
			m_oLookAtOther = _oLookAt;
			m_v3LookAtOtherOffset = _v3LookAtOtherOffset;
		}

		public void Update()
		{
		}
	}
}
