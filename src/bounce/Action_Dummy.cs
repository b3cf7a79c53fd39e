/*
 * Rule action with no behavior: it keeps every base no-op hook.
 */
using UnityEngine;

namespace bounce
{
    [CreateAssetMenu(fileName = "Dummy", menuName = "ScriptableObjects/AI/Actions/Dummy", order = 1)]
    public class Action_Dummy : AIRuleAction
    {
    }
}
