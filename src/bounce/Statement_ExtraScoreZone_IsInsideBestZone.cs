/*
 * AI statement that is true when the agent's player stands inside the extra-score zone that the
 * active ExtraScoreZones modifier picks as its best attractor. If there is no best attractor, or
 * it is not an extra-score zone, the statement is false. isInside uses a radius shrunk by 0.1.
 */
using UnityEngine;

namespace bounce
{
    [CreateAssetMenu(fileName = "ExtraScoreZone_IsInsideBestZone", menuName = "ScriptableObjects/AI/Statements/Party Mode/Extra Score Zone/Is inside best zone", order = 1)]
    public class Statement_ExtraScoreZone_IsInsideBestZone : AIRuleStatement
    {
        public override Truth onEvaluate(AIRulesAgent _oAgent)
        {
            Attractor_ExtraScoreZone oBestZone = (
                SceneSingleton<PartyManager>.Instance
                    .PartyModifier as ExtraScoreZones
            ).getBestAttractor(_oAgent.m_oPlayer)
                as Attractor_ExtraScoreZone;

            return oBestZone?.isInside(_oAgent.m_oPlayer.m_vPosXZ) ?? false;
        }
    }
}
