/*
 * True while the ball's world height lies within m_vHeightRange, both ends inclusive.
 */
using UnityEngine;

namespace bounce
{
    [CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/AI/Statements/Ball Height", order = 1)]
    internal class Statement_BallHeight : AIRuleStatement
    {
        public Vector2 m_vHeightRange;

        //--EVALUATION---------------------------------------------
        public override Truth onEvaluate(AIRulesAgent _agent)
        {
            // With range (1, 3), heights 1 and 3 both pass; if x is greater than y no height
            // passes.
            return new Truth(GameUtils.ms_oBall.transform.position.y >= m_vHeightRange.x && GameUtils.ms_oBall.transform.position.y <= m_vHeightRange.y, true);
        }
    }
}
