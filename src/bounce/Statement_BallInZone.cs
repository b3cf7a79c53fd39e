/*
 * True when the ball's ground position lies inside the court rectangle of the evaluating player's
 * team or of the rival team, chosen by m_iZone.
 */
using System;
using UnityEngine;

namespace bounce
{
    [CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/AI/Statements/Ball In Zone", order = 1)]
    internal class Statement_BallInZone : AIRuleStatement
    {
        public eZone m_iZone;

        //--EVALUATION---------------------------------------------
        public override Truth onEvaluate(AIRulesAgent _agent)
        {
            // Only the XZ position is tested, so height is ignored; Rect.Contains counts the
            // minimum edges as inside and the maximum edges as outside.
            Vector2 ballPositionXZ = GameUtils.posXZ(GameUtils.ms_oBall);
            TeamEntity team = _agent.m_oPlayer.m_oMyTeam;
            switch(m_iZone)
            {
                case eZone.MyCourt:
                    Rect courtRect = team.getTeamCourt();
                    return new Truth(courtRect.Contains(ballPositionXZ), true);
                case eZone.RivalCourt:
                    return new Truth(team.getRivalTeam().getTeamCourt().Contains(ballPositionXZ), true);
            }
            // Reached only for values outside the two enum members.
            return Truth.False;
        }

        //--TYPES--------------------------------------------------

        public enum eZone
        {
            MyCourt,
            RivalCourt
        }
    }
}
