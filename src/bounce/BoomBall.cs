/*
 * Party modifier that turns the ball into a timed bomb on a repeating cycle. First it waits a
 * random time drawn from m_vMinMaxTimeStart. Then it calls boomPrepare and runs a random fuse
 * drawn from m_vMinMaxTimeExplode. The explosion knocks the ball away from its holder, and then
 * the wait starts again. m_bIsBomb selects which of the two countdowns update runs. While the
 * modifier is active, every player gets extra AI rulesets appended, and each team's boom-ball
 * difficulty state is reset whenever that team is not holding the ball.
 */
using UnityEngine;

namespace bounce
{
    public class BoomBall : PartyModifier
    {
        [SerializeField]
        private Vector2 m_vMinMaxTimeStart = new Vector2(6, 15);

        [SerializeField]
        private Vector2 m_vMinMaxTimeExplode = new Vector2(2.5f, 3.5f);
        [SerializeField]
        private AIRuleset m_oAdditionalMoveWithoutBallAIRules;
        [SerializeField]
        private AIRuleset m_oAdditionalMoveBallAIRules;


        private float m_fTimeToStart;
        private float m_fTimeToExplode;
        private bool m_bIsBomb;
        private BallEntity m_oBall;

        /// <summary>
        /// This is null while waiting for the next bomb, so AI code can tell that no fuse is
        /// running.
        /// </summary>
        public float? RemainigTimeToExplode => m_bIsBomb ? m_fTimeToExplode : (float?)null;

        public override void activate()
        {
            base.activate();

            // The ball is cached here and used by update and deactivate, so activate must run
            // before either of them.
            m_oBall = GameUtils.ms_oBall;

            calculateStart();

            setupTeams(true);
        }

        public override void update()
        {
            base.update();

            if (m_bIsBomb)
            {
                m_fTimeToExplode -= Time.deltaTime;

                // The fuse may keep going below zero while the ball is out of play or scoring. The
                // explosion then fires on the first frame these checks pass.
                if (StateMachineSingleton<GameplayManager>.Instance.BallInPlay
                    && !GameUtils.ms_oBall.m_bScoreIn
                    && m_fTimeToExplode <= 0)
                {
                    PlayerEntity oPlayer = m_oBall.PlayerOwner;
                    bool recover = false;

                    if (oPlayer != null)
                    {
                        // Only actions with an interrupt priority of 10 or lower are cut short by
                        // the stun; higher-priority actions keep playing.
                        if (oPlayer.getActiveAction().m_iInterruptPriority <= 10)
                        {
                            oPlayer.m_oPlayerStunned.setupStunnedIndex(oPlayer.getForward(), 1);
                        }

                        //no one is in possession because it has a small animation
                        StateMachineSingleton<GameplayManager>.Instance.setPossession(null);
                        // The ball is sent to a point 1.5 units ahead of the holder's facing over
                        // 0.3 s, and only after that call is it marked Free.
                        GameUtils.shotTime(m_oBall, oPlayer, m_oBall.transform.position + oPlayer.getForward() * 1.5f, 0.3f);
                        m_oBall.BallState = eBallState.Free;
                        SceneSingleton<RewiredManager>.Instance.vibrate(oPlayer.m_iPlayerId, eVibrate.STRONG);
                        recover = true;
                    }

                    // recover is true only when a player was holding the ball at the moment of the
                    // explosion.
                    m_oBall.boomActivate(recover);

                    // This restarts the waiting countdown, so the next bomb arrives after a fresh
                    // random delay.
                    calculateStart();
                }
            }
            //if it isn't a bomb check start
            else
            {
                m_fTimeToStart -= Time.deltaTime;

                if (m_fTimeToStart <= 0)
                {
                    m_oBall.boomPrepare();
                    // The start timer is not reset here; calculateStart sets it again only after
                    // the explosion.
                    calculateExplode();
                }
            }
        }

        public override void deactivate()
        {
            base.deactivate();

            setupTeams(false);

            m_oBall.setNormal();
        }

        public override void updateTeamAI(TeamEntity _oTeam)
        {
            base.updateTeamAI(_oTeam);

            // A team without possession, or one whose ball is not in hands, has its cached shot
            // offset and charging bar cleared. Its next possession therefore draws fresh values.
            if (StateMachineSingleton<GameplayManager>.Instance.TeamPossession != _oTeam
                || m_oBall.BallState != eBallState.InHands)
            {
                _oTeam.AIDifficultyState.m_oPatyModeDifficultyState.m_oBoomBallDifficultyState.reset();
            }
        }

        private void calculateStart()
        {
            m_fTimeToStart = RandomUtils.range(m_vMinMaxTimeStart);
            m_bIsBomb = false;
        }

        private void calculateExplode()
        {
            m_fTimeToExplode = RandomUtils.range(m_vMinMaxTimeExplode);
            m_bIsBomb = true;
        }

        protected override void setupPlayer(PlayerEntity _oPlayer, bool _bActivate)
        {
            // Passing false sets both appendices back to null, which is how deactivate removes
            // them.
            _oPlayer.PlayerMoveWithoutBallAIRulesetAppendix = _bActivate ? m_oAdditionalMoveWithoutBallAIRules : null;
            _oPlayer.PlayerMoveBallAIRulesetAppendix = _bActivate ? m_oAdditionalMoveBallAIRules : null;
        }
    }
}
