/*
 * AI statement that stays true until the team's folding-rim difficulty state reports its target as
 * open for long enough.
 */
using UnityEngine;

namespace bounce
{
    [CreateAssetMenu(fileName = "FoldingRim_IsTargetFolded", menuName = "ScriptableObjects/AI/Statements/Party Mode/FoldingRim/Is target folded", order = 1)]
    public class Statement_FoldingRim_IsTargetFolded : AIRuleStatement
    {
        public override Truth onEvaluate(AIRulesAgent _oAgent)
        {
            return !_oAgent.m_oPlayer.m_oMyTeam.AIDifficultyState.m_oPatyModeDifficultyState.m_oFoldingRimDifficultyState.IsTargetOpenForLongEnough;
        }
    }
}
