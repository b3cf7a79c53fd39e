/*
 * Base for match states that advance through a chain of actions. update invokes whatever delegate
 * CurrentAction holds. Setting that delegate stamps the game time, so GetActionElapsedTime
 * measures how long the current action has run. Activation caches the ball and schedules a launch
 * time after a wait, which isWaitTimeCompleted checks.
 */
using UnityEngine;

namespace bounce
{
	public class UpdateMatchState : Behavior
	{
		public float m_fWaitTimeCpuOnlyTeam = 2f;
		public float m_fWaitTimeHumanTeam = 10f;

		protected BallEntity m_oBall;
		/// <summary>
		/// Thrower that decides the wait length; null counts as a human team.
		/// </summary>
		protected PlayerEntity m_oPlayerThrows;

		private System.Action m_oCurrentAction;
		private float m_fCurrentActionStartTime;

		private float m_fLaunchTime;
		
		//------------------------------------------
		public PlayerEntity PlayerThrows { get{ return m_oPlayerThrows; }}
		
		//------------------------------------------
		protected System.Action CurrentAction 
		{ 
			get{ return m_oCurrentAction; }
			set
			{
				m_oCurrentAction = value;
				m_fCurrentActionStartTime = GameplayManager.GameTime;
			}
		}

		//--------------------------------------------------------------
		protected float GetActionElapsedTime()
		{
			return GameplayManager.GameTime - m_fCurrentActionStartTime;
		}
		//------------------------------------------
		protected void setupBase(PlayerEntity _oPlayerThrows = null)
		{
			m_oBall = GameUtils.ms_oBall;
			m_oPlayerThrows = _oPlayerThrows;
		}

		//------------------------------------------
		public override void activate()
		{
			base.activate();
			m_oBall = GameUtils.ms_oBall;
			resetLaunchTime();
		}
		//------------------------------------------
		public void resetLaunchTime()
		{
			// E.g. with a human thrower or none, activation at game time 30 allows the launch
			// after 40; a CPU-only thrower team allows it after 32.
			m_fLaunchTime = GameplayManager.GameTime + getWaitTime();
		}

		//------------------------------------------
		public override void update()
		{
			base.update();

			// Before a subclass assigns an action this does nothing.
			m_oCurrentAction?.Invoke();
		}

		//------------------------------------------
		protected bool isWaitTimeCompleted()
		{
			// Strictly greater, so the launch happens on the first update after the scheduled
			// time.
			return GameplayManager.GameTime > m_fLaunchTime;
		}

		//------------------------------------------
		protected float getWaitTime()
		{
			if (m_oPlayerThrows != null)
			{
				if (!m_oPlayerThrows.m_oMyTeam.isCpuOnlyTeam())
				{
					return m_fWaitTimeHumanTeam;
				}

				return m_fWaitTimeCpuOnlyTeam;
			}
			
			return m_fWaitTimeHumanTeam;
		}
	}
}
