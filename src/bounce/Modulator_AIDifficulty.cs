/*
 * Modulator whose raw value is the AI difficulty ratio from GameCommon, which modulate then maps
 * into the rule's range.
 */
using UnityEngine;

namespace bounce
{
    [CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/AI/Modulators/AI Difficulty", order = 1)]
    public class Modulator_AIDifficulty : AIRuleModulator
    {
        public override Truth onModulate(AIRulesAgent _agent)
        {
            return new Truth(SceneSingleton<GameCommon>.Instance.GetAIDifficultyRatio(), true);
        }
    }
}
