/*
 * Lends its own ruleset to the AIRulesAgent on this object or an ancestor: activate adds it
 * through addRules and deactivate takes it back through removeRules. Assigning Ruleset while
 * active swaps registrations, removing the old ruleset before the field changes and adding the new
 * one after.
 */
using UnityEngine;

namespace bounce
{
    public class AIRulesAgentAppendix : PlayerBehavior
    {
        [SerializeField]
        private AIRuleset m_oRuleset;

        public AIRuleset Ruleset { get { return m_oRuleset; } set { setRuleset(value); } }

        public AIRulesAgent ParentRulesAgent { get; private set; }

        //--INITIALIZATION-----------------------------------------------

        protected override void initialize ()
        {
            base.initialize();
            // GetComponentInParent searches this object and then its ancestors; with no agent
            // found, adding and removing rulesets do nothing.
            ParentRulesAgent = GetComponentInParent<AIRulesAgent>();
        }

        //--UPDATE-------------------------------------------------------

        public override void activate ()
        {
            base.activate();
            activateCurrentRuleset();
        }

        //--------------------------------------------------------------

        public override void deactivate ()
        {
            base.deactivate();
            deactivateCurrentRuleset();
        }

        //--EVENTS-------------------------------------------------------

        private void setRuleset(AIRuleset _oAIRuleset)
        {
            // While inactive only the field changes; the new ruleset is registered on the next
            // activate.
            if (m_oState.isActiveAndEnabled)
            {
                deactivateCurrentRuleset();
            }

            m_oRuleset = _oAIRuleset;

            if (m_oState.isActiveAndEnabled)
            {
                activateCurrentRuleset();
            }
        }
        //--SUPPORT METHODS----------------------------------------------

        private void activateCurrentRuleset()
        {
            if (m_oRuleset != null && ParentRulesAgent != null)
            {
                ParentRulesAgent.addRules(m_oRuleset);
            }
        }

        //--------------------------------------------------------------

        private void deactivateCurrentRuleset()
        {
            if (m_oRuleset != null && ParentRulesAgent != null)
            {
                // The agent ignores the removal unless it is enabled and running, so the ruleset
                // can remain registered after this call.
                ParentRulesAgent.removeRules(m_oRuleset);
            }
        }
    }
}
