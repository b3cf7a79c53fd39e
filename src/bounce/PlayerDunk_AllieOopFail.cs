/*
 * Phase for an alley-oop jump that ends without the ball: plays its animation, moves the player
 * forward by m_fHorizontalMovementAOF while height drops toward 0, and after m_fDurationAOF ends
 * the dunk and returns the player to movement.
 */
using UnityEngine;

namespace bounce {
	public class PlayerDunk_AllieOopFail : PlayerDunkBehavior {
		Vector3 m_v3InitialPosition;
		Vector3 m_v3FinalPosition;

		public override void activate() {
			base.activate();

			if (!this.m_oDunk.m_sAnimationAllieOopFail.isNullOrEmpty()) {
				GameUtils.playPlayerAnimation(this.m_oPlayer, this.m_oDunk.m_sAnimationAllieOopFail, this.m_oDunk.m_fBlendTimeAOF);
			}

			this.m_v3InitialPosition = this.m_oPlayer.transform.position;
			this.m_v3FinalPosition = this.m_v3InitialPosition + this.m_oDunk.m_fHorizontalMovementAOF * this.m_oPlayer.getForward();
		}

		public override void update() {
			base.update();

			Vector3 v3Position = this.getPositionInTime(0);
			this.m_oPlayer.setPosition(v3Position);

			if (this.m_oState.m_fTimer >= this.m_oDunk.m_fDurationAOF) {
				this.m_oDunk.behaviorFinished();
				this.m_oPlayer.toMove();
			}
		}

		public Vector3 getPositionInTime(float _fTime) {
			// Weight adds the look-ahead to this phase's timer and is clamped before evaluating
			// the curves, so later times hold the end position.
			float fWeight = (this.m_oState.m_fTimer + _fTime) / this.m_oDunk.m_fDurationAOF;
			Vector3 v3UpdatedPosition = Vector3.Lerp(this.m_v3InitialPosition, this.m_v3FinalPosition, this.m_oDunk.m_oCurveHorizontalAOF.Evaluate(Mathf.Clamp01(fWeight)));

			float fYWeight = this.m_oDunk.m_oCurveAOF.Evaluate(Mathf.Clamp01(fWeight));
			// LerpUnclamped(y, 0, 1 - w) equals y times w, so a curve value of 1 keeps the start
			// height and 0 reaches the ground. Example: start height 2 and curve 0.25 give 0.5.
			float fUpdatedYPosition = Mathf.LerpUnclamped(this.m_v3InitialPosition.y, 0, 1 - fYWeight);

			v3UpdatedPosition.y = fUpdatedYPosition;

			return v3UpdatedPosition;
		}
	}
}
