/*
 * Rule action that, when it starts, puts the agent's player into the rush-to-steal behavior.
 */
using UnityEngine;

namespace bounce
{
	[CreateAssetMenu(fileName = "RushToSteal", menuName = "ScriptableObjects/AI/Actions/RushToSteal", order = 1)]
	public class Action_RushToSteal : AIRuleAction
	{
		public override void onStart(AIRulesAgent _agent)
		{
			base.onStart(_agent);
            _agent.m_oPlayer.toRushToSteal();
		}
	}
}
