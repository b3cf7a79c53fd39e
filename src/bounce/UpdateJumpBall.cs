/*
 * Runs the jump-ball tip-off. Activation fires a quarter-started signal, takes each team's first
 * player as jumper and gives human teams control of it. waitLaunch throws the ball once the wait
 * time passes, derives the ideal jump moment from the ball's predicted peak and starts the AI and
 * timeout timers. waitJump and jumped record each jumper's distance from that moment when it
 * presses. After the timeout the lower score wins, ties going to a coin flip. waitReceived then
 * switches to ball-in-play once the ball is held or leaves the court.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace bounce
{
	public class UpdateJumpBall : UpdateMatchState
	{
		private const int JUMPERS_COUNT = 2;

		/// <summary>
		/// Added to the ball's time-to-peak to get m_fBestTime; the default -0.2 puts the ideal
		/// jump 0.2 s before the peak.
		/// </summary>
		[SerializeField] private float m_fBestTimeOffset = -0.2f;
		/// <summary>
		/// Seconds that the jump window stays open past the ideal time; it also caps the random AI
		/// delay.
		/// </summary>
		[SerializeField] private float m_fMaxWaitJump = 0.1f;
		[SerializeField] private float m_fForce = 9f;
		[SerializeField] private List<string> m_asAnim = new List<string>();

		private readonly PlayerEntity[] m_aoJumpers = new PlayerEntity[JUMPERS_COUNT];
		/// <summary>
		/// One score per jumper, null until that jumper presses; a lower score is better in
		/// checkTeam0Won.
		/// </summary>
		private readonly float?[] m_afJumpScore = new float?[JUMPERS_COUNT];
		private float m_fBestTime;

		private float m_fBallLaunchTime;
		private Timer m_oTimeoutTimer;
		private Timer m_oAIJumpTimer;

		//--------------------------------------------------------------
		public override void activate()
		{
			base.activate();
			
			SceneSingleton<CommentatorManager>.Instance.RefreshAllDataForGame();
			
			SignalBus.AbstractFire(SceneSingleton<PartyManager>.Instance.GetPartyElement() == null 
								? new QuarterStartedEvent(ePartyModifier.None, true) 
								: new QuarterStartedEvent(SceneSingleton<PartyManager>.Instance.GetPartyModifier(), true));
			
			setupBase();

			List<TeamEntity> aoTeams = StateMachineSingleton<GameplayManager>.Instance.m_aoTeams;
			for (int i = 0; i < aoTeams.Count; ++i)
			{
				PlayerEntity oJumper = aoTeams[i].m_aoPlayers[0];
				m_aoJumpers[i] = oJumper;
				GameUtils.playPlayerAnimation(m_aoJumpers[i], m_asAnim[aoTeams[i].m_bLeftOrRightSide ? 0 : 1]);
				
				if (!aoTeams[i].isCpuOnlyTeam())
				{
					aoTeams[i].forceChangePlayerControl(oJumper);
				}
			}
			
			// Clears the previous tip-off's scores so each jumper can press again.
			Array.Fill(m_afJumpScore, null);

			CurrentAction = waitLaunch;
		}

		private void waitLaunch()
		{
			if (isWaitTimeCompleted())
			{
				m_oBall.throwJumpBall(m_fForce);

				float fTimeToHighest = m_oBall.getHighestPredictionPoint().m_fTimeSinceHit;
				// E.g. a peak 0.9 s after the throw gives an ideal jump at 0.7 s with the default
				// offset.
				m_fBestTime = fTimeToHighest + m_fBestTimeOffset;

				// Elapsed time in the jump window is measured from this state-timer value.
				m_fBallLaunchTime = m_oState.m_fTimer;

				List<TeamEntity> aoTeams = StateMachineSingleton<GameplayManager>.Instance.m_aoTeams;
				for (int i = 0; i < aoTeams.Count; ++i)
				{
					PlayerEntity[] aoPlayers = aoTeams[i].m_aoPlayers;
					for (int e = 1; e < aoPlayers.Length; ++e)
					{
						aoPlayers[e].toMove();
					}
				}

				float fAIOffset = RandomUtils.range(SceneSingleton<AIDifficultyManager>.Instance.m_oCurrentAIDifficulty.m_v2JumpBallOffsetFromBestTime);

				// The AI presses at the ideal time plus a random offset, capped at m_fMaxWaitJump
				// so it never falls after the timeout; a negative offset makes it press early.
				m_oAIJumpTimer.start(m_fBestTime + Mathf.Min(fAIOffset, m_fMaxWaitJump));
				m_oTimeoutTimer.start(m_fBestTime + m_fMaxWaitJump);
				CurrentAction = waitJump;
			}
		}

		private void waitJump()
		{
			float fDist = Utils.distance(m_fBestTime, (m_oState.m_fTimer - m_fBallLaunchTime));
			updateJumperScores(fDist);

			// Jump animations start at the ideal moment whatever the input; scoring continues in
			// jumped until the timeout.
			if ((m_oState.m_fTimer - m_fBallLaunchTime) >= m_fBestTime)
			{
				for (int i = 0; i < JUMPERS_COUNT; ++i)
				{
					m_aoJumpers[i].toJumpBall();
				}

				CurrentAction = jumped;
			}
		}

		private void jumped()
		{
			float fDist = Utils.distance(m_fBestTime, (m_oState.m_fTimer - m_fBallLaunchTime));
			updateJumperScores(fDist);
			
			if (m_oTimeoutTimer.isFinished())
			{
				// Jumpers who never pressed get the worst possible score.
				for (int i = 0; i < JUMPERS_COUNT; ++i)
				{
					if (m_afJumpScore[i] == null)
					{
						m_afJumpScore[i] = float.MaxValue;
					}
				}

				bool bTeam0Won = checkTeam0Won();
				m_aoJumpers[bTeam0Won ? 0 : 1].setJumpWon();
				StateMachineSingleton<GameplayManager>.Instance.m_oMatchState.m_bJumpWonTeam0 = bTeam0Won;

				CurrentAction = waitReceived;
			}
		}
		
		private void waitReceived()
		{
			// Ball-in-play starts when someone holds the ball or it lands outside the court.
			if (GameUtils.ms_oBall.BallState == eBallState.InHands || !SceneSingleton<CourtManager>.Instance.isInsideCourt(GameUtils.posXZ(GameUtils.ms_oBall)))
			{
				StateMachineSingleton<GameplayManager>.Instance.toStateBallInPlay();
				CurrentAction = deactivate;
				return;
			}

			if (GameUtils.ms_oBall.BallState == eBallState.Pass)
			{
				m_oBall.m_oJumpBallRoot.SetActive(false);
			}
		}

		private void updateJumperScores(float _fCurrentTimeScore)
		{
			// Fill meter value: for a best time of 0.7 and a distance of 0.35 it is 1 - 0.5 = 0.5,
			// and it reaches 1 when the distance is 0.
			float fCurrentTime01 = 1f - Mathf.Abs(_fCurrentTimeScore / m_fBestTime);
			for (int i = 0; i < JUMPERS_COUNT; ++i)
			{
				if (m_afJumpScore[i] == null)
				{
					// The fill image is picked by court side, not by jumper slot.
					int iTeamIndex = m_aoJumpers[i].m_oMyTeam.m_bLeftOrRightSide ? 0 : 1;
					m_oBall.m_aoJumpBallFill[iTeamIndex].fillAmount = fCurrentTime01;
					
					if (checkJumpedInput(m_aoJumpers[i]))
					{
						m_afJumpScore[i] = _fCurrentTimeScore;
					}
				}
			}
		}

		private bool checkJumpedInput(PlayerEntity _oPlayer)
		{
			// CPU jumpers count as pressing once the AI timer has finished; human jumpers press
			// with action4.
			return _oPlayer.isCpuControlled() && m_oAIJumpTimer.isFinished() 
				   || _oPlayer.isHuman() && _oPlayer.getAction("action4");
		}
		
		private bool checkTeam0Won()
		{
			bool bCoinFlip = RandomUtils.value() < 0.5f;
			// Lower score wins; equal scores, including both at MaxValue when neither jumper
			// pressed, go to the coin flip.
			return m_afJumpScore[0] < m_afJumpScore[1] || (m_afJumpScore[0] == m_afJumpScore[1] && bCoinFlip);
		}
	}
}
