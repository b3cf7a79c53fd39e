/*
 * AI rule modulator for the electro ball mode that returns the base AIRuleModulator result
 * unchanged. It also holds an inspector-assigned AnimationCurve.
 */
using UnityEngine;

namespace bounce
{
    public class Modulator_ElectorBall_ShootPass : AIRuleModulator
    {
        [SerializeField]
        private AnimationCurve m_oPassShootByShootTargetDistanceBalance;

        public override Truth onModulate(AIRulesAgent _agent)
        {
            return base.onModulate(_agent);
        }
    }
}
