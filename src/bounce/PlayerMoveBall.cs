/*
 * Drives a player who holds the ball. Activate takes the ball, copies any buffered pass or shot
 * input and disables the collider. Each update first tracks whether the shot button has been
 * released, then returns to plain movement if someone else now owns the ball, and otherwise runs
 * updateMoveBall. For a human, updateMoveBall tries a pass first, then a shot or dunk through
 * checkShot, and only moves the player when neither started. A state validator limits entry to
 * players on teams that are not CPU-only who either hold the ball or are the target of a pass in
 * flight.
 */
using UnityEngine;

namespace bounce
{
    public class PlayerMoveBall : PlayerBehavior
    {
        private Vector2 m_vMoveInput;
        protected bool m_bSprint;
        private bool m_bPassStored;
        private bool m_bShotStored;
        /// <summary>
        /// Null for non-human players. For humans it stays false until the shot input has been seen
        /// released during this activation, then stays true (see updateButtonsReleased).
        /// </summary>
        private bool? m_bWasShotReleased;

        /// <summary>
        /// Guards the low-stamina MoveBallEvent so it is sent at most once per activation.
        /// </summary>
        private bool m_bEventFired;
        private float m_fStartStamina;
        /// <summary>
        /// Armed only when the carry starts at 0.7 stamina or more, so the low-stamina event at
        /// 0.15 only follows a drop from a high level.
        /// </summary>
        private bool m_bCheckFullSprint;
        /// <summary>
        /// Stays set until canShootAfterSteal returns true.
        /// </summary>
        private bool m_bJustStolen; // This bool is used so you can't shoot the ball just after a steal.

        protected override void initialize()
        {
            base.initialize();

            if(m_oState != null)
            {
                // Every transition into this state goes through isTransitionValidHuman. The null
                // check covers a behaviour with no state attached.
                m_oState.setTransitionFromValidator(new ValidTargetStateHandler(isTransitionValidHuman));
            }
        }

        public override void activate()
        {
            base.activate();

            m_oBall.takeBall(m_oPlayer, true);
            m_oPlayer.m_bReceiving = false;
            // The stored flags are copied before being reset on the player, so input buffered
            // before this state still triggers in the first update.
            m_bPassStored = m_oPlayer.isPassStored();
            m_bShotStored = m_oPlayer.isShotStored();
            m_oPlayer.resetPassStored();
            m_oPlayer.resetShotStored();

            m_oPlayer.setFacingMovement(true, null);

            m_fStartStamina = m_oPlayer.GetPlayerStamina();
            m_bEventFired = false;

            // Example: starting at 0.8 stamina arms the check. Starting at 0.6 leaves it off, and
            // no low-stamina event is sent even if stamina later falls to 0.15.
            if (m_fStartStamina >= 0.7f)
            {
                m_bCheckFullSprint = true;
            }
            else
            {
                m_bCheckFullSprint = false;
            }

            SignalBus.AbstractFire(new MoveBallEvent(m_oPlayer.isSprinting(), false));
            FENVERIXUtils.playEvents(m_oPlayer.m_oMoveBallEvent, false);


            // While shooting is locked after a steal, checkShot ignores the shot button. The
            // release tracker restarts as null, so the button must be released and then pressed
            // again to count.
            m_bJustStolen = !m_oPlayer.canShootAfterSteal();
            m_bWasShotReleased = null;

            m_oPlayer.disableCollider();
            m_oPlayer.m_oPlayerBallRotator.setMoveBall(true);
        }

        public override void update()
        {
            base.update();

            // Runs before the ownership check, so release tracking stays current even on the frame
            // the state is left.
            updateButtonsReleased();

            if(m_oBall.PlayerOwner != m_oPlayer)
            {
                m_oPlayer.toMove(false);
            }
            else
            {                
                updateMoveBall();
            }
        }


        /// <summary>
        /// Updates the movement of the player if he has the ball on his hands. 
        /// </summary>
        protected virtual void updateMoveBall()
        {
            // All three must hold: the event has not fired yet, stamina is at or below 0.15, and
            // the check was armed at activation.
            if(!m_bEventFired && m_oPlayer.GetPlayerStamina() <= 0.15f && m_bCheckFullSprint)
            {
                SignalBus.AbstractFire(new MoveBallEvent(m_oPlayer.isSprinting(), true));
                m_bCheckFullSprint = false;
                m_bEventFired = true;
            }


            if (m_oPlayer.isHuman())
            {
                if (m_oPlayer.isMechanicAllowed(eMechanics.PASS))
                {
                    // A press of action1 this frame, or a pass stored before activation, moves to
                    // the pass state and ends the frame. When PASS is not allowed, the stored flag
                    // stays set until the next activation.
                    if (m_oPlayer.getActionDown("action1") || m_bPassStored)
                    {
                        m_oPlayer.toPass();
                        return;
                    }
                }
            }
            else
            {
                // Non-human players leave through toMoveBall(false) without checking shots or
                // moving.
                m_oPlayer.toMoveBall(false); //Going out
                return;
            }

            if (!checkShot())
            {
                updateMove();
            }
        }


        protected bool isTransitionValidCommon(State _oOriginState)
        {
            // Also accepts a player who does not hold the ball yet, as long as the ball is a pass
            // in flight aimed at them.
            return m_oPlayer.hasTheBall() || (m_oBall.BallState == eBallState.Pass && m_oBall.PassTarget == m_oPlayer);
        }


        private bool isTransitionValidHuman(State _oOriginState)
        {
            return !m_oPlayer.m_oMyTeam.isCpuOnlyTeam() && isTransitionValidCommon(_oOriginState);
        }


        private bool checkShot()
        {            
            // While locked, no shot starts and the method returns false, so the player keeps
            // moving. A press is buffered into m_bShotStored only after the button has been
            // released, so a press still held from the steal does not count. Once the lock lifts,
            // a buffered shot fires on the next update.
            if (m_bJustStolen)
            {
                // Check if the shot comes from pressing the action during a steal
                m_bShotStored = m_bShotStored ||
                    (m_bWasShotReleased == true && m_oPlayer.shotPressed());

                if (m_oPlayer.canShootAfterSteal())
                {
                    m_bJustStolen = false;
                }
            }
            // Check if the shot comes from pressing the action
            else if (m_oPlayer.getActionDown("action3") || m_bShotStored)
            {
                // A dunk wins when chooseDunk finds one. Otherwise a shot needs the SHOOT
                // mechanic. The method returns true either way, so movement is skipped that frame
                // even if no transition happened.
                if (m_oPlayer.m_oDunkContainer.chooseDunk(false))
                {
                    m_oPlayer.toDunk();
                }
                else if (m_oPlayer.isMechanicAllowed(eMechanics.SHOOT))
                {
                    m_oPlayer.toShoot();
                }

                return true;
            }

            return false;
        }

        protected void updateMove()
        {
            m_vMoveInput = m_oPlayer.getInputVector();
            m_bSprint = m_oPlayer.isSprinting();
            moveHuman();
        }

        protected void moveHuman()
        {
            if (UnityUtils.isZero(m_vMoveInput) || !m_oPlayer.isMechanicAllowed(eMechanics.MOVE))
            {
                m_oPlayer.showTrail(false);
                m_oPlayer.updateVelocityStepDecelerating(0, m_oPlayer.m_oStats.Deceleration);
            }
            else
            {
                // Target speed scales with stick length. Example: a max speed of 6 and an input of
                // length 0.5 gives 3 along the normalized direction.
                float fMaxSpeed = m_oPlayer.getMaxSpeed(true, m_bSprint);

                m_oPlayer.updateVelocityStepAtSpeed(
                        m_vMoveInput.normalized, fMaxSpeed * m_vMoveInput.magnitude
                    );
                m_oPlayer.showTrail(m_bSprint);
            }

            //Always update position
            m_oPlayer.updatePositionStep(false, false);
        }

        public override void deactivate()
        {
            base.deactivate();
            m_bEventFired = false;
            m_oPlayer.showTrail(false);
            // The collider is disabled again here with 0.5f as the player leaves the ball-carrying
            // state.
            m_oPlayer.disableCollider(0.5f);
            m_oPlayer.m_oPlayerBallRotator.setMoveBall(false);
        }

        protected override bool isPassTargetMarked()
        {
            // Always reports the pass target as marked while carrying. PlayerRebound does so only
            // after a catch.
            return true;
        }

        private void updateButtonsReleased()
        {
            // Latches true the first time a human is seen not pressing shot.
            m_bWasShotReleased = m_oPlayer.isHuman()
                    ? m_bWasShotReleased == true || !m_oPlayer.shotPressed()
                    : (bool?)null;
        }
    }
}
