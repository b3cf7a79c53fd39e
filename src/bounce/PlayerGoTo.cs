/*
 * Drives a player toward a point on the ground plane each frame, steering around other players
 * unless told not to, and decides what the player does on arrival. The three public entry points
 * set trip flags and then hand off to goToInner, which resets per-trip state, resolves the speed
 * and switches the player into this behavior's state. update reads those flags every frame:
 * whether to brake at the goal, whether a final facing is pending, and whether arrival leads to
 * idle, a callback or plain movement. activate and deactivate set and clear the AI sprint flag for
 * trips started by runTo.
 */
using UnityEngine;

namespace bounce
{
    public class PlayerGoTo : PlayerBehavior
    {
        /// <summary>
        /// Base radius for arrival; with obstacles considered it is passed through
        /// EvasionUtils.getMinRadiusOccupationAware, and the radius that call returns is used
        /// instead.
        /// </summary>
        private const float ARRIVAL_RADIUS = 0.1f;

        public OrientToTarget m_oOrientToTarget = null;

        /// <summary>
        /// Passed to updateVelocityToPoint so the player slows to a stop at the goal; only
        /// goToAndWait sets it.
        /// </summary>
        private bool m_bArriveStopped = false;
        /// <summary>
        /// Goal on the XZ plane; goToInner drops the Y component of the requested destination.
        /// </summary>
        private Vector2 m_vDestination;
        private float m_fMaxSpeed = 0;
        /// <summary>
        /// One-shot facing request; setForward clears it, and goToInner also clears it, so
        /// setFinalForward must be called after starting the trip.
        /// </summary>
        private bool m_bFinalForward;
        private Vector3 m_vFinalForward;
        private bool m_bIgnoreObstacles;
        private bool m_bGoToIdleOnArrival;
        /// <summary>
        /// Set only by runTo; also decides the speed in goToInner and which flag activate and
        /// deactivate touch.
        /// </summary>
        private bool m_bSprint;

        /// <summary>
        /// Invoked only when the trip does not end in idle, so goToAndWait never runs a callback.
        /// </summary>
        private System.Action m_oOnArrivalCallback;

        /// <summary>
        /// Overwritten by every entry point; while true, update may switch the player to ball
        /// handling on any frame.
        /// </summary>
        [System.NonSerialized]
        public bool m_bAllowTouchBall = true;

        public Vector2 Destination
        {
            get { return m_vDestination; }
        }

        public override void activate()
        {
            base.activate();

            // m_bSprint has already been set by whichever entry point started the trip, since each
            // one assigns it before goToInner changes state.
            if (m_bSprint)
            {
                m_oPlayer.m_bAISprint = true;
            }
        }

        public void goToAndWait(Vector3 _vDestination, bool _bAllowTouchBall, float _fMaxSpeed = -1, bool _bOrientWithVelocity = true, bool _bIgnoreObstacles = false)
        {
            m_bSprint = false;
            m_bArriveStopped = true;
            m_bGoToIdleOnArrival = true;
            m_oOnArrivalCallback = null;
            goToInner(_vDestination, _bAllowTouchBall, _fMaxSpeed, _bOrientWithVelocity, _bIgnoreObstacles);
        }

        public void goTo(Vector3 _vDestination, bool _bAllowTouchBall, float _fMaxSpeed = -1, bool _bOrientWithVelocity = true, bool _bIgnoreObstacles = false, System.Action _oOnArrivalCallback = null)
        {
            m_bSprint = false;
            m_bArriveStopped = false;
            m_bGoToIdleOnArrival = false;
            m_oOnArrivalCallback = _oOnArrivalCallback;
            goToInner(_vDestination, _bAllowTouchBall, _fMaxSpeed, _bOrientWithVelocity, _bIgnoreObstacles);
        }

        public void runTo(Vector3 _vDestination, bool _bAllowTouchBall, float _fMaxSpeed = -1, bool _bOrientWithVelocity = true, bool _bIgnoreObstacles = false, System.Action _oOnArrivalCallback = null)
        {
            m_bSprint = true;
            m_bArriveStopped = false;
            m_bGoToIdleOnArrival = false;
            m_oOnArrivalCallback = _oOnArrivalCallback;
            goToInner(_vDestination, _bAllowTouchBall, _fMaxSpeed, _bOrientWithVelocity, _bIgnoreObstacles);
        }

        /// <summary>
        /// m_bSprint must already hold its trip value here, because the default speed lookup passes
        /// it to getMaxSpeed. For example, runTo with the default -1 asks for the sprint maximum,
        /// while a request of 3 moves at 3 regardless.
        /// </summary>
        private void goToInner(Vector3 _vDestination, bool _bAllowTouchBall, float _fMaxSpeed = -1, bool _bOrientWithVelocity = true, bool _bIgnoreObstacles = false)
        {
            initialize();
            m_bFinalForward = false;
            m_bIgnoreObstacles = _bIgnoreObstacles;
            m_vDestination = UnityUtils.toVector2xz(_vDestination);
            // A positive requested speed is used as given; the default of -1 always resolves to
            // the player's maximum.
            m_fMaxSpeed = _fMaxSpeed > 0 ? _fMaxSpeed : m_oPlayer.getMaxSpeed(m_oPlayer.hasTheBall(), m_bSprint);
            m_bAllowTouchBall = _bAllowTouchBall;

            // Turned back on because setForward may have disabled it during a previous trip.
            m_oOrientToTarget.BodyOrientationEnabled = true;

            m_oPlayer.changeState(m_oState, null, false, false);
        }

        public void setFinalForward(Vector3 _vFinalForward)
        {
            m_bFinalForward = true;
            m_vFinalForward = _vFinalForward;
        }

        public override void update()
        {
            base.update();

            // The clamped goal is copied before evasion can move it, so the speed multiplier can
            // compare the adjusted target with the intended one.
            Vector2 v2LimitedPosition = m_oPlayer.getLimitedTargetPosition(m_vDestination, false);
            Vector2 v2OriginalDesination = v2LimitedPosition;

            PlayerEntity poMinDistPlayer = null;
            bool bHasGoodPoint = false;

            if (!m_bIgnoreObstacles)
            {
                // When this returns true, braking at the goal is switched off below and arrival is
                // ignored for this frame.
                bHasGoodPoint = EvasionUtils.getBestPointAroundPlayers(m_oPlayer, v2LimitedPosition, 0.025f, out v2LimitedPosition, out poMinDistPlayer);
            }

            float fArrivedRadius = m_bIgnoreObstacles ? ARRIVAL_RADIUS : EvasionUtils.getMinRadiusOccupationAware(m_oPlayer, v2LimitedPosition, ARRIVAL_RADIUS);

            bool bArrived = m_oPlayer.updateVelocityToPoint(GameUtils.posXZ(m_oPlayer), v2LimitedPosition, m_fMaxSpeed, m_bArriveStopped && !bHasGoodPoint, fArrivedRadius);
            // Applied after updateVelocityToPoint so it scales the velocity just computed; with
            // obstacles ignored the nearest player stays null.
            m_oPlayer.m_vVelocity *= EvasionUtils.getEvasionSpeedMultiplier(m_oPlayer, poMinDistPlayer, v2LimitedPosition, v2OriginalDesination);

            bArrived &= !bHasGoodPoint;
            // The position step runs before arrival handling, so the frame that arrives still
            // moves the player.
            m_oPlayer.updatePositionStep();

            // The facing can be applied before arrival once the player is within the
            // occupation-aware radius, grown from 0.5, of the true destination rather than the
            // evaded point; setForward clears the flag so this happens once.
            if (m_bFinalForward && GameUtils.distanceXZ(m_oPlayer, m_vDestination) < EvasionUtils.getMinRadiusOccupationAware(m_oPlayer, v2LimitedPosition, 0.5f))
            {
                setForward();
            }

            // On arrival, idle takes priority over the callback, and move is the fallback when
            // neither applies.
            if (bArrived)
            {
                if (m_bFinalForward)
                {
                    setForward();
                }

                m_oPlayer.stop(false);

                if (m_bGoToIdleOnArrival)
                {
                    m_oPlayer.toIdle(false);
                }
                else if (m_oOnArrivalCallback != null)
                {
                    m_oOnArrivalCallback();
                }
                else
                {
                    m_oPlayer.toMove(false);
                }
            }

            // Checked every frame, even on a frame that already handled arrival.
            if (m_bAllowTouchBall && m_oPlayer.checkTransitionsToMoveBall())
            {
                m_oPlayer.toMoveBall(false);
            }
        }

        public override void deactivate()
        {
            base.deactivate();

            if (m_bSprint)
            {
                m_oPlayer.m_bAISprint = false;
            }
        }

        /// <summary>
        /// Body orientation is disabled so OrientToTarget does not steer the body away from the
        /// wanted forward set next.
        /// </summary>
        private void setForward()
        {
            m_bFinalForward = false;
            m_oOrientToTarget.BodyOrientationEnabled = false;
            m_oPlayer.setWantedForward(m_vFinalForward);
        }
    }
}
