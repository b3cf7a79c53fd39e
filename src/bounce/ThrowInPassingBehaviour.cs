/*
 * Chooses the receiver of a throw-in. Each update scores every teammate and keeps the best one,
 * restarting a lock timer whenever the choice changes. It passes once a target has stayed best for
 * m_fMinTargetLockTime, or once the state time exceeds m_fMaxStateTime. A score is the distance to
 * the rival nearest the pass segment; it is zero when that rival can reach the ball and infinite
 * when no rival is found.
 */
using UnityEngine;

namespace bounce
{
	public class ThrowInPassingBehaviour : PlayerBehavior
	{
		[SerializeField, Tooltip("Time to try choose the best target player")] private float m_fMaxStateTime;
		[SerializeField, Tooltip("After a new best target player is chosen wait at least this time before passing")] private float m_fMinTargetLockTime;
		[SerializeField] private float m_fRivalsFutureTimeOffset;

		private float m_fLastTargetLockTime;
		private PlayerEntity m_oLastTargetLocked;

		public PlayerEntity Target => m_oLastTargetLocked;
		private float TargetLockTimeLeft => Mathf.Max(0f, m_fMinTargetLockTime - (m_oState.m_fTimer - m_fLastTargetLockTime));
		private bool TargetLockTimeElapsed => m_oState.m_fTimer - m_fLastTargetLockTime >= m_fMinTargetLockTime;

		public override void update()
		{
			base.update();

			var forcedExit = m_oState.m_fTimer > m_fMaxStateTime;
			if (!forcedExit)
			{
				// The remaining lock time is used as the teammate look-ahead, so targets are
				// judged where they will be when the lock can end.
				var currentTarget = getBestThrowInPassTarget(m_oPlayer, m_oBall.m_fRadius, TargetLockTimeLeft, m_fRivalsFutureTimeOffset);
				if (currentTarget != null)
				{
					if (currentTarget != m_oLastTargetLocked)
						m_fLastTargetLockTime = m_oState.m_fTimer;

					forcedExit = TargetLockTimeElapsed;
				}

				// A null best target clears the lock, so a timed-out exit may call
				// setPassForcedTarget with null.
				m_oLastTargetLocked = currentTarget;
			}

			if (forcedExit)
			{
				m_oPlayer.setPassForcedTarget(m_oLastTargetLocked);
				m_oPlayer.toPass();
			}
		}

		private static PlayerEntity getBestThrowInPassTarget(PlayerEntity _oPlayer, float _fBallRadius, float _fTeammatesFutureTimeOffset, float _fRivalsFutureTimeOffset)
		{
			PlayerEntity bestTarget = null;
			// Starting at -1 lets a target with score zero still be picked over none.
			float bestScore = -1f;

			foreach (PlayerEntity oTarget in _oPlayer.m_oMyTeam.m_aoPlayers)
			{
				if (_oPlayer == oTarget) continue;

				var score = getThrowInPassTargetScore(_oPlayer, oTarget, _fBallRadius, _fTeammatesFutureTimeOffset, _fRivalsFutureTimeOffset);
				if (score > bestScore)
				{
					bestScore = score;
					bestTarget = oTarget;
				}
			}

			return bestTarget;
		}

		private static float getThrowInPassTargetScore(PlayerEntity _oPlayer, PlayerEntity _oTarget, float _fBallRadius, float _fTeammatesFutureTimeOffset, float _fRivalsFutureTimeOffset)
		{
			float score = float.PositiveInfinity;

			var targetPos = _fTeammatesFutureTimeOffset == 0f ? _oTarget.m_vPosXZ : _oTarget.getPositionInTimeFormationAware(_fTeammatesFutureTimeOffset);
			float distance;
		    var rival = GameUtils.getNearestRivalToSegment(_oTarget, _oPlayer.m_vPosXZ, targetPos, _fRivalsFutureTimeOffset, out distance);
			if (rival != null)
			{
				var threshold = _fBallRadius + rival.m_oStats.m_fContactRadius;
				// distance is compared against the squared threshold. For example, ball radius 0.2
				// and contact radius 0.5 give 0.49, and anything at or below that scores zero.
				score = distance > threshold * threshold ? distance : 0f;
			}

			return score;
		}
	}
}
