/*
 * Moves a player to a predicted catch point while a pass is in flight, then gives them the ball
 * once the predicted arrival time is reached. activate reads m_fPredictedBallTime and
 * m_v2PlayerTargetPosition, picks normal or sprint speed, clears the per-pass flags and stored
 * inputs, and disables the collider until deactivate. Each update buffers late pass or shot
 * presses, steers or decelerates the player, starts the receive animation early enough to end at
 * the catch, and then takes the ball or ends the behavior.
 */
using UnityEngine;

namespace bounce
{
	public class PlayerReceiving : PlayerMechanic
	{
		[SerializeField] float m_fBlendTime = 0.1f;

		[SerializeField] OrientPlayer m_oOrientPlayer;

		[System.NonSerialized] public float m_fPredictedBallTime;
		[System.NonSerialized] public Vector2 m_v2PlayerTargetPosition;

		float m_fTimeToReachTargetPosition;
		bool m_bSprintNeeded;

		bool m_bReached;
		bool m_bBallTaken;
		bool m_bAnimPlayed;
		bool m_bBallWasInPlay;

		/// <summary>
		/// Null while not tracked, as for AI players. Otherwise it latches to true once the button
		/// is seen released, so a press held from before the pass is never buffered.
		/// </summary>
		bool? m_bWasPassReleased;
		bool? m_bWasShotReleased;

		public override void activate()
		{
			base.activate();

			m_oOrientPlayer.enabled = false;
			m_oPlayer.setFacingMovement(false, m_oBall.transform);

			m_fTimeToReachTargetPosition = m_oPlayer.timeToReachTargetCheap(m_v2PlayerTargetPosition, m_oPlayer.getMaxSpeed(false));
			// For example, 1.2s needed at normal speed against a ball arriving at 0.9s means
			// sprinting, and the travel time is recomputed at sprint speed.
			m_bSprintNeeded = m_fTimeToReachTargetPosition > m_fPredictedBallTime;
			if(m_bSprintNeeded)
			{
				m_fTimeToReachTargetPosition = m_oPlayer.timeToReachTargetCheap(m_v2PlayerTargetPosition, m_oPlayer.getMaxSpeed(false, true));
			}

			m_bReached = false;
			m_bBallTaken = false;
			m_bAnimPlayed = false;
			m_bBallWasInPlay = GameplayManager.Instance.BallInPlay;
			m_oPlayer.resetPassStored();
			m_oPlayer.resetShotStored();

			m_oPlayer.disableCollider();

			m_bWasPassReleased = null;
			m_bWasShotReleased = null;
		}

		public override void update()
		{
			base.update();

			updateButtonsReleased();

			// Presses count only inside the input memory window before arrival; with the ball at
			// 1.0s and a 0.3s memory, from timer 0.7s.
			if(m_fPredictedBallTime - m_oState.m_fTimer < m_oPlayer.m_oStats.m_fInputMemoryTime)
			{
				if(m_oPlayer.getActionDown("action1") && m_bWasPassReleased == true)
				{
					m_oPlayer.setPassStored();
				}
				else if(m_oPlayer.getActionDown("action3") && m_bWasShotReleased == true)
				{
					m_oPlayer.setShotStored();
				}
			}

			bool bInShoot = m_oPlayer.isInShoot() || m_oPlayer.isInRebound();

			// The ball left play during the pass. This counts as taken, so deactivate logs no
			// missed reception.
			if(m_bBallWasInPlay && !GameplayManager.Instance.BallInPlay)
			{
				m_oPlayer.toMove(!bInShoot);
				m_bBallTaken = true;
				m_oPlayer.resetPassStored();
				m_oPlayer.resetShotStored();

				behaviorFinished();

				deactivate();

				return;
			}

			// The pass ended some other way, so the player returns to moving and the buffered
			// inputs are dropped.
			if(m_oBall.BallState != eBallState.Pass)
			{
				m_oPlayer.toMove(!bInShoot);
				m_oPlayer.resetPassStored();
				m_oPlayer.resetShotStored();

				behaviorFinished();

				deactivate();

				return;
			}

			if(!m_oPlayer.isInShootNotLanded())
			{
				// Steers toward the target until it is reached or the planned travel time runs
				// out, then coasts to a stop. Movement is skipped while a shot has not landed.
				if(!m_bReached && m_oState.m_fTimer <= m_fTimeToReachTargetPosition)
				{
					m_bReached = m_oPlayer.updateVelocityToPoint(m_oPlayer.posXZ(), m_v2PlayerTargetPosition, m_oPlayer.getMaxSpeed(false, m_bSprintNeeded));
					m_oPlayer.updatePositionStep();
				}
				else
				{
					m_oPlayer.updateVelocityStepDecelerating();
					m_oPlayer.updatePositionStep();
				}
			}

			// Starts the animation so it ends at the catch; a 0.4s animation for a ball due at
			// 1.0s starts at 0.6s.
			if(!m_bAnimPlayed && m_oState.m_fTimer >= m_fPredictedBallTime - m_aoAnims[0].m_fDuration)
			{
				m_bAnimPlayed = true;
				m_oPlayer.playPlayerAnimation(m_aoAnims[0].m_sAnimation, m_fBlendTime);
			}

			if(m_oState.m_fTimer >= m_fPredictedBallTime)
			{
				m_bBallTaken = true;

				// If another player already owns the ball, this reception ends instead.
				if(m_oBall.PlayerOwner == null)
				{
					m_oBall.takeBall(m_oPlayer);
					m_oPlayer.toMoveBall(!bInShoot);

					VFXManager.Instance.playReceive();

					if(!GameplayManager.Instance.isThrowInSequenceRunning())
					{
						DebugManager.log(m_fPredictedBallTime.ToString(), eLogFlags.DIEGO);

						SignalBus.AbstractFire(new BallRecivedEvent(m_fPredictedBallTime, m_oPlayer.m_oMyTeam.m_iTeamIndex, false, m_oPlayer)
						{
							IsPriorityEvent = false,
							TeamIndex = m_oPlayer.m_oMyTeam.m_iTeamIndex
						});
						FENVERIXUtils.playEvents(m_oPlayer.m_oReceivingBallEvent, false); // Receiving event
					}

					if(m_oPlayer.m_oMyTeam.isHumanTeam())
					{
						AchievementsManager.Instance.pass();
					}
				}
				else
				{
					m_oPlayer.toMove(!bInShoot);
					behaviorFinished();

					deactivate();

					return;
				}
			}
		}

		public override void deactivate()
		{
			base.deactivate();

			if(!m_bBallTaken)
			{
				Debug.Log("Exit Receiving without receiving " + m_oPlayer.name);
			}

			m_oPlayer.enableCollider();
		}

		public Vector3 getReceivingOffset()
		{
			return m_aoAnims[0].m_vOffset;
		}

		void updateButtonsReleased()
		{
			if(!m_oPlayer.isHuman())
			{
				m_bWasPassReleased = null;
				m_bWasShotReleased = null;

				return;
			}

			// Once true it stays true until the next activate or until the player stops being
			// human.
			m_bWasPassReleased = m_bWasPassReleased == true || !m_oPlayer.passPressed();
			m_bWasShotReleased = m_bWasShotReleased == true || !m_oPlayer.shotPressed();
		}

		void DrawInitialDebugStuff()
		{
			UnityUtils.DrawPoint(m_oPlayer.transform.position.toYAt(0.1f), 0.3f, Color.blue, 5f);
			Debug.DrawLine(m_oPlayer.transform.position.toYAt(0.1f), m_v2PlayerTargetPosition.toVector3xz().toYAt(0.1f), Color.blue, 5f);
		}
	}
}
