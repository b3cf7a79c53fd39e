/*
 * Jump phase: plays the jump animation, moves the player on the ground plane from take-off to
 * m_v2FinalPosition set by PlayerDunk, lets PlayerDunk set height, and at the end goes to the
 * dunk, or to the alley-oop fail when the player lacks the ball and that phase exists. It also
 * times an armed alley-oop catch.
 */
using UnityEngine;

namespace bounce {
	public class PlayerDunk_Jump : PlayerDunkBehavior {
		[System.NonSerialized]
		public Vector2 m_v2FinalPosition;
		Vector2 m_v2InitialPosition;

		bool m_bAlleyOop;
		float m_fAlleyOopTime;

		public bool AlleyOop {
			get {
				return this.m_bAlleyOop;
			}
			set {
				this.m_bAlleyOop = value;
			}
		}

		public override void activate() {
			base.activate();

			GameUtils.playPlayerAnimation(this.m_oPlayer, this.m_oDunk.m_sAnimationJump, this.m_oDunk.m_fBlendTimeJump);

			this.m_v2InitialPosition = this.m_oPlayer.posXZ();

			this.m_bAlleyOop = false;

			GameUtils.ms_oBall.showTrail((int)this.m_oPlayer.m_oAvatar.GetFloat("sprintFX"));
		}

		public override void update() {
			base.update();

			// An armed catch counts down each frame while the ball is in a pass and the player
			// lacks it; at zero or below the player takes the ball.
			if (!this.m_oPlayer.hasTheBall() && this.m_oBall.BallState == eBallState.Pass && this.m_bAlleyOop) {
				this.m_fAlleyOopTime -= Time.deltaTime;
				if (this.m_fAlleyOopTime <= 0) {
					this.m_oBall.takeBall(this.m_oPlayer);
				}
			}

			float fWeight = Mathf.Clamp01(this.m_oState.m_fTimer / this.m_oDunk.m_fDurationJump);
			float fHeight = this.m_oDunk.m_oCurveJump.Evaluate(fWeight);

			// Only the ground position is set here; updateVerticalPosition sets the height right
			// after.
			Vector3 v3UpdatedPosition = Vector2.Lerp(this.m_v2InitialPosition, this.m_v2FinalPosition, fWeight).toVector3xz();

			this.m_oPlayer.setPosition(v3UpdatedPosition);
			this.m_oDunk.updateVerticalPosition();

			if (fWeight >= 1) {
				v3UpdatedPosition.DrawPoint(0.8f, Color.white, 5);

				if (this.m_oPlayer.hasTheBall() || !this.m_oDunk.hasAllieOopFail()) {
					this.m_oDunk.toDunk();
				}
				else {
					this.m_oDunk.toAllieOopFail();
				}

				return;
			}
		}

		public Vector3 getPositionInTime(float _fTime) {
			float fWeight = (this.m_oState.m_fTimer + _fTime) / this.m_oDunk.m_fDurationJump;
			fWeight = Mathf.Clamp01(fWeight);
			
			float fHeight = this.m_oDunk.m_oCurveJump.Evaluate(fWeight);

			Vector3 v3UpdatedPosition = Vector2.Lerp(this.m_v2InitialPosition, this.m_v2FinalPosition, fWeight).toVector3xz();
			v3UpdatedPosition.y = (fHeight * this.m_oDunk.m_fMaxHeight);

			return v3UpdatedPosition;
		}

		public bool alleyOop(float _fTime) {
			this.m_fAlleyOopTime = _fTime;
			// Arms the catch only if it lands before the jump ends. Example: duration 0.8, timer
			// 0.3 and _fTime 0.4 give 0.4 < 0.5, so it is armed.
			this.m_bAlleyOop = _fTime < this.m_oDunk.m_fDurationJump - this.m_oState.m_fTimer;
			return this.m_bAlleyOop;
		}
	}
}
