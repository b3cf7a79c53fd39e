/*
 * Holds one difficulty tier's tuning values as a Unity component: reaction and delay ranges,
 * per-action cooldown ranges stored as Vector2, action probabilities, cover tuning,
 * per-charging-bar chunk probabilities and a nested party-mode block. AIDifficultyManager blends
 * two such tiers field by field into a shared instance that players then read. AIDifficultyState
 * draws random cooldowns and formation delays from its Vector2 fields. Fields marked
 * HideInInspector are still public and serialized, so they are blended like the rest even though
 * they do not show in the inspector.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace bounce
{
	//! Contain all the stats associated with a player playing, passing, defending, dribbling and controlling the ball
	public class AIDifficulty : MonoBehaviour
	{
		/// <summary>
		/// One list of chunk probabilities for a single charging bar; the manager indexes these
		/// lists by the bar's position in HitsManager's charging-bar list.
		/// </summary>
		[Serializable]
		public class ChargingBarChunkProbabilities
		{
			/// <summary>
			/// Wrapped in a struct so each value gets the 0 to 1 Range slider in the inspector; as
			/// a value type, a list entry must be replaced with a new instance to change it.
			/// </summary>
			[Serializable]
			public struct ChunkProbability
			{
				[Range(0,1)]
				public float m_fValue;
				public ChunkProbability(float _fValue)
				{
					m_fValue = _fValue;
				}
			}

			public List<ChunkProbability> m_afChunkProbabilities = new List<ChunkProbability>();
		}



		/// <summary>
		/// Not part of the tier blending, so the shared blended instance keeps whatever value it
		/// was given itself.
		/// </summary>
		public float m_fMaxRiskFactor;

		[Header("reaction and delays")]
		public float m_fChangeFormationDelayPeriod = 3;
		[HideInInspector] public List<ChargingBarChunkProbabilities> m_aoChargingBarChunksProbabilities = new List<ChargingBarChunkProbabilities>();

		/// <summary>
		/// Passed to RandomUtils.range on each formation reroll to pick the new formation delay.
		/// </summary>
		[HideInInspector] public Vector2 m_vFormationDelay;

		[HideInInspector] public Vector2 m_vReceiveReaction;
		[HideInInspector] public Vector2 m_vCoverReaction;
		[HideInInspector] public Vector2 m_vMoveBallAIOptionTime;
		[HideInInspector] public Vector2 m_vReceiveAIOptionTime;

		[Header("DECISION TIME")]
		[HideInInspector] public float m_fRecalculateBestDecision;

		[Header("JUMP BALL")]
		public Vector2 m_v2JumpBallOffsetFromBestTime;

		[HideInInspector] public Vector2 m_vShotCharge;

		[Header("SHOT")]
		public Vector2 m_v2ShootCooldown;
		public float m_fShoot3PointProbability;

		[HideInInspector] public float m_fShotSuccessProbability;	// local only

		[Header("SHOT PASS")]
		public Vector2 m_v2ShotPassTeamCooldown;
		public float m_fShotPassProvability;

		[Header("DUNK")]
		public Vector2 m_v2DunkTeamCooldown;
		public float m_fDunkProvability;

		[Header("ALLEY-OOP")]
		public Vector2 m_v2AlleyOopTeamCooldown;
		public float m_fAlleyOopProvability;
		public Vector2 m_v2AlleyOopTeamPassCooldown;

		[HideInInspector] public Vector2 m_fPassVision;
		[HideInInspector] public float m_fMinimumCoverRivalDistance;

		[Header("PASS")]
		public Vector2 m_v2PassCooldown;
		[HideInInspector] public float m_fPassSuccessProbability; // local only

		[Header("ATTACK")]
		public float m_fSprintWithBallProbability;

		[Header("JUMP BLOCK SHOT")]
		public Vector2 m_v2JumpBlockCooldown;
		public float m_fJumpBlockShotProbability;

		[Header("JUMP BLOCK DUNK")]
		public Vector2 m_v2JumpBlockDunkCooldown;
		public float m_fJumpBlockDunkProbability;

		[Header("SMACK")]
		public Vector2 m_v2SmackCooldown;
		public float m_fSmackProbability;

		[Header("STEAL")]
		public Vector2 m_v2StealCooldown;

		public Vector2 m_v2RushToStealCooldown;
		public float m_fStealSuccessProbability;

		public float m_fStealTakeBallProbability; //! The probability that if stealing the oponent holding the ball the receiver takes the ball.

		[Header("INTERCEPT PASS")]
		public Vector2 m_v2InterceptPassCooldown;
		public float m_fInterceptPassProbability;

		[Header("REBOUND")]
		public Vector2 m_v2ReboundCooldown;
		public float m_fReboundProbability;
		public float m_fReboundMaximumOffset;

		[Header("REBOUND PASS")]
		public Vector2 m_v2PassOnReboundCooldown;
		public float m_fPassOnReboundProvabiliy;
		
		[Header("GO TO BALL")]
		public Vector2 m_v2GoToBallSprintDelay;

		[HideInInspector] public Vector2 m_vFirstCoverIntensity;

		[Header("COVER")]
		public float m_fIntensityPerSecond;
		public float m_fIntensityPerSecondToBallOwner;
		public float m_fCoverTimeToUpdateOpponentVelocity;

		public float m_fCoverTimeToStartSprintingDelay;
		public Vector2 m_v2CoverOffsetRecomputeCooldown;     // Time the defender update targetRotation offset
		public float m_fCoverMaximumClosestDistanceOffset;
		public float m_fCoverMaximumTargetAngleOffset;
		public Vector2 m_v2CoverTargetUpdateTime;           // Time the defender update intensity, velocity, and cover target position (not rotation)

		[HideInInspector] public float m_fCoverIntensityBack;
		[HideInInspector] public float m_fCoverIntensityFront;
	    [HideInInspector] public float m_fStealingSprintProbability;

		[Header("LOSE MARKER WITHOUT BALL")]
		public Vector2 m_v2LoseMarkerWithoutBallCooldown;

		[Header("Party Modes")]
		public PartyModesDifficulty m_oPartyModesDifficulty = new PartyModesDifficulty();

		[Header("other")]
		[HideInInspector] public float m_fOptionRandomMultiplier;

		public BasicLocalize m_oLocalizedName;

		/// <summary>
		/// Returns the localized tier name; AIDifficultyManager uses it to label tiers by index.
		/// </summary>
		public string getName()
		{
			return m_oLocalizedName.getText();
		}

		 /// <summary>
		 /// Not blended or read in the code here; it stays UNDEFINED unless set in the inspector.
		 /// </summary>
		 public string m_sLevelIdentifier = "UNDEFINED";

	}
}
