/*
 * Stores Truth results for statements and for rules in two separate dictionaries so a result can
 * be read back within the same evaluation; AIRulesAgent clears it at the start of each evaluate
 * and whenever it resets.
 */
using System.Collections.Generic;

namespace bounce
{
    public class AIRulesCache
    {
        private Dictionary<AIRuleStatement, Truth> m_dStatementResults;
        private Dictionary<AIRule, Truth> m_dRuleResults;

        //--CONSTRUCTION-------------------------------------------------

        public AIRulesCache ()
        {
            m_dStatementResults = new Dictionary<AIRuleStatement, Truth>();
            m_dRuleResults = new Dictionary<AIRule, Truth>();
        }

        //--METHODS------------------------------------------------------

        public void clear ()
        {
            m_dStatementResults.Clear();
            m_dRuleResults.Clear();
        }

        //--------------------------------------------------------------

        public Truth? getValue (AIRuleStatement statement)
        {
            // Returns null when nothing is stored, which lets a caller tell an uncomputed entry
            // from a stored Truth.False.
            if (m_dStatementResults.ContainsKey(statement))
            {
                return m_dStatementResults[statement];
            }

            return null;
        }

        //--------------------------------------------------------------

        public void setValue (AIRuleStatement statement, Truth result)
        {
            // Storing again for the same key overwrites the earlier result.
            m_dStatementResults[statement] = result;
        }

        //--------------------------------------------------------------

        public Truth? getValue (AIRule rule)
        {
            if (m_dRuleResults.ContainsKey(rule))
            {
                return m_dRuleResults[rule];
            }

            return null;
        }

        //--------------------------------------------------------------

        public void setValue (AIRule rule, Truth result)
        {
            m_dRuleResults[rule] = result;
        }
    }
}
