/*
 * Modulator based on how far the agent's player is from the opposite court end, as normalized by
 * CourtManager, optionally reshaped by a curve.
 */
using UnityEngine;

namespace bounce
{
    [CreateAssetMenu(fileName = "DistanceToRivalFieldEnd", menuName = "ScriptableObjects/AI/Modulators/Distance to rival filed end", order = 1)]
    public class Modulator_DistanceToRivalFieldEnd : AIRuleModulator
    {
        [SerializeField]
        private AnimationCurve m_oCurve;

        //--EVALUATION---------------------------------------------
        public override Truth onModulate(AIRulesAgent _agent)
        {
            PlayerEntity player = _agent.m_oPlayer;
            float distanceNormalized = SceneSingleton<CourtManager>.Instance.getDistanceToOppositeEndNormalized(player);
            // A curve with no keys passes the normalized distance through unchanged; either way
            // the float becomes a Truth through its implicit conversion.
            return m_oCurve.length == 0 ? distanceNormalized : m_oCurve.Evaluate(distanceNormalized);
        }
    }
}
