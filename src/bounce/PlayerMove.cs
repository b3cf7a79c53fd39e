using UnityEngine;
using Rewired;

namespace bounce
{
    /// <summary>
    /// Free-movement state for a player without the ball. CPU players hand off to formation or ball
    /// handling, while human players read actions first and move only when no action fired.
    /// </summary>
    public class PlayerMove : PlayerBehavior
    {
        public override void activate()
        {
            base.activate();

            // A CPU player never stays here. It leaves right away for ball handling or formation
            // following.
            if (m_oPlayer.isCpuControlled())
            {
                if (m_oPlayer.hasTheBall())
                {
                    m_oPlayer.toMoveBall(false);
                }
                else
                {
                    m_oPlayer.toFollowFormation();
                }
            }
            else
            {
                // A human player enters ball handling only when they own the ball and it is held,
                // not when they are merely its last owner while it is in flight.
                if (m_oBall.PlayerOwner == m_oPlayer && m_oBall.BallState == eBallState.InHands)
                {
                    m_oPlayer.toMoveBall(false);
                }                
            }

        }

        public override void update()
        {
            base.update();

            // CPU players are sent back to formation on every frame, so nothing below runs for
            // them.
            if (m_oPlayer.isCpuControlled())
            {
                m_oPlayer.toFollowFormation();
            }
            else
            {
                // An action that changed state must skip movement, or the player would also move
                // during the frame they leave this state.
                if (!checkInputActions())
                {
                    updateMovement();
                }
            }
        }

        /// <summary>
        /// Returns true when a state change was requested. The steal input has priority over the
        /// jump input, and within each branch the first matching case wins.
        /// </summary>
        public bool checkInputActions()
        {
            bool bChanged = false;

            if (m_oPlayer.getStealInput())
            {
                // The steal button does something different when a teammate holds the ball. It
                // tries a dunk and never tries a steal or intercept in that case.
                if (m_oBall.isInHands() && m_oBall.PlayerOwner.m_oMyTeam == m_oPlayer.m_oMyTeam)
                {
                    if (m_oPlayer.m_oDunkContainer.chooseDunk(false))
                    {
                        bChanged = true;
                        m_oPlayer.toDunk();
                    }

                } else if (checkSteal() && m_oPlayer.isMechanicAllowed(eMechanics.STEAL))
                {
                    bChanged = true;
                    m_oPlayer.toSteal();                   
                }
                else if (checkIntercept() && m_oPlayer.isMechanicAllowed(eMechanics.INTERCEPT))
                {
                    bChanged = true;
                    m_oPlayer.toIntercept();
                }
            }
            else if (m_oPlayer.getJumpInput())
            {
                // The jump cases run from most to least specific: rebound, block a shot, block a
                // dunk, then a free jump. The free jump goes to the same block-shot state, so it
                // fires whenever JUMP is allowed.
                if (m_oBall.BallState == eBallState.Rebound && m_oPlayer.isMechanicAllowed(eMechanics.REBOUND))
                {
                    bChanged = true;
                    m_oPlayer.toRebound();
                } else if(checkRivalShoot() && m_oPlayer.isMechanicAllowed(eMechanics.JUMP))
                {
                    bChanged = true;
                    m_oPlayer.toJumpBlockShot();
                } else if(checkRivalDunk() && m_oPlayer.isMechanicAllowed(eMechanics.JUMP))
                {
                    bChanged = true;

                    m_oPlayer.toJumpBlockDunk();
                } else if (m_oPlayer.isMechanicAllowed(eMechanics.JUMP))
                {
                    //NOTE: First addition so that jumps can be made freely at the start of a new possession.
                    bChanged = true;
                    m_oPlayer.toJumpBlockShot();
                }
            }

            return bChanged;
        }

        /// <summary>
        /// Checks if a rival has the ball and therefore, the player can steal it.
        /// </summary>
        /// <returns>True, if the ball is available for steal.</returns>
        private bool checkSteal()
        {
            if (StateMachineSingleton<GameplayManager>.Instance.m_bDisableSteal)
            {
                return false;
            }

            if (!StateMachineSingleton<GameplayManager>.Instance.BallInPlay)
            {
                return false;
            }

            return m_oBall.isInHands() && m_oBall.PlayerOwner.m_oMyTeam != m_oPlayer.m_oMyTeam;
        }

        /// <summary>
        /// Checks if a pass with the ball is in progress so the player can intercept it.
        /// </summary>
        /// <returns>True, if the ball is currently pass in progress.</returns>
        private bool checkIntercept()
        {
            if (StateMachineSingleton<GameplayManager>.Instance.m_bDisableIntercept)
            {
                return false;
            }

            if (!StateMachineSingleton<GameplayManager>.Instance.BallInPlay)
            {
                return false;
            }

            return m_oBall.BallState == eBallState.Pass;
        }

        /// <summary>
        /// Checks if one of the rival players is shooting in order to jump to block it.
        /// </summary>
        /// <returns>True, if some rival player is in shoot.</returns>
        private bool checkRivalShoot()
        {
            // A ball already in the Shot state counts even if its owner is on the player's team or
            // is null.
            bool existsRivalShoot = m_oBall.PlayerOwner != null && (m_oBall.PlayerOwner.m_oMyTeam != m_oPlayer.m_oMyTeam) && m_oBall.PlayerOwner.isInShoot();
            bool existsShot = (m_oBall.BallState == eBallState.Shot);
            return existsRivalShoot || existsShot;
        }

        /// <summary>
        /// Checks if one of the rival players is dunking in order to jump to block it.
        /// </summary>
        /// <returns>True, if some rival player is in dunk.</returns>
        private bool checkRivalDunk()
        {
            bool existsRivalDunk = m_oBall.PlayerOwner != null && (m_oBall.PlayerOwner.m_oMyTeam != m_oPlayer.m_oMyTeam) && m_oBall.PlayerOwner.isInDunk();
            // This also tests for the Shot state, so any shot in flight makes this true. Because
            // the shot check runs first, a shot in flight never reaches the dunk block.
            bool existsDunkAttempt = (m_oBall.BallState == eBallState.Shot);

            return existsRivalDunk || existsDunkAttempt;
        }

        public void updateMovement()
        {
            Vector2 vInput = m_oPlayer.getInputVector();

            if (UnityUtils.isZero(vInput) || !m_oPlayer.isMechanicAllowed(eMechanics.MOVE))
            {
                m_oPlayer.updateVelocityStepDecelerating();
            }
            else
            {
                bool bSprint = m_oPlayer.isSprinting();

                m_oPlayer.showTrail(bSprint);

                // The stick magnitude scales the speed. For example, a max of 6 with a half-tilted
                // stick gives 3.
                float fMaxSpeed = m_oPlayer.getMaxSpeedWithoutBall(bSprint) * vInput.magnitude;

                if (GameUtils.isGoingToBall(m_oPlayer, vInput))
                {
                    // When heading toward the ball, the direction is swapped for a dodging path,
                    // but the speed still comes from the original input magnitude.
                    vInput = (GameUtils.getTargetDodging(m_oPlayer, GameUtils.ms_oBall.m_vPosXZ) - GameUtils.posXZ(m_oPlayer)).normalized;
                }

                m_oPlayer.updateVelocityStepAtSpeed(vInput.normalized, fMaxSpeed);
            }

            //Always update position
            m_oPlayer.updatePositionStep(true, true);

            //Check if the player can get the loose ball
            if (m_oPlayer.checkTransitionsToMoveBall())
            {
                // Runs after the position update, so the pickup check uses this frame's new
                // position.
                m_oPlayer.toMoveBall(false);
            }
        }

        public override void deactivate()
        {
            base.deactivate();

            m_oPlayer.showTrail(false);
            // Clears the trail and the defense animation flags so they do not carry into the next
            // state.
            m_oPlayer.m_oUpdateAnimationVariables.setDefense(false, false);
        }
    }
}
