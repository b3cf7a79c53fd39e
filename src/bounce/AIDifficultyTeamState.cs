/*
 * Keeps one team's AI difficulty decisions: per-action cooldown expiry times, cached yes/no
 * probability rolls, a cached rebound offset and a timer that paces cover-target updates. Callers
 * pass the current time to restartCooldown and isCooldownExpired. evaluateProbability rolls once
 * and then returns the same answer until resetProbability, setProbabilityResult or reset changes
 * it, so one play gets a consistent decision. Odds come first from the party-mode state and
 * otherwise from the difficulty currently selected in AIDifficultyManager. reset puts every
 * cooldown, roll, offset and timer back to a fresh state at GameplayManager.GameTime.
 */
using UnityEngine;

namespace bounce
{
	/// <summary>
	/// One instance is built per team, so cooldowns and cached rolls are shared by every AI player
	/// of that team rather than kept per player.
	/// </summary>
	public class AIDifficultyTeamState
	{
		#region Public enums

		/// <summary>
		/// Each identifier maps to its own expiration-time field, and restartCooldown and
		/// isCooldownExpired both switch over all eleven values.
		/// </summary>
		public enum eCooldownIdentifier 
		{
			DUNK, // Player tries to dunk the ball
			JUMP_BLOCK_SHOT, // AI tries to jump block the shot
			JUMP_BLOCK_DUNK, // AI jumps to block a dunk
			REBOUND, // AI runs to pick up the ball after a missed shot
			INTERCEPT_PASS, // Whether the AI tries to intercept a Player pass or not
			ALLEY_OOP, // Player shoots an alley-oop
			ALLEY_OOP_PASS, // When Player tries to pass the ball for an alley-oop
			SHOT_PASS, // When Player passes the ball to an AI in shooting range to shoot
			SMACK,
			REBOUND_PASS, // When Player passes the ball on rebound to an AI in shooting range to shoot
			STEAL, // When AI tries to steal the ball
		};

		/// <summary>
		/// Each identifier maps to its own cached bool? result field and, in getProvability, to a
		/// probability value on the current difficulty.
		/// </summary>
		public enum eProbabilityIdentifier
		{
			JUMP_BLOCK_SHOT,
			JUMP_BLOCK_DUNK,
			REBOUND,
			INTERCEPT_PASS,
			ALLEY_OOP,
			REBOUND_PASS,
			SHOOT_3POINT,
			DUNK,
			SHOT_PASS,
		};

		/// <summary>
		/// REBOUND is the only offset, cached in m_fReboundOffsetResult.
		/// </summary>
		public enum eOffsetIdentifier
		{
			REBOUND
		};

		#endregion

		#region Private attributes

		/// <summary>
		/// This is read from the manager singleton on every access, so new rolls and cooldowns
		/// follow the current difficulty, while results already cached keep the values drawn under
		/// the earlier one.
		/// </summary>
		private AIDifficulty DifficultyStats
		{
			get { return AIDifficultyManager.Instance.m_oCurrentAIDifficulty; }
		}

		// Probabilities evaluations
		private bool? m_bShoot3PointResult;
		/// <summary>
		/// Expiration times use the same clock as the _fCurrentTime arguments and start at 0 until
		/// restartCooldown sets them.
		/// </summary>
		private float m_fDunkCooldownExpirationTime;
		private float m_fJumpBlockShotExpirationTime;
		private bool? m_bJumpBlockShotProbabilityResult;
		private float m_fJumpBlockDunkExpirationTime;
		private bool? m_bJumpBlockDunkProbabilityResult;
		private float m_fReboundExpirationTime;
		private bool? m_bReboundProbabilityResult;
		/// <summary>
		/// A null value means the rebound offset will be drawn again on the next evaluateOffset
		/// call.
		/// </summary>
		private float? m_fReboundOffsetResult;
		private float m_fInterceptPassExpirationTime;
		private bool? m_bInterceptPassProbabilityResult;
		private float m_fAlleyOopExpirationTime;
		private bool? m_bAlleyOopProbabilityResult;
		private float m_fAlleyOopPassExpirationTime;
		private float m_fShotPassExpirationTime;
		private bool? m_bShotPassProbabilityResult;
		private float m_fSmackExpirationTime;
		private float m_fReboundPassExpirationTime;
		private bool? m_bReboundPassProbabilityResult;
		/// <summary>
		/// Paces isTimeToUpdateCovers, which restarts it with a random duration each time it
		/// reports true.
		/// </summary>
		private Timer m_oCoverTargetUpdateTimer;
		private bool? m_bDunkProbabilityResult;
		private float m_fStealExpirationTime;

		#endregion

		#region Public attributes

		/// <summary>
		/// Supplies probability overrides that take precedence in getProvability, and it is reset
		/// together with this state.
		/// </summary>
		public readonly PatyModeDifficultyState m_oPatyModeDifficultyState;

		#endregion

		#region Public methods

		/// <summary>
		/// The team is passed only to the party-mode state; this class keeps no reference to it.
		/// </summary>
		public AIDifficultyTeamState(TeamEntity _oTeam)
		{
			m_oPatyModeDifficultyState = new PatyModeDifficultyState(_oTeam);
		}

		/// <summary>
		/// Sets the expiry to the current time plus a random draw from that action's cooldown range
		/// on the current difficulty. For example, at time 10 with a draw of 3, the action stays on
		/// cooldown until after time 13.
		/// </summary>
		public void restartCooldown(eCooldownIdentifier _eCooldownIdentifier, float _fCurrentTime)
		{
			switch (_eCooldownIdentifier) 
			{
			case eCooldownIdentifier.DUNK:
				m_fDunkCooldownExpirationTime = _fCurrentTime + RandomUtils.range(DifficultyStats.m_v2DunkTeamCooldown);
				break;
			case eCooldownIdentifier.JUMP_BLOCK_SHOT:
				m_fJumpBlockShotExpirationTime = _fCurrentTime + RandomUtils.range(DifficultyStats.m_v2JumpBlockCooldown);
				break;
			case eCooldownIdentifier.JUMP_BLOCK_DUNK:
				m_fJumpBlockDunkExpirationTime = _fCurrentTime + RandomUtils.range(DifficultyStats.m_v2JumpBlockDunkCooldown);
				break;
			case eCooldownIdentifier.REBOUND:
				m_fReboundExpirationTime = _fCurrentTime + RandomUtils.range(DifficultyStats.m_v2ReboundCooldown);
				break;
			case eCooldownIdentifier.INTERCEPT_PASS:
				m_fInterceptPassExpirationTime = _fCurrentTime + RandomUtils.range(DifficultyStats.m_v2InterceptPassCooldown);
				break;
			case eCooldownIdentifier.ALLEY_OOP:
				m_fAlleyOopExpirationTime = _fCurrentTime + RandomUtils.range(DifficultyStats.m_v2AlleyOopTeamCooldown);
				break;
			case eCooldownIdentifier.ALLEY_OOP_PASS:
				m_fAlleyOopPassExpirationTime = _fCurrentTime + RandomUtils.range(DifficultyStats.m_v2AlleyOopTeamPassCooldown);
				break;
			case eCooldownIdentifier.SHOT_PASS:
				m_fShotPassExpirationTime = _fCurrentTime + RandomUtils.range(DifficultyStats.m_v2ShotPassTeamCooldown);
				break;
			case eCooldownIdentifier.SMACK:
				m_fSmackExpirationTime = _fCurrentTime + RandomUtils.range(DifficultyStats.m_v2SmackCooldown);
				break;
			case eCooldownIdentifier.REBOUND_PASS:
				m_fReboundPassExpirationTime = _fCurrentTime + RandomUtils.range(DifficultyStats.m_v2PassOnReboundCooldown);
				break;
			case eCooldownIdentifier.STEAL:
				m_fStealExpirationTime = _fCurrentTime + RandomUtils.range(DifficultyStats.m_v2StealCooldown);
				break;
			default:
				// An unknown identifier leaves every expiry unchanged.
				UnityEngine.Debug.LogError(string.Format("Unhandled cooldown {0}", _eCooldownIdentifier));
				break;
			}
		}

		/// <summary>
		/// The comparison is strict. With an expiry of 13, the method returns false at time 13 and
		/// true at 13.01. An expiry never set stays 0, so the cooldown counts as expired at any
		/// positive time.
		/// </summary>
		public bool isCooldownExpired(eCooldownIdentifier _eCooldownIdentifier, float _fCurrentTime)
		{
			float? fCooldownExpirationTime = null;

			// Getting the cooldown expiration time
			switch (_eCooldownIdentifier) 
			{
			case eCooldownIdentifier.DUNK:
				fCooldownExpirationTime = m_fDunkCooldownExpirationTime;
				break;
			case eCooldownIdentifier.JUMP_BLOCK_SHOT:
				fCooldownExpirationTime = m_fJumpBlockShotExpirationTime;
				break;
			case eCooldownIdentifier.JUMP_BLOCK_DUNK:
				fCooldownExpirationTime = m_fJumpBlockDunkExpirationTime;
				break;
			case eCooldownIdentifier.REBOUND:
				fCooldownExpirationTime = m_fReboundExpirationTime;
				break;
			case eCooldownIdentifier.INTERCEPT_PASS:
				fCooldownExpirationTime = m_fInterceptPassExpirationTime;
				break;
			case eCooldownIdentifier.ALLEY_OOP:
				fCooldownExpirationTime = m_fAlleyOopExpirationTime;
				break;
			case eCooldownIdentifier.ALLEY_OOP_PASS:
				fCooldownExpirationTime = m_fAlleyOopPassExpirationTime;
				break;
			case eCooldownIdentifier.SHOT_PASS:
				fCooldownExpirationTime = m_fShotPassExpirationTime;
				break;
			case eCooldownIdentifier.SMACK:
				fCooldownExpirationTime = m_fSmackExpirationTime;
				break;
			case eCooldownIdentifier.REBOUND_PASS:
				fCooldownExpirationTime = m_fReboundPassExpirationTime;
				break;
			case eCooldownIdentifier.STEAL:
				fCooldownExpirationTime = m_fStealExpirationTime;
				break;
			default:
				UnityEngine.Debug.LogError(string.Format("Unhandled cooldown {0}", _eCooldownIdentifier));
				break;
			}

			// For an unhandled identifier the nullable stays null, and a lifted comparison with
			// null is false, so the cooldown is reported as not expired.
			return fCooldownExpirationTime < _fCurrentTime;
		}

		/// <summary>
		/// Rolls each probability at most once per cycle: the first call stores
		/// Utils.evaluateProbability's result and later calls return it unchanged. Repeated checks
		/// during one play therefore agree until resetProbability, setProbabilityResult or reset
		/// clears or replaces the cached value.
		/// </summary>
		public bool evaluateProbability(eProbabilityIdentifier _eProbabilityIdentifier)
		{
			bool bProbabilityResult = false;

			switch (_eProbabilityIdentifier)
			{
				case eProbabilityIdentifier.JUMP_BLOCK_SHOT:
					if (!m_bJumpBlockShotProbabilityResult.HasValue)
					{
						// The odds are looked up through getProvability, so a party-mode override
						// wins over the difficulty value.
						m_bJumpBlockShotProbabilityResult = Utils.evaluateProbability(getProvability(_eProbabilityIdentifier));
					}
					bProbabilityResult = m_bJumpBlockShotProbabilityResult.Value;
					break;
				case eProbabilityIdentifier.JUMP_BLOCK_DUNK:
					if (!m_bJumpBlockDunkProbabilityResult.HasValue)
					{
						m_bJumpBlockDunkProbabilityResult = Utils.evaluateProbability(getProvability(_eProbabilityIdentifier));
					}
					bProbabilityResult = m_bJumpBlockDunkProbabilityResult.Value;
					break;
				case eProbabilityIdentifier.REBOUND:
					if (!m_bReboundProbabilityResult.HasValue)
					{
						m_bReboundProbabilityResult = Utils.evaluateProbability(getProvability(_eProbabilityIdentifier));
					}
					bProbabilityResult = m_bReboundProbabilityResult.Value;
					break;
				case eProbabilityIdentifier.INTERCEPT_PASS:
					if (!m_bInterceptPassProbabilityResult.HasValue)
					{
						m_bInterceptPassProbabilityResult = Utils.evaluateProbability(getProvability(_eProbabilityIdentifier));
					}
					bProbabilityResult = m_bInterceptPassProbabilityResult.Value;
					break;
				case eProbabilityIdentifier.ALLEY_OOP:
					if (!m_bAlleyOopProbabilityResult.HasValue)
					{
						m_bAlleyOopProbabilityResult = Utils.evaluateProbability(getProvability(_eProbabilityIdentifier));
					}
					bProbabilityResult = m_bAlleyOopProbabilityResult.Value;
					break;
				case eProbabilityIdentifier.REBOUND_PASS:
					if (!m_bReboundPassProbabilityResult.HasValue)
					{
						m_bReboundPassProbabilityResult = Utils.evaluateProbability(getProvability(_eProbabilityIdentifier));
					}
					bProbabilityResult = m_bReboundPassProbabilityResult.Value;
					break;
				case eProbabilityIdentifier.SHOOT_3POINT:
					if (!m_bShoot3PointResult.HasValue)
					{
						m_bShoot3PointResult = Utils.evaluateProbability(getProvability(_eProbabilityIdentifier));
					}
					bProbabilityResult = m_bShoot3PointResult.Value;
					break;
				case eProbabilityIdentifier.DUNK:
					if (!m_bDunkProbabilityResult.HasValue)
					{
						m_bDunkProbabilityResult = Utils.evaluateProbability(getProvability(_eProbabilityIdentifier));
					}
					bProbabilityResult = m_bDunkProbabilityResult.Value;
					break;
				case eProbabilityIdentifier.SHOT_PASS:
					if (!m_bShotPassProbabilityResult.HasValue)
					{
						m_bShotPassProbabilityResult = Utils.evaluateProbability(getProvability(_eProbabilityIdentifier));
					}
					bProbabilityResult = m_bShotPassProbabilityResult.Value;
					break;
				default:
					// An unhandled identifier returns false without caching anything.
					UnityEngine.Debug.LogWarning(string.Format("Unhandled probability {0}", _eProbabilityIdentifier));
					break;
			}
			return bProbabilityResult;
		}

		/// <summary>
		/// Clears only the cached roll, so the next evaluateProbability call draws again; no
		/// cooldown is touched.
		/// </summary>
		public void resetProbability(eProbabilityIdentifier _eProbabilityIdentifier)
		{
			switch (_eProbabilityIdentifier)
			{
				case eProbabilityIdentifier.JUMP_BLOCK_SHOT:
					m_bJumpBlockShotProbabilityResult = null;
					break;
				case eProbabilityIdentifier.JUMP_BLOCK_DUNK:
					m_bJumpBlockDunkProbabilityResult = null;
					break;
				case eProbabilityIdentifier.REBOUND:
					m_bReboundProbabilityResult = null;
					break;
				case eProbabilityIdentifier.INTERCEPT_PASS:
					m_bInterceptPassProbabilityResult = null;
					break;
				case eProbabilityIdentifier.ALLEY_OOP:
					m_bAlleyOopProbabilityResult = null;
					break;
				case eProbabilityIdentifier.REBOUND_PASS:
					m_bReboundPassProbabilityResult = null;
					break;
				case eProbabilityIdentifier.SHOOT_3POINT:
					m_bShoot3PointResult = null;
					break;
				case eProbabilityIdentifier.DUNK:
					m_bDunkProbabilityResult = null;
					break;
				case eProbabilityIdentifier.SHOT_PASS:
					m_bShotPassProbabilityResult = null;
					break;
				default:
					UnityEngine.Debug.LogWarning(string.Format("Unhandled probability {0}", _eProbabilityIdentifier));
					break;
			}
		}

		/// <summary>
		/// Forces the cached outcome without rolling, so subsequent evaluateProbability calls
		/// return _bValue until it is reset.
		/// </summary>
		public void setProbabilityResult(eProbabilityIdentifier _eProbabilityIdentifier, bool _bValue)
		{
			switch (_eProbabilityIdentifier)
			{
				case eProbabilityIdentifier.JUMP_BLOCK_SHOT:
					m_bJumpBlockShotProbabilityResult = _bValue;
					break;
				case eProbabilityIdentifier.JUMP_BLOCK_DUNK:
					m_bJumpBlockDunkProbabilityResult = _bValue;
					break;
				case eProbabilityIdentifier.REBOUND:
					m_bReboundProbabilityResult = _bValue;
					break;
				case eProbabilityIdentifier.INTERCEPT_PASS:
					m_bInterceptPassProbabilityResult = _bValue;
					break;
				case eProbabilityIdentifier.ALLEY_OOP:
					m_bAlleyOopProbabilityResult = _bValue;
					break;
				case eProbabilityIdentifier.REBOUND_PASS:
					m_bReboundPassProbabilityResult = _bValue;
					break;
				case eProbabilityIdentifier.SHOOT_3POINT:
					m_bShoot3PointResult = _bValue;
					break;
				case eProbabilityIdentifier.DUNK:
					m_bDunkProbabilityResult = _bValue;
					break;
				case eProbabilityIdentifier.SHOT_PASS:
					m_bShotPassProbabilityResult = _bValue;
					break;
				default:
					UnityEngine.Debug.LogWarning(string.Format("Unhandled probability {0}", _eProbabilityIdentifier));
					break;
			}
		}

		/// <summary>
		/// Like evaluateProbability, the rebound offset is drawn once and reused until resetOffset
		/// or reset clears it. An unhandled identifier returns 0.
		/// </summary>
		public float evaluateOffset(eOffsetIdentifier _eOffsetIdentifier)
		{
			float fOffsetResult = 0.0f;

			switch (_eOffsetIdentifier)
			{
				case eOffsetIdentifier.REBOUND:
					if (!m_fReboundOffsetResult.HasValue)
					{
						// The offset scales the difficulty's maximum by RandomUtils.value(). For
						// example, a maximum of 2 and a value of 0.25 give an offset of 0.5.
						m_fReboundOffsetResult = DifficultyStats.m_fReboundMaximumOffset * RandomUtils.value();
					}
					fOffsetResult = m_fReboundOffsetResult.Value;
					break;
				default:
					// This message says "probability" although it reports an offset identifier.
					UnityEngine.Debug.LogWarning(string.Format("Unhandled probability {0}", _eOffsetIdentifier));
					break;
			}

			return fOffsetResult;
		}

		/// <summary>
		/// Clears the cached offset so the next evaluateOffset call draws a new one.
		/// </summary>
		public void resetOffset(eOffsetIdentifier _eOffsetIdentifier)
		{
			switch (_eOffsetIdentifier)
			{
				case eOffsetIdentifier.REBOUND:
					m_fReboundOffsetResult = null;
					break;
				default:
					UnityEngine.Debug.LogWarning(string.Format("Unhandled offset {0}", _eOffsetIdentifier));
					break;
			}
		}

		/// <summary>
		/// Restarts the cover timer with a zero duration, so the next isTimeToUpdateCovers check
		/// depends only on how Timer treats a zero-length run.
		/// </summary>
		public void resetTimeToUpdateCovers()
		{
			m_oCoverTargetUpdateTimer.start(0.0f, 0.0f, true);
		}

		/// <summary>
		/// Returns true when the timer is inactive or finished, and then immediately restarts it
		/// with a random duration from the difficulty's cover update range. Calls made before that
		/// new run finishes return false, so covers refresh at randomized intervals.
		/// </summary>
		public bool isTimeToUpdateCovers()
		{
			bool bIsTimeToUpdateCovers = !m_oCoverTargetUpdateTimer.isActive() || m_oCoverTargetUpdateTimer.isFinished();
			if (bIsTimeToUpdateCovers)
			{
				float fTargetUpdateTime = RandomUtils.range(DifficultyStats.m_v2CoverTargetUpdateTime);
				m_oCoverTargetUpdateTimer.start(fTargetUpdateTime, 0.0f, true);
			}
			return bIsTimeToUpdateCovers;
		}

		/// <summary>
		/// Uses GameplayManager.GameTime as the common base, so every cooldown expires at that time
		/// plus its own fresh draw, and every cached roll and offset is cleared.
		/// </summary>
		public void reset()
		{
			float fCurrentTime = GameplayManager.GameTime;

			// ALLEY_OOP_PASS, SMACK and STEAL have cooldowns but no cached roll, so only their
			// cooldowns are restarted here.
			m_bShoot3PointResult = null;
			restartCooldown(eCooldownIdentifier.DUNK, fCurrentTime);
			restartCooldown(eCooldownIdentifier.JUMP_BLOCK_SHOT, fCurrentTime);
			m_bJumpBlockShotProbabilityResult = null;
			restartCooldown(eCooldownIdentifier.JUMP_BLOCK_DUNK, fCurrentTime);
			m_bJumpBlockDunkProbabilityResult = null;
			restartCooldown(eCooldownIdentifier.REBOUND, fCurrentTime);
			m_bReboundProbabilityResult = null;
			m_fReboundOffsetResult = null;
			restartCooldown(eCooldownIdentifier.INTERCEPT_PASS, fCurrentTime);
			m_bInterceptPassProbabilityResult = null;
			restartCooldown(eCooldownIdentifier.ALLEY_OOP, fCurrentTime);
			m_bAlleyOopProbabilityResult = null;
			restartCooldown(eCooldownIdentifier.ALLEY_OOP_PASS, fCurrentTime);
			restartCooldown(eCooldownIdentifier.SHOT_PASS, fCurrentTime);
			m_bShotPassProbabilityResult = null;
			restartCooldown(eCooldownIdentifier.SMACK, fCurrentTime);
			restartCooldown(eCooldownIdentifier.REBOUND_PASS, fCurrentTime);
			m_bReboundPassProbabilityResult = null;
			restartCooldown(eCooldownIdentifier.DUNK, fCurrentTime);
			m_bDunkProbabilityResult = null;

			// This also restarts the cover timer, which needs m_oCoverTargetUpdateTimer to refer
			// to a Timer.
			resetTimeToUpdateCovers();

			restartCooldown(eCooldownIdentifier.STEAL, fCurrentTime);

			// The party-mode state is reset last, alongside this team's own values.
			m_oPatyModeDifficultyState.reset();
		}

		#endregion 

		#region Private methods

		/// <summary>
		/// Returns the party-mode override when getProbability gives a value. Otherwise it returns
		/// the matching probability field of the current difficulty. The result goes straight to
		/// Utils.evaluateProbability.
		/// </summary>
		private float getProvability(eProbabilityIdentifier _eProbabilityIdentifier)
		{
			float? fProbability = m_oPatyModeDifficultyState.getProbability(_eProbabilityIdentifier);
			if (fProbability.HasValue)
			{
				return fProbability.Value;
			}
			switch (_eProbabilityIdentifier)
			{
				case eProbabilityIdentifier.JUMP_BLOCK_SHOT:
					return DifficultyStats.m_fJumpBlockShotProbability;
				case eProbabilityIdentifier.JUMP_BLOCK_DUNK:
					return DifficultyStats.m_fJumpBlockDunkProbability;
				case eProbabilityIdentifier.REBOUND:
					return DifficultyStats.m_fReboundProbability;
				case eProbabilityIdentifier.INTERCEPT_PASS:
					return DifficultyStats.m_fInterceptPassProbability;
				case eProbabilityIdentifier.ALLEY_OOP:
					return DifficultyStats.m_fAlleyOopProvability;
				case eProbabilityIdentifier.REBOUND_PASS:
					return DifficultyStats.m_fPassOnReboundProvabiliy;
				case eProbabilityIdentifier.SHOOT_3POINT:
					return DifficultyStats.m_fShoot3PointProbability;
				case eProbabilityIdentifier.DUNK:
					return DifficultyStats.m_fDunkProvability;
				case eProbabilityIdentifier.SHOT_PASS:
					return DifficultyStats.m_fShotPassProvability;
			}
			// Reached only for an identifier with no case above, which gives odds of 0.
			return 0.0f;
		}

		#endregion
	};
}
