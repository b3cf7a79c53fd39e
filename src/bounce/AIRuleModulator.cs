/*
 * Base asset for modulators: a subclass supplies a raw Truth about the agent in onModulate (True
 * by default), and modulate rescales it between range.x and range.y.
 */
using UnityEngine;

namespace bounce
{
    public abstract class AIRuleModulator : ScriptableObject
    {
        public virtual Truth onModulate (AIRulesAgent _agent)
        {
            return Truth.True;
        }

        //-------------------------------------------------------------
        public Truth modulate (AIRulesAgent _agent, Vector2 range)
        {
            Truth truth = onModulate(_agent);
            truth.setBounded(false);
            return Truth.lerp(truth, range.x, range.y);
        }
    }
}
