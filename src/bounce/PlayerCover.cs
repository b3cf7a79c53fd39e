using System;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;





#if UNITY_EDITOR
using UnityEditor;
#endif





//----------------------------------------------------------------------------//
// CLASSES                                                                    //
//----------------------------------------------------------------------------//
namespace bounce
{
	//----------------------------------------------------------------------------//
	// CLASSES                                                                    //
	//----------------------------------------------------------------------------//
	public class PlayerCover : PlayerBehavior
	{
		//----------------------------------------------------------------------------//
		// MEMBERS                                                                    //
		//----------------------------------------------------------------------------//
		[NonSerialized] public PlayerEntity m_oOpponent;

		[SerializeField] private Vector2 m_vDistanceToOpponentMinMax;
		[SerializeField] private float m_fDistanceToSprint = 3.0f;
		[SerializeField, HideInInspector] private AnimationCurve m_oIntensityToSpeedN = null;
		[SerializeField] private float m_fStartingIntensity = 0.0f;
		[SerializeField] private float m_fMinimumSprintTime = 0.5f;

		[SerializeField] private State m_oAIRushToSteal = null;
		[SerializeField] private PlayerRushToSteal m_oRushToSteal = null;

		[Header("Test stuff")]
		[SerializeField] private bool m_bCoverBallAndRivalHoop = false;
		[SerializeField] private bool m_bUseInterceptionPoint = false;

		private readonly struct RivalDataCacheEntry
		{
			public readonly Vector2 m_v2TargetPosition;
			public readonly float m_fAddedIntensityOverTime;

			public RivalDataCacheEntry(Vector2 _v2TargetPosition, float _fAddedIntensityOverTime)
			{
				this.m_v2TargetPosition = _v2TargetPosition;
				this.m_fAddedIntensityOverTime = _fAddedIntensityOverTime;
			}
		}
		private readonly Dictionary<PlayerEntity, RivalDataCacheEntry> m_oRivalDataCache = new Dictionary<PlayerEntity, RivalDataCacheEntry>();
		private int m_iCacheFrameIndex;

		private float m_fAddedIntensityOverTime = 0.0f;
		private float m_fLastComputedIntensity = 0.0f;
		private const float m_kfRivalSwicthIntensityMultiplier = 0.5f;

		private CoverSprintState m_eSprintState = CoverSprintState.NotSprinting;
		private enum CoverSprintState
		{
			NotSprinting,
			WaitingToSprint,
			SprintingMinimum,
			Sprinting

		} //CoverSprintState
		private Timer m_oStartSprintDelayTimer;
		private Timer m_oMinimumSprintTimer;

		private Timer m_oTimeToRecomputeCoverOffset;
		private float m_fCurrentClosestDistanceOffset = 0.0f;
		private float m_fCurrentTargetAngleOffset = 0.0f;

		private float m_fTimeLeftToUpdateOpponentVelocity = 0.0f;
		private Vector2 m_v2LastOpponentPosition;
		private Vector2 m_v2LastOpponentVelocity;

		private Vector2 m_v2LastDestinationPosition;
		public bool SmoothAnimationSpeedValue { get; private set; }
		public PlayerEntity TargetRival
		{
			get => m_oOpponent;

			set
			{
				if (m_oOpponent != value)
				{
					if (m_oOpponent != null)
					{
						if (m_oOpponent.m_oCoverer == m_oPlayer)
						{
							m_oOpponent.m_oCoverer = null;
						}

						m_fAddedIntensityOverTime *= m_kfRivalSwicthIntensityMultiplier;
					}
					
					m_oOpponent = value;
					if (value != null)
					{
						m_oOpponent.m_oCoverer = m_oPlayer;
						m_fTimeLeftToUpdateOpponentVelocity = 0.0f;
						m_eSprintState = CoverSprintState.NotSprinting;
					}
				}
			}
		} //TargetRival

		public bool IsInRushToSteal
		{
			get => m_oAIRushToSteal.isActiveAndEnabled;
		} //IsInRusToSteal

		public bool CanRushToSteal
		{
			get => m_oOpponent != null && m_oOpponent.isInMoveBall() && m_oRushToSteal.canRushToSteal(m_oOpponent);
		} //RushToSteal

		public float Intensity
		{
			get => GameUtils.map100To1(m_fLastComputedIntensity);
		} //Intensity

		//PlayerBehavior
		public Vector2 LastDestinationPosition => m_v2LastDestinationPosition;
		//----------------------------------------------------------------------------//
		// METHODS                                                                    //
		//----------------------------------------------------------------------------//
	#region PlayerBehavior

		public override void activate()
		{
			base.activate();

			m_fAddedIntensityOverTime = m_fStartingIntensity;
			m_fLastComputedIntensity = m_fStartingIntensity;
		}

		public void rushToSteal()
		{
			SmoothAnimationSpeedValue = false;
			m_oState.stackState(m_oAIRushToSteal, true);
		} //rushToSteal
		
		public Vector2 getTargetPosition(PlayerEntity _oRival, float _fDeltaTime)
		{
			Vector2 v2TargetPosition;
			if (m_iCacheFrameIndex != Time.frameCount)
			{
				m_iCacheFrameIndex = Time.frameCount;
				m_oRivalDataCache.Clear();
			}

			if (!m_oRivalDataCache.TryGetValue(_oRival, out RivalDataCacheEntry oCacheEntry))
			{
				float fAddedIntensityOverTime = this.computeAddedIntensityOverTime(_oRival, _fDeltaTime);
				float fIntensityN = GameUtils.map100To1(this.computeIntensityWithAddedIntensity(_oRival, fAddedIntensityOverTime));
				v2TargetPosition = this.computeTargetPosition(_oRival, fIntensityN, _fDeltaTime);
				m_oRivalDataCache[_oRival] = new RivalDataCacheEntry(v2TargetPosition, fAddedIntensityOverTime);
			}
			else
			{
				v2TargetPosition = oCacheEntry.m_v2TargetPosition;
			}
			
			return v2TargetPosition;
		} //getTargetPosition
		
		public override void update()
		{
			base.update();

			//If the human has control, there's nothing more to do here
			if (m_oPlayer.assureHumanControl())
			{
				return;
			}

			if (m_oOpponent == null)
			{
				SmoothAnimationSpeedValue = false;
				m_oPlayer.updateVelocityStepDecelerating();
				m_oPlayer.updatePositionStep(false);
				return;
			}

			if (m_iCacheFrameIndex != Time.frameCount)
			{
				m_iCacheFrameIndex = Time.frameCount;
				m_oRivalDataCache.Clear();
			}

			float fDeltaTime = Time.deltaTime;
			if (!m_oRivalDataCache.TryGetValue(m_oOpponent, out RivalDataCacheEntry oCacheEntry))
			{
				//Compute intensity
				m_fAddedIntensityOverTime = this.computeAddedIntensityOverTime(m_oOpponent, fDeltaTime);
				m_fLastComputedIntensity = this.computeIntensityWithAddedIntensity(m_oOpponent, m_fAddedIntensityOverTime);
				float fIntensityN = GameUtils.map100To1(m_fLastComputedIntensity);

				Vector2 v2TargetPosition = this.computeTargetPosition(m_oOpponent, fIntensityN, fDeltaTime);
				m_oRivalDataCache[m_oOpponent] = new RivalDataCacheEntry(v2TargetPosition, m_fAddedIntensityOverTime);
			}
			else
			{
				m_fAddedIntensityOverTime = oCacheEntry.m_fAddedIntensityOverTime;
				m_fLastComputedIntensity = this.computeIntensityWithAddedIntensity(m_oOpponent, m_fAddedIntensityOverTime);
			}

			//Now use the arrive behavior
			// computing player speed
			float fIntensity0To1 = GameUtils.map100To1(m_fLastComputedIntensity);
			float fRivalDeltaTime = Time.deltaTime;	//All this code is for this particular rival
			Vector2 v2TargetPos = this.getTargetPosition(m_oOpponent, fRivalDeltaTime);
			float fSpeed = this.computeSpeed(v2TargetPos, fIntensity0To1);

			//Update offset if needed
			this.updateOffset();

			m_v2LastDestinationPosition = v2TargetPos;

			Vector2 oldPos = v2TargetPos;
			float fPrevSpeed = m_oPlayer.m_vVelocity.magnitude;

			// aa - avoid other players
			bool bHasEvadedPlayer = EvasionUtils.getBestPointAroundPlayers(m_oPlayer, v2TargetPos, 0.025f,
				out v2TargetPos, out PlayerEntity oEvadedPlayer);

			float fMinEvasionRadius = EvasionUtils.getMinRadiusOccupationAware(m_oPlayer, v2TargetPos, 0.5f);
			Vector2 v2PlayerPosition = m_oPlayer.m_vPosXZ;
			bool bHasArrived = m_oPlayer.updateVelocityToPoint(v2PlayerPosition, v2TargetPos, fSpeed, !bHasEvadedPlayer, fMinEvasionRadius);
			m_oPlayer.m_vVelocity *= EvasionUtils.getEvasionSpeedMultiplier(m_oPlayer, oEvadedPlayer, v2TargetPos, oldPos);

			m_oPlayer.updatePositionStep(false);

			float fExtraEvadeCircleRadius = fMinEvasionRadius + 0.075f;
			// aa - moving direction changed
			SmoothAnimationSpeedValue = Mathf.Abs(m_oPlayer.m_vVelocity.magnitude - fPrevSpeed) > 0.07f
				&& Utils.sqrDistance(v2TargetPos, v2PlayerPosition) < fExtraEvadeCircleRadius * fExtraEvadeCircleRadius
				// aa - in restricted space
				|| (!bHasEvadedPlayer && bHasArrived);
		} //update


		public override void deactivate()
		{
			base.deactivate();

			this.updateSprinting(false);

			if (m_oPlayer.m_oMyTeam != StateMachineSingleton<GameplayManager>.Instance.TeamPossession)
			{
				m_fStartingIntensity = m_fLastComputedIntensity * m_kfRivalSwicthIntensityMultiplier;
			}
			else
			{
				m_fStartingIntensity = 0.0f;
			}

			this.TargetRival = null;
		} //deactivate
		#endregion


		#region Other Methods
		private float computeAddedIntensityOverTime(PlayerEntity _oRival, float _fDeltaTime)
		{
			float fAddedIntensityPerSec = _oRival.hasTheBall() ?
				m_oPlayer.DifficultyStats.m_fIntensityPerSecondToBallOwner : m_oPlayer.DifficultyStats.m_fIntensityPerSecond;

			float fAddedIntensityOverTime = this.m_oState.isActiveAndEnabled ?
				this.m_fAddedIntensityOverTime * (_oRival == m_oOpponent ? 1.0f : m_kfRivalSwicthIntensityMultiplier) : m_fStartingIntensity;
			float fIntensity = fAddedIntensityOverTime + fAddedIntensityPerSec * _fDeltaTime;
			fIntensity = GameUtils.clamp100(fIntensity);

			return fIntensity;
		} //computeAddedIntensityOverTime

		private float computeIntensityWithAddedIntensity(PlayerEntity _oRival, float _fAddedIntensity)
		{
			AIManager oAIManager = SceneSingleton<AIManager>.Instance;
			float fDistanceFromBasketIntensity = oAIManager.getCourtDistanceIntensity(_oRival);
			float fMatchResultPlayIntensity = oAIManager.getMatchAndResultPlayIntensity(m_oPlayer);
			float fIntensity = _fAddedIntensity + fDistanceFromBasketIntensity + fMatchResultPlayIntensity;
			return GameUtils.clamp100(fIntensity); ;
		} //computeIntensityWithAddedIntensity

		/// <summary>
		/// Use the stats, the intensity and the current times to compute the guard position to go
		/// </summary>
		/// <param name="_fNormalizedIntensity">Intensity between 0 and 1</param>
		private Vector2 computeTargetPosition(PlayerEntity _oRival, float _fNormalizedIntensity, float _fDeltaTime)
		{
			Vector2 v2OpponentCurrentPosition = this.getPredictedOpponentPosition(_oRival, _fDeltaTime);

			Vector2 v2TargetP = Utils.posXZ(m_oPlayer.m_oMyTeam.getHoopTransform());
			Vector2 v2ObjectiveRef = _oRival.hasTheBall() || !m_bCoverBallAndRivalHoop ?
				v2TargetP : (v2TargetP + GameUtils.posXZ(m_oBall)) / 2;


			Vector2 v2ToOrigin = v2ObjectiveRef - v2OpponentCurrentPosition;
			Vector2 v2CurrentToBasket = Utils.rotateClockwise(v2ToOrigin, this.m_fCurrentTargetAngleOffset).normalized;
			// this distance depends on the intensity, that is directly related to the distance from the guard to our target hoop
			float fTargetClosestDistance = _oRival.hasTheBall() ? m_vDistanceToOpponentMinMax.x : m_vDistanceToOpponentMinMax.y;
			float fMinDistanceToOpponentPos = m_oPlayer.m_oStats.m_fContactRadius + _oRival.m_oStats.m_fContactRadius + this.m_fCurrentClosestDistanceOffset;
			Vector2 v2CurrentGuardPos = v2OpponentCurrentPosition + v2CurrentToBasket * Mathf.Lerp(fTargetClosestDistance, fMinDistanceToOpponentPos, _fNormalizedIntensity);

			//Clamp the distance, indipendently of the baseOffsetDot we use. Only to guarantee the direction, not the distance
			Vector2 v2GuardStart = _oRival.m_vPosXZ;
			Vector2 v2CurrentDirNorm = (v2ObjectiveRef - v2GuardStart).normalized;
			if (Math2D.projectPointInLineDistance(v2CurrentGuardPos, v2GuardStart, v2CurrentDirNorm) < fMinDistanceToOpponentPos)
			{
				float fNewDistance = Math2D.projectPointInLineDistance(v2GuardStart + v2CurrentDirNorm * fMinDistanceToOpponentPos, v2CurrentGuardPos, v2CurrentToBasket);
				v2CurrentGuardPos += v2CurrentToBasket * fNewDistance;
			}

			//Clamp the guard position inside the court, but not as close as possible to the margin, so the player know not to go there, but can adjust if a fast movement
			v2CurrentGuardPos = UnityUtils.toVector2xz(SceneSingleton<CourtManager>.Instance.clampPositionInsideCourt(Utils.toVector3xz(v2CurrentGuardPos), -m_oPlayer.m_oStats.m_fPlayerRadius));

			return v2CurrentGuardPos;
		} //computeTargetPosition

		/// <summary>
		/// Updates movement speed depending on intensity and a minimum sprint timer (to avoid spams)
		/// </summary>
		/// <returns>Speed of movement</returns>
		private float computeSpeed(Vector2 _v2Destiny, float _fIntensity0To1)
		{
			// Computing player speed
			// Player sprint -> We use this parameter for run or simple walk
			float fRunningSpeed = m_oPlayer.getMaxSpeed(_bHasBall: false, _bSprint: true) * _fIntensity0To1;
			float fRunningMaxSpeed = m_oPlayer.getMaxSpeed(_bHasBall: false, _bSprint:  false);
			
			bool bCanSprint = fRunningSpeed > fRunningMaxSpeed && Utils.sqrDistance(m_oPlayer.m_vPosXZ, _v2Destiny) > m_fDistanceToSprint * m_fDistanceToSprint;
			if (!bCanSprint)
			{
				m_eSprintState = CoverSprintState.NotSprinting;
			}
			
			switch (m_eSprintState)
			{
				case CoverSprintState.NotSprinting:
				{
					if (bCanSprint)
					{
						m_oStartSprintDelayTimer.start(this.m_oPlayer.DifficultyStats.m_fCoverTimeToStartSprintingDelay);
						m_eSprintState = CoverSprintState.WaitingToSprint;
					}
					bCanSprint = false;
					break;
				} //CoverSprintState.NotSprinting

				case CoverSprintState.WaitingToSprint:
				{
					if (m_oStartSprintDelayTimer.isFinished())
					{
						m_eSprintState = CoverSprintState.SprintingMinimum;
						m_oMinimumSprintTimer.start(m_fMinimumSprintTime);
					}
					else
					{
						bCanSprint = false;
					}
					break;
				} //CoverSprintState.WaitingToSprint

				case CoverSprintState.SprintingMinimum:
				{
					if (m_oMinimumSprintTimer.isFinished())
					{
						m_eSprintState = CoverSprintState.Sprinting;
					}
					else
					{
						bCanSprint = true;
					}
					break;
				} //CoverSprintState.SprintingMinimum
			} //switch m_eSprintState

			this.updateSprinting(bCanSprint);
			fRunningSpeed = bCanSprint && m_oPlayer.isSprinting() ? fRunningSpeed : fRunningMaxSpeed;
			
			return fRunningSpeed;
		} //computeSpeed

		/// <summary>
		/// Computes a new offset to the 
		/// </summary>
		private void updateOffset()
		{
			if (m_oTimeToRecomputeCoverOffset.isFinished() || !m_oTimeToRecomputeCoverOffset.isActive())
			{
				AIDifficulty oDiff = m_oPlayer.DifficultyStats;
				m_oTimeToRecomputeCoverOffset.start(RandomUtils.range(oDiff.m_v2CoverOffsetRecomputeCooldown));
				m_fCurrentClosestDistanceOffset = RandomUtils.value() * oDiff.m_fCoverMaximumClosestDistanceOffset;
				m_fCurrentTargetAngleOffset = 2 * (RandomUtils.value() - 0.5f) * oDiff.m_fCoverMaximumTargetAngleOffset;
			}
		} //updateOffset

		private void updateSprinting(bool _bSprint)
		{
			this.m_oPlayer.m_bAISprint = _bSprint;
			_bSprint = m_oPlayer.isSprinting();
			this.m_oPlayer.showTrail(_bSprint);
		} //updateSprinting

		private Vector2 getPredictedOpponentPosition(PlayerEntity _oRival, float _fDeltaTime)
		{
			if (_oRival != this.m_oOpponent)
			{
				return _oRival.m_vPosXZ;
			}

			return this.getPredictedOpponentPosition(_fDeltaTime);
		} //getPredictedOpponentPosition

		private Vector2 getPredictedOpponentPosition(float _fDeltaTime)
		{
			Vector2 v2TargetPosition;
			Vector2 v2OpponentCurrentPosition = m_oOpponent.m_vPosXZ;

			float fTimeLeftToUpdateOpponentVelocity = m_fTimeLeftToUpdateOpponentVelocity - _fDeltaTime;
			bool bKeepLastVelocity = false;
			if (fTimeLeftToUpdateOpponentVelocity > 0 && !Mathf.Approximately(m_oOpponent.m_vVelocity.sqrMagnitude, 0))
			{
				Vector2 v2CurrentVelNorm = m_oOpponent.m_vVelocity.normalized;

				Vector2 v2DirectionToGuard = (m_oPlayer.m_vPosXZ - v2OpponentCurrentPosition).normalized;
				v2DirectionToGuard = v2CurrentVelNorm - v2DirectionToGuard;
				bKeepLastVelocity = v2DirectionToGuard.sqrMagnitude >= 0.1f * 0.1f;
			}

			if (bKeepLastVelocity)
			{
				//Use the last velocity, don't recompute because it's too soon
				v2OpponentCurrentPosition = m_v2LastOpponentPosition + m_v2LastOpponentVelocity * _fDeltaTime;

				if (m_bUseInterceptionPoint)
				{
					v2TargetPosition = GameUtils.getInterceptionPoint(v2OpponentCurrentPosition, m_v2LastOpponentVelocity, m_oPlayer.m_vPosXZ, m_oPlayer.m_vVelocity.magnitude);
				}
				else
				{
					v2TargetPosition = v2OpponentCurrentPosition;
				}

				m_fTimeLeftToUpdateOpponentVelocity = fTimeLeftToUpdateOpponentVelocity;
			}
			else
			{
				if (m_fTimeLeftToUpdateOpponentVelocity > 0)
				{
					float fLastVelTime = (_fDeltaTime - m_fTimeLeftToUpdateOpponentVelocity) / _fDeltaTime;
					Vector2 v2LastRivalPosNorm = m_v2LastOpponentPosition + m_v2LastOpponentVelocity * _fDeltaTime;
					if (m_bUseInterceptionPoint)
					{
						float fPlayerCurrentSpeed = m_oPlayer.getMaxSpeedWithoutBall(m_eSprintState == CoverSprintState.Sprinting);
						Vector2 v2InterceptionPointWithCurrent = GameUtils.getInterceptionPoint(v2OpponentCurrentPosition, m_oOpponent.m_vVelocity, m_oPlayer.m_vPosXZ, fPlayerCurrentSpeed);
						Vector2 v2InterceptionPointWithOld = GameUtils.getInterceptionPoint(v2LastRivalPosNorm, m_v2LastOpponentVelocity, m_oPlayer.m_vPosXZ, fPlayerCurrentSpeed);
						v2TargetPosition = Vector2.Lerp(v2InterceptionPointWithOld, v2InterceptionPointWithCurrent, fLastVelTime);
					}
					else
					{
						v2TargetPosition = Vector2.Lerp(v2LastRivalPosNorm, v2OpponentCurrentPosition, fLastVelTime);
					}
				}
				else if (m_bUseInterceptionPoint)
				{
					float fPlayerCurrentSpeed = m_oPlayer.getMaxSpeedWithoutBall(m_eSprintState == CoverSprintState.Sprinting);
					v2TargetPosition = GameUtils.getInterceptionPoint(v2OpponentCurrentPosition, m_oOpponent.m_vVelocity, m_oPlayer.m_vPosXZ, fPlayerCurrentSpeed);
				}
				else
				{
					v2TargetPosition = v2OpponentCurrentPosition;
				}

				m_fTimeLeftToUpdateOpponentVelocity = m_oPlayer.DifficultyStats.m_fCoverTimeToUpdateOpponentVelocity;
				m_v2LastOpponentVelocity = m_oOpponent.m_vVelocity;
			}

			m_v2LastOpponentPosition = v2OpponentCurrentPosition;
			return v2TargetPosition;
		} //getPredictedOpponentPosition
	#endregion
	} //PlayerCover
} //bounce namespace
