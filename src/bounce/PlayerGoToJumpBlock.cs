/*
 * Runs an AI player straight at the ball at sprint speed each frame, without evasion, and reports
 * whether a jump block can start from the current spot. A block is allowed only while the ball is
 * not falling, the spot is a valid shot position for the player's team side, and
 * GetJumpBlockShotFinalPosition reports the jump as valid.
 */
using UnityEngine;

namespace bounce
{
    public class PlayerGoToJumpBlock : PlayerBehavior
    {
        public override void update()
        {
            // If the player stands exactly on the ball's XZ position, Unity's normalized returns a
            // zero vector, so the requested direction is zero.
            Vector2 v2Direction = (m_oBall.m_vPosXZ - m_oPlayer.m_vPosXZ).normalized;
            float fMaxSpeed = m_oPlayer.getMaxSpeed(false, true);

            m_oPlayer.updateVelocityStepAtSpeed(v2Direction, fMaxSpeed);
            m_oPlayer.updatePositionStep();
        }

        public bool canStartJumpBlockShot()
        {
            bool bValid = canReachBallHeight(m_oPlayer.m_vPosXZ);
            return bValid;
        }

        private bool canReachBallHeight(Vector2 _v2JumpPosition)
        {
            if (m_oBall.m_v3Velocity.y < 0 || !GameUtils.isValidShotPosition(_v2JumpPosition, m_oPlayer.m_oMyTeam.m_bLeftOrRightSide))
            {
                return false;
            }

            bool bValid;
            Vector3 v3FinalPosition;
            m_oPlayer.GetJumpBlockShotFinalPosition(_v2JumpPosition, out v3FinalPosition, out bValid);

            return bValid;
        }
    }
}
