/*
 * Event components built on TimedEvent, each forwarding one command to a player when played.
 * PlayerEvent finds the PlayerEntity on its own GameObject or a parent during initialize. Each
 * subclass's play calls base.play, then stops, moves, restarts an AI cooldown, steers the IKLookAt
 * head, passes or shoots. ExecuteShot carries the most logic: it rolls the shot's success against
 * a probability assigned through its setters and reports misses.
 */
using System;
using UnityEngine;
using bounce;

namespace bounce {
//-----------------------------------------------------------------------------------
// PlayerEvent
// Base class for Player events.
//-----------------------------------------------------------------------------------
public class PlayerEvent : TimedEvent 
{
	//-----------------------------------------------------
	// Members
	//-----------------------------------------------------
	protected PlayerEntity m_oPlayer;

	/// <summary>
	/// m_oPlayer is looked up once here, searching this GameObject and then its parents; subclasses
	/// dereference it in play without a null check, so the event must sit on or under a
	/// PlayerEntity.
	/// </summary>
	protected override void initialize()
	{
		base.initialize();

		m_oPlayer = GetComponentInParent<PlayerEntity>();
	}
}

//-----------------------------------------------------------------------------------
// PlayerStop
//-----------------------------------------------------------------------------------
public class PlayerStop : PlayerEvent
{
	//-----------------------------------------------------
	// PlayerEvent implementation
	//-----------------------------------------------------
	public override void play()
	{
		base.play();

		m_oPlayer.stop(false);
	}
}

//-----------------------------------------------------------------------------------
// PlayerToMove
//-----------------------------------------------------------------------------------
public class PlayerToMove : PlayerEvent
{
	//-----------------------------------------------------
	// PlayerEvent implementation
	//-----------------------------------------------------
	public override void play()
	{
		base.play();

		m_oPlayer.toMove(false);
	}
}

//-----------------------------------------------------------------------------------
// PlayerToMoveBall
//-----------------------------------------------------------------------------------
public class PlayerToMoveBall : PlayerEvent
{
	//-----------------------------------------------------
	// PlayerEvent implementation
	//-----------------------------------------------------
	public override void play()
	{
		base.play();

		m_oPlayer.toMoveBall(false);
	}
}

//-----------------------------------------------------------------------------------
// ResetCooldown
//-----------------------------------------------------------------------------------
public class ResetCooldown : PlayerEvent
{
	//-----------------------------------------------------
	// Members
	//-----------------------------------------------------
	public eAIAction m_eAction;

	//-----------------------------------------------------
	// PlayerEvent implementation
	//-----------------------------------------------------
	public override void play()
	{
		base.play();
		
		// Restarts the cooldown of the configured AI action, stamped with the current
		// GameplayManager game time.
		m_oPlayer.DifficultyState.restartCooldown(m_eAction, GameplayManager.GameTime);
	}
}

	//-----------------------------------------------------------------------------------
	// SetPlayerLookAt
	//-----------------------------------------------------------------------------------
	public class SetPlayerLookAt : PlayerEvent
	{
		//-----------------------------------------------------
		// Members
		//-----------------------------------------------------
		public Transform m_oLookAtObject;

		//-----------------------------------------------------
		// PlayerEvent implementation
		//-----------------------------------------------------
		public override void play()
		{
			base.play();

			// Zero offset; a null m_oLookAtObject switches the player's look-at off, since
			// IKLookAt.LookAt sets its active flag from the transform.
			m_oPlayer.m_oLookAt.LookAt(m_oLookAtObject, Vector3.zero);
		}
	}

//-----------------------------------------------------------------------------------
// SetPlayerLookAtActive
//-----------------------------------------------------------------------------------
public class SetPlayerLookAtActive : PlayerEvent
{
	//-----------------------------------------------------
	// Members
	//-----------------------------------------------------
	public bool m_bActive;

	//-----------------------------------------------------
	// PlayerEvent implementation
	//-----------------------------------------------------
	public override void play()
	{
		base.play();

		// Toggles the look-at without changing its target, so a target set earlier is used again
		// when re-enabled.
		m_oPlayer.m_oLookAt.SetActive(m_bActive);
	}
}

//-----------------------------------------------------------------------------------
// ExecutePass
// Creates a ball from a player.
//-----------------------------------------------------------------------------------
public class ExecutePass: PlayerEvent 
{
	//-----------------------------------------------------
	// PlayerEvent implementation
	//-----------------------------------------------------
	public override void play()
	{
		base.play();

		GameUtils.pass(m_oPlayer);
	}
}

	//-----------------------------------------------------------------------------------
	// ExecuteShot
	// Triggers a shot animation on a player.
	//-----------------------------------------------------------------------------------
	public class ExecuteShot : PlayerEvent
	{
		//-----------------------------------------------------
		// Members
		//-----------------------------------------------------
		private float m_fProbability;
		public float ShootProbability{ set => m_fProbability = value; }

		private float m_fCharge;
		public float ShootCharge{ set => m_fCharge = value; }

		private float m_fStartValue;
		private float m_fEndValue;
		
		private bool m_bForceProbabiLity;
		private float m_fForcedProbability;

		public float ForcedProbability { set => m_fForcedProbability = value; }
		public bool ForceProbability { set => m_bForceProbabiLity = value; }

		private IShootBehaviour m_oShootBehaviour;
		/// <summary>
		/// Write-only properties; m_oShootBehaviour is called without a null check, so it must be
		/// assigned before play runs for the ball owner.
		/// </summary>
		public IShootBehaviour playerShootBehaviourBehaviour { set => m_oShootBehaviour = value; }

		private HitsManager.ChargingBar m_oChargingBar;
		public HitsManager.ChargingBar ChargingBar { set => m_oChargingBar = value; }

		private float m_fShotDistance;

		//-----------------------------------------------------
		// PlayerEvent implementation
		//-----------------------------------------------------
		public override void play()
		{
			base.play();

			// Select ball
			BallEntity oBall = GameUtils.ms_oBall;

			// Non-owners do nothing, so a shot event that fires after the ball has left this
			// player has no effect.
			if (m_oPlayer == oBall.PlayerOwner)
			{
				m_oPlayer.markShotPosition();
				// Horizontal distance from the marked shot position to the rival team's hoop,
				// compared below with m_fMaxDistanceForCatchUp.
				m_fShotDistance = Utils.distance(m_oPlayer.m_vShotPosition.toVector2xz(), m_oPlayer.m_oMyTeam.getRivalTeam().getHoopTransform().posXZ());
				m_oPlayer.m_oPlayerBallRotator.ballInHands(false);

				// Integer overload, so the roll is a whole number from 0 to 100, with 101 equally
				// likely values.
				float fGoalRandom = UnityEngine.Random.Range(0, 101);
				// A forced probability applies to the next shot only: the flag is cleared on use,
				// though the copied value stays in m_fProbability until ShootProbability is set
				// again.
				if(m_bForceProbabiLity)
				{
					m_fProbability = m_fForcedProbability;
					m_bForceProbabiLity = false;
				}
				// Success when the roll is at most the probability: 100 always succeeds, while 0
				// still succeeds on a roll of 0, one chance in 101.
				bool bResult = fGoalRandom <= m_fProbability;

				DebugManager.log("Dada la probabilidad de tiro " + m_fProbability.ToString() + " y el random " + fGoalRandom.ToString() + " el tiro ha sido " + bResult.ToString(), eLogFlags.TALREFEN);

				// The behaviour receives the outcome and the ball's current position before the
				// miss handling below.
				m_oShootBehaviour.CalculateShoot(oBall, bResult, oBall.transform.position);

				// Shot failed.
				if (!bResult)
				{
					// The team is told of a miss only when the shot distance is below the player's
					// m_fMaxDistanceForCatchUp stat.
					if(m_fShotDistance < m_oPlayer.m_oStats.m_fMaxDistanceForCatchUp)
					{
						m_oPlayer.m_oMyTeam.shotFailed();
					}

					if (SceneSingleton<GameCommon>.Instance.isPartyMode())
					{
						// Party mode also reports the miss to PartyManager for this player.
						SceneSingleton<PartyManager>.Instance.failed(m_oPlayer);
					}
				}
			}
		}
	}
}
