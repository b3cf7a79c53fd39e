/*
 * Runs an AI-controlled player by scoring a ruleset at a set interval and keeping one chosen
 * action active. update returns early when the static debug flag is off, when the player is human
 * or lacks the AI mechanic, or when the ball is out of play, and only that last case also resets
 * everything. Otherwise, once the interval has elapsed and the active action can be interrupted,
 * evaluate clears the cache, runs every rule into considered, prioritized and discarded sets,
 * picks a winner and starts it. Rulesets lent through addRules are merged with the base rules into
 * one list, which is used while any are registered.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace bounce
{
    public class AIRulesAgent : PlayerBehavior
    {
        //--DATA---------------------------------------------------------

        public AIRuleset m_oRuleset;

        /// <summary>
        /// Extra rulesets registered through addRules; stays null until the first one arrives,
        /// which is why reads use null-conditional access.
        /// </summary>
        private List<AIRuleset> m_aAdditionalRulesets;
        /// <summary>
        /// Extra rules followed by the base rules, rebuilt on every add and remove; iterated in
        /// place of m_oRuleset.m_aoRules whenever m_aAdditionalRulesets has entries.
        /// </summary>
        private List<AIRule> m_aFullRuleset;

        //--MEMBERS------------------------------------------------------

        private AIRuleAction m_oCurrentAction = null;

        /// <summary>
        /// Scratch results of one evaluateRules pass: summed truths of Consider rules, summed
        /// truths of Prioritize rules, and the actions any Discard rule named; all three are
        /// cleared at the start of each pass.
        /// </summary>
        private Dictionary<AIRuleAction, Truth> m_dConsideredActions;
        private Dictionary<AIRuleAction, Truth> m_dPrioritizedActions;
        private List<AIRuleAction> m_aDiscardedActions;

        /// <summary>
        /// Handed out through getCache and cleared at the start of every evaluate, so its entries
        /// only live for a single evaluation.
        /// </summary>
        private AIRulesCache m_oCache;

        /// <summary>
        /// Seconds accumulated since the last evaluation, compared against
        /// m_oRuleset.m_fEvaluationInterval.
        /// </summary>
        private float m_fTimeSinceEvaluation = 0.0f;

        //--CONSTRUCTION / DESTRUCTION-----------------------------------

        public AIRulesAgent ()
        {
            m_dConsideredActions = new Dictionary<AIRuleAction, Truth>();
            m_dPrioritizedActions = new Dictionary<AIRuleAction, Truth>();
            m_aDiscardedActions = new List<AIRuleAction>();
            m_oCache = new AIRulesCache();
        }

        //--UPDATE-------------------------------------------------------

        public override void deactivate()
        {
            base.deactivate();
            // clear cancels the running action before the lists are emptied, and the additional
            // rulesets are dropped entirely, so anything lent by addRules has to be added again
            // after reactivation.
            clear();
            m_aAdditionalRulesets?.Clear();
            m_aFullRuleset?.Clear();
        }

        public override void update ()
        {
            base.update();

            if(!m_bEnabled)
            {
                return;
            }

            // Human-controlled players and players without the AI mechanic keep their current
            // action and state untouched; only the ball-out-of-play branch below resets.
            if (m_oPlayer.isHuman() || !m_oPlayer.isMechanicAllowed(eMechanics.AI))
            {
                return;
            }

            if (!StateMachineSingleton<GameplayManager>.Instance.BallInPlay || m_oRuleset == null || m_oPlayer == null)
            {
                clear();
                return;
            }

            m_fTimeSinceEvaluation += Time.deltaTime;

            // The timer keeps running while an action with interrupt priority above 10 is active,
            // so evaluation happens on the first frame the priority is 10 or lower once the
            // interval has passed.
            if (m_oPlayer.getActiveAction().m_iInterruptPriority > 10)
            {
                return;
            }

            // With an interval of 0.5 and frames of about 0.016 s, evaluation comes roughly every
            // 32nd frame; the default interval of 0 evaluates on every frame that gets this far.
            if (m_fTimeSinceEvaluation < m_oRuleset.m_fEvaluationInterval)
            {
                return;
            }

            evaluate();
            // Reset to zero rather than reduced by the interval, so overshoot is dropped: 0.52 s
            // against 0.5 loses the extra 0.02.
            m_fTimeSinceEvaluation = 0.0f;

            // The current action's update is only called on frames where an evaluation just ran,
            // right after the action may have been switched.
            if(m_oCurrentAction != null)
            {
                m_oCurrentAction.update(this);
            }
        }

        //--CACHE METHODS------------------------------------------------

        private void clear()
        {
            cancelCurrentAction();
            m_oCache.clear();
            m_dConsideredActions.Clear();
            m_dPrioritizedActions.Clear();
            m_aDiscardedActions.Clear();
        }

        //--RULES EVALUATIONS--------------------------------------------

        public AIRulesCache getCache ()
        {
            return m_oCache;
        }

        //--------------------------------------------------------------

        public void evaluate ()
        {
            // Cleared first so statements and rules are computed against the current game state
            // rather than reusing the previous evaluation's values.
            m_oCache.clear();

            evaluateRules();

            AIRuleAction chosenAction = pickAction();
            startAction(chosenAction);
        }

        //--------------------------------------------------------------

        private void evaluateRules ()
        {
            m_dConsideredActions.Clear();
            m_dPrioritizedActions.Clear();
            m_aDiscardedActions.Clear();

            // The default action is seeded into the considered set with its weight (0.5 for a new
            // ruleset), so other considered actions compete against that value and Consider rules
            // for the default action add onto it.
            if (m_oRuleset.m_defaultAction.m_oAction != null)
            {
                m_dConsideredActions[m_oRuleset.m_defaultAction.m_oAction] = m_oRuleset.m_defaultAction.m_fWeight;
            }

            // While any extra ruleset is registered, the merged list is walked instead of the base
            // rules; it already holds the base rules at its end.
            foreach (AIRule rule in (m_aAdditionalRulesets?.Count ?? 0) > 0 ? m_aFullRuleset : m_oRuleset.m_aoRules)
            {
                // Rules with no action are skipped before their statements are evaluated.
                if (rule.m_oAction.m_oAction == null)
                {
                    continue;
                }

                Truth truth = rule.evaluate(this);
                // A rule whose result equals Truth.False adds nothing, not even a Discard.
                if (truth == Truth.False)
                {
                    continue;
                }

                AIRuleAction action = rule.m_oAction.m_oAction;
                switch (rule.m_oAction.m_eOperation)
                {
                    case AIRule.Action.eOperation.Consider:
                        // Each action is seeded with new Truth(false, false) on first sight so
                        // later rules naming the same action add their truths onto one running
                        // sum.
                        if (!m_dConsideredActions.ContainsKey(action))
                        {
                            m_dConsideredActions[action] = new Truth(false, false);
                        }
                        m_dConsideredActions[action] += truth;
                        break;
                    case AIRule.Action.eOperation.Prioritize:
                        if (!m_dPrioritizedActions.ContainsKey(action))
                        {
                            m_dPrioritizedActions[action] = new Truth(false, false);
                        }
                        m_dPrioritizedActions[action] += truth;
                        break;
                    case AIRule.Action.eOperation.Discard:
                        // Discard ignores how true the rule was; any passing Discard rule marks
                        // the action once.
                        if (!m_aDiscardedActions.Contains(action))
                        {
                            m_aDiscardedActions.Add(action);
                        }
                        break;
                }
            }
        }

        //--------------------------------------------------------------

        //--CHOOSING & UPDATING A BEHAVIOUR------------------------------

        private AIRuleAction pickAction ()
        {
            // bestValue starts at Truth.False and the comparisons are strict, so only an action
            // scoring above False can be chosen; on equal scores the one met first in dictionary
            // enumeration keeps the slot.
            AIRuleAction chosenAction = null;
            Truth bestValue = Truth.False;

            // remove any discarded action from consideration
            foreach (AIRuleAction action in m_aDiscardedActions)
            {
                // Discarded actions are set to False instead of removed, so they stay in the
                // dictionaries but can never win the strict comparisons below.
                if (m_dPrioritizedActions.ContainsKey(action))
                {
                    m_dPrioritizedActions[action] = Truth.False;
                }

                if (m_dConsideredActions.ContainsKey(action))

                {
                    m_dConsideredActions[action] = Truth.False;
                }
            }

            // first, look through the prioritized actions
            foreach (KeyValuePair<AIRuleAction, Truth> prioritized in m_dPrioritizedActions)
            {
                if (prioritized.Value > bestValue)
                {
                    chosenAction = prioritized.Key;
                    bestValue = prioritized.Value;
                }
            }

            // Any prioritized action above False wins outright, however high the considered
            // actions score: a prioritized 0.2 beats a considered 0.9.
            if (chosenAction)
            {
                return chosenAction;
            }

            // if none was found among prioritized ones, look through the normal ones
            foreach (KeyValuePair<AIRuleAction, Truth> considered in m_dConsideredActions)
            {
                if (considered.Value > bestValue)
                {
                    chosenAction = considered.Key;
                    bestValue = considered.Value;
                }
            }

            // Null when nothing beat False, for example when the default action was discarded and
            // no other candidate scored; startAction then cancels whatever was running.
            return chosenAction;
        }

        //--------------------------------------------------------------

        private void startAction (AIRuleAction newAction)
        {
            // Picking the same action again leaves it running without a cancel or restart; a null
            // pick with no current action also returns here.
            if (newAction == m_oCurrentAction)
            {
                return;
            }

            // The old action is cancelled before the new one starts; when newAction is null the
            // agent is left with no action.
            cancelCurrentAction();

            if (newAction != null)
            {
                m_oCurrentAction = newAction;
                m_oCurrentAction.start(this);
            }
        }

        //--------------------------------------------------------------

        private void cancelCurrentAction()
        {
            if (m_oCurrentAction == null)
            {
                return;
            }

            m_oCurrentAction.cancel(this);
            m_oCurrentAction = null;
        }
        
        //--DEBUG--------------------------------------------------------

        static private bool m_bEnabled = true;

        //--------------------------------------------------------------

        static public void ToggleAIEnable ()
        {
            Debug.Log("enabled ia");
            m_bEnabled = !m_bEnabled;
        }

        //--ADDITIONAL RULESETS------------------------------------------

        public void addRules (AIRuleset _oRuleset)
        {
            if (m_aAdditionalRulesets == null)
            {
                m_aAdditionalRulesets = new List<AIRuleset>();
            }
            // List.Add accepts duplicates, so lending the same ruleset twice puts its rules into
            // the merged list twice and each is evaluated twice per pass.
            m_aAdditionalRulesets.Add(_oRuleset);
            buildFullRuleset();
        }

        //--------------------------------------------------------------

        public void removeRules (AIRuleset _oRuleset)
        {
            // When isEnabledAndRunning() is false nothing happens: the ruleset stays registered
            // and its rules stay in the merged list.
            if (isEnabledAndRunning())
            {
                // Must run before the Remove below, because it scans m_aAdditionalRulesets and
                // skips the ruleset being removed by comparison.
                clearCurrentActionIfNeeded(_oRuleset);
                m_aAdditionalRulesets.Remove(_oRuleset);
                buildFullRuleset();
            }
        }

        //--------------------------------------------------------------

        private void clearCurrentActionIfNeeded (in AIRuleset _oRulesetToRemove)
        {
            // The current action is kept only when the removed ruleset has a rule for it and
            // another extra ruleset or the base ruleset has one too; in every other case,
            // including when the removed ruleset never mentioned it, the action is cancelled.
            bool isActionRemovedFromBaseAndRuleset = _oRulesetToRemove.containsAction(m_oCurrentAction);
            bool isActionRemoved = false;
            if (isActionRemovedFromBaseAndRuleset)
            {
                foreach (AIRuleset ruleset in m_aAdditionalRulesets)
                {
                    if (ruleset != _oRulesetToRemove && ruleset.containsAction(m_oCurrentAction))
                    {
                        isActionRemoved = true;
                        break;
                    }
                }
                if(!isActionRemoved)
                {
                    isActionRemoved = m_oRuleset.containsAction(m_oCurrentAction);

                }
            }
            if (!isActionRemoved)
            {
                cancelCurrentAction();
            }
        }


        //--------------------------------------------------------------

        private void buildFullRuleset ()
        {
            if (m_aFullRuleset == null)
            {
                m_aFullRuleset = new List<AIRule>();
            }

            // Cleared and refilled on every change: extra rulesets in registration order, then the
            // base rules last.
            m_aFullRuleset.Clear();
            foreach (AIRuleset ruleset in m_aAdditionalRulesets)
            {
                m_aFullRuleset.AddRange(ruleset.m_aoRules);
            }
            m_aFullRuleset.AddRange(m_oRuleset.m_aoRules);
        }
    }
}
