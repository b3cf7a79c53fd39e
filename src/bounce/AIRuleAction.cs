using UnityEngine;

namespace bounce
{
	/// <summary>
	/// Base for rule actions: start, update and cancel forward to the overridable hooks, which do
	/// nothing by default.
	/// </summary>
	public abstract class AIRuleAction : ScriptableObject
	{
		public virtual void onStart(AIRulesAgent _agent)
        {
            // Nothing to do here
        }

		public virtual void onUpdate(AIRulesAgent _agent)
        {
            // Nothing to do here
        }

		public virtual void onCancel(AIRulesAgent _agent)
        {
            // Nothing to do here
        }
        
        public void start(AIRulesAgent _agent)
		{
			onStart(_agent);
		}

		public void update(AIRulesAgent _agent)
		{
			onUpdate(_agent);
		}

		public void cancel(AIRulesAgent _agent)
		{
			onCancel(_agent);
		}
	}
}
