/*
 * True when a party modifier is active and it finds a best attractor for the agent's player; false
 * when no modifier is set.
 */
using UnityEngine;

namespace bounce
{
    [CreateAssetMenu(fileName = "HasBestAttractor", menuName = "ScriptableObjects/AI/Statements/Party Mode/Has best attractor", order = 1)]
    public class Statement_HasBestAttractor : AIRuleStatement
    {
        public override Truth onEvaluate(AIRulesAgent _oAgent)
        {
            var oPartyModifier = SceneSingleton<PartyManager>.Instance.PartyModifier;
            return (Truth)(oPartyModifier != null ? oPartyModifier.getBestAttractor(_oAgent.m_oPlayer) != null : false);
        }
    }
}
