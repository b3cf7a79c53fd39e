/*
 * Rule action that picks a pass receiver from the player's list of nearest players and starts a
 * pass toward them. Each candidate gets a target score, the best of two curve scores and never
 * below 50, minus a risk, the average of two curve risks. The highest result wins. The direction
 * to the receiver is saved as the hit direction and forced into the move vector before toPass is
 * called.
 */
using UnityEngine;

namespace bounce
{
    [CreateAssetMenu(fileName = "Pass", menuName = "ScriptableObjects/AI/Actions/Pass", order = 1)]
    public class Action_Pass : AIRuleAction
    {   
        /// <summary>
        /// These curves turn distances into scores or risks; evaluateTo100 applies them when
        /// receivers are ranked.
        /// </summary>
        public AnimationCurve m_oAttackingDistanceToScoreN;
        public AnimationCurve m_oReceiverDistanceEndToScoreN;
        public AnimationCurve m_oTrajectoryDistanceToRiskN;
        public AnimationCurve m_oTeammateSpaceToRiskN;

        public override void onStart(AIRulesAgent _agent)
        {
            PlayerEntity player = _agent.m_oPlayer;

            PlayerEntity secondPlayer = getBestReceiver(player);

            Vector2 dir = secondPlayer.m_vPosXZ - player.m_vPosXZ;

            player.m_vSavedHitDirection = Utils.toVector3xz(dir.normalized);
            player.m_vMoveVector.setManually(UnityUtils.toVector2xz(player.m_vSavedHitDirection));
            player.toPass();

			// Marks the chosen receiver and the pass line in red for 3 seconds in the debug view.
			Debug.DrawLine(secondPlayer.transform.position, secondPlayer.transform.position + Vector3.up * 5f, Color.red, 3.0f);
			Debug.DrawLine(secondPlayer.transform.position, player.transform.position, Color.red, 3.0f);		
        }

        PlayerEntity getBestReceiver(PlayerEntity _oPlayer)
        {
            _oPlayer.m_oAIoptions.updateNearbyPlayerList();

            PlayerEntity[] entities = _oPlayer.m_oAIoptions.m_aoNearest;
            PlayerEntity receiver = entities[0];
            float maxScore = float.MinValue;

            for (int i = 0; i < entities.Length; i++)
            {
                if (_oPlayer == entities[i])
                    continue;

                float attackingDistance = GameUtils.getAttackingDistanceTo(_oPlayer, entities[i].m_vPosXZ);
                float distanceToOpponentInTrajectory = GameUtils.distanceToOpponentInTrajectory(_oPlayer, entities[i].m_vPosXZ);

                // The receiver's free space is the distance from them to the nearest player of
                // their rival team.
                float teammateSpace = Utils.distance(
                    entities[i].m_oMyTeam.getRivalTeam().getNearestPlayerToPosition(
                            entities[i].m_vPosXZ).m_vPosXZ, entities[i].m_vPosXZ);

                float toScore = UnityUtils.evaluateTo100(m_oAttackingDistanceToScoreN, attackingDistance);

                float toReceiverDistanceToEnd = UnityUtils.evaluateTo100(
                    m_oReceiverDistanceEndToScoreN, GameUtils.getToFieldEndDistance(entities[i]));
                // The floor of 50 means curve scores of 30 and 40 give 50, while 70 and 40 give
                // 70.
                float targetScore = Mathf.Max(toScore, toReceiverDistanceToEnd, 50f);

                float toRiskTrajectory = UnityUtils.evaluateTo100(m_oTrajectoryDistanceToRiskN, distanceToOpponentInTrajectory);
                float toRiskSpace = UnityUtils.evaluateTo100(m_oTeammateSpaceToRiskN, teammateSpace);
                float riskTarget = (toRiskTrajectory + toRiskSpace) / 2;

                // Example: a target score of 70 with risks of 20 and 40 gives a risk of 30, so the
                // candidate scores 40.
                float calculatedScore = targetScore - riskTarget;
                if (calculatedScore > maxScore)
                {
                    maxScore = calculatedScore;
                    receiver = entities[i];
                }
            }

            return receiver;
        }
    }
}
