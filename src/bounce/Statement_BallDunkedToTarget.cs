/*
 * True when the ball's current owner is dunking and the dunk is aimed at the hoop chosen in
 * m_eTarget, as seen from the evaluating player; otherwise False. The hoop is inferred from the
 * team of the player who last touched the ball.
 */
using UnityEngine;

namespace bounce
{
    [CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/AI/Statements/Ball Dunk To Target", order = 1)]
    internal class Statement_BallDunkedToTarget : AIRuleStatement
    {
        [SerializeField]
        private eTarget m_eTarget;
        //--EVALUATION---------------------------------------------
        public override Truth onEvaluate(AIRulesAgent _agent)
        {
            BallEntity ball = GameUtils.ms_oBall;
            PlayerEntity ballOwner = ball.PlayerOwner;

            // Short-circuit order matters: getIsTarget and its read of PlayerLastTouched only run
            // once someone owns the ball and is dunking.
            bool isTarget = ballOwner != null && ballOwner.isInDunk() && getIsTarget(_agent.m_oPlayer, ball, m_eTarget);
            if (!isTarget)
            {
                return Truth.False;
            }

            return Truth.True;
        }

        //-------------------------------------------------------
        private static bool getIsTarget(PlayerEntity _oPlayer, BallEntity _oBall, eTarget _eTarget)
        {
            bool isTarget = false;
            TeamEntity targetTeam = _oBall.PlayerLastTouched.m_oMyTeam;
            switch (_eTarget)
            {
                case eTarget.MyHoop:
                    // A dunk last touched by another team is aimed at my hoop; e.g. a rival
                    // dunking gives true for MyHoop and false for RivalHoop.
                    isTarget = targetTeam != _oPlayer.m_oMyTeam;
                    break;
                case eTarget.RivalHoop:
                    isTarget = targetTeam == _oPlayer.m_oMyTeam;
                    break;
                default:
                    break;
            }
            // Stays false for any value outside the two enum members.
            return isTarget;
        }

        //--TYPES--------------------------------------------------

        private enum eTarget
        {
            MyHoop,
            RivalHoop
        }
    }
}
