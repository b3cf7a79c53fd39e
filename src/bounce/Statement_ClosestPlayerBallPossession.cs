/*
 * Rule statement that is true when the player nearest to the agent owns the ball. m_eTarget
 * selects whether that player comes from the agent's own team or the rival team. Any other target
 * logs an error and leaves the list empty, which yields False.
 */
using UnityEngine;


namespace bounce {
    using AIRules;

    [CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/AI/Statements/Closest Player Ball Possession", order = 1)]
    internal class Statement_ClosestPlayerBallPossession : AIRuleStatement {
        public eFieldElement m_eTarget;

        public override Truth onEvaluate(AIRulesAgent _agent) {
            PlayerEntity pe_Source = _agent.m_oPlayer;
            PlayerEntity[] playersToCheck = new PlayerEntity[] { };
            switch (m_eTarget) {
                case eFieldElement.Ball:
                case eFieldElement.Me:
                case eFieldElement.TeammateExcludingMe:
                case eFieldElement.MyHoop:
                case eFieldElement.RivalHoop:
                case eFieldElement.TargetRival:
                    Debug.LogError("Invalid target type");
                    break;
                case eFieldElement.Teammate:
                    playersToCheck = pe_Source.m_oMyTeam.getPlayersSortedBy(eSortPlayers.ByDistance,
                        GameUtils.posXZ(pe_Source));
                    break;
                case eFieldElement.Rival:
                    playersToCheck = pe_Source.m_oMyTeam.getRivalTeam().getPlayersSortedBy(eSortPlayers.ByDistance,
                        GameUtils.posXZ(pe_Source));
                    break;
            }

            // This covers both a rejected target and a team that returns no players, so only a
            // non-empty list reaches the ownership check.
            if (playersToCheck.isNullOrEmpty()) {
                return Truth.False;
            }
            else {
                // Index 0 is the closest entry because the list is sorted by distance from the
                // agent's XZ position.
                return new Truth(playersToCheck[0] == GameplayManager.Instance.m_oBall.PlayerOwner);
            }
        }
    }
}
