/*
 * Runs a steal attempt as a timed player state. Once the state timer reaches the contact time, it
 * rolls once for success and, on success, once more to decide whether the ball is taken or knocked
 * loose. The player keeps decelerating until the duration ends. getSuccessRate turns the angle,
 * distance and facing between thief and ball owner into a rate. On success the owner is stunned
 * and both pads vibrate. The exit goes to toMoveBall when the ball was taken and to toMove
 * otherwise.
 */
using UnityEngine;

namespace bounce
{
	public class PlayerSteal : PlayerBehavior
	{
		[SerializeField] private float m_fDuration;
		[SerializeField] private float m_fContactTime;

		[SerializeField] private PlayerAnimatorPlay m_oAnimTakeBall;
		[SerializeField] private float m_fHitForce = 2;
		[SerializeField] private float m_fHitAngleVariation = 15;

		/// <summary>
		/// m_bDone makes the contact check fire once per activation, and m_bBallTaken selects the
		/// exit state; activate resets both.
		/// </summary>
		private bool m_bDone;
		private bool m_bBallTaken;

		//--------------------------------------------------------------------------------------------
		public override void activate()
		{
			base.activate();
			m_bDone = false;
			m_bBallTaken = false;
		}

		//--------------------------------------------------------------------------------------------
		public override void update()
		{
			base.update();
			if (!m_bDone && m_oState.m_fTimer >= m_fContactTime)
			{
				m_bDone = true;
				PlayerEntity oBallOwner = m_oBall.PlayerOwner;

				// With no owner the rate is 0, which computeSuccess always rejects, so a loose
				// ball is never stolen and no receive effect plays.
				float fSuccessRate = (oBallOwner == null) ? 0 : getSuccessRate(m_oPlayer, oBallOwner);
				bool bSuccess = computeSuccess(fSuccessRate);
				bool bSteal = computeStealOrHitRate();

				// canSteal is evaluated after the roll. A success whose conditions no longer hold
				// ends the attempt with no effect at all.
				if (bSuccess && canSteal())
				{
					m_oBall.PlayerOwner.m_oPlayerBallRotator.ballInHands(false);
					m_oBall.PlayerOwner.avoidGettingBall();
					// The victim falls with the first fall entry, pushed along its own forward
					// direction.
					m_oBall.PlayerOwner.m_oPlayerStunned.setupStunnedIndex(m_oBall.PlayerOwner.getForward(), 0);
					SceneSingleton<RewiredManager>.Instance.vibrate(m_oPlayer.m_iPlayerId, eVibrate.MEDIUM);			// REWIRED
					SceneSingleton<RewiredManager>.Instance.vibrate(m_oBall.PlayerOwner.m_iPlayerId, eVibrate.MEDIUM);	// REWIRED
					BallStoleEvent evt;

					if (bSteal)
					{
						m_bBallTaken = true;
						m_oAnimTakeBall.play();
						m_oBall.takeBall(m_oPlayer, true);
						m_oPlayer.justStolen();
						evt = new BallStoleEvent(true);
						FENVERIXUtils.playEvents(m_oPlayer.m_oStealEvent);
					}
					else
					{
						// Sends the ball to a point m_fHitForce units away, rotated from the
						// thief's forward by -90 degrees plus a random offset. With the defaults
						// this lands 2 units away at between -105 and -75 degrees.
						GameUtils.shotTime(m_oBall, m_oPlayer, m_oBall.transform.position + Utils.rotateClockwiseXZ(m_oPlayer.getForward(), -90 + RandomUtils.range(-m_fHitAngleVariation, m_fHitAngleVariation)) * m_fHitForce, 0.3f);
						m_oBall.BallState = eBallState.Free;
						evt = new BallStoleEvent(false);
						FENVERIXUtils.playEvents(m_oPlayer.m_oStealEvent);
					}

					// fire event
					SignalBus.AbstractFire<BallStoleEvent>(evt, true);

					// fx
					SceneSingleton<VFXManager>.Instance.playHit();

					// update stats
					if (m_oPlayer.isHuman())
					{
						// Award stats and the triple-double check are kept per team slot, for
						// human players only. Match stats below are updated for every player.
						int iIndexTeam = m_oPlayer.m_iIndexInTeam;

						// update award
						m_oPlayer.m_oMyTeam.m_aoAvatarStats[iIndexTeam].addValue(eAwardStat.STEAL);

						// check triple double
						m_oPlayer.m_oMyTeam.checkTripleDouble(iIndexTeam);
					}

					// update match stats
					m_oPlayer.getMatchStats()?.addValue(eAwardStat.STEAL);
				}
				else if (!bSuccess && fSuccessRate > 0f)
				{
					// A failed roll on a positive rate plays the receive effect; a zero rate plays
					// nothing.
					SceneSingleton<VFXManager>.Instance.playReceive();
				}
			}

			// movement
			m_oPlayer.updateVelocityStepDecelerating();
			m_oPlayer.updatePositionStep();

			// exit
			if (m_oState.m_fTimer >= m_fDuration)
			{
				if (m_bBallTaken)
					m_oPlayer.toMoveBall(true);
				else
					m_oPlayer.toMove(true);
			}
		}

		//--------------------------------------------------------------------------------------------
		private bool computeStealOrHitRate()
		{
			// in practice the ball is always hit away
			if (SceneSingleton<GameCommon>.Instance.isPractice())
				return false;

			// steal vs hit the player attribute
			return Utils.evaluateProbability(m_oPlayer.DifficultyStats.m_fStealTakeBallProbability);
		}

		//--------------------------------------------------------------------------------------------
		private static bool computeSuccess(float _fSuccessRate)
		{
			// a rate of 0 never succeeds, in practice a positive rate always succeeds
			bool bSuccess = _fSuccessRate > 0f;

			// check succes in versus mode
			return bSuccess && (SceneSingleton<GameCommon>.Instance.isPractice() || Utils.evaluateProbability(_fSuccessRate));
		}

		//--------------------------------------------------------------------------------------------
		private bool canSteal()
		{
			PlayerEntity oBallOwner = m_oBall.PlayerOwner;
			// The owner is dereferenced here without a check. This is reached only after a
			// positive rate, which requires a non-null owner.
			return StateMachineSingleton<GameplayManager>.Instance.BallInPlay && m_oBall.isInHands() && oBallOwner.m_oMyTeam != m_oPlayer.m_oMyTeam && m_oBall.BallState == eBallState.InHands && oBallOwner.isInMoveBall();
		}

		//--------------------------------------------------------------------------------------------
		public override void deactivate()
		{
			base.deactivate();
			// The warning fires when the state is left before m_fDuration.
			if (m_oState.m_fTimer < m_fDuration)
				Debug.LogWarning("Steal: not finished!");
		}

		//--------------------------------------------------------------------------------------------
		public static float getSuccessRate(PlayerEntity _oPlayer, PlayerEntity _oBallOwner)
		{
			// get positions
			Vector2 vPos = GameUtils.posXZ(_oPlayer);
			// All measurements are taken on the XZ plane. The owner's forward is negated below, so
			// a value of 0 means the two players face each other.
			Vector2 vForward = _oPlayer.getForward().toVector2xz();
			Vector2 vTargetPos = GameUtils.posXZ(_oBallOwner);
			Vector2 vTargetForward = _oBallOwner.getForward().toVector2xz();

			// compute angles between forward and target
			float fAngleToTarget = Utils.unsignedAngle(vForward, vTargetPos - vPos);

			// opposite angle between forward and target forward
			float fTargetForwardAngle = Utils.unsignedAngle(vForward, -vTargetForward);

			// compute distance between players
			float fDistance = Utils.distance(vPos, vTargetPos);

			// get success rate from stats
			float fRate = _oPlayer.m_oStats.getStealSuccessRate(fAngleToTarget, fDistance, fTargetForwardAngle);
			// CPU thieves scale the stat rate by their difficulty probability, for example 0.6 ×
			// 0.5 = 0.3. Human attempts keep the raw rate and log the three inputs instead.
			if (_oPlayer.isCpuControlled())
				fRate *= _oPlayer.DifficultyStats.m_fStealSuccessProbability;
			else
				DebugManager.log(string.Format("Steal -> {0}, {1}, {2}", fAngleToTarget, fDistance, fTargetForwardAngle), eLogFlags.GAMEPLAY);

			return fRate;
		}

	}
}
