/*
 * Rule action that makes the player run to the center of the area of the dunk returned by
 * GetClosestDunk.
 */
using UnityEngine;

namespace bounce
{
    [CreateAssetMenu(fileName = "GoToAlleyOop", menuName = "ScriptableObjects/AI/Actions/Go To Alley-Oop", order = 1)]
    public class Action_GoToAlleyOop : AIRuleAction
    {
        public override void onStart(AIRulesAgent _oAgent)
        {
            PlayerDunk dunk = _oAgent.m_oPlayer.GetClosestDunk();
            _oAgent.m_oPlayer.runTo(dunk.getAreaCenter().toVector3xz());
        }
    }
}
