/*
 * Base asset for rule conditions: subclasses override onEvaluate (False by default) and optionally
 * onCompute (empty by default), while callers use evaluate and compute.
 */
using UnityEngine;

namespace bounce
{
    public abstract class AIRuleStatement : ScriptableObject
    {
        public bool m_bNegated = false;

        //--EVALUATION---------------------------------------------
        public virtual Truth onEvaluate(AIRulesAgent _agent)
        {
            return Truth.False;
        }

        //-------------------------------------------------------------
        public Truth evaluate (AIRulesAgent _agent)
        {
            Truth truth = onEvaluate(_agent);
            // Negation is applied after onEvaluate returns, so subclasses report the plain
            // condition and one asset flag inverts it.
            if (m_bNegated)
            {
                truth.negate();
            }
            return truth;
        }

        //--COMPUTATION--------------------------------------------
        public virtual void onCompute (AIRulesAgent _agent)
        {
            ;
        }

        //-------------------------------------------------------------
        public void compute (AIRulesAgent _agent)
        {
            onCompute(_agent);
        }
    }
}
