/*
 * Runs one basketball team during a match: it owns the team's players, decides where each one
 * should stand, tracks which human inputs control which players, and answers AI queries about
 * teammates. initializeTeam must run first, because it creates the mutable formation copy, puts
 * every player under CPU control and then gives players to the input ids through assignPlayerIds.
 * Each frame, update recomputes the formation slots from the ball position and the attack state,
 * lets humans switch players, then runs the team AI. The slot positions and the player-to-slot
 * table are written by updateFormation and read by getFormationDestinationPosition, isInFormation
 * and teleportToFormationDestination. Possession callbacks record when the ball was taken, and the
 * alley-oop check compares that time against each player's minimum.
 */
using UnityEngine;
using Rewired;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine.UI;

namespace bounce
{
	public class TeamEntity : MonoBehaviour
	{
		public const int ANY_PLAYER_ID = -1;
		//---------------------------------------------------------------------------
		[SerializeField] [Range(0, 10)] int m_iInaceptableScoreDifference = 5;
		/// <summary>
		/// Formation assets are never edited directly; setFormation copies one of them into
		/// m_oFormationMutable, and the copy's name is what updateFormation compares.
		/// </summary>
		[SerializeField] FormationData m_oFormationGameplay;
		[SerializeField] FormationData m_oFormationJumpBall;
		[SerializeField] FormationData m_oFormationBaselineThrowIn;
		/// <summary>
		/// Interval given to the reassignment timer; the player-to-slot table is only rebuilt when
		/// that timer has finished or is inactive.
		/// </summary>
		[SerializeField] float m_fFormationIndexReassignamentInterval;
		//---------------------------------------------------------------------------
		[NonSerialized] public int m_iTeamIndex;
		/// <summary>
		/// Side flag that selects hoop, court half, attack direction and formation mirroring; false
		/// attacks toward Vector3.left, true toward Vector3.right.
		/// </summary>
		[NonSerialized] public bool m_bLeftOrRightSide;
		[NonSerialized] public PlayerEntity[] m_aoPlayers;
		[NonSerialized] public bool m_bAttack;
		[NonSerialized] public int m_iScore;
		[NonSerialized] public bool m_bAwayColors;
		/// <summary>
		/// Controls how often computeFormationIndexReassignamentTable runs; setFormation
		/// deactivates it so the next updateFormation rebuilds the table at once.
		/// </summary>
		Timer m_oFormationIndexReassignamentTimer;
		/// <summary>
		/// World-space slot positions produced by updateFormation, indexed by formation slot rather
		/// than by player.
		/// </summary>
		Vector3[] m_aoPositions = new Vector3[5];
		/// <summary>
		/// Maps a player's index in the team to the formation slot it should occupy;
		/// getFormationDestinationPosition reads it unless a forced position is requested.
		/// </summary>
		int[] m_aiFormationIndexReassignamentTable = new int[5];
		/// <summary>
		/// Runtime copy of the active formation, created in initializeTeam; updateFormation writes
		/// pressure offsets into it, so the serialized assets stay unchanged.
		/// </summary>
		[NonSerialized] public FormationData m_oFormationMutable;
		/// <summary>
		/// One entry per human input id; an entry may exist with no player attached, for example
		/// after setAllPlayersToCpu.
		/// </summary>
		[NonSerialized] public List<PlayerInputData> m_aoPlayerInputData = new List<PlayerInputData>();
		/// <summary>
		/// Name of the formation last applied; updateFormation applies pressure offsets only while
		/// it equals the gameplay formation's name.
		/// </summary>
		[NonSerialized] public string m_sLastFormation = "";
		/// <summary>
		/// Court size as X/Z with Y forced to 1000, used to convert formation positions to and from
		/// normalized space.
		/// </summary>
		Vector3 m_vFieldSize;
		/// <summary>
		/// Set by assignPlayerIds when no control modes are given, and cleared by setPlayerControl.
		/// </summary>
		bool m_bCpuOnlyTeam;
		public BasketTeam MyTeam { get; private set; }
		//---------------------------------------------------------------------------
		[NonSerialized] public List<PlayerMatchStats> m_aoAvatarStats = new List<PlayerMatchStats>();
		/// <summary>
		/// X and Z mirroring flags combined; updateFormation builds the same combination inline for
		/// the side whose flag is false.
		/// </summary>
		const FormationData.Mirror MIRRORED_FORMATION_FALGS = FormationData.Mirror.X | FormationData.Mirror.Z;
		//---------------------------------------------------------------------------
		[NonSerialized] public PlayerEntity[] m_aoSortedTeam; //storing it to avoid reallocating all the time
		//---------------------------------------------------------------------------
		float m_fPressure;

		//---------------------------------------------------------------------------
		int m_iFailedShots; // these properties are better suited for BasketTeam however BasketTeam usually does not have any stats, as it is a result from game selection
		int m_iConsecutiveScored;
		/// <summary>
		/// Created once in initializeTeam and reused on later initializations, with reset called
		/// each time.
		/// </summary>
		AIDifficultyTeamState m_oAIDifficultyState;
		//---------------------------------------------------------------------------
		float? m_fBallInHandsTimestamp;
		//---------------------------------------------------------------------------
		public AIDifficultyTeamState AIDifficultyState => m_oAIDifficultyState;

		/// <summary>
		/// Seconds since this team last took the ball, or 0 while no timestamp is stored; for
		/// example, taken at 12.0 and read at 13.5 gives 1.5.
		/// </summary>
		private float BallInHandsTime => m_fBallInHandsTimestamp switch { float timestamp => GameplayManager.GameTime - timestamp, _ => 0f };

		#region AI

		/// <summary>
		/// Court position the AI aims to shoot from, in X/Z; set by computeNextWantedShootPosition
		/// when this team gains possession.
		/// </summary>
		public Vector2 WantedShootPosition { get; private set; }

		/// <summary>
		/// Calls evaluateProbability on every read rather than caching a result, so each caller
		/// gets its own evaluation.
		/// </summary>
		public bool IsNextShootFrom3Point => m_oAIDifficultyState.evaluateProbability(AIDifficultyTeamState.eProbabilityIdentifier.SHOOT_3POINT);

		
		/// <summary>
		/// Picks a random shot position for this team's side, then replaces it with the closest
		/// valid position whenever GameUtils rejects it as a shot spot.
		/// </summary>
		public void computeNextWantedShootPosition()
		{
			WantedShootPosition = SceneSingleton<CourtManager>.Instance.getRandomShootPosition(m_bLeftOrRightSide, IsNextShootFrom3Point);

			// validate position against rim position; look for another valid position if it's the invalid one
			if (!GameUtils.isValidShotPosition(WantedShootPosition, !m_bLeftOrRightSide))
			{
				WantedShootPosition = GameUtils.getClosestToBallOverHoopValidPosition(WantedShootPosition, !m_bLeftOrRightSide, 0f);
			}
		}

		/// <summary>
		/// Checks the stored target against the court's shoot area, using a fresh read of
		/// IsNextShootFrom3Point.
		/// </summary>
		public bool isWantedShootPositionValid()
		{
			return SceneSingleton<CourtManager>.Instance.isInsideShootArea(WantedShootPosition, m_bLeftOrRightSide, IsNextShootFrom3Point);
		}

		/// <summary>
		/// Same shoot-area test as isWantedShootPositionValid, applied to an arbitrary X/Z
		/// position.
		/// </summary>
		public bool isInsideShootArea(Vector2 _v2Position)
		{
			return SceneSingleton<CourtManager>.Instance.isInsideShootArea(_v2Position, m_bLeftOrRightSide, IsNextShootFrom3Point);
		}

		#endregion

		#region PASSES
		// region to compute the next team to receive the pass
		public static void NextPassToOtherTeam()
		{
		}
		
		public static void ResetPassOtherTeam()
		{
		}
		#endregion

		//---------------------------------------------------------------------------
		/// <summary>
		/// Initialize everything related to this team
		/// </summary>
		/// <param name="_aiInputsForTeam">An array with two integers representing the input ids of all individual players in this</param>
		/// <param name="_aiInputControlMode">An array with two integers representing the input control mode of all human individual players in this</param>
		/// <param name="_iTeamIndex">Specifies the team index.  0 is left and 1 is the right.</param>
		/// <param name="_oTeam">The acutal basket team</param>
		/// <param name="_bSetAvatars">Whenever we should initialize the player named avatars, if false they are handled by getAwards. </param>
		public void initializeTeam(int[] _aiInputsForTeam, BasketMatchSettings.eControlMode[] _aiInputControlMode, int _iTeamIndex, BasketTeam _oTeam = null, bool _bSetAvatars = true)
		{
			// A new mutable copy is created on each initialization; setFormation must be called
			// before updateFormation has meaningful slot data to interpolate.
			m_oFormationMutable = ScriptableObject.CreateInstance<FormationData>();
			// Court size is converted to X/Z, and Y is set before any normalization takes place.
			m_vFieldSize = Utils.toVector3xz(SceneSingleton<CourtManager>.Instance.m_vCourtSize);
			m_vFieldSize.y = 1000f;

			// _oTeam must be non-null despite its default, because each player's config below is
			// read from MyTeam.m_oData by index.
			MyTeam = _oTeam;
			m_iScore = 0;
			m_bAttack = false;
			m_aoAvatarStats.Clear();

			// The player array is expected to line up with MyTeam.m_oData.m_aoMembers, since index
			// j is used in both.
			for (int j = 0; j < m_aoPlayers.Length; ++j)
			{
				m_aoPlayers[j].initializePlayer();
				m_aoPlayers[j].m_oEntityUI.showPlayerHeadIndicators(true);
				m_aoPlayers[j].m_oMyTeam = this;
				m_aoPlayers[j].m_iIndexInTeam = j;
				// Team index 0 gets the team-1 collision mask and any other index gets the team-2
				// mask.
				m_aoPlayers[j].m_iTeamCollisions = _iTeamIndex == 0 ? LayerManager.ms_iMaskTeam1Collisions : LayerManager.ms_iMaskTeam2Collisions;
				// Every player starts under CPU control; assignPlayerIds below hands some of them
				// back to human inputs.
				m_aoPlayers[j].setCpuControl();
				m_aoPlayers[j].m_vVelocity = Vector3.zero;
				m_aoPlayers[j].m_oConfig = MyTeam.m_oData.m_aoMembers[j];
				m_aoPlayers[j].m_bKeepInsideField = true;

				m_aoPlayers[j].setForbiddenMechanics(eMechanics.NONE);
				m_aoPlayers[j].blink(false);

				// When false, avatar data, clothing and numbers are left untouched for other code
				// to set.
				if (_bSetAvatars)
				{
					m_aoPlayers[j].m_oAvatar.SetAvatarData(SceneSingleton<AvatarManager>.Instance.getAvatar(_oTeam.m_oData.m_aoMembers[j].m_iAvatarUniqueId));
					_oTeam.setAvatarClothing(j, m_aoPlayers[j].m_oAvatar);
					m_aoPlayers[j].m_oAvatar.setPlayerNumber(SceneSingleton<AvatarManager>.Instance.getAvatar(_oTeam.m_oData.m_aoMembers[j].m_iAvatarUniqueId).m_iNumber,
												   _oTeam.m_iTeamUniqueId, _oTeam.m_oData.m_iJerseyIndex, _oTeam.m_aoJerseys[_oTeam.m_oData.m_iJerseyIndex].m_fNumbersSeparation);
				}

				m_aoPlayers[j].activate();
				m_aoPlayers[j].resetStates();
				m_aoPlayers[j].m_vMoveVector.setManually(Vector2.zero); //updated later

				// Turns each player to face the ball's current position as part of setup.
				m_aoPlayers[j].lookAt(GameUtils.ms_oBall.transform.position, false);


				// for match stats
				m_aoAvatarStats.Add(new PlayerMatchStats());
			}

			// Runs after all players are reset, so candidate selection in changePlayerPressed sees
			// every player as CPU controlled.
			assignPlayerIds(_aiInputsForTeam, _aiInputControlMode);

			// Reuses the existing AI difficulty state if one exists, then resets it for the new
			// match.
			m_oAIDifficultyState = m_oAIDifficultyState ?? new AIDifficultyTeamState(this);
			m_oAIDifficultyState.reset();
		}
		//---------------------------------------------------------------------------
		public void update()
        {
			// Order matters: formation slots are refreshed first, then human switches, then AI, so
			// the AI reads this frame's slots and control assignments.
			updateFormation();
			// Human player switching is suspended during jump ball, during the intro and while
			// GameplayManager's avoid flag is set.
			if (!(StateMachineSingleton<GameplayManager>.Instance.isInJumpBall() || StateMachineSingleton<GameplayManager>.Instance.isInIntro() || StateMachineSingleton<GameplayManager>.Instance.m_bAvoidChangePlayer))
			{
				updateChangePlayer();
			}
			TeamAI.updateAI(this);
		}
		//---------------------------------------------------------------------------
		public void lateUpdate() { }
		//---------------------------------------------------------------------------
		public void assignPlayerIds(in int[] aiPlayerIdsForTeam, in BasketMatchSettings.eControlMode[] aiInputControlMode, bool _bPreserveAssignedHumanPlayerIds = false)
		{
			// An empty control-mode array marks the whole team as CPU; this also clears every
			// input entry and resets player states.
			m_bCpuOnlyTeam = aiInputControlMode.Length == 0;

			//cpu only team
			if (m_bCpuOnlyTeam)
			{
				m_aoPlayerInputData.Clear();

				foreach (PlayerEntity oPlayer in m_aoPlayers)
				{
					oPlayer.setCpuControl();
					updatePlayerStateAfterInputDataChange(oPlayer);
				}
				return;
			}

			//keep the input data of the humans that are still in control of a player
			Dictionary<int, PlayerInputData> aoPreservedInputData = new Dictionary<int, PlayerInputData>(aiPlayerIdsForTeam.Length);
			// With preservation on, an entry survives only if it still drives a player and its id
			// is still in the new id list.
			if (_bPreserveAssignedHumanPlayerIds)
			{
				foreach (PlayerInputData rPlayerInputData in m_aoPlayerInputData)
				{
					int iPlayerId = rPlayerInputData.m_iPlayerId;
					if (rPlayerInputData.m_oPlayer != null && aiPlayerIdsForTeam.Contains(iPlayerId))
					{
						aoPreservedInputData[iPlayerId] = rPlayerInputData;
					}
				}
			}

			// All entries are rebuilt from the id list, so ids dropped from the list lose their
			// entries.
			m_aoPlayerInputData.Clear();

			//players without preserved input go back to cpu
			foreach (PlayerEntity oPlayer in m_aoPlayers)
			{
				// Players are matched against preserved entries by their own m_iPlayerId; any
				// player without a match returns to CPU control.
				if (!aoPreservedInputData.ContainsKey(oPlayer.m_iPlayerId))
				{
					oPlayer.setCpuControl();
				}
			}

			//convert the inputs to playerInputData, reusing the preserved ones
			for (int i = 0; i < aiPlayerIdsForTeam.Length; ++i)
			{
				int iPlayerId = aiPlayerIdsForTeam[i];
				// Example: ids [3, 5] with 3 preserved keeps id 3 on its current player, while id
				// 5 gets a new entry and a player from changePlayerPressed.
				bool bPreserved = aoPreservedInputData.TryGetValue(iPlayerId, out PlayerInputData rPlayerInputData);
				if (!bPreserved)
				{
					rPlayerInputData = new PlayerInputData
					{
						m_iPlayerId = iPlayerId,
						m_oPlayer = null
					};
				}

				// Control mode is taken by position in the list; a missing entry falls back to the
				// enum's default value.
				rPlayerInputData.m_iControlMode = aiInputControlMode != null && i < aiInputControlMode.Length ? aiInputControlMode[i] : default(BasketMatchSettings.eControlMode);
				m_aoPlayerInputData.Add(rPlayerInputData);

				if (!bPreserved)
				{
					// Index i is valid here because entries are appended in the same order as the
					// ids, so the new entry sits at index i.
					changePlayerPressed(i);
				}
			}
		}
		//---------------------------------------------------------------------------
		public PlayerEntity getNearestHumanToBall()
		{
			// Uses the player-controlled filter, which falls back to the first player when no
			// human is found.
			return getNearestPlayerToPosition(GameUtils.ms_oBall.transform.position, ControlledBy.Player);
		}
		//---------------------------------------------------------------------------
		public PlayerEntity getBestPlayerInDirection(Vector2 _vStart, Vector2 _vDirection, PlayerEntity _oPasser)
		{
			// Scores each eligible teammate as minus distance minus 0.15 per degree off the
			// direction; a player 6 away straight ahead (-6) beats one 4 away at 20° (-7).
			int iFound = -1;
			float fBestScore = float.MinValue;
			// Searches the passer's own team, not necessarily this one; returns null when no
			// active teammate can receive.
			PlayerEntity[] aoPlayers = _oPasser.m_oMyTeam.m_aoPlayers;
			for (int j = 0; j < aoPlayers.Length; ++j)
			{
				if (aoPlayers[j] != _oPasser &&
					aoPlayers[j].gameObject.activeSelf &&
					aoPlayers[j].IsInCanReceiveState()
					)
				{
					Vector2 vTarget = aoPlayers[j].m_vPosXZ - _vStart;
					float fDist = vTarget.magnitude;
					float fAngle = Vector2.Angle(_vDirection, vTarget);

					float iScore = -fDist - fAngle * 0.15f;
					if (iScore > fBestScore)
					{
						iFound = j;
						fBestScore = iScore;
					}
				}
			}

			if (iFound == -1) { return null; }
			return aoPlayers[iFound];
		}
		//---------------------------------------------------------------------------
		public PlayerEntity getBestPlayerInCone(Vector2 _vStart, Vector2 _vTarget, PlayerEntity _oPlayer, float _fConeAngle, float _fConeDistance)
		{
			// Candidates must lie within half the cone angle of the start-to-target direction and
			// closer than the cone distance; squared distances avoid square roots.
			float fConeDSqr = _fConeDistance * _fConeDistance;
			float fConeHalfAngle = _fConeAngle * 0.5f;
			float fBestScore = float.MaxValue;
			int iFound = -1;
			Vector2 vShootDir = _vTarget - _vStart;
			PlayerEntity[] aoPlayers = _oPlayer.m_oMyTeam.m_aoPlayers;
			for (int i = 0; i < aoPlayers.Length; ++i)
			{
				if (aoPlayers[i] != _oPlayer)
				{
					Vector2 vPlayerPos = aoPlayers[i].m_vPosXZ;
					Vector2 vShooterToPlayerDir = vPlayerPos - _vStart;
					if (Vector2.Angle(vShootDir, vShooterToPlayerDir) < fConeHalfAngle &&
						vShooterToPlayerDir.sqrMagnitude < fConeDSqr)
					{
						// Among players inside the cone, the one nearest the target wins, not the
						// one nearest the start.
						float fSqrDistToBall = Utils.sqrDistance(vPlayerPos, _vTarget);
						if (fSqrDistToBall < fBestScore)
						{
							fBestScore = fSqrDistToBall;
							iFound = i;
						}
					}
				}
			}

			if (iFound == -1) { return null; }
			return aoPlayers[iFound];
		}
		//---------------------------------------------------------------------------
		public PlayerEntity getNearestPlayerToPosition(Vector3 vPosition, PlayerEntity _oExcludePlayer, ControlledBy iControlledBy = ControlledBy.Cpu, int iPlayerMask = 7)
		{
			// Clears the excluded player's bit before delegating; excluding index 1 from the
			// default mask 7 leaves 5, so only indices 0 and 2 remain.
			iPlayerMask &= ~(1 << _oExcludePlayer.m_iIndexInTeam);
			return getNearestPlayerToPosition(vPosition, iControlledBy, iPlayerMask);
		}
		//---------------------------------------------------------------------------
		public PlayerEntity getNearestPlayerToPosition(Vector3 vPosition, ControlledBy iControlledBy = ControlledBy.Cpu, int iPlayerMask = 7)
		{
			PlayerEntity oFound = null;
			float fBestDist = float.MaxValue;

			//if we're a CPU team we must find other CPU players
			if (iControlledBy == default(ControlledBy) && isCpuOnlyTeam())
			{
				iControlledBy = ControlledBy.Cpu;
			}

			for (int j = 0; j < m_aoPlayers.Length; ++j)
			{
				if (iControlledBy == ControlledBy.Any || iControlledBy == m_aoPlayers[j].getControlledBy())
				{
					// Only players whose team index bit is set in the mask are considered; the
					// default 7 covers indices 0, 1 and 2.
					if ((iPlayerMask & (1 << m_aoPlayers[j].m_iIndexInTeam)) != 0)
					{
						float fDist = (m_aoPlayers[j].transform.position - vPosition).magnitude;
						if (fDist < fBestDist)
						{
							fBestDist = fDist;
							oFound = m_aoPlayers[j];
						}
					}
				}
			}
			// Never returns null: when nothing matches the filters, the first player is returned.
			if (oFound == null) { return m_aoPlayers[0]; }
			return oFound;
		}

		//---------------------------------------------------------------------------
		/// <summary>
		/// Quickly get the nearest player in team to a given position ignoring height.
		/// </summary>
		/// <param name="_vPosition">The position to search nearest player from.</param>
		/// <returns>The nearest player.</returns>
		public PlayerEntity getNearestPlayer(Vector2 _vPosition)
		{
			// Compares squared X/Z distances, which gives the same winner as real distances;
			// expects at least one player.
			float fBestDist = float.MaxValue;
			int iId = -1;
			for(int i=0; i<m_aoPlayers.Length; ++i)
			{
				float fDist = Utils.sqrDistance(_vPosition, m_aoPlayers[i].m_vPosXZ);
				if(fDist < fBestDist)
				{
					fBestDist = fDist;
					iId = i;
				}
			}
			return m_aoPlayers[iId];
		}

		//---------------------------------------------------------------------------
		public PlayerEntity getNearestPlayer(Vector3 vPosition, StateCondition eCondition = StateCondition.NONE)
		{
			PlayerEntity oFound = null;
			float fBestDist = float.MaxValue;

			for (int j = 0; j < m_aoPlayers.Length; ++j)
			{
				Vector3 vPos = m_aoPlayers[j].transform.position;

				// Players for which GetConditions reports any requested state are skipped; returns
				// null if every player is skipped.
				if (false == GetConditions(m_aoPlayers[j], eCondition))
				{
					float fDist = (vPos - vPosition).magnitude;
					if (fDist < fBestDist)
					{
						fBestDist = fDist;
						oFound = m_aoPlayers[j];
					}
				}
			}

			return oFound;
		}
		
		//-------------------------------------------------------------------------------------------
		private bool GetConditions(PlayerEntity oPlayer, StateCondition eCondition)
		{
			// Returns true when the player is in any of the flagged states, so NONE excludes no
			// one.
			if (eCondition.Equals(StateCondition.NONE))
			{
				return false;
			}

			bool b = false;

			if (eCondition.HasFlag(StateCondition.STEAL))
			{
				b |= oPlayer.isInSteal();
			}

			if (eCondition.HasFlag(StateCondition.JUMPBALLBLOCK))
			{
				b |= oPlayer.isInJumpBlockShot();
			}

			return b;
		}

		//---------------------------------------------------------------------------
		public PlayerEntity[] getPlayersSortedBy(eSortPlayers iOrder, Vector2 vPosition)
		{
			// copy array first to not affect original internal order
			PlayerEntity[] aoOrderedPlayers = new PlayerEntity[m_aoPlayers.Length];
			// Sorting a copy leaves m_aoPlayers in team-index order, which other methods rely on
			// when indexing by m_iIndexInTeam.
			Array.Copy(m_aoPlayers, aoOrderedPlayers, aoOrderedPlayers.Length);

			switch (iOrder)
			{
				// X is scaled by 100 and truncated before subtracting, so an x of 1.234 compares
				// as 123 and players within about 0.01 units tie.
				case eSortPlayers.LeftToRight: Array.Sort(aoOrderedPlayers, (a, b) => (int)(a.transform.position.x * 100.0f) - (int)(b.transform.position.x * 100.0f)); break;
				case eSortPlayers.RightToLeft: Array.Sort(aoOrderedPlayers, (a, b) => (int)(b.transform.position.x * 100.0f) - (int)(a.transform.position.x * 100.0f)); break;
				case eSortPlayers.ByDistance: Array.Sort(aoOrderedPlayers, (a, b) => {
					var aDist = (vPosition - a.m_vPosXZ).magnitude;
					var bDist = (vPosition - b.m_vPosXZ).magnitude;
					// Each distance is truncated to a whole number before scaling, so distances of
					// 2.3 and 2.9 compare as equal.
					return (int)aDist * 100 - (int)bDist * 100;
				}); break;
			}

			return aoOrderedPlayers;
		}
		//---------------------------------------------------------------------------
		public (PlayerEntity oFound, float fTime) getQuickestPlayerToReach(Vector2 vTargetPos, float fTargetTime = float.MaxValue, float _fPlayerMoveBallTimeBonus = 0.30f, int iPlayerMask = 7, int iMaxPlayersToCheck = 4)
		{
			PlayerEntity oFound = null;
			float fBestTime = float.MaxValue;
			// The check count is clamped to the team size, and only players passing the mask use
			// it up.
			iMaxPlayersToCheck = Mathf.Clamp(iMaxPlayersToCheck, 0, m_aoPlayers.Length);

			// Players are visited nearest-first, so a small check count limits the search to the
			// closest masked players.
			m_aoSortedTeam = getPlayersSortedBy(eSortPlayers.ByDistance, vTargetPos);

			for (int i=0; i < m_aoSortedTeam.Length && iMaxPlayersToCheck > 0; ++i)
			{
				PlayerEntity oPlayer = m_aoSortedTeam[i];

				if (((1 << oPlayer.m_iIndexInTeam) & iPlayerMask) != 0)
				{
					float fTimeFactor = 0f;
					if(oPlayer.isInMoveBall())
					{
						// Players already carrying the ball get a time bonus; with the default
						// 0.30, an estimated 1.2 seconds becomes 0.9.
						fTimeFactor = -_fPlayerMoveBallTimeBonus;
					}

					float fTime;
					if (oPlayer.isReceiving())
					{
						// A receiving player's time is the predicted ball arrival minus the time
						// already spent in the receive state.
						fTime = oPlayer.PlayerReceiving.m_fPredictedBallTime - oPlayer.PlayerReceiving.m_oState.m_fTimer;
					}
					else if (oPlayer.isReceivingDelayed())
					{
						fTime = oPlayer.PlayerReceiving.m_fPredictedBallTime;
					}
					else
					{
						fTime = oPlayer.timeToReachTargetCheap(vTargetPos, oPlayer.getMaxSpeedWithoutBall(true), fTargetTime) + fTimeFactor;
					}

					if (fTime < fBestTime)
					{
						oFound = oPlayer;
						fBestTime = fTime;
					}
					--iMaxPlayersToCheck;
				}
			}

			// Returns (null, float.MaxValue) when no masked player is checked.
			return (oFound, fBestTime);
		}

		//---------------------------------------------------------------------------
		public PlayerEntity getPredictedPlayer()
		{
			// Team index 0 reads the first slot of the AI manager's prediction, and every other
			// index reads the second.
			if (m_iTeamIndex != 0)
			{
				return SceneSingleton<AIManager>.Instance.m_oPrediction.m_oPlayer2;
			}
			return SceneSingleton<AIManager>.Instance.m_oPrediction.m_oPlayer1;
		}

		//---------------------------------------------------------------------------
		public Pair<PlayerEntity, ePredictedReachability> getPredictedPlayerAndReachability()
		{
			// Same slot selection as getPredictedPlayer, paired with that slot's reachability
			// value.
			if (m_iTeamIndex != 0)
			{
				return new Pair<PlayerEntity, ePredictedReachability>(SceneSingleton<AIManager>.Instance.m_oPrediction.m_oPlayer2, SceneSingleton<AIManager>.Instance.m_oPrediction.m_iReachability2);
			}
			return new Pair<PlayerEntity, ePredictedReachability>(SceneSingleton<AIManager>.Instance.m_oPrediction.m_oPlayer1, SceneSingleton<AIManager>.Instance.m_oPrediction.m_iReachability1);
		}

		//---------------------------------------------------------------------------
		public Pair<PlayerEntity, float> getPredictedPlayerAndTime()
		{
			// Same slot selection as getPredictedPlayer, paired with that slot's predicted time.
			if (m_iTeamIndex != 0)
			{
				return new Pair<PlayerEntity, float>(SceneSingleton<AIManager>.Instance.m_oPrediction.m_oPlayer2, SceneSingleton<AIManager>.Instance.m_oPrediction.m_fTime2);
			}

			return new Pair<PlayerEntity, float>(SceneSingleton<AIManager>.Instance.m_oPrediction.m_oPlayer1, SceneSingleton<AIManager>.Instance.m_oPrediction.m_fTime1);
		}

		//---------------------------------------------------------------------------
		public PlayerEntity getAlleyOopReceiver()
		{
			PlayerEntity piMean = null;

			// Stops at the first player in a dunk that can take an alley-oop; returns null when
			// none is found.
			for (int i=0; null == piMean && i < m_aoPlayers.Length; ++i)
			{
				PlayerEntity oPlayer = m_aoPlayers[i];
				piMean = oPlayer.isInDunk(_bIsBallStolen: false, _bCanReceiveAlleiOop: true) ? oPlayer : null;
			}
			return piMean;
		}

		public bool isAnyPlayerInDunk()
		{
			bool inDunk = false;
			for (int i = 0; !inDunk && i < m_aoPlayers.Length; ++i)
			{
				inDunk = m_aoPlayers[i].isInDunk();
			}
			return inDunk;
		}

		public bool canAnyPlayerAlleyOop()
		{
			bool found = false;
			// Requires this team to hold possession and no teammate to be dunking already.
			if (StateMachineSingleton<GameplayManager>.Instance.TeamPossession == this && !isAnyPlayerInDunk())
			{
				float ballInHandsTime = BallInHandsTime;
				for (int i = 0; !found && i < m_aoPlayers.Length; ++i)
				{
					var player = m_aoPlayers[i];
					// A player qualifies only once the ball has been held at least that player's
					// alley-oop minimum time and the player can dunk.
					found = ballInHandsTime >= player.m_oStats.m_fAllieOopMinBallInHandsTime && player.CanDunk();
				}
			}

			return found;
		}

		public bool canAnyPlayerDunk()
		{
			bool found = false;
			// Same possession and no-dunk gate as canAnyPlayerAlleyOop, but without the
			// ball-in-hands time requirement.
			if (StateMachineSingleton<GameplayManager>.Instance.TeamPossession == this && !isAnyPlayerInDunk())
			{
				var ballInHandsTime = BallInHandsTime;
				for (int i = 0; !found && i < m_aoPlayers.Length; ++i)
				{
					var player = m_aoPlayers[i];
					found = player.CanDunk(); 
				}
			}

			return found;
		}

		/// <summary>
		/// Returns true as soon as any player reports that a block of this shooter can succeed.
		/// </summary>
		public bool canAnyPlayerSucceedJumpBlockShot(PlayerEntity _oShooter)
		{
			foreach (PlayerEntity plr in m_aoPlayers)
			{
				if (plr.CanSucceedJumpShotBlock(_oShooter))
				{
					return true;
				}
			}
			
			return false;
		}

		public bool isAnyPlayerInReboundWithBall()
		{
			bool b = false;
			for (int i = 0; !b && i < m_aoPlayers.Length; ++i)
			{
				PlayerEntity oPlayer = m_aoPlayers[i];
				// Requires the same player to be both rebounding and holding the ball.
				b = oPlayer.isInRebound() && oPlayer.hasTheBall();
			}
			return b;
		}

		public bool isAnyPlayerInAnyKindOfReceiving()
		{
			bool b = false;
			for (int i = 0; !b && i < m_aoPlayers.Length; ++i)
			{
				b = m_aoPlayers[i].isInAnyKindOfReceiving();
			}
			return b;
		}

		/// <summary>
		/// True whenever the team is not CPU-only, even if no input entry currently has a player
		/// attached.
		/// </summary>
		public bool isHumanTeam()
		{
			return !m_bCpuOnlyTeam;
		}
		//---------------------------------------------------------------------------
		public bool isCpuOnlyTeam()
		{
			return m_bCpuOnlyTeam;
		}
		//---------------------------------------------------------------------------
		public TeamEntity getRivalTeam()
		{
			return StateMachineSingleton<GameplayManager>.Instance.getRivalTeam(this);
		}
		//---------------------------------------------------------------------------
		public int getHumanPlayerCount()
		{
			// Counts input entries, including entries whose player has been detached.
			return m_aoPlayerInputData.Count;
		}
		//---------------------------------------------------------------------------
		public Vector3 getAttackDirection()
		{
			return m_bLeftOrRightSide == false ? Vector3.left : Vector3.right;
		}
		//---------------------------------------------------------------------------
		public Vector3 getBoardPosition()
		{
			return SceneSingleton<CourtManager>.Instance.getBoardPosition(m_bLeftOrRightSide);
		}
		//---------------------------------------------------------------------------
		public float getHoopRadius()
		{
			return SceneSingleton<CourtManager>.Instance.getHoopRadius(m_bLeftOrRightSide);
		}
		//---------------------------------------------------------------------------
		public Transform getHoopTransform()
		{
			return SceneSingleton<CourtManager>.Instance.getHoopTransform(m_bLeftOrRightSide);
		}
		//---------------------------------------------------------------------------
		public Rect getTeamCourt()
		{
			// Side false maps to the right court rectangle and side true to the left, the reverse
			// of the hoop-side naming.
			return m_bLeftOrRightSide == false ? SceneSingleton<CourtManager>.Instance.m_rRightCourt : SceneSingleton<CourtManager>.Instance.m_rLeftCourt;
		}
		//---------------------------------------------------------------------------
		private void setFormation(FormationData oFormationData)
		{
			// Stores the name so updateFormation can recognise the gameplay formation and apply
			// pressure offsets only to it.
			m_sLastFormation = oFormationData.name;
			m_oFormationMutable.copyDataFrom(oFormationData);
			// Deactivating the timer makes the updateFormation call below rebuild the slot table
			// immediately for the new formation.
			m_oFormationIndexReassignamentTimer.deactivate();
			updateFormation();
		}
		//---------------------------------------------------------------------------
		public void setFormationGameplay()
		{
			setFormation(m_oFormationGameplay);
		}
		//---------------------------------------------------------------------------
		public void setFormationJumpBall()
		{
			setFormation(m_oFormationJumpBall);
		}
		//---------------------------------------------------------------------------
		public void setFormationBaselineThrowIn()
		{
			setFormation(m_oFormationBaselineThrowIn);
		}
		//---------------------------------------------------------------------------
		public bool isInFormation()
		{
			foreach (PlayerEntity oPlayer in m_aoPlayers)
			{
				// Uses the reassigned slot for each player; a single player 2 or more units from
				// its slot makes the whole team count as out of formation.
				Vector3 vFormationPos = getFormationDestinationPosition(oPlayer.m_iIndexInTeam);
				if(Utils.distance(oPlayer.transform.position, vFormationPos) >= 2.0f)
				{
					return false;
				}
			}

			return true;
		}
		//---------------------------------------------------------------------------
		private bool isApplyPressure()
		{
			//only has to be applied in gameplay formation
			if (StateMachineSingleton<GameplayManager>.Instance.BallInPlay)
			{
				// Has a side effect: m_fPressure is refreshed here, and true is returned only when
				// the value changed.
				var oGameplayMngr = StateMachineSingleton<GameplayManager>.Instance;

				float fPressure = m_fPressure;
				m_fPressure = oGameplayMngr.getPressureFactorForTeam(m_iTeamIndex, m_iInaceptableScoreDifference);

				return fPressure != m_fPressure;
			}

			return false;
		}
		//---------------------------------------------------------------------------
		public enum Attack
		{
			Auto,
			Offensive,
			Defensive
		}
		/// <summary>
		/// Computes this frame's slot positions: attack flags, then pressure offsets, then
		/// interpolation from the normalized ball position, then spacing from the ball holder, gap
		/// filling, and finally the slot reassignment.
		/// </summary>
		private void updateFormation(Attack iAttackMode = Attack.Auto)
		{
			int iAttackFlags = 0;
			BallEntity oBall = GameUtils.ms_oBall;

			switch(iAttackMode)
			{
				// Auto derives the attack state from isAttacking; the other modes force it, and in
				// every mode m_bAttack is stored for outside readers.
				case Attack.Auto: m_bAttack = isAttacking(); iAttackFlags = m_bAttack ? (int)FormationData.AttackMovement.ALL : (int)FormationData.AttackMovement.NONE; break;
				case Attack.Offensive: m_bAttack = true; iAttackFlags = (int)FormationData.AttackMovement.ALL; break;
				case Attack.Defensive: m_bAttack = false; iAttackFlags = (int)FormationData.AttackMovement.NONE; break;
			}

			if (m_sLastFormation.Equals(m_oFormationGameplay.name))
			{
				float fPressureMax = StateMachineSingleton<GameplayManager>.Instance.m_fFormationPressureMax;
				// Offsets are rewritten only when the pressure value changes and a positive
				// maximum is configured; for example, maximum 2 and pressure 0.5 give attack
				// (1,0,0) and defense (-1,0,0).
				if (isApplyPressure() && fPressureMax > 0.0f)
				{
					m_oFormationMutable.m_vAttackOffset = new Vector3(fPressureMax * m_fPressure, 0f, 0f);
					m_oFormationMutable.m_vDefenseOffset = new Vector3(fPressureMax * (-m_fPressure), 0f, 0f);
				}
			}

			Vector3 vBallPosition = oBall.getPositionForFormation();

			Vector3 vBallPosNormalized = FormationData.toNormalized(vBallPosition, m_vFieldSize);
			// X is flipped for the side whose flag is false, and the positions are mirrored in X
			// and Z below, so one formation asset serves both sides.
			vBallPosNormalized.x *= m_bLeftOrRightSide ? 1f : -1f;

			m_oFormationMutable.interpolatePositions(vBallPosNormalized, iAttackFlags, m_aoPositions, m_bLeftOrRightSide ? FormationData.Mirror.None : FormationData.Mirror.X | FormationData.Mirror.Z);

			Vector3 vBallPos = UnityUtils.toYAt(vBallPosition, 0f);
			PlayerEntity oPlyToReach = oBall.PlayerLastTouched;
			// Spacing from the ball holder applies only while the ball is in play and this team
			// touched it last.
			bool bLastTouchedByUs = StateMachineSingleton<GameplayManager>.Instance.BallInPlay && oPlyToReach?.m_oMyTeam == this;
			Vector3 vBallPlayerInMotion =  bLastTouchedByUs ? UnityUtils.toYAt(oPlyToReach.transform.position, 0f) : Vector3.zero;
			
			for (int k = 0; k < m_aoPlayers.Length; ++k)
			{
				// Converts each interpolated normalized slot back to world coordinates before any
				// adjustment.
				m_aoPositions[k] = FormationData.fromNormalized(m_aoPositions[k], m_vFieldSize);

				if (bLastTouchedByUs)
				{
					Vector3 vBallPlayerVec = m_aoPositions[k] - vBallPlayerInMotion;
					float fSqrDistance = vBallPlayerVec.sqrMagnitude;
					float ballToPlayerMinDist = 3f;
					float sqrMinDist = ballToPlayerMinDist * ballToPlayerMinDist;

					if (fSqrDistance < sqrMinDist) // Limit the distance of players to player in possession (only for non passed receivers)
					{
						// The slot is pushed 3 units further along the holder-to-slot direction,
						// so a slot 1 unit away ends up 4 units away.
						Vector3 v = vBallPlayerVec.normalized * ballToPlayerMinDist;
						var rPosition = m_aoPositions[k];
						var newPos = rPosition + v;

						// Force crowding if outside boundaries so they don't skip to the "correct" position
						float fRadius = m_aoPlayers[k].m_oStats.m_fContactRadius;
						// The court is shrunk by the player's contact radius; if the pushed slot
						// leaves it, the opposite push is tried, and the original slot is kept if
						// both leave the court.
						if (!SceneSingleton<CourtManager>.Instance.isInsideCourt(newPos, -fRadius))
						{
							newPos = rPosition - v;
							if (!SceneSingleton<CourtManager>.Instance.isInsideCourt(newPos, -fRadius))
							{
								newPos = rPosition;
							}
						}

						m_aoPositions[k] = newPos;
					}
				}
			}

			fillFormationGaps();

			// The table is rebuilt when the timer has finished or is not running, then the timer
			// restarts; between rebuilds players keep their slot.
			if (m_oFormationIndexReassignamentTimer.isFinished() || !m_oFormationIndexReassignamentTimer.isActive())
			{
				computeFormationIndexReassignamentTable();
				m_oFormationIndexReassignamentTimer.start(m_fFormationIndexReassignamentInterval);
			}
		}
		//---------------------------------------------------------------------------
		public Vector3 getFormationDestinationPosition(int playerIndex, bool _bForcePosition = false)
		{
			if(_bForcePosition)
			{
				// Forced lookups bypass the reassignment table and return slot playerIndex
				// directly.
				return m_aoPositions[playerIndex];
			}

			int iIndex = m_aiFormationIndexReassignamentTable[playerIndex];
			return m_aoPositions[iIndex];
		}
		//---------------------------------------------------------------------------
		int getEntityCurrentZone(int iHumanIndex = -1)
		{
			Vector3 vPosition = StateMachineSingleton<GameplayManager>.Instance.m_oBall.transform.position;
			// With no human index and the ball held, the holder's position is used, looked up by
			// index in the holder's own team.
			if (GameUtils.ms_oBall.PlayerOwner && iHumanIndex == -1 && GameUtils.ms_oBall.BallState == eBallState.InHands)
			{
				if (GameUtils.ms_oBall.PlayerOwner.m_oMyTeam == this)
				{
					vPosition = m_aoPlayers[GameUtils.ms_oBall.PlayerOwner.m_iIndexInTeam].transform.position;
				}
				else
				{
					vPosition = getRivalTeam().m_aoPlayers[GameUtils.ms_oBall.PlayerOwner.m_iIndexInTeam].transform.position;
				}
			}
			else if (iHumanIndex != -1)
			{
				vPosition = m_aoPlayers[iHumanIndex].transform.position;
			}

			// The chosen position is clamped into the court, and the index of the first formation
			// zone containing it is returned, or -1 when none does.
			vPosition = SceneSingleton<CourtManager>.Instance.clampPositionInsideCourt(vPosition, 0f);

			Vector3 vFieldSize = Utils.toVector3xz(SceneSingleton<CourtManager>.Instance.m_vCourtSize);
			int iFound = -1;
			for (int i = 0; i < m_oFormationMutable.m_aoZones.Length; ++i)
			{
				if (m_oFormationMutable.m_aoZones[i].isEntityInZone(vPosition, vFieldSize))
				{
					iFound = i;
					break;
				}
			}
			return iFound;
		}
		//---------------------------------------------------------------------------
		public void teleportToFormationDestination(bool _bDontChangePlayerStates = false)
		{
			// Slots are refreshed first so the teleport uses current ball and attack state.
			updateFormation();
			Vector3 vAttackDir = getAttackDirection();
			for (int j = 0; j < m_aoPlayers.Length; ++j)
			{
				PlayerEntity rPlayer = m_aoPlayers[j];
				rPlayer.stop(true);
				if(!_bDontChangePlayerStates)
				{
					if(rPlayer.hasTheBall())
					{
						// Unless state changes are suppressed, the ball holder enters the
						// ball-moving state and the others enter the plain move state.
						rPlayer.toMoveBall(true);
					}
					else
					{
						rPlayer.toMove(true);
					}
				}
				// Player j is placed on slot j, ignoring the reassignment table.
				rPlayer.setPosition(getFormationDestinationPosition(j, true));
				rPlayer.setWantedForward(vAttackDir, true);
			}
		}
		//---------------------------------------------------------------------------
		private void fillFormationGaps()
		{
			// Below 1 unit the gap filling is skipped entirely.
			float fFormationGap = StateMachineSingleton<GameplayManager>.Instance.m_fFormationFillGapsDistance;
			// Algorithm somewhat unstable and not reliable when small or zero
			if (fFormationGap < 1.0f) 
				return; 
			
			int iLen = m_aoPlayers.Length;
			Vector3[] avFixEmpty = new Vector3[iLen];
			Vector3[] avPlayerToMove = new Vector3[iLen];
			int j = 0;
			int iActivePlayersMask = 7;
			for (int i = 0; i < iLen; i++)
			{
				var ply = m_aoPlayers[i];
				float dist = Utils.distanceXZ(ply.transform.position, m_aoPositions[i]);
				// A player farther than the threshold (measured in X/Z) from its own slot, and not
				// following the formation, leaves that slot empty and is no longer a candidate.
				if (dist > fFormationGap && !ply.isInFollowFormation()) // And not following formatin, also
				{
					iActivePlayersMask &= ~(1 << ply.m_iIndexInTeam);// Remove it from candidate players
					avFixEmpty[j] = m_aoPositions[i];
					// The threshold halves for each empty slot found; with 4, the first needs more
					// than 4, the second more than 2, and the third more than 1.
					fFormationGap *= 0.5f;
					++j;
				}
			}

			// Compute the player that will feel more inclined to travel to the empty spaces
			for (int i = 0; i < j; i++)
			{
				m_aoSortedTeam = getPlayersSortedBy(eSortPlayers.ByDistance, UnityUtils.toVector2xz(avFixEmpty[i]));
				for (int n = 0; n < m_aoSortedTeam.Length; n++)
				{
					var ply = m_aoSortedTeam[n];
					// The nearest remaining candidate takes each empty slot; the same candidate
					// can be pulled toward several slots, and the pulls add up.
					if(((1 << ply.m_iIndexInTeam) & iActivePlayersMask) != 0)
					{
						// Half of the offset is added, so a slot at (0,0) with an empty slot at
						// (4,0) moves to (2,0).
						avPlayerToMove[ply.m_iIndexInTeam] += (avFixEmpty[i] - m_aoPositions[ply.m_iIndexInTeam]) * 0.5f; // mix, not replace
						break;
					}
				}
			}
			// Apply the transformations
			for (int i = 0; i < iLen; i++)
			{
				// Shifts are applied only after all empty slots are processed, so the order of the
				// empty slots does not change the distances used.
				m_aoPositions[i] += avPlayerToMove[i];
			}
		}
		//---------------------------------------------------------------------------
		private void computeFormationIndexReassignamentTable()
		{
			int len = m_aoPlayers.Length;
			bool[] abAvailableIndex = new bool[len];
			int k = 0;
			// A throw-in thrower from this team is pinned to slot 0, and the search for other
			// players starts at slot 1.
			PlayerEntity next3ptShooter1 = StateMachineSingleton<GameplayManager>.Instance.getThrowInThrower();
			bool bIsNext3ptShooter1 = next3ptShooter1 != null && next3ptShooter1.m_oMyTeam == this;
			int iNext3ptShooterIn1 = bIsNext3ptShooter1 ? next3ptShooter1.m_iIndexInTeam : -1;
			if (bIsNext3ptShooter1)
			{
				m_aiFormationIndexReassignamentTable[iNext3ptShooterIn1] = 0;
				// In this array a true entry marks a slot already taken.
				abAvailableIndex[0] = true;
				k = 1;
			}

			float[,] forEachPlayerDistToFormationIndex = new float[len, len];
			int[] aiSortedPlayers = new int[len];
			float[] sqrDistAccumList = new float[len];
			for (int j = 0; j < len; ++j) // Compute distance accum for write order
			{
				float sqrDist = 0f;
				if(iNext3ptShooterIn1 != j)
				{
					PlayerEntity ply = m_aoPlayers[j];
					for (int i = k; i < len; ++i)
					{
						Vector2 v2PosDest = Utils.xz(m_aoPositions[i]);
						float fSqrDist = GameUtils.sqrDistanceXZ(ply, v2PosDest);
						forEachPlayerDistToFormationIndex[j, i] = fSqrDist;
						sqrDist += fSqrDist;
					}
				}
				else
				{
					// The thrower's sum of -1 sorts it first, so after the reverse it is last and
					// the shorter loop below drops it.
					sqrDist = -1f;
				}

				aiSortedPlayers[j] = j;
				sqrDistAccumList[j] = sqrDist;
			}
			// Sorts players by the sum of their squared distances to all open slots; after
			// reversing, the player farthest from everything chooses first.
			Array.Sort(sqrDistAccumList, aiSortedPlayers); // Sort
			Array.Reverse(aiSortedPlayers); // Best first

			for (int n = 0; n < len - (bIsNext3ptShooter1 ? 1 : 0); ++n)
			{
				int iPly = aiSortedPlayers[n];
				if (iPly != iNext3ptShooterIn1)
				{
					PlayerEntity playNearest = m_aoPlayers[iPly];

					int iFormationIndexLast = m_aiFormationIndexReassignamentTable[iPly];
					// The player's previous slot stays a candidate only if it is not taken yet.
					int? bestIndex = abAvailableIndex[iFormationIndexLast] ? null : (int?)iFormationIndexLast; // DO NOT ALLOW MATCHING THE SAME INDEX
					// The previous slot's squared distance is scaled by 0.64, so another slot must
					// be under 0.8 times as far to win: previous 5 becomes 16, so 4.5 (20.25)
					// loses and 3.9 (15.21) wins.
					float bestIndexDist = bestIndex != null ? 0.8f * 0.8f * forEachPlayerDistToFormationIndex[iPly, iFormationIndexLast] : float.PositiveInfinity;

					for (int j = k; j < len; ++j)
					{
						if (!abAvailableIndex[j] && j != bestIndex)
						{
							float fSqrDist = forEachPlayerDistToFormationIndex[iPly, j];
							if (fSqrDist < bestIndexDist)
							{
								bestIndexDist = fSqrDist;
								bestIndex = j;
							}
						}
					}
					// If no free slot is found, the player's table entry keeps its old value.
					if (bestIndex != null)
					{
						int iFormationIndex = (int)bestIndex;
						m_aiFormationIndexReassignamentTable[iPly] = iFormationIndex;
						abAvailableIndex[iFormationIndex] = true;
					}
				}
			}
		}
		//---------------------------------------------------------------------------
		public void onTakeBall()
		{
			TeamEntity teamAlreadyPossesing = StateMachineSingleton<GameplayManager>.Instance.TeamPossession;
			// Possession only changes hands when another team, or no team, held it; the team AI
			// take-ball hook runs only when another team had it.
			if (teamAlreadyPossesing != this) // first possession
			{
				if (teamAlreadyPossesing != null) // reset if someone else already had it
				{
					TeamAI.onTakeBall(this);
				}
				StateMachineSingleton<GameplayManager>.Instance.setPossession(this);
				// A new target shot position is chosen once per possession, not on every pass
				// within the team.
				computeNextWantedShootPosition();
			}

			TeamAI.onPlayerTakeBall(this);
			// Every catch restarts the ball-in-hands clock, and onReleaseBall clears it.
			m_fBallInHandsTimestamp = GameplayManager.GameTime;
		}

		public void onReleaseBall()
		{
			m_fBallInHandsTimestamp = null;
		}

		//---------------------------------------------------------------------------
		public bool isAttacking()
		{
			bool bAttack = false;
			var pThrowInThrower = StateMachineSingleton<GameplayManager>.Instance.getThrowInThrower();
			if (pThrowInThrower != null)
			{
				// During a throw-in, the thrower's team is the attacker regardless of possession.
				bAttack = pThrowInThrower.m_oMyTeam == this;
			}
			else // Not against throw-in
			{
				TeamEntity pPossession = StateMachineSingleton<GameplayManager>.Instance.TeamPossession;
				// Attacking if has possession or if there is no possession and the attacking side is our side
				bAttack = pPossession == this || (pPossession == null && GameUtils.isAttackingLeftHoop() != m_bLeftOrRightSide);
			}

			return bAttack;
		}
		//---------------------------------------------------------------------------
		/// <summary>
		/// Get all the humans players that can use the ball.
		/// </summary>
		/// <param name="aoPlayers">Reference to list of player that is filled by this function</param>
		/// <returns>The number of players with inputs</returns>
		public int getPlayersWithInputs(ref List<PlayerEntity> aoPlayers)
		{
			aoPlayers.Clear();
			Vector3 vBallPos = GameUtils.ms_oBall.transform.position;

			// CPU team must find the nearest player to the ball anyway
			if (isCpuOnlyTeam())
			{
				// A CPU team reports exactly one player, the nearest to the ball regardless of
				// controller.
				aoPlayers.Add(getNearestPlayerToPosition(vBallPos, ControlledBy.Any));
			}
			else
			{
				for (int i = 0; i < m_aoPlayers.Length; ++i)
				{
					if (m_aoPlayers[i].isHuman())
					{ 
						aoPlayers.Add(m_aoPlayers[i]);
					}
				}
				// Human players are ordered by PlayerEntity's default comparison.
				aoPlayers.Sort();
			}

			return aoPlayers.Count;
		}
		//---------------------------------------------------------------------------
		private void updateChangePlayer()
		{
			PlayerEntity pBallOwner = GameUtils.ms_oBall.PlayerOwner;

			for (int i = 0; i < m_aoPlayerInputData.Count; ++i)
			{
				if (m_aoPlayerInputData[i] != null)
				{
					PlayerEntity pPlayerEntity = m_aoPlayerInputData[i].m_oPlayer;
					if (pPlayerEntity != null)
					{
						if (pBallOwner == pPlayerEntity)
						{
							// Time accumulates only while the controlled player owns the ball;
							// findPlayerIdForPlayerEntity prefers entries with less of it.
							m_aoPlayerInputData[i].m_fPlayedTime += Time.deltaTime;
						}
						else
						{
							// Switching happens on an action1 press, when the current player may
							// lose control, and never in practice mode.
							if (pPlayerEntity.getActionDown("action1") &&
								canLoseHumanControl(pPlayerEntity) &&
								!SceneSingleton<GameCommon>.Instance.isPractice())
							{
								changePlayerPressed(i);
							}
						}
					}
				}
			}
		}

		private bool canLoseHumanControl(PlayerEntity _oPlayer)
		{
			if (StateMachineSingleton<GameplayManager>.Instance.isInJumpBall())
			{
				//do not change players in jump ball
				if (_oPlayer.m_iIndexInTeam == 0) //0 is controlcenterplayerid (0 is index)
				{
					return false;
				}
			}

			return _oPlayer.canLoseHumanControl();
		}
		//---------------------------------------------------------------------------

		public void forceChangePlayerControl(PlayerEntity _oNewControlledPlayer)
        {
			// Only the first human-controlled player found is considered for the switch.
			PlayerEntity oCurrentHumanPlayer = getHumanPlayerEntity();

			// there is no human player in this team; we shouldn't be here, since only players can force control switching
			if (oCurrentHumanPlayer == null)
            {
				return;
            }

			if (!canLoseHumanControl(oCurrentHumanPlayer))
			{
				return;
			}

			if (!canTakeHumanFocus(_oNewControlledPlayer))
			{
				return;
			}

			int iPlayerIndex = -1;
			for (int i = 0; i < m_aoPlayerInputData.Count; ++i)
			{
				if (m_aoPlayerInputData[i].m_oPlayer == oCurrentHumanPlayer)
				{
					iPlayerIndex = i;
					break;
				}
			}

			setPlayerInputDataIndexToPlayerEntity(iPlayerIndex, _oNewControlledPlayer);
			// The new player is put into the plain move state.
			_oNewControlledPlayer.toMove(false); // buttonB is used
        }

		public void setPlayerControl(PlayerEntity _oNewControlledPlayer, int _iPlayerIndex)
		{
			if (!canTakeHumanFocus(_oNewControlledPlayer))
			{
				return;
			}

			// forcefully set the team as not CPU only
			m_bCpuOnlyTeam = false;
			m_aoPlayerInputData.Add(new PlayerInputData() { m_iPlayerId = _iPlayerIndex });
			setPlayerInputDataIndexToPlayerEntity(m_aoPlayerInputData.Count - 1, _oNewControlledPlayer);
		}

		private PlayerEntity getHumanPlayerEntity()
        {
			PlayerEntity oHumanPlayerEntity = null;
			for (int i = 0; i < m_aoPlayers.Length; ++i)
			{
				if (!m_aoPlayers[i].isCpuControlled())
				{
					return m_aoPlayers[i];
				}
			}
			return oHumanPlayerEntity;
		}

		/// <summary>
		/// During a throw-in the throw-in updater decides the state; otherwise, unless shooting or
		/// dunking, a ball owner or receiver gets the ball-moving state and anyone else the plain
		/// move state.
		/// </summary>
		private void updatePlayerStateAfterInputDataChange(PlayerEntity _oPlayerEntity)
        {
			GameplayManager gameplayManager = StateMachineSingleton<GameplayManager>.Instance;

			PlayerEntity pThrower = gameplayManager.getThrowInThrower();
			if (pThrower != null)
			{
				gameplayManager.m_oUpdateThrowIn.updatePlayerStateAfterInputDataChange(_oPlayerEntity);
			}
			else if (!_oPlayerEntity.isInShoot() && !_oPlayerEntity.isInDunk())
			{
				if (gameplayManager.m_oBall.PlayerOwner == _oPlayerEntity || _oPlayerEntity.isReceiving())
				{
					_oPlayerEntity.toMoveBall(false);
				}
				else
				{
					_oPlayerEntity.toMove(false);
				}
			}
		}

		private void changePlayerPressed(int _iInputDataIndex)
		{
			// Only reassigns when a candidate exists and differs from the entry's current player.
			PlayerEntity oChangePlayerCandidate = getChangePlayerCandidate();
			if (oChangePlayerCandidate != null && m_aoPlayerInputData[_iInputDataIndex].m_oPlayer != oChangePlayerCandidate)
			{
				setPlayerInputDataIndexToPlayerEntity(_iInputDataIndex, oChangePlayerCandidate);
				updatePlayerStateAfterInputDataChange(oChangePlayerCandidate);
			}
		}

		private PlayerEntity getChangePlayerCandidate()
        {
			PlayerEntity ChangePlayerCandidate = null;

			// Have to check after the throw to not allow changing the player before the throw
			PlayerEntity pThrower = StateMachineSingleton<GameplayManager>.Instance.getThrowInThrower();
			// A CPU-controlled thrower from this team is chosen first, so a switch during a
			// throw-in lands on the thrower.
			if (pThrower?.m_oMyTeam == this && pThrower.isCpuControlled() /* <-- To account when get/exchange ball inpticks happens in a throw-in frame */)
			{
				ChangePlayerCandidate = pThrower;
			}
			else 
			{
				// Otherwise the nearest active CPU player (squared X/Z distance) to where the ball
				// will be in 0.5 seconds is chosen; returns null if there is none.
				var vBallPosXZ = UnityUtils.toVector2xz(GameUtils.ms_oBall.getBallPosAtTime(0.5f));

				float fBestD = float.PositiveInfinity;
				for (int j = 0; j < m_aoPlayers.Length; ++j)
				{
					PlayerEntity pCandidatePlayer = m_aoPlayers[j];
					if (pCandidatePlayer.isCpuControlled() && pCandidatePlayer.gameObject.activeSelf)
					{
						float fD = GameUtils.sqrDistanceXZ(pCandidatePlayer, vBallPosXZ);
						if (ChangePlayerCandidate == null || fD < fBestD)
						{
							ChangePlayerCandidate = pCandidatePlayer;
							fBestD = fD;
						}
					}
				}
			}

			return ChangePlayerCandidate;
		}
		//---------------------------------------------------------------------------
		private void setPlayerInputDataIndexToPlayerEntity(int _iInputDataIndex, PlayerEntity _oPlayer)
		{
			// The entry's previous player returns to CPU control first, so each entry drives at
			// most one player.
			m_aoPlayerInputData[_iInputDataIndex].m_oPlayer?.setCpuControl();
			m_aoPlayerInputData[_iInputDataIndex].m_oPlayer = _oPlayer;
			_oPlayer.setHumanControl(m_aoPlayerInputData[_iInputDataIndex].m_iPlayerId);
			// Control mode Preset_1 sets m_bStandardOrEvo to true; the sprint toggle is copied
			// from the entry.
			_oPlayer.m_bStandardOrEvo = m_aoPlayerInputData[_iInputDataIndex].m_iControlMode == BasketMatchSettings.eControlMode.Preset_1;
			_oPlayer.m_bSprintToggle = m_aoPlayerInputData[_iInputDataIndex].m_bSprintToggle;
		}
		//---------------------------------------------------------------------------
		public void findPlayerIdForPlayerEntity(PlayerEntity _oPlayerEntity)
		{
			// In practice mode this does nothing unless the practice manager allows multi-pass.
			if (SceneSingleton<GameCommon>.Instance.isPractice() && !StateMachineSingleton<PracticeManager>.Instance.m_bAllowMultiPass)
			{
				return;
			}

			if (!canTakeHumanFocus(_oPlayerEntity))
			{
				return;
			}

			//find nearest input data without a player
			int iFoundIndex = -1;
			float fBestTime = float.MaxValue;
			for (int j = 0; j < m_aoPlayerInputData.Count; ++j)
			{
				var oPlayer = m_aoPlayerInputData[j].m_oPlayer;
				// Entries whose player is receiving a pass are skipped; among the rest, the one
				// with the least played time wins, and ties keep the earlier entry.
				if (oPlayer == null || !oPlayer.isReceiving()) // try to not steal passing players
				{
					int _iPlayerId = m_aoPlayerInputData[j].m_iPlayerId;
					if (m_aoPlayerInputData[j].m_fPlayedTime < fBestTime)
					{
						iFoundIndex = j;
						fBestTime = m_aoPlayerInputData[j].m_fPlayedTime;
					}
				}
			}

			if (iFoundIndex != -1)
			{
				//set the playerEntity to the playerinput data
				setPlayerInputDataIndexToPlayerEntity(iFoundIndex, _oPlayerEntity);
			}
		}
		
		/// <summary>
		/// Rejects a null player, a player from another team, or a player who is already human,
		/// logging warnings for the first two.
		/// </summary>
		private bool canTakeHumanFocus(PlayerEntity _oPlayerEntity) {
			if (_oPlayerEntity == null)
			{
				Debug.LogWarning("setPlayerIdToPlayerEntity: null player");
				return false;
			}

			if (_oPlayerEntity.m_oMyTeam != this)
			{
				Debug.LogWarning("setPlayerIdToPlayerEntity: player in another team");
				return false;
			}

			if (_oPlayerEntity.isHuman()) {
				return false; 
			}

			return true;
        }

		public void setAllPlayersToCpu()
		{
			// Entries are kept with their players detached, so the team still counts as human.
			if (isHumanTeam())
			{
				foreach (var oPlayer in m_aoPlayers)
				{
					oPlayer.setCpuControl();
				}

				for (var i = 0; i < m_aoPlayerInputData.Count; ++i)
				{
					m_aoPlayerInputData[i].m_oPlayer = null;
				}
			}
		}

		//---------------------------------------------------------------------------
		#region STATS
		public void shotFailed()
		{
			m_iFailedShots++;
		}
		public int getFailedShots()
		{
			return m_iFailedShots;
		}
		public void scoredOtherTeam()
		{
			// Called when the rival scores, which ends this team's run of consecutive scores.
			m_iConsecutiveScored = 0;
		}
		public void shotScored()
		{
			// A made shot ends the run of misses and extends the run of consecutive scores.
			m_iFailedShots = 0;
			m_iConsecutiveScored++;
		}
		public int getConsecutiveScored()
		{
			return m_iConsecutiveScored;
		}
		public void checkTripleDouble(int iAvatarIndex)
		{
			// Needs more than 9 (at least 10) points, blocks and steals for that avatar, and only
			// on a human team.
			if (isHumanTeam() &&
				m_aoAvatarStats[iAvatarIndex].getStatValue(eAwardStat.SCORE) > 9 &&
				m_aoAvatarStats[iAvatarIndex].getStatValue(eAwardStat.BLOCK_SHOT) > 9 &&
				m_aoAvatarStats[iAvatarIndex].getStatValue(eAwardStat.STEAL) > 9)
			{
				StateMachineSingleton<AchievementsManager>.Instance.checkAchievements(AchievementType.TRIPLE_DOUBLE);
			}
		}

		public PlayerMatchStats getMatchStats(int _iPlayerId)
        {
			// Returns the stats of the first entry with the given id, or null when no entry
			// matches.
			for (int i=0;i<m_aoPlayerInputData.Count;i++)
            {
				if (m_aoPlayerInputData[i].m_iPlayerId == _iPlayerId)
                {
					return m_aoPlayerInputData[i].m_oMatchStats;
                }
            }
			return null;
        }
		#endregion
		//---------------------------------------------------------------------------
		[Serializable]
		public class PlayerInputData
		{
			public int m_iPlayerId;
			public BasketMatchSettings.eControlMode m_iControlMode;
			public bool m_bSprintToggle;
			public PlayerEntity m_oPlayer;
			public float m_fPlayedTime;
			/// <summary>
			/// Per-input match stats, separate from the per-avatar list m_aoAvatarStats.
			/// </summary>
			public PlayerMatchStats m_oMatchStats = new PlayerMatchStats();
		}
		//---------------------------------------------------------------------------
		private void OnDrawGizmosSelected()
		{
			DebugDraw();
		}
		//---------------------------------------------------------------------------
		public void DebugDraw(int _uSelectedPlayerIndex = -1)
		{
			// Drawing is skipped until initializeTeam has created the mutable formation; a
			// selected index also marks that player's raw slot in red.
			if (m_oFormationMutable != null)
			{
				m_oFormationMutable.DebugDraw(Vector3.zero, m_vFieldSize, getEntityCurrentZone(_uSelectedPlayerIndex));
				if (_uSelectedPlayerIndex != -1)
				{
					DebugExtension.DebugPoint(m_aoPositions[_uSelectedPlayerIndex], Color.red);
				}
			}
		}
	}
}
