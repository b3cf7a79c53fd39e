/*
 * Holds one AI rule: statements whose truths are multiplied together, an action with a weight, and
 * an optional modulator. evaluate multiplies the truth of each enabled statement, negated for
 * Negate, and stops early once the product is completely false. It then scales the product by the
 * action weight and, if it is not completely false, by the modulator's output. Results for the
 * rule and for each statement are stored in the agent's cache. The copy constructor builds new
 * wrapper objects but keeps references to the same statement, action and modulator assets.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace bounce
{
    [Serializable]
	public class AIRule
	{
		public string m_sName;

		public List<Statement> m_aoStatements = new List<Statement>();

		public Action m_oAction	= new Action();

		public Modulator m_oModulator = new Modulator();

        public bool m_bEnabled = true;

		[Serializable]
		public class Statement
        {
            /// <summary>
            /// Confirm and Negate feed the statement's truth into the rule's product, with Negate
            /// inverting it first; Compute only calls compute on the agent and leaves the product
            /// untouched.
            /// </summary>
            public enum eOperation
            {
                Confirm,
                Negate,
                Compute,
            }

            public AIRuleStatement m_oStatement;
			public eOperation m_eOperation;
            public bool m_bEnabled = true;

            public Statement()
            {
            }

            /// <summary>
            /// Copies the wrapper only: the AIRuleStatement asset reference is shared with other.
            /// </summary>
            public Statement(Statement other)
            {
                m_oStatement = other.m_oStatement;
                m_bEnabled = other.m_bEnabled;
                m_eOperation = other.m_eOperation;
            }
        }

		[Serializable]
		public class Action
        {
            public enum eOperation
            {
                Consider,
                Discard,
                Prioritize
            }

            public AIRuleAction m_oAction;
			public eOperation m_eOperation;
			public float m_fWeight = 1f;

            public Action()
            {
            }

            public Action(float _weight)
            {
                m_fWeight = _weight;
            }

            public Action(Action other)
            {
                m_oAction = other.m_oAction;
                m_eOperation = other.m_eOperation;
                m_fWeight = other.m_fWeight;
            }
        }

		[Serializable]
		public class Modulator
        {
            public AIRuleModulator m_oModulator;
			public Vector2 m_vRange	= new Vector2(0f, 1f);
            /// <summary>
            /// Defaults to false, so a new rule applies no modulation until this is switched on.
            /// </summary>
            public bool m_bEnabled;

            public Modulator()
            {
            }

            public Modulator(Modulator other)
            {
                m_oModulator = other.m_oModulator;
                m_vRange = other.m_vRange;
                m_bEnabled = other.m_bEnabled;
            }
        }
        
        /// <summary>
        /// A disabled rule returns Truth.False without reading or writing the cache. On a cache hit
        /// the stored value is returned as is, so Compute statements are not run again.
        /// </summary>
        public Truth evaluate(AIRulesAgent _agent)
		{
            if (!m_bEnabled)
            {
                return Truth.False;
            }

            AIRulesCache cache = _agent.getCache();

            Truth? cached = cache.getValue(this);
            if (cached != null)
            {
                return cached.Value;
            }

			// Starts at True, the neutral value for the product that follows.
			Truth truth = Truth.True;
            foreach (Statement statement in m_aoStatements)
			{
                if (statement != null && statement.m_bEnabled && statement.m_oStatement != null)
                {
                    if (statement.m_eOperation == Statement.eOperation.Compute)
                    {
                        statement.m_oStatement.compute(_agent);
                    }
                    else
                    {                        
                        Truth statementTruth;

                        // A statement's value is cached before any negation, so one rule can
                        // Confirm and another Negate the same statement using a single stored
                        // evaluation.
                        Truth? cachedStatementValue = cache.getValue(statement.m_oStatement);
                        if (cachedStatementValue != null)
                        {
                            statementTruth = cachedStatementValue.Value;
                        }
                        else
                        {
                            statementTruth = statement.m_oStatement.evaluate(_agent);
                            cache.setValue(statement.m_oStatement, statementTruth);
                        }

                        if (statement.m_eOperation == Statement.eOperation.Negate)
                        {
                            // Truth is a value type (it is used as Truth?), so negating this local
                            // copy leaves the cached value unchanged.
                            statementTruth.negate();
                        }

                        truth *= statementTruth;

                        // Later statements are skipped once the product is completely false,
                        // including any Compute statements placed after this point.
                        if (truth.isCompletelyFalse())
                        {
                            break;
                        }
                    }
                }
			}

			// The weight is applied even when no statement ran, so a rule with no enabled
			// statements evaluates to True scaled by the weight.
			truth *= (Truth)m_oAction.m_fWeight;

			// The modulator is not called when the product is already completely false.
			if (!truth.isCompletelyFalse() && m_oModulator.m_bEnabled && m_oModulator.m_oModulator != null)
			{
				truth *= m_oModulator.m_oModulator.modulate(_agent, m_oModulator.m_vRange);
			}

            // The stored value is the final result, after weighting and modulation.
            cache.setValue(this, truth);

			return truth;
		}

		/// <summary>
		/// Returns the name, followed by the operation prefix and action asset name in brackets
		/// when an action is assigned.
		/// </summary>
		public override string ToString()
        {
            string result = m_sName;
            
            if (m_oAction.m_oAction != null)
            {
                result += " [" + AIRules.Utils.getActionOperationString(m_oAction.m_eOperation) + m_oAction.m_oAction.name + "]";
            }
			
			return result;
        }

		public AIRule()
		{
		}

		/// <summary>
		/// Each Statement gets a new wrapper, so flags and operations can be edited on the copy
		/// without changing other.
		/// </summary>
		public AIRule(AIRule other)
		{
			m_sName = other.m_sName;
            m_bEnabled = other.m_bEnabled;

			m_oAction = new Action(other.m_oAction);
			m_oModulator = new Modulator(other.m_oModulator);

			m_aoStatements = new List<Statement>();
			foreach (Statement statement in other.m_aoStatements)
			{
				m_aoStatements.Add(new Statement(statement));
			}
		}
	}
}
