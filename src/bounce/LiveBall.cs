/*
 * Party mode that sets off the ball's live effect at random intervals, knocking the ball out of
 * the carrier's hands and leaving it free. activate switches the ball to live mode, rolls the
 * first timers and adds extra AI rulesets to every player. update counts down a warning timer and
 * an effect timer. deactivate restores the ball and the rulesets. calculateStart is the only place
 * where both timers and the warning flag are reset.
 */
using UnityEngine;

namespace bounce
{
    public class LiveBall : PartyModifier
    {
        [SerializeField]
        private AIRuleset m_oAdditionalMoveWithoutBallAIRules = null;
        [SerializeField]
        private AIRuleset m_oAdditionalMoveBallAIRules = null;

        /// <summary>
        /// This is the range in seconds from which each countdown to the effect is drawn.
        /// </summary>
        [SerializeField]
        private Vector2 m_vMinMaxTimeStart = new Vector2(6, 15);
        /// <summary>
        /// The warning lead is drawn from this range. For example, a start of 10 and a draw of 3
        /// put the warning 7 seconds in, 3 seconds before the effect.
        /// </summary>
        [SerializeField]
        private Vector2 m_vWarningTime = new Vector2(2, 4);

        private float m_fTimeToStart;
        private float m_fTimeToWarning;
        private BallEntity m_oBall = null;
        private bool m_bWarning = false;

        /// <summary>
        /// Returns null until the warning has begun, then the seconds left before the effect. The
        /// value can go negative while the effect is held back.
        /// </summary>
        public float? RemainigTimeToExplode
        {
            get
            {
                if (!m_bWarning)
                    return null;

                return m_fTimeToStart;
            }
        }

        public override void activate()
        {
            base.activate();

            m_oBall = GameUtils.ms_oBall;
            m_oBall.setLiveBall();

            calculateStart();

            setupTeams(true);
        }

        public override void update()
        {
            base.update();

            m_fTimeToStart -= Time.deltaTime;
            m_fTimeToWarning -= Time.deltaTime;

            // The effect waits while the ball is out of play or has been scored, with the timer
            // running on below zero. It fires on the first frame that allows it.
            if (StateMachineSingleton<GameplayManager>.Instance.BallInPlay && !GameUtils.ms_oBall.m_bScoreIn && m_fTimeToStart <= 0)
            {
                PlayerEntity oPlayerFromHands = m_oBall.PlayerOwner;
                bool bThrowSameDirection = false;

                if (oPlayerFromHands != null)
                {
                    // Carriers in an action of interrupt priority 10 or less are stunned along
                    // their forward direction; carriers in higher-priority actions are not
                    // stunned.
                    if (oPlayerFromHands.getActiveAction().m_iInterruptPriority <= 10)
                        oPlayerFromHands.m_oPlayerStunned.setupStunnedIndex(oPlayerFromHands.getForward(), 0);

                    SceneSingleton<RewiredManager>.Instance.vibrate(oPlayerFromHands.m_iPlayerId, eVibrate.MEDIUM);

                    bThrowSameDirection = true;
                    m_oBall.releaseBall();
                }

                // The flag is true only when the ball was taken from a carrier's hands.
                m_oBall.liveBallActivate(bThrowSameDirection);
                m_oBall.BallState = eBallState.Free;

                // Team possession is cleared because the ball is now free.
                StateMachineSingleton<GameplayManager>.Instance.setPossession(null);

                // A random point in the unit sphere, flipped into the upper half and added to the
                // ball's position, is passed to shotTime with a random value from 0.1 to 0.2.
                Vector3 v3EffectRadius = RandomUtils.insideUnitSphere();
                v3EffectRadius.y = Mathf.Abs(v3EffectRadius.y);
                GameUtils.shotTime(m_oBall, oPlayerFromHands, m_oBall.transform.position + v3EffectRadius, RandomUtils.range(0.1f, 0.2f));

                // Rolls the next cycle, which also clears the warning.
                calculateStart();
            }
            else if(m_fTimeToWarning <= 0 && !m_bWarning)
            {
                // The warning fires once per cycle, when its timer runs out.
                m_bWarning = true;
                m_oBall.liveBallPrepare();
            }
        }

        public override void updateTeamAI(TeamEntity _oTeam)
        {
            base.updateTeamAI(_oTeam);

            // The team's live-ball AI difficulty state is reset unless this team has possession
            // and the ball is held in hands.
            if (StateMachineSingleton<GameplayManager>.Instance.TeamPossession != _oTeam || m_oBall.BallState != eBallState.InHands)
                _oTeam.AIDifficultyState.m_oPatyModeDifficultyState.m_oLiveBallDifficultyState.reset();
        }

        public override void deactivate()
        {
            base.deactivate();

            setupTeams(false);

            m_oBall.setNormal();
            m_oBall.setStandardBall();
        }

        private void calculateStart()
        {
            m_fTimeToStart = RandomUtils.range(m_vMinMaxTimeStart);
            m_fTimeToWarning = m_fTimeToStart - RandomUtils.range(m_vWarningTime);

            m_bWarning = false;
        }

        protected override void setupPlayer(PlayerEntity _oPlayer, bool _bActivate)
        {
            base.setupPlayer(_oPlayer, _bActivate);

            _oPlayer.PlayerMoveWithoutBallAIRulesetAppendix = _bActivate ? m_oAdditionalMoveWithoutBallAIRules : null;
            _oPlayer.PlayerMoveBallAIRulesetAppendix = _bActivate ? m_oAdditionalMoveBallAIRules : null;
        }
    }
}
