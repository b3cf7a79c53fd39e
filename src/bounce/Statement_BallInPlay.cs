/*
 * Exposes the gameplay manager's ball-in-play flag as a Truth, so rules can test it or, through
 * negation, its opposite.
 */
using UnityEngine;

namespace bounce
{
    [CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/AI/Statements/Ball In Play", order = 1)]
    public class Statement_BallInPlay : AIRuleStatement
    {
        //--EVALUATION---------------------------------------------

        public override Truth onEvaluate(AIRulesAgent _agent)
        {
            return new Truth(StateMachineSingleton<GameplayManager>.Instance.BallInPlay, true);
        }
    }
}
