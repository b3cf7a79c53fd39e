/*
 * Rule action that, when it starts, puts the agent's player into the steal behavior.
 */
using UnityEngine;

namespace bounce
{
	[CreateAssetMenu(fileName = "Steal", menuName = "ScriptableObjects/AI/Actions/Steal", order = 1)]
	public class Action_Steal : AIRuleAction
	{
		public override void onStart(AIRulesAgent _agent)
		{
			base.onStart(_agent);
            _agent.m_oPlayer.toSteal();
        }
    }
}
