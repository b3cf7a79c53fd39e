/*
 * Rule statement that is true when the agent's player stands on a valid shot position for its
 * team's facing. The player must also be within m_fDistanceToShot of the team's
 * WantedShootPosition.
 */
using UnityEngine;

namespace bounce {
    [CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/AI/Statements/Player Close To Random Shot Point ", order = 1)]
    public class Statement_PlayerCloseToShotPoint : AIRuleStatement {
        public override Truth onEvaluate(AIRulesAgent _agent) {
            PlayerEntity oPlayer = _agent.m_oPlayer;
            Vector2 p_vPlayerPosition = GameUtils.posXZ(oPlayer);
            TeamEntity oTeam = oPlayer.m_oMyTeam;
            // The team's side flag is inverted to get the facing that isValidShotPosition expects.
            bool bFacingRight = !oTeam.m_bLeftOrRightSide;
            bool bPlayerInShootPointZone = GameUtils.isValidShotPosition(p_vPlayerPosition, bFacingRight);
            if (bPlayerInShootPointZone) {
                bPlayerInShootPointZone = Utils.distance(p_vPlayerPosition, oTeam.WantedShootPosition) < (oPlayer.m_fDistanceToShot);
            }
            return new Truth(bPlayerInShootPointZone);
        }
    }
}
