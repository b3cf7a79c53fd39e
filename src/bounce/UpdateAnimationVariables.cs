/*
 * Feeds the player's animator every update: a speed that is raw or smoothed, x/y blend values
 * built from the movement angle relative to facing and scaled by the speed fraction, and a defense
 * weight eased toward its wanted value. Parameter names are hashed once in initialize. stop clears
 * the speed smoothing so the next update starts from zero.
 */
using UnityEngine;

namespace bounce
{
	public class UpdateAnimationVariables : PlayerBehavior
	{
		/// <summary>
		/// Smoothing is also forced whenever the player's SmoothAnimationSpeedValue is set.
		/// </summary>
		[SerializeField] private bool m_bUseRealSpeed = true;
		[SerializeField] private string m_sSpeed = "speed";
		[SerializeField] private string m_sHasBall = "hasBall";
		[SerializeField] private string m_sAngle = "angle";
		[SerializeField] private string m_sX = "x";
		[SerializeField] private string m_sY = "y";
		[SerializeField] private string m_sFacingMovement = "facingMovement";
		[SerializeField] private string m_sDribbling = "Dribble";
		[SerializeField] private string m_sDefense = "defense";

		[SerializeField] private float m_fSpeedThresholdToSuperSmooth = 3;
		[SerializeField] private float m_fSuperSmoothSpeedTime = 1.2f;
		[SerializeField] private float m_fSmoothSpeedTime = 0.1f;
		[SerializeField] private float m_fAngleSmoothTime = 0.1f;

		private int m_iSpeedID;
		private int m_iHasBallID;
		private int m_iAngleID;
		private int m_iX;
		private int m_iY;
		private int m_iFacingMovementID;
		private int m_iDribblingID;
		private int m_iDefenseID;

		private float m_fRealSpeed;
		private float m_fSpeedVelocity;
		private float m_fAngleVelocity;
		/// <summary>
		/// This flag stays latched across frames while the input keeps opposing the velocity.
		/// </summary>
		private bool m_bSuperSmoothTime;
		private float m_fAnimationSpeed;
		private float m_fAnimationAngle;
		private float m_fPreviousRealSpeed;

		private float m_fDefenseCurrent;
		private float m_fDefenseWanted;
		private bool m_bUpdateDefense;

		protected override void initialize()
		{
			base.initialize();
			m_iSpeedID = Animator.StringToHash(m_sSpeed);
			m_iHasBallID = Animator.StringToHash(m_sHasBall);
			m_iAngleID = Animator.StringToHash(m_sAngle);
			m_iX = Animator.StringToHash(m_sX);
			m_iY = Animator.StringToHash(m_sY);
			m_iFacingMovementID = Animator.StringToHash(m_sFacingMovement);
			m_iDribblingID = Animator.StringToHash(m_sDribbling);
			m_iDefenseID = Animator.StringToHash(m_sDefense);
		}

		public override void update()
		{
			base.update();
			m_fPreviousRealSpeed = m_fRealSpeed;
			m_fRealSpeed = m_oPlayer.m_vVelocity.magnitude;

			// use the real speed unless smoothing is requested, when slowing down against the input use the super smooth time
			if (m_bUseRealSpeed && !m_oPlayer.SmoothAnimationSpeedValue)
			{
				m_fAnimationSpeed = m_fRealSpeed;
			}
			else
			{
				// Super smoothing starts when the speed drops below the threshold, or continues if
				// already latched. It holds only while the stick is pushed past 0.5 at more than
				// 90 degrees from the velocity. For example, braking from 5 to 2 against the input
				// switches to the 1.2 s smooth time.
				if ((m_fPreviousRealSpeed > m_fRealSpeed) && (m_fRealSpeed < this.m_fSpeedThresholdToSuperSmooth) || this.m_bSuperSmoothTime)
				{
					this.m_bSuperSmoothTime = false;
					Vector2 v2Dir = m_oPlayer.getInputVector();

					if (v2Dir.magnitude > 0.5f && Mathf.Abs(Utils.signedAngle(m_oPlayer.m_vVelocity, v2Dir)) > 90)
						this.m_bSuperSmoothTime = true;
				}

				m_fAnimationSpeed = Mathf.SmoothDamp(m_fAnimationSpeed, m_fRealSpeed, ref m_fSpeedVelocity, this.m_bSuperSmoothTime ? this.m_fSuperSmoothSpeedTime : this.m_fSmoothSpeedTime);
			}
			// SmoothDamp can overshoot below zero, so the speed is clamped.
			m_fAnimationSpeed = Mathf.Max(0, m_fAnimationSpeed);
			m_oPlayer.m_oAnimator.SetFloat(this.m_iSpeedID, m_fAnimationSpeed);

			// compute angle
			float fAngle = UnityUtils.angleFrom0to360ClockwiseXZ(m_oPlayer.getForward(), m_oPlayer.m_vVelocity.toVector3xz());
			m_fAnimationAngle = UnityUtils.smoothDampAngle(m_fAnimationAngle, fAngle, ref this.m_fAngleVelocity, m_fAngleSmoothTime);

			// percentage speed
			float fMaxSpeed = m_oPlayer.m_oStats.getSpeed();
			float fPercentageSpeed = m_fAnimationSpeed / fMaxSpeed;

			// update x and y
			float fAnimAngle = Mathf.Deg2Rad * -m_fAnimationAngle;
			float fX = -Mathf.Sin(fAnimAngle) * fPercentageSpeed;
			float fY = Mathf.Cos(fAnimAngle) * fPercentageSpeed;
			m_oPlayer.m_oAnimator.SetFloat(m_iX, fX);
			m_oPlayer.m_oAnimator.SetFloat(m_iY, fY);

			// Defense update
			if (m_bUpdateDefense)
			{
				// Each frame closes 3×deltaTime of the remaining gap, an exponential ease; at 0.02
				// s, a gap of 1 moves by 0.06.
				float fStep = (m_fDefenseWanted - m_fDefenseCurrent) * Time.deltaTime * 3;
				m_bUpdateDefense = Mathf.Abs(m_fDefenseWanted - m_fDefenseCurrent) > fStep;
				if (m_bUpdateDefense)
					setDefenseValue(m_fDefenseCurrent + fStep);
				else
					setDefenseValue(m_fDefenseWanted);
			}
		}

		public void stop()
		{
			m_fAnimationSpeed = 0;
			m_fRealSpeed = 0;
			m_fSpeedVelocity = 0;
			m_fPreviousRealSpeed = 0;
		}

		public void setAngle(float _fangle)
		{
			m_oPlayer.m_oAnimator.SetFloat(m_iAngleID, _fangle);
		}

		public void setDribbling(int _iValue)
		{
			m_oPlayer.m_oAnimator.SetFloat(m_iDribblingID, _iValue);
		}

		public void setDefense(bool _bValue, bool _bForce = false)
		{
			// Forcing applies the weight at once; otherwise update eases toward it over the
			// following frames.
			m_fDefenseWanted = _bValue ? 1 : 0;
			if (_bForce)
				setDefenseValue(m_fDefenseWanted);
			else
				m_bUpdateDefense = true;
		}

		private void setDefenseValue(float _fValue)
		{
			m_fDefenseCurrent = _fValue;
			m_oPlayer.m_oAnimator.SetFloat(m_iDefenseID, m_fDefenseCurrent);
		}

		public void setFacingMovement(bool _bValue)
		{
			m_oPlayer.m_oAnimator.SetFloat(m_iFacingMovementID, _bValue ? 1 : 0);
		}

		public void setPlayerWithBall(bool _bValue)
		{
			m_oPlayer.m_oAnimator.SetFloat(m_iHasBallID, _bValue ? 1 : 0);
		}
	}
}
