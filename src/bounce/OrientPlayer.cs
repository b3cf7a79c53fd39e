/*
 * Turns the player each update, either toward the ball or along their velocity, depending on
 * m_bBallOrVelocity, and sets facing-movement mode to match.
 */
using UnityEngine;

namespace bounce
{
    public class OrientPlayer : PlayerBehavior
    {
        public bool m_bBallOrVelocity = false;

        public override void activate()
        {
            base.activate();
            m_oPlayer.setFacingMovement(!m_bBallOrVelocity, null);
        }

        public override void update()
        {
            base.update();

            m_oPlayer.setFacingMovement(!m_bBallOrVelocity, null);
            if (m_bBallOrVelocity)
            {
                m_oPlayer.setWantedForward(Utils.toVector3xz(GameUtils.posXZ(m_oBall) - GameUtils.posXZ(m_oPlayer)), false);
            }
            else
            {
                // Below a squared speed of 0.5 (about 0.71 units per second) the current heading
                // is kept, so near-stationary drift does not spin the player.
                if (m_oPlayer.m_vVelocity.SqrMagnitude() > 0.5f)
                {
                    m_oPlayer.setWantedForward(Utils.toVector3xz(m_oPlayer.m_vVelocity), false);
                }
            }
        }
    }
}
