/*
 * Builds the difficulty the AI plays with by blending two neighbouring tiers from
 * m_aoDifficultyTiers, field by field, into the single m_oCurrentAIDifficulty object. It then
 * hands that same object to every player in GameplayManager. applyTiers reads the 0 to 100
 * difficulty from GameCommon, the float overload of applyAIDifficulty turns it into a pair of
 * tiers with weights that sum to 1, and the five-argument overload writes each weighted sum.
 * Because all players share one instance, a later reblend changes what every player reads.
 * Charging-bar chunk probabilities and party-mode values are blended by their own helpers.
 */
using System.Collections.Generic;
using UnityEngine;


namespace bounce
{
	// This class is responsible for setting up the AIs behavior
	public class AIDifficultyManager : SceneSingleton<AIDifficultyManager> {
		/// <summary>
		/// Index 0 is used at difficulty 0 and the last entry at difficulty 100; the 0 to 100 scale
		/// is split evenly across the Length - 1 gaps between entries.
		/// </summary>
		public AIDifficulty[] m_aoDifficultyTiers;
		public AIDifficulty m_oHumanDifficulty;

		/// <summary>
		/// The blend target; its blended fields are overwritten on every apply, and this reference
		/// is the one given to all players.
		/// </summary>
		public AIDifficulty m_oCurrentAIDifficulty;
		public int DifficultyTiersCount { get { return m_aoDifficultyTiers.Length; } }

		/// <summary>
		/// Throws if the index is outside the tier array; callers can bound it with
		/// DifficultyTiersCount.
		/// </summary>
		public string getDifficultyTierName(int _iDifficultyTierIndex)
		{
			return m_aoDifficultyTiers[_iDifficultyTierIndex].getName();
		}

		public void applyTiers()
		{
			// Reblends from the difficulty stored in GameCommon and pushes the result to all
			// players, so it has to run again after that stored value changes.
			applyDifficultyToAll(SceneSingleton<GameCommon>.Instance.GetAIDifficulty());
		}

		private void applyDifficultyToAll( float _fDifficulty )
		{
			applyAIDifficulty(m_oCurrentAIDifficulty, _fDifficulty);

			// Every entry in the player list receives the same reference, not a copy, and
			// m_oHumanDifficulty is not applied here.
			List<PlayerEntity> aoPlayers = StateMachineSingleton<GameplayManager>.Instance.m_aoPlayers;
			for (int i = 0; i < StateMachineSingleton<GameplayManager>.Instance.m_aoPlayers.Count; i++)
			{
				aoPlayers[i].DifficultyStats = m_oCurrentAIDifficulty;
			}
		}

		private void applyDifficultyToAll(AIDifficulty _oAIDifficulty )
		{
			// The same tier is passed on both sides with weights 1 and 0, so each blended field
			// becomes that tier's value. The values are written into m_oCurrentAIDifficulty; the
			// tier object itself is not handed out.
			applyAIDifficulty(m_oCurrentAIDifficulty, _oAIDifficulty, 1 - 0f, _oAIDifficulty, 0f);

			List<PlayerEntity> aoPlayers = StateMachineSingleton<GameplayManager>.Instance.m_aoPlayers;
			for (int i = 0; i < StateMachineSingleton<GameplayManager>.Instance.m_aoPlayers.Count; i++)
			{
				aoPlayers[i].DifficultyStats = m_oCurrentAIDifficulty;
			}
		}

		

		/// <summary>
		/// Maps a 0 to 100 difficulty onto two adjacent tiers. With three tiers there are 2
		/// intervals of 50. Difficulty 75 gives index 1 and fraction 0.5, so tiers 1 and 2 each
		/// weigh 0.5. Difficulty 20 gives index 0 and fraction 0.4, so tier 0 weighs 0.6 and tier 1
		/// weighs 0.4.
		/// </summary>
		private void applyAIDifficulty(AIDifficulty _oAIDifficulty, float _fDifficulty /* from 0 to 100 */)
		{
			int iIntervals = m_aoDifficultyTiers.Length - 1;
			float fOneInterval = 100f / iIntervals;

			int iIntervalIndex = (int)(_fDifficulty / fOneInterval);
			float fIntervalPercentage = ((_fDifficulty % fOneInterval) / fOneInterval);
			float fOneMinusfIntervalPercentage = 1 - fIntervalPercentage;

			// The current tier is picked before the bounds check below, so at the top end it stays
			// the last tier.
			AIDifficulty oCurrentDifficulty = m_aoDifficultyTiers[iIntervalIndex];

			// At exactly 100 with three tiers, the index is 2 and the fraction is 0 because 100 %
			// 50 is 0. Stepping back one only gives the zero-weighted next slot a valid tier, so
			// the result equals the last tier.
			if(iIntervalIndex+1 > m_aoDifficultyTiers.Length-1)
			{
				iIntervalIndex--;
			}

			AIDifficulty oNextDifficulty = m_aoDifficultyTiers[iIntervalIndex + 1];

			applyAIDifficulty(_oAIDifficulty, oCurrentDifficulty, fOneMinusfIntervalPercentage, oNextDifficulty, fIntervalPercentage);
		}

		/// <summary>
		/// Writes current * currentWeight + next * nextWeight into each blended field of the
		/// target; Vector2 fields blend both components the same way. For example, a cooldown range
		/// of (2,4) at weight 0.6 and (1,2) at weight 0.4 gives (1.6,3.2). Fields left out of this
		/// list keep the target's own values: m_fMaxRiskFactor, m_fChangeFormationDelayPeriod, the
		/// localized name and the level identifier.
		/// </summary>
		private void applyAIDifficulty(AIDifficulty _oAIDifficulty, AIDifficulty _oCurrent, float _fCurrentPercentage, AIDifficulty _oNext, float _fNextPercentage)
		{
			_oAIDifficulty.m_vFormationDelay = _oCurrent.m_vFormationDelay * _fCurrentPercentage + _oNext.m_vFormationDelay * _fNextPercentage;

			_oAIDifficulty.m_vReceiveReaction = _oCurrent.m_vReceiveReaction * _fCurrentPercentage + _oNext.m_vReceiveReaction * _fNextPercentage;
			_oAIDifficulty.m_vCoverReaction	= _oCurrent.m_vCoverReaction * _fCurrentPercentage	+ _oNext.m_vCoverReaction * _fNextPercentage;
			_oAIDifficulty.m_vMoveBallAIOptionTime = _oCurrent.m_vMoveBallAIOptionTime * _fCurrentPercentage + _oNext.m_vMoveBallAIOptionTime * _fNextPercentage;
			_oAIDifficulty.m_vReceiveAIOptionTime = _oCurrent.m_vReceiveAIOptionTime * _fCurrentPercentage + _oNext.m_vReceiveAIOptionTime * _fNextPercentage;
			_oAIDifficulty.m_fRecalculateBestDecision = _oCurrent.m_fRecalculateBestDecision * _fCurrentPercentage + _oNext.m_fRecalculateBestDecision * _fNextPercentage;

			_oAIDifficulty.m_v2JumpBallOffsetFromBestTime = _oCurrent.m_v2JumpBallOffsetFromBestTime * _fCurrentPercentage + _oNext.m_v2JumpBallOffsetFromBestTime * _fNextPercentage;

			_oAIDifficulty.m_vShotCharge = _oCurrent.m_vShotCharge * _fCurrentPercentage + _oNext.m_vShotCharge * _fNextPercentage;
			_oAIDifficulty.m_v2ShootCooldown = _oCurrent.m_v2ShootCooldown * _fCurrentPercentage + _oNext.m_v2ShootCooldown * _fNextPercentage;
			_oAIDifficulty.m_fShoot3PointProbability = _oCurrent.m_fShoot3PointProbability * _fCurrentPercentage + _oNext.m_fShoot3PointProbability * _fNextPercentage;
			_oAIDifficulty.m_fShotSuccessProbability = _oCurrent.m_fShotSuccessProbability * _fCurrentPercentage + _oNext.m_fShotSuccessProbability * _fNextPercentage;


			// List fields cannot use the weighted-sum expression, so they are blended element by
			// element into the target's existing entries.
			applyAIDifficultyChargingBarChunksProbabilities(_oAIDifficulty.m_aoChargingBarChunksProbabilities, _oCurrent.m_aoChargingBarChunksProbabilities, _oNext.m_aoChargingBarChunksProbabilities, _fCurrentPercentage, _fNextPercentage);

			_oAIDifficulty.m_v2ShotPassTeamCooldown = _oCurrent.m_v2ShotPassTeamCooldown * _fCurrentPercentage + _oNext.m_v2ShotPassTeamCooldown * _fNextPercentage;
			_oAIDifficulty.m_fShotPassProvability = _oCurrent.m_fShotPassProvability * _fCurrentPercentage + _oNext.m_fShotPassProvability * _fNextPercentage;

			_oAIDifficulty.m_v2DunkTeamCooldown = _oCurrent.m_v2DunkTeamCooldown * _fCurrentPercentage + _oNext.m_v2DunkTeamCooldown * _fNextPercentage;
			_oAIDifficulty.m_fDunkProvability = _oCurrent.m_fDunkProvability * _fCurrentPercentage + _oNext.m_fDunkProvability * _fNextPercentage;

			_oAIDifficulty.m_v2AlleyOopTeamCooldown = _oCurrent.m_v2AlleyOopTeamCooldown * _fCurrentPercentage + _oNext.m_v2AlleyOopTeamCooldown * _fNextPercentage;
			_oAIDifficulty.m_fAlleyOopProvability = _oCurrent.m_fAlleyOopProvability * _fCurrentPercentage + _oNext.m_fAlleyOopProvability * _fNextPercentage;
			_oAIDifficulty.m_v2AlleyOopTeamPassCooldown = _oCurrent.m_v2AlleyOopTeamPassCooldown * _fCurrentPercentage + _oNext.m_v2AlleyOopTeamPassCooldown * _fNextPercentage;

			_oAIDifficulty.m_fPassVision = _oCurrent.m_fPassVision * _fCurrentPercentage + _oNext.m_fPassVision * _fNextPercentage;
			_oAIDifficulty.m_fMinimumCoverRivalDistance = _oCurrent.m_fMinimumCoverRivalDistance * _fCurrentPercentage + _oNext.m_fMinimumCoverRivalDistance * _fNextPercentage;
			_oAIDifficulty.m_v2PassCooldown = _oCurrent.m_v2PassCooldown * _fCurrentPercentage + _oNext.m_v2PassCooldown * _fNextPercentage;
			_oAIDifficulty.m_fPassSuccessProbability = _oCurrent.m_fPassSuccessProbability * _fCurrentPercentage + _oNext.m_fPassSuccessProbability * _fNextPercentage;

			_oAIDifficulty.m_fSprintWithBallProbability = _oCurrent.m_fSprintWithBallProbability * _fCurrentPercentage + _oNext.m_fSprintWithBallProbability * _fNextPercentage;

			_oAIDifficulty.m_v2JumpBlockCooldown = _oCurrent.m_v2JumpBlockCooldown * _fCurrentPercentage + _oNext.m_v2JumpBlockCooldown * _fNextPercentage;
			_oAIDifficulty.m_fJumpBlockShotProbability = _oCurrent.m_fJumpBlockShotProbability * _fCurrentPercentage + _oNext.m_fJumpBlockShotProbability * _fNextPercentage;
			_oAIDifficulty.m_v2JumpBlockDunkCooldown = _oCurrent.m_v2JumpBlockDunkCooldown * _fCurrentPercentage + _oNext.m_v2JumpBlockDunkCooldown * _fNextPercentage;
			_oAIDifficulty.m_fJumpBlockDunkProbability = _oCurrent.m_fJumpBlockDunkProbability * _fCurrentPercentage + _oNext.m_fJumpBlockDunkProbability * _fNextPercentage;

			_oAIDifficulty.m_v2SmackCooldown = _oCurrent.m_v2SmackCooldown * _fCurrentPercentage + _oNext.m_v2SmackCooldown * _fNextPercentage;
			_oAIDifficulty.m_fSmackProbability = _oCurrent.m_fSmackProbability * _fCurrentPercentage + _oNext.m_fSmackProbability * _fNextPercentage;

			_oAIDifficulty.m_v2StealCooldown = _oCurrent.m_v2StealCooldown * _fCurrentPercentage + _oNext.m_v2StealCooldown * _fNextPercentage;
			_oAIDifficulty.m_v2RushToStealCooldown = _oCurrent.m_v2RushToStealCooldown * _fCurrentPercentage + _oNext.m_v2RushToStealCooldown * _fNextPercentage;
			_oAIDifficulty.m_fStealSuccessProbability = _oCurrent.m_fStealSuccessProbability * _fCurrentPercentage + _oNext.m_fStealSuccessProbability * _fNextPercentage;
			_oAIDifficulty.m_fStealTakeBallProbability = _oCurrent.m_fStealTakeBallProbability * _fCurrentPercentage + _oNext.m_fStealTakeBallProbability * _fNextPercentage;


			_oAIDifficulty.m_v2InterceptPassCooldown = _oCurrent.m_v2InterceptPassCooldown * _fCurrentPercentage + _oNext.m_v2InterceptPassCooldown * _fNextPercentage;
			_oAIDifficulty.m_fInterceptPassProbability = _oCurrent.m_fInterceptPassProbability * _fCurrentPercentage + _oNext.m_fInterceptPassProbability * _fNextPercentage;

			_oAIDifficulty.m_v2ReboundCooldown = _oCurrent.m_v2ReboundCooldown * _fCurrentPercentage + _oNext.m_v2ReboundCooldown * _fNextPercentage;
			_oAIDifficulty.m_fReboundProbability = _oCurrent.m_fReboundProbability * _fCurrentPercentage + _oNext.m_fReboundProbability * _fNextPercentage;
			_oAIDifficulty.m_fReboundMaximumOffset = _oCurrent.m_fReboundMaximumOffset * _fCurrentPercentage + _oNext.m_fReboundMaximumOffset * _fNextPercentage;

			_oAIDifficulty.m_v2PassOnReboundCooldown = _oCurrent.m_v2PassOnReboundCooldown * _fCurrentPercentage + _oNext.m_v2PassOnReboundCooldown * _fNextPercentage;
			_oAIDifficulty.m_fPassOnReboundProvabiliy = _oCurrent.m_fPassOnReboundProvabiliy * _fCurrentPercentage + _oNext.m_fPassOnReboundProvabiliy * _fNextPercentage;


			_oAIDifficulty.m_v2GoToBallSprintDelay = _oCurrent.m_v2GoToBallSprintDelay * _fCurrentPercentage + _oNext.m_v2GoToBallSprintDelay * _fNextPercentage;

			_oAIDifficulty.m_vFirstCoverIntensity = _oCurrent.m_vFirstCoverIntensity * _fCurrentPercentage + _oNext.m_vFirstCoverIntensity * _fNextPercentage;

			_oAIDifficulty.m_fIntensityPerSecondToBallOwner = _oCurrent.m_fIntensityPerSecondToBallOwner * _fCurrentPercentage + _oNext.m_fIntensityPerSecondToBallOwner * _fNextPercentage;
			_oAIDifficulty.m_fIntensityPerSecond = _oCurrent.m_fIntensityPerSecond * _fCurrentPercentage + _oNext.m_fIntensityPerSecond * _fNextPercentage;

			_oAIDifficulty.m_fCoverTimeToUpdateOpponentVelocity = _oCurrent.m_fCoverTimeToUpdateOpponentVelocity * _fCurrentPercentage + _oNext.m_fCoverTimeToUpdateOpponentVelocity * _fNextPercentage;

			_oAIDifficulty.m_fCoverTimeToStartSprintingDelay = _oCurrent.m_fCoverTimeToStartSprintingDelay * _fCurrentPercentage + _oNext.m_fCoverTimeToStartSprintingDelay * _fNextPercentage;

			_oAIDifficulty.m_fCoverIntensityBack = _oCurrent.m_fCoverIntensityBack * _fCurrentPercentage + _oNext.m_fCoverIntensityBack * _fNextPercentage;
			_oAIDifficulty.m_fCoverIntensityFront = _oCurrent.m_fCoverIntensityFront * _fCurrentPercentage + _oNext.m_fCoverIntensityFront * _fNextPercentage;
			_oAIDifficulty.m_fStealingSprintProbability = _oCurrent.m_fStealingSprintProbability * _fCurrentPercentage + _oNext.m_fStealingSprintProbability * _fNextPercentage;
			_oAIDifficulty.m_v2CoverTargetUpdateTime = _oCurrent.m_v2CoverTargetUpdateTime * _fCurrentPercentage + _oNext.m_v2CoverTargetUpdateTime * _fNextPercentage;
			_oAIDifficulty.m_v2CoverOffsetRecomputeCooldown = _oCurrent.m_v2CoverOffsetRecomputeCooldown * _fCurrentPercentage + _oNext.m_v2CoverOffsetRecomputeCooldown * _fNextPercentage;
			_oAIDifficulty.m_fCoverMaximumClosestDistanceOffset = _oCurrent.m_fCoverMaximumClosestDistanceOffset * _fCurrentPercentage + _oNext.m_fCoverMaximumClosestDistanceOffset * _fNextPercentage;
			_oAIDifficulty.m_fCoverMaximumTargetAngleOffset = _oCurrent.m_fCoverMaximumTargetAngleOffset * _fCurrentPercentage + _oNext.m_fCoverMaximumTargetAngleOffset * _fNextPercentage;

			_oAIDifficulty.m_v2LoseMarkerWithoutBallCooldown = _oCurrent.m_v2LoseMarkerWithoutBallCooldown * _fCurrentPercentage + _oNext.m_v2LoseMarkerWithoutBallCooldown * _fNextPercentage;
			_oAIDifficulty.m_fOptionRandomMultiplier = _oCurrent.m_fOptionRandomMultiplier * _fCurrentPercentage + _oNext.m_fOptionRandomMultiplier * _fNextPercentage;

			// PartyModesDifficulty blends its own values in place on the target's instance, using
			// the same two weights.
			_oAIDifficulty.m_oPartyModesDifficulty.interpolate(_oCurrent.m_oPartyModesDifficulty, _fCurrentPercentage, _oNext.m_oPartyModesDifficulty, _fNextPercentage);
		}

		/// <summary>
		/// The outer loop runs over HitsManager's charging bars, so both tier lists are indexed up
		/// to that count. The inner loop runs over the target's chunk count, so each tier's chunk
		/// list is read up to that length. For example, chunks of 0.2 and 0.6 at weights 0.5 and
		/// 0.5 give 0.4.
		/// </summary>
		private static void applyAIDifficultyChargingBarChunksProbabilities(List<AIDifficulty.ChargingBarChunkProbabilities> _aoAIDifficultyChargingBarChunksProbabilities, List<AIDifficulty.ChargingBarChunkProbabilities> _aoCurrentChargingBarChunksProbabilities, List<AIDifficulty.ChargingBarChunkProbabilities> _aoNextChargingBarChunksProbabilities, float _fCurrentPercentage, float _fNextPercentage)
		{
			List<HitsManager.ChargingBar> aoChargingBars = HitsManager.Instance.m_aoChargingBars;
			Utils.ensureSameListLength(aoChargingBars, _aoAIDifficultyChargingBarChunksProbabilities);


			for (int i = 0; i < aoChargingBars.Count; i++)
			{
				List<AIDifficulty.ChargingBarChunkProbabilities.ChunkProbability> aoAIDifficultyChunkProabilities = _aoAIDifficultyChargingBarChunksProbabilities[i].m_afChunkProbabilities;
				List<AIDifficulty.ChargingBarChunkProbabilities.ChunkProbability> aoCurrentChunkProbabilities = _aoCurrentChargingBarChunksProbabilities[i].m_afChunkProbabilities;
				List<AIDifficulty.ChargingBarChunkProbabilities.ChunkProbability> aoNextChunkProbabilities = _aoNextChargingBarChunksProbabilities[i].m_afChunkProbabilities;

				for (int j = 0; j < aoAIDifficultyChunkProabilities.Count; j++)
				{
					// ChunkProbability is a struct, so the list slot is replaced with a new value;
					// m_fValue cannot be assigned through the list indexer for a struct element.
					aoAIDifficultyChunkProabilities[j] = new AIDifficulty.ChargingBarChunkProbabilities.ChunkProbability(
						aoCurrentChunkProbabilities[j].m_fValue * _fCurrentPercentage + aoNextChunkProbabilities[j].m_fValue * _fNextPercentage);
				}
			}
		}
	}
}
