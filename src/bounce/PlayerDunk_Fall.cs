/*
 * Fall phase after the hang: plays its animation, moves the player forward by
 * m_fHorizontalMovement along m_oCurveFallHorizontal while height eases to 0 by m_oCurveFall, and
 * after m_fDurationFall ends the dunk and returns the player to movement. PlayerDunk also uses it
 * to predict a fall that has not started yet.
 */
using UnityEngine;

namespace bounce {
	public class PlayerDunk_Fall : PlayerDunkBehavior {
		Vector3 m_v3InitialPosition;
		Vector3 m_v3FinalPosition;

		public override void activate() {
			base.activate();

			if (!this.m_oDunk.m_sAnimationFall.isNullOrEmpty()) {
				GameUtils.playPlayerAnimation(this.m_oPlayer, this.m_oDunk.m_sAnimationFall, this.m_oDunk.m_fBlendTimeFall);
			}

			this.m_v3InitialPosition = this.m_oPlayer.transform.position;
			this.m_v3FinalPosition = this.getFinalPosition(this.m_v3InitialPosition, this.m_oPlayer.getForward());
		}

		public override void update() {
			base.update();

			Vector3 v3UpdatedPosition = this.getPositionInTimeInternal(0, this.m_v3InitialPosition, this.m_v3FinalPosition);
			this.m_oPlayer.setPosition(v3UpdatedPosition);

			if (this.m_oState.m_fTimer >= this.m_oDunk.m_fDurationFall) {
				this.m_oDunk.behaviorFinished();
				this.m_oPlayer.toMove();
			}
		}

		public Vector3 getPositionInTime(float _fTime) {
			return this.getPositionInTimeInternal(_fTime, this.m_v3InitialPosition, this.m_v3FinalPosition);
		}

		/// <summary>
		/// Prediction for a fall not yet entered, from a supplied start point and facing rather
		/// than the stored ones.
		/// </summary>
		public Vector3 getPositionInTime(float _fTime, Vector3 _v3InitialPosition, Vector3 _v3Forward) {
			return this.getPositionInTimeInternal(_fTime, _v3InitialPosition, this.getFinalPosition(_v3InitialPosition, _v3Forward));
		}

		/// <summary>
		/// While active, _fTime is added to the phase timer; otherwise it counts from the fall's
		/// start. The weight is clamped before evaluating both curves, so times past
		/// m_fDurationFall hold the landing point.
		/// </summary>
		Vector3 getPositionInTimeInternal(float _fTime, Vector3 _v3InitialPosition, Vector3 _v3FinalPosition) {
			if (this.m_oState.enabled) {
				_fTime = _fTime + this.m_oState.m_fTimer;
			}

			float fWeight = _fTime / this.m_oDunk.m_fDurationFall;
			Vector3 v3UpdatedPosition = Vector3.Lerp(_v3InitialPosition, _v3FinalPosition, this.m_oDunk.m_oCurveFallHorizontal.Evaluate(Mathf.Clamp01(fWeight)));

			float fYWeight = this.m_oDunk.m_oCurveFall.Evaluate(Mathf.Clamp01(fWeight));
			// Equals start height times the curve value. Example: start height 2.5 and curve 0.4
			// give 1.0; a value of 0 lands at y 0.
			float fUpdatedYPosition = Mathf.LerpUnclamped(_v3InitialPosition.y, 0, 1 - fYWeight);

			v3UpdatedPosition.y = fUpdatedYPosition;

			return v3UpdatedPosition;
		}

		Vector3 getFinalPosition(Vector3 _v3InitialPosition, Vector3 _v3Forward) {
			return _v3InitialPosition + this.m_oDunk.m_fHorizontalMovement * _v3Forward;
		}
	}
}
