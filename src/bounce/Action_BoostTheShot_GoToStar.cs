/*
 * Sends the agent's player toward a boost star in the boost the shot party mode. The star is the
 * one the active BoostTheShot modifier rates best for that player, and its XZ position is turned
 * into a 3D point for goTo.
 */
using UnityEngine;

namespace bounce
{
    [CreateAssetMenu(fileName = "BoostTheShot_GoToStar", menuName = "ScriptableObjects/AI/Actions/Party Mode/Boost The Shot/Go to star", order = 1)]
    public class Action_BoostTheShot_GoToStar : AIRuleAction
    {
        public override void onStart(AIRulesAgent _agent)
        {
            base.onStart(_agent);
            var oBoostTheShot = SceneSingleton<PartyManager>.Instance.PartyModifier as BoostTheShot;
            var oPlayer = _agent.m_oPlayer;

            var oAttractor = oBoostTheShot.getBestAttractor(oPlayer);
            oPlayer.goTo(oAttractor.Position.toVector3xz());
        }
    }
}
