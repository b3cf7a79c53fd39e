/*
 * Party mode that shortens the possession clock, makes the ball carrier sprint, pins the
 * possessing team's ball formation toward the rival hoop and scores baskets by the shot clock
 * left. activate saves and replaces the match's max possession time, appends an extra ball-move AI
 * ruleset to every player and subscribes to a same-team-possession event. deactivate undoes each
 * of these, so the two calls must be paired.
 */
using UnityEngine;
using UnityEngine.Events;

namespace bounce
{
    public class HurryUp : PartyModifier
    {
        /// <summary>
        /// This is the event name that, while the mode is active, triggers sameTeamPossession.
        /// </summary>
        public static string EVENT_SAME_TEAM_POSSESSION = "SameTeamPossession";

        [SerializeField]
        private int m_iPossessionSeconds = 7;
        [SerializeField]
        private int m_iPossessionSecondsSameTeam = 3;
        [SerializeField]
        private AIRuleset m_oAdditionalMoveBallAIRules = null;

        /// <summary>
        /// Holds the max possession time read at activate, so that deactivate can put it back.
        /// </summary>
        private float m_fPossessionBackUp = 24;

        public PlayerEntity ForwardPassTarget { get; set; }

        public override void activate()
        {
            base.activate();

            setupTeams(true);

            m_fPossessionBackUp = StateMachineSingleton<GameplayManager>.Instance.m_oMatchState.m_fMaxPossessionTime;
            StateMachineSingleton<GameplayManager>.Instance.m_oMatchState.m_fMaxPossessionTime = m_iPossessionSeconds;

            SceneSingleton<EventManager>.Instance.StartListening(EVENT_SAME_TEAM_POSSESSION, sameTeamPossession);
        }

        public override void update()
        {
            base.update();
        }

        public override void updateTeamAI(TeamEntity _oTeam)
        {
            // This is skipped during throw-ins. Otherwise the ball's formation position is held at
            // the rival hoop until deactivate resets it.
            if (StateMachineSingleton<GameplayManager>.Instance.TeamPossession == _oTeam && !StateMachineSingleton<GameplayManager>.Instance.isThrowInSequenceRunning())
                GameUtils.ms_oBall.forceFormationPosition(_oTeam.getRivalTeam().getHoopTransform().position);
        }

        public override void deactivate()
        {
            base.deactivate();

            setupTeams(false);

            GameUtils.ms_oBall.resetFormationPosition();

            StateMachineSingleton<GameplayManager>.Instance.m_oMatchState.m_fMaxPossessionTime = m_fPossessionBackUp;

            SceneSingleton<EventManager>.Instance.StopListening(EVENT_SAME_TEAM_POSSESSION, sameTeamPossession);
        }

        public override bool isForcedSprint(PlayerEntity _oPlayer)
        {
            return _oPlayer.hasTheBall();
        }

        public override int calculatePoints(int _iPoints, PlayerEntity _oPlayer)
        {
            // The incoming points are replaced by the whole seconds left on the shooter's shot
            // clock, with a minimum of 1: 4.7 seconds gives 4, and 0.5 gives 1.
            return Mathf.Max(1, (int)_oPlayer.m_fShotClockLeft);
        }

        private void sameTeamPossession()
        {
            // Possession time is never left below the limit minus the same-team allowance, which
            // is 7 − 3 = 4 with the defaults; a larger current value is kept.
            StateMachineSingleton<GameplayManager>.Instance.m_oMatchState.m_fPossessionTime = Mathf.Max(StateMachineSingleton<GameplayManager>.Instance.m_oMatchState.m_fPossessionTime, m_iPossessionSeconds - m_iPossessionSecondsSameTeam);
        }

        protected override void setupPlayer(PlayerEntity _oPlayer, bool _bActivate)
        {
            // Passing false sets the appendix to null rather than restoring an earlier value.
            _oPlayer.PlayerMoveBallAIRulesetAppendix = _bActivate ? m_oAdditionalMoveBallAIRules : null;
        }
    }
}
