/*
 * Keeps one AI's per-action cooldown expiry times and its formation delay, driven by the
 * AIDifficulty assigned through DifficultyStats. restartCooldown sets an expiry to the given time
 * plus a value drawn with RandomUtils.range from that action's Vector2 range. isCooldownExpired
 * compares the stored expiry with a time passed in, so both calls must use the same clock, as
 * reset does with GameplayManager.GameTime. update counts down a timer that rerolls the formation
 * delay once per period.
 */
using UnityEngine;


namespace bounce
{
	public class AIDifficultyState
	{
	    public float m_fReceiveReactionTime;

        private float m_v2ShootCooldownExpirationTime;
		private float m_fPassCooldownExpirationTime;
		private float m_fRushToStealCooldownExpirationTime;
		private float m_fInterceptPassCooldownExpirationTime;
		private float m_fReboundCooldownExpirationTime;
		private float m_fLoseMarkerWithoutBallCooldownExpirationTime;

		/// <summary>
		/// Used until the first reroll in update replaces it.
		/// </summary>
		float m_fFormationDelay = 0.3f;
		private AIDifficulty m_oAIDifficulty;
		private float m_fChangeFormationDelayTimer;
		/// <summary>
		/// Assigning a difficulty resets the reaction time and restarts cooldowns at once, so they
		/// start from the new tier's ranges.
		/// </summary>
		public AIDifficulty DifficultyStats { get { return m_oAIDifficulty; } set { m_oAIDifficulty = value; reset(); } }

		public void update(float _fDeltaTime)
		{
			// The timer starts at 0, so the first update with a positive delta rerolls at once,
			// and a difficulty must be assigned by then.
			m_fChangeFormationDelayTimer -= _fDeltaTime;
			if(m_fChangeFormationDelayTimer < 0)
			{
				// Adding the negative remainder keeps the overshoot: with period 3, timer 0.1 and
				// delta 0.3, the timer reaches -0.2 and then becomes 2.8.
				m_fChangeFormationDelayTimer = m_oAIDifficulty.m_fChangeFormationDelayPeriod + m_fChangeFormationDelayTimer;
				m_fFormationDelay = RandomUtils.range(m_oAIDifficulty.m_vFormationDelay);
			}
		}

	    public void restartCooldown(eAIAction _eAction, float _fCurrentTime)
        {
            switch (_eAction)
            {
                case eAIAction.RUSH_TO_STEAL:
                    m_fRushToStealCooldownExpirationTime = _fCurrentTime + RandomUtils.range(m_oAIDifficulty.m_v2RushToStealCooldown);
                    break;
                case eAIAction.INTERCEPT_PASS:
                    m_fInterceptPassCooldownExpirationTime = _fCurrentTime + RandomUtils.range(m_oAIDifficulty.m_v2InterceptPassCooldown);
                    break;
                case eAIAction.REBOUND:
                    m_fReboundCooldownExpirationTime = _fCurrentTime + RandomUtils.range(m_oAIDifficulty.m_v2ReboundCooldown);
                    break;
                case eAIAction.PASS:
                    m_fPassCooldownExpirationTime = _fCurrentTime + RandomUtils.range(m_oAIDifficulty.m_v2PassCooldown);
                    break;
                case eAIAction.LOSE_MARKER_WITHOUT_BALL:
                    m_fLoseMarkerWithoutBallCooldownExpirationTime = _fCurrentTime + RandomUtils.range(m_oAIDifficulty.m_v2LoseMarkerWithoutBallCooldown);
                    break;
                case eAIAction.SHOOT:
                    m_v2ShootCooldownExpirationTime = _fCurrentTime + RandomUtils.range(m_oAIDifficulty.m_v2ShootCooldown);
                    break;
                default:
                    // Actions without a cooldown here only log an error, and no expiry is changed.
                    Debug.LogError(string.Format("Unhandled cooldown for action {0}", _eAction));
                    break;
            }
        }

        public bool isCooldownExpired(eAIAction _eAction, float _fCurrentTime)
        {
            // Nullable so an unhandled action can be told apart from a stored expiry of 0.
            float? fExpirationTime;
            switch (_eAction)
            {
                case eAIAction.RUSH_TO_STEAL:
                    fExpirationTime = m_fRushToStealCooldownExpirationTime;
                    break;
                case eAIAction.INTERCEPT_PASS:
                    fExpirationTime = m_fInterceptPassCooldownExpirationTime;
                    break;
                case eAIAction.REBOUND:
                    fExpirationTime = m_fReboundCooldownExpirationTime;
                    break;
                case eAIAction.PASS:
                    fExpirationTime = m_fPassCooldownExpirationTime;
                    break;
                case eAIAction.LOSE_MARKER_WITHOUT_BALL:
                    fExpirationTime = m_fLoseMarkerWithoutBallCooldownExpirationTime;
                    break;
                case eAIAction.SHOOT:
                    fExpirationTime = m_v2ShootCooldownExpirationTime;
                    break;
                default:
                    fExpirationTime = null;
                    break;
            }
            if (fExpirationTime == null)
            {
                Debug.LogError(string.Format("Unhandled cooldown for action {0}", _eAction));
            }
            // The cooldown counts as expired only when the current time is strictly later than the
            // expiry; at equal times it is not expired. For an unhandled action, comparing with
            // null is false, so the method reports not expired after logging.
            return fExpirationTime < _fCurrentTime;
        }

        public void reset()
		{
			m_fReceiveReactionTime          = 0;
		    // With a difficulty set, each listed cooldown restarts from the current game time, so
		    // the AI waits a random cooldown before those actions. The shoot expiry is left as it
		    // was.
		    if (m_oAIDifficulty != null)
		    {
		        float fGameTime = GameplayManager.GameTime;
		        restartCooldown(eAIAction.RUSH_TO_STEAL, fGameTime);
		        restartCooldown(eAIAction.INTERCEPT_PASS, fGameTime);
		        restartCooldown(eAIAction.REBOUND, fGameTime);
		        restartCooldown(eAIAction.PASS, fGameTime);
		        restartCooldown(eAIAction.LOSE_MARKER_WITHOUT_BALL, fGameTime);
            }
		    else
		    {
		        // Without a difficulty, the expiries go to 0, so any later positive time counts as
		        // expired.
		        m_fRushToStealCooldownExpirationTime = 0f;
                m_fInterceptPassCooldownExpirationTime = 0f;
                m_fReboundCooldownExpirationTime = 0f;
		        m_fPassCooldownExpirationTime = 0;
                m_fLoseMarkerWithoutBallCooldownExpirationTime = 0f;
            }
		}
	}
}
