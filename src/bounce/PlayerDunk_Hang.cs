/*
 * Hang phase at the hoop: if the player holds the ball on entry it rolls for success and either
 * scores by placing the ball just above the hoop with a strong vibration, or fires a failed-shot
 * event with a medium vibration. It keeps height updated and moves to the fall.
 */
using UnityEngine;

namespace bounce {
	public class PlayerDunk_Hang : PlayerDunkBehavior {
		FailedShootEvent _mCfailedShootEvent;

		bool m_bWithBall;

		public override void activate() {
			base.activate();

			if (!this.m_oDunk.m_sAnimationHang.isNullOrEmpty()) {
				GameUtils.playPlayerAnimation(this.m_oPlayer, this.m_oDunk.m_sAnimationHang, this.m_oDunk.m_fBlendTimeHang);
			}

			this.m_bWithBall = this.m_oBall.PlayerOwner == this.m_oPlayer;
			if (this.m_bWithBall) {
				// Compared against m_fDunkSuccessProbability, which is 1 unless setMolested
				// lowered it to 0.7.
				if (RandomUtils.value() <= this.m_oDunk.m_fDunkSuccessProbability) {
					this.m_oBall.transform.position = SceneSingleton<CourtManager>.Instance.getHoopTransform(!this.m_oPlayer.m_oMyTeam.m_bLeftOrRightSide).position + Vector3.up * 0.1f;
					this.m_oBall.dunked(this.m_oPlayer);
					
					SceneSingleton<RewiredManager>.Instance.vibrate(this.m_oPlayer.m_iPlayerId, eVibrate.STRONG);
				}
				else {
					SignalBus.AbstractFire<FailedShootEvent>(new FailedShootEvent(true, false, this.m_oPlayer, false), true);
					this.m_oBall.dunkFail(this.m_oPlayer);
					SceneSingleton<VFXManager>.Instance.playReceive();
					SceneSingleton<RewiredManager>.Instance.vibrate(this.m_oPlayer.m_iPlayerId, eVibrate.MEDIUM);
				}
				GameUtils.ms_oBall.hideTrail();
			}
		}

		public override void update() {
			base.update();

			this.m_oDunk.updateVerticalPosition();

			// Without the ball on entry the hang ends on the first update; otherwise after
			// m_fDurationHang.
			if (this.m_oState.m_fTimer >= this.m_oDunk.m_fDurationHang || !this.m_bWithBall) {
				this.m_oDunk.toFall();
			}
		}
	}
}
