/*
 * Tests who has the ball relative to the evaluating player, by one of six categories in
 * m_iPossession. The live owner, team possession and pass state are checked first. When
 * m_bIncludePrediction is set and that check comes out completely false, the AIManager's
 * possession prediction answers the same category instead.
 */
using UnityEngine;

namespace bounce
{
    [CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/AI/Statements/Ball Possession", order = 1)]
    internal class Statement_BallPossession : AIRuleStatement
    {
        public ePossession m_iPossession;
        public bool m_bIncludePrediction;

        //--EVALUATION---------------------------------------------
        public override Truth onEvaluate(AIRulesAgent _agent)
        {
            Truth currentOwnerResult = computeCurrentOwner(_agent.m_oPlayer);
            // The prediction never overrides a positive live answer; it is consulted only when the
            // live result is completely false, e.g. Me while a teammate holds the ball.
            if (m_bIncludePrediction && currentOwnerResult.isCompletelyFalse())
            {
                currentOwnerResult = computePrediction(_agent.m_oPlayer);
            }

            return currentOwnerResult;
        }
        //--------------------------------------------------------------------------------
        private Truth computeCurrentOwner(PlayerEntity _player)
        {
            BallEntity ball = GameUtils.ms_oBall;
            PlayerEntity ballOwner = ball.PlayerOwner;
            switch (m_iPossession)
            {
                case ePossession.Disputed:
                    // Disputed means nobody holds the ball, whatever its flight or pass state.
                    return new Truth(ballOwner == null, true);
                case ePossession.Me:
                    return new Truth(ballOwner == _player, true);
                case ePossession.MyTeam:
                    // && binds tighter than ||, so this is true when the owner is on my team, or
                    // when the ball is in a pass and any teammate is in a receiving state, whoever
                    // owns it.
                    return new Truth((ballOwner != null && (ballOwner.m_oMyTeam == _player.m_oMyTeam) || isBallInPassToTeam(ball, _player.m_oMyTeam)), true);
                case ePossession.Opponent:
                    // Opponent relies on the gameplay manager's team possession rather than the
                    // ball owner, plus rival passes in progress.
                    return new Truth((StateMachineSingleton<GameplayManager>.Instance.TeamPossession == _player.m_oMyTeam.getRivalTeam() || isBallInPassToTeam(ball, _player.m_oMyTeam.getRivalTeam())), true);
                case ePossession.TargetRival:
                    // The null check keeps a loose ball from matching when GetTargetRival also
                    // returns null.
                    return new Truth(ballOwner != null && ballOwner == _player.GetTargetRival(), true);
                case ePossession.OpponentOrOpponentAttached:
                    TeamEntity rivalTeam = _player.m_oMyTeam.getRivalTeam();

                    // Widens Opponent by also accepting any ball owner who is not on my team.
                    return new Truth((StateMachineSingleton<GameplayManager>.Instance.TeamPossession == rivalTeam || isBallInPassToTeam(ball, rivalTeam) || (ballOwner != null && ballOwner.m_oMyTeam != _player.m_oMyTeam)), true);
                default:
                    return Truth.False;
            }
        }

        //--------------------------------------------------------------------------------
        private Truth computePrediction(PlayerEntity _player)
        {
            PredictionResult prediction = SceneSingleton<AIManager>.Instance.m_oPrediction;
            switch (m_iPossession)
            {
                case ePossession.Disputed:
                    // Disputed maps to an Uncertain predicted possession.
                    return new Truth(prediction.m_iPossession == ePredictedPossession.Uncertain, true);
                case ePossession.Me:
                    return new Truth(prediction.isFavorableToPlayer(_player), true);
                case ePossession.MyTeam:
                    return new Truth(prediction.isFavorableToPlayersTeam(_player), true);
                case ePossession.Opponent:
                    return new Truth(prediction.isFavorableToRivalTeam(_player), true);
                case ePossession.TargetRival:
                    return new Truth(prediction.isFavorableToTargetRival(_player), true);
                case ePossession.OpponentOrOpponentAttached:
                    // Uses the same prediction check as Opponent.
                    return new Truth(prediction.isFavorableToRivalTeam(_player), true);
                default:
                    return Truth.False;
            }
        }

        //--------------------------------------------------------------
        private bool isBallInPassToTeam(BallEntity _oBall, TeamEntity _oTeam)
        {
            // A Pass ball state alone is not enough; the team must have at least one player in
            // some receiving state.
            return _oBall.BallState == eBallState.Pass && _oTeam.isAnyPlayerInAnyKindOfReceiving();
        }

        //--TYPES--------------------------------------------------

        public enum ePossession
        {
            Disputed,
            Me,
            MyTeam,
            Opponent,
            TargetRival,
            OpponentOrOpponentAttached
        }
    }
}
