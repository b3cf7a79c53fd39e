/*
 * Rule statement that is true when the chosen clock has less than m_fTimeLeft remaining and that
 * clock is enabled in GameplayManager.
 */
using UnityEngine;

namespace bounce {
    using AIRules;

    [CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/AI/Statements/Time Close To", order = 1)]
    public class Statement_GameTimeCloseTo : AIRuleStatement {
        public eGamePart m_eGameTimeToCheck;
        public float m_fTimeLeft;

        public override Truth onEvaluate(AIRulesAgent _agent) {
            switch (m_eGameTimeToCheck) {
                case eGamePart.POSSESSION:
                    // A disabled shot clock makes this False however little possession time is
                    // left.
                    return new Truth(GameplayManager.Instance.m_oMatchState.getPossessionTimeLeft() < m_fTimeLeft && GameplayManager.Instance.m_bDisableShotClock == false);
                case eGamePart.PERIOD:
                    return new Truth(GameplayManager.Instance.m_oMatchState.getPeriodTimeLeft() < m_fTimeLeft && GameplayManager.Instance.m_bDisablePeriodChange == false);
                // ENDGAME, and HALFGAME, which has no case, both reach the final Truth.False.
                case eGamePart.ENDGAME:
                    break;
            }
            return Truth.False;
        }

        public enum eGamePart {
            POSSESSION = 0,
            PERIOD = 1,
            HALFGAME = 2,
            ENDGAME = 3,
        }
    }
}
