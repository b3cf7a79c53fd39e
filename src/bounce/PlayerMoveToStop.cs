/*
 * Brings a player to a halt: while velocity is non-zero it decelerates using the stats
 * deceleration and advances position, and it does nothing once stopped.
 */
using UnityEngine;

namespace bounce
{
    public class PlayerMoveToStop : PlayerBehavior
    {
        public override void update()
        {
            base.update();

            if (!UnityUtils.isZero(m_oPlayer.m_vVelocity))
            {
                m_oPlayer.updateVelocityStepDecelerating(0, m_oPlayer.m_oStats.Deceleration);
                m_oPlayer.updatePositionStep(false, false);
            }
        }
    }
}
