/*
 * AI statement that looks for a teammate to receive a forward pass in hurry-up mode. A teammate
 * qualifies when three things hold: it is closer to the team's wanted shot position than the
 * carrier's remaining run, a pass would reach it before the carrier could run into shooting range,
 * and no opponent is too close to the pass line. When one qualifies, the receiver is stored on the
 * HurryUp modifier, where the forward-pass action reads it and clears it.
 */
using UnityEngine;

namespace bounce
{
    [CreateAssetMenu(fileName = "HurryUp_CanPassForward", menuName = "ScriptableObjects/AI/Statements/Party Mode/HurryUp/Can pass forward", order = 1)]
    public class Statement_HurryUp_CanPassForward : AIRuleStatement
    {
        [SerializeField]
        private float m_fMinDistanceBetweenBallAndRival;

        public override Truth onEvaluate(AIRulesAgent _oAgent)
        {
            PlayerEntity oPlayer = _oAgent.m_oPlayer;
            TeamEntity oTeam = oPlayer.m_oMyTeam;
            Vector2 v2ShootPosition = oTeam.WantedShootPosition;
            // The remaining run is the distance to the wanted shot position minus the player's
            // shooting distance. It is squared so it can be compared with teammates' squared
            // distances.
            float fDistanceToShootPosition = Utils.distance(oPlayer.m_vPosXZ, v2ShootPosition) - oPlayer.m_fDistanceToShot;
            float fShootDistanceSquared = fDistanceToShootPosition * fDistanceToShootPosition;
            // The time to reach shooting range at full speed with the ball, sprinting or not; for
            // example 6 units at 4 units/s takes 1.5 s.
            float fMyShotTime = fDistanceToShootPosition / oPlayer.getMaxSpeed(true, oPlayer.isSprinting());
            float fPassTime = oPlayer.m_oStats.PassSpeed;
            bool bTruth = false;

            foreach (PlayerEntity oReceiver in oTeam.m_aoPlayers)
            {
                if (oReceiver != oPlayer)
                {
                    float fDistanceSquared = Utils.sqrDistance(oReceiver.m_vPosXZ, v2ShootPosition);
                    // The pass time compares carrier-to-receiver distance with pass speed; the first
                    // teammate passing every test is stored and wins.
                    if (fDistanceSquared < fShootDistanceSquared &&
                        fMyShotTime > Utils.distance(oPlayer.m_vPosXZ, oReceiver.m_vPosXZ) / fPassTime &&
                        hasPassLine(oPlayer, oReceiver))
                    {
                        (SceneSingleton<PartyManager>.Instance.PartyModifier as HurryUp).ForwardPassTarget = oReceiver;
                        bTruth = true;
                        break;
                    }
                }
            }

            return bTruth;
        }

        private bool hasPassLine(PlayerEntity _oPlayer, PlayerEntity _oReceiver)
        {
            // The line is clear when the nearest opponent to the pass trajectory is farther away
            // than the margin plus the ball radius plus the receiver's contact radius. For example
            // 0.5 + 0.25 + 0.5 = 1.25, so the squared distance must be above 1.5625.
            float fSquaredDistance = GameUtils.distanceToOpponentInTrajectorySqr(_oPlayer, _oReceiver.m_vPosXZ);
            float fCheck = m_fMinDistanceBetweenBallAndRival + GameUtils.ms_oBall.m_fRadius + _oReceiver.m_oStats.m_fContactRadius;
            return fSquaredDistance > fCheck * fCheck;
        }
    }
}
