/*
 * Rule statement that checks whether the agent's player, or any player of its team, is in a
 * configured gameplay state. onEvaluate picks the target mode, and isInState maps each
 * ePlayerState value to one PlayerEntity query. isAnyTeammateInState applies that same mapping
 * across the team array.
 */
using System;
using UnityEngine;

namespace bounce {
    using AIRules;

    [CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/AI/Statements/Player State", order = 1)]
    public class Statement_PlayerState : AIRuleStatement {
        /// <summary>
        /// Values are explicit because Unity serializes enum fields by their numeric value, so
        /// renumbering would change which state existing assets select.
        /// </summary>
        private enum ePlayerState {
            RECEIVING = 0,
            JUMP_BALL = 1,
            COVERING = 2,
            MOVE_BALL = 3,
            JUMP_BLOCK_SHOT = 4,
            JUMP_BLOCK_DUNK = 5,
            REBOUND = 6,
            FOLLOW_FORMATION = 7,
            GOTO_BALL = 8,
            GOTO = 9,
            RUSH_TO_STEAL = 10,
            LOSE_MARKER_WITHOUT_BALL = 11,
            DUNK_NOT_BLOCKED_OR_FAILED = 12,
            DUNK = 13,
            SHOOT = 14
        }

        /// <summary>
        /// ANY_TEAMMATE checks every entry of the team's m_aoPlayers and does not exclude the
        /// agent.
        /// </summary>
        private enum eTargetType {
            ME,
            ANY_TEAMMATE,
        }

        [SerializeField]
        private ePlayerState m_ePlayerState;
        [SerializeField]
        private eTargetType m_eTarget;

        public override Truth onEvaluate(AIRulesAgent _agent) {
            PlayerEntity pe_Source = _agent.m_oPlayer;
            bool result;
            switch (m_eTarget) {
                case eTargetType.ME:
                result = isInState(pe_Source, m_ePlayerState);
                break;
                case eTargetType.ANY_TEAMMATE:
                result = isAnyTeammateInState(pe_Source, m_ePlayerState);
                break;
                // Unknown target values, such as an out-of-range serialized number, evaluate to
                // False.
                default:
                result = false;
                break;
            }

            return new Truth(result);
        }

        /// <summary>
        /// Returns the result of the single PlayerEntity query for the state, and false for any
        /// value without a case.
        /// </summary>
        private static bool isInState(PlayerEntity _oPlayeEntity, ePlayerState _ePlayerState) {
            switch (_ePlayerState) {
                case ePlayerState.RECEIVING:
                    return _oPlayeEntity.isReceiving();
                case ePlayerState.JUMP_BALL:
                    return _oPlayeEntity.isInJumpBall();
                case ePlayerState.COVERING:
                    return _oPlayeEntity.isInCover();
                case ePlayerState.MOVE_BALL:
                    return _oPlayeEntity.isInMoveBall();
                case ePlayerState.JUMP_BLOCK_SHOT:
                    return _oPlayeEntity.isInJumpBlockShot();
                case ePlayerState.JUMP_BLOCK_DUNK:
                    return _oPlayeEntity.isInJumpBlockDunk();
                case ePlayerState.REBOUND:
                    return _oPlayeEntity.isInRebound();
                case ePlayerState.FOLLOW_FORMATION:
                    return _oPlayeEntity.isInFollowFormation();
                case ePlayerState.GOTO_BALL:
                    return _oPlayeEntity.isGoingToBall();
                case ePlayerState.GOTO:
                    return _oPlayeEntity.isGoingTo();
                case ePlayerState.RUSH_TO_STEAL:
                    return _oPlayeEntity.isInRushToSteal();
                case ePlayerState.LOSE_MARKER_WITHOUT_BALL:
                    return _oPlayeEntity.isInLoseMarkerWithoutBall();
                // Passing false to isInDunk is what separates this state from DUNK, which calls
                // isInDunk with its default argument.
                case ePlayerState.DUNK_NOT_BLOCKED_OR_FAILED:
                    return _oPlayeEntity.isInDunk(false);
                case ePlayerState.DUNK:
                    return _oPlayeEntity.isInDunk();
                case ePlayerState.SHOOT:
                    return _oPlayeEntity.isInShoot();                
            }
            return false;
        }

        /// <summary>
        /// Array.Exists stops at the first teammate found in the state and returns false for an
        /// empty array.
        /// </summary>
        private static bool isAnyTeammateInState(PlayerEntity _oPlayeEntity, ePlayerState _ePlayerState) {
            return Array.Exists(_oPlayeEntity.m_oMyTeam.m_aoPlayers, (PlayerEntity oTeammate) => isInState(oTeammate, _ePlayerState));
        }
    }
}
