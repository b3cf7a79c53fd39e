/*
 * Rule statement that counts players standing between the ball and a team's board. It is true when
 * the count lies within m_iMinPlayers to m_iMaxPlayers, inclusive. Depending on m_iTeam it counts
 * the agent's team, the rival team or both. Each team is measured against its own board position,
 * and the agent can optionally be skipped.
 */
using UnityEngine;

namespace bounce {
    using AIRules;
    [CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/AI/Statements/Players Between Ball and Goal", order = 1)]
    internal class Statement_PlayersBetweenBallAndGoal : AIRuleStatement {
        public eTeam m_iTeam;
        public int m_iMinPlayers;
        public int m_iMaxPlayers = 3;
        public bool m_bExcludeMe;

        public override Truth onEvaluate(AIRulesAgent _agent) {
            int numPlayers = 0;
            if (m_iTeam == eTeam.Teammate || m_iTeam == eTeam.Both) {
                PlayerEntity excludedPlayer = (m_bExcludeMe) ? _agent.m_oPlayer : null;
                numPlayers += computePlayersInBetween(_agent.m_oPlayer.m_oMyTeam, excludedPlayer);
            }

            if (m_iTeam == eTeam.Rival || m_iTeam == eTeam.Both) {
                numPlayers += computePlayersInBetween(_agent.m_oPlayer.m_oMyTeam.getRivalTeam());
            }

            // Example: with Both, two teammates and one rival in between give 3, which still
            // passes the default maximum of 3.
            return new Truth(numPlayers >= m_iMinPlayers && numPlayers <= m_iMaxPlayers);
        }

        private int computePlayersInBetween(TeamEntity _team, PlayerEntity _excludedPlayer = null) {
            float angleBetweenDirections = 45f;
            int playersInBetween = 0;
            Vector3 ballPosition = GameUtils.ms_oBall.transform.position;
            Vector3 boardPosition = _team.getBoardPosition();
            Vector3 dirBallToBoard = (boardPosition - ballPosition).normalized;
            // The two planes face each other, so a point on the positive side of both lies in the
            // slab between the ball and the board.
            Plane planeBallOrientation = new Plane(dirBallToBoard, ballPosition);
            Plane planeBoardOrientation = new Plane(-dirBallToBoard, boardPosition);

            foreach (var player in _team.m_aoPlayers) {
                // Unity's object-to-bool conversion is false for null, so a null excluded player
                // skips no one.
                if (_excludedPlayer && player == _excludedPlayer) {
                    continue;
                }

                var playerPosition = player.transform.position;

                if (planeBallOrientation.GetSide(playerPosition) && planeBoardOrientation.GetSide(playerPosition)) {
                    var dirBallToPlayer = playerPosition - ballPosition;
                    // A player inside the slab is also dropped when their XZ direction from the
                    // ball differs by more than 45 degrees from the ball-to-board direction.
                    if (Mathf.Abs(dirBallToPlayer.signedAngleXZ(dirBallToBoard)) > angleBetweenDirections) {
                        continue;
                    }

                    playersInBetween++;
                }
            }

            return playersInBetween;
        }
    }
}
