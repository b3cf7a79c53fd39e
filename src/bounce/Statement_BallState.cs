/*
 * True when the ball held by the gameplay manager is in the state set in m_oState; it reads
 * GameplayManager's m_oBall rather than GameUtils.ms_oBall like the other ball statements.
 */
using UnityEngine;

namespace bounce
{
    [CreateAssetMenu(fileName = "BallState_", menuName = "ScriptableObjects/AI/Statements/Ball State", order = 1)]
    public class Statement_BallState : AIRuleStatement
    {
        public eBallState m_oState;

        //--EVALUATION---------------------------------------------

        public override Truth onEvaluate(AIRulesAgent _agent)
        {
            return new Truth(StateMachineSingleton<GameplayManager>.Instance.m_oBall.BallState == m_oState, true);
        }
    }
}
