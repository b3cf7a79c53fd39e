/*
 * Dunk phase: moves the player in a straight line from its start to m_v3FinalPosition, set by
 * PlayerDunk, over m_fDurationDunk, lets PlayerDunk set height, disables blocking near the end and
 * moves to the hang when done.
 */
using UnityEngine;

namespace bounce {
	public class PlayerDunk_Dunk : PlayerDunkBehavior {
		[System.NonSerialized]
		public Vector3 m_v3FinalPosition;
		Vector3 m_v3InitialPosition;

		public override void activate() {
			base.activate();

			if (!this.m_oDunk.m_sAnimationDunk.isNullOrEmpty()) {
				GameUtils.playPlayerAnimation(this.m_oPlayer, this.m_oDunk.m_sAnimationDunk, this.m_oDunk.m_fBlendTimeDunk);
			}

			this.m_v3InitialPosition = this.m_oPlayer.transform.position;
		}

		public override void update() {
			base.update();

			float fElapsedWeight = Mathf.Clamp01(this.m_oState.m_fTimer / this.m_oDunk.m_fDurationDunk);

			Vector3 v3UpdatedPosition = Vector3.Lerp(this.m_v3InitialPosition, this.m_v3FinalPosition, fElapsedWeight);
			this.m_oPlayer.setPosition(v3UpdatedPosition);

			this.m_oDunk.updateVerticalPosition();

			// Blocking is switched off once the time left here drops to the player's
			// m_fTimeUnblockableBeforeScoreDunk; the canBeBlocked test makes this happen once.
			// Example: duration 0.4 and a 0.1 window switch it off when the timer reaches 0.3.
			if (this.m_oDunk.canBeBlocked() && this.m_oDunk.m_fDurationDunk - this.m_oState.m_fTimer <= this.m_oPlayer.m_oStats.m_fTimeUnblockableBeforeScoreDunk) {
				this.m_oDunk.setCanBeBlocked(false);
			}

			if (fElapsedWeight >= 1) {
				v3UpdatedPosition.DrawPoint(0.8f, Color.white, 5);

				this.m_oDunk.toHang();
			}
		}

		public Vector3 getPositionInTime(float _fTime) {
			return this.getPositionInTimeInternal(_fTime, this.m_v3InitialPosition);
		}

		public Vector3 getPositionInTime(float _fTime, Vector3 _v3InitialPosition) {
			return this.getPositionInTimeInternal(_fTime, _v3InitialPosition);
		}

		/// <summary>
		/// While this phase is active _fTime counts from now, otherwise from its start. Height goes
		/// from the final height toward the initial one by m_oCurveDunk, so a curve value of 0
		/// gives the final height.
		/// </summary>
		Vector3 getPositionInTimeInternal(float _fTime, Vector3 _v3InitialPosition) {
			if (this.m_oState.enabled) {
				_fTime = _fTime + this.m_oState.m_fTimer;
			}

			float fElapsedWeight = Mathf.Clamp01(_fTime / this.m_oDunk.m_fDurationDunk);
			Vector3 v3UpdatedPosition = Vector3.Lerp(_v3InitialPosition, this.m_v3FinalPosition, fElapsedWeight);
			v3UpdatedPosition.y = Mathf.Lerp(this.m_v3FinalPosition.y, _v3InitialPosition.y, this.m_oDunk.m_oCurveDunk.Evaluate(fElapsedWeight));

			return v3UpdatedPosition;
		}
	}
}
