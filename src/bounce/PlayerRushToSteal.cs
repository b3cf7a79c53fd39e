/*
 * Sends a player sprinting to a spot just touching a target rival to attempt a steal, for a
 * limited time. activate estimates the travel time with evasion and adds a margin. Each update
 * re-aims at the rival's current position, detours around players in the way, and scales speed to
 * match. Ending clears the sprint flag and trail, pops the m_oAICover state and finishes the
 * behavior; deactivate also ends it.
 */
using UnityEngine;

namespace bounce
{
	public class PlayerRushToSteal : PlayerBehavior
	{
		[SerializeField] float m_fMaximumTargetRivalDistance = 5f;
		[SerializeField] float m_fMinimumAngleToForward = 120f;
		[SerializeField] float m_fAdditionalTryTime = 0.1f;

		[SerializeField] float m_fStealPositionTolerance = 0.05f;

		[SerializeField] State m_oAICover;

		float m_fMaximumTryTime;

		public override void activate()
		{
			base.activate();

			m_fMaximumTryTime = getPredictedTimeToSteal() + m_fAdditionalTryTime;
			m_oPlayer.m_bAISprint = true;
			m_oPlayer.showTrail(m_oPlayer.isSprinting());
		}

		public override void deactivate()
		{
			base.deactivate();

			onEnd();
		}

		public override void update()
		{
			base.update();

			if(m_oState.m_fTimer > m_fMaximumTryTime)
			{
				onEnd();

				return;
			}

			Vector2 v2stealPosition = getBestStealPosition();
			Vector2 normalStealPosition = v2stealPosition;

			EvasionUtils.getBestPointAroundPlayers(m_oPlayer, v2stealPosition, 0.025f, out v2stealPosition, out PlayerEntity teammateInTheWay);

			m_oPlayer.updateVelocityToPoint(m_oPlayer.posXZ(), v2stealPosition, getMaxSpeed(), false, m_fStealPositionTolerance);

			// Adjusts speed by comparing the detour point with the direct steal point, using the
			// teammate found in the way.
			m_oPlayer.m_vVelocity *= EvasionUtils.getEvasionSpeedMultiplier(m_oPlayer, teammateInTheWay, v2stealPosition, normalStealPosition);

			m_oPlayer.updatePositionStep();
		}

        public bool canRushToSteal(PlayerEntity _oTargetRival)
        {
            Vector2 v2RivalToPlayer = m_oPlayer.posXZ() - _oTargetRival.posXZ();

            // The player must be in range and roughly behind the rival: 120° or more between the
            // rival's facing and the direction to the player.
            return v2RivalToPlayer.sqrMagnitude <= m_fMaximumTargetRivalDistance * m_fMaximumTargetRivalDistance &&
                    Utils.unsignedAngle(v2RivalToPlayer, _oTargetRival.getForward().toVector2xz()) >= m_fMinimumAngleToForward;
        }

        void onEnd()
		{
			m_oPlayer.m_bAISprint = false;
			m_oPlayer.showTrail(false);

			m_oAICover.popState();
			behaviorFinished();
		}

		Vector2 getBestStealPosition()
		{
			PlayerEntity targetRival = m_oPlayer.GetTargetRival();

			// Contact radii of 0.4 and 0.4 give 0.85 from the rival, on the side facing the
			// player.
			float fmaximumDistance = m_oPlayer.m_oStats.m_fContactRadius + targetRival.m_oStats.m_fContactRadius + 0.05f;

			Vector2 v2rivalPosition = targetRival.posXZ();
			Vector2 v2rivalToPlayer = m_oPlayer.posXZ() - v2rivalPosition;

			return v2rivalPosition + v2rivalToPlayer.normalized * fmaximumDistance;
		}

		float getMaxSpeed()
		{
			return m_oPlayer.getMaxSpeedWithoutBall(m_oPlayer.isSprinting());
		}

		float getPredictedTimeToSteal()
		{
			return m_oPlayer.timeToReachTargetWithEvasion(getBestStealPosition(), m_fStealPositionTolerance, getMaxSpeed());
		}
	}
}
