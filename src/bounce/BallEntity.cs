/*
 * Simulates the ball along a parabola from its last hit and sweeps a sphere cast over each step to
 * bounce off the ground, board, hoop and players. Those contacts switch the ball between its
 * states: in hands, shot, pass, rebound, free and unblockable. A whole path is predicted up front
 * by running the same step function in prediction mode into a fixed point array, after which the
 * live fields are restored. Catch-point, nearest-point and intersection queries then read that
 * array by time since m_fHitTime. Launches from dunks, deflections, rebounds and scores go through
 * executeShot, which releases the ball, records the toucher and recomputes the prediction. Owner
 * handling, touch history, trails, appearance and special-ball effects make up the rest.
 */
using Sirenix.OdinInspector;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace bounce
{
    public partial class BallEntity : GameEntity
    {
        /// <summary>
        /// Predicted trajectory with one entry per PERIOD after m_fHitTime; index 0 is the position
        /// where the prediction started. resetTrajectory collapses every entry onto the current
        /// position.
        /// </summary>
        [NonSerialized] public Vector3[] m_avPoints = new Vector3[TRAJECTORY_POINT];
        [NonSerialized] public Vector3 m_vJumpHighestPoint = Vector3.zero;
        /// <summary>
        /// Game time when the current prediction was made. Trajectory queries turn GameTime minus
        /// this value into an index.
        /// </summary>
        [NonSerialized] public float m_fHitTime = -1;


        //------------------------------------------------

        // PROPERTIES.
        public eBallState BallState
        {
            get { return m_eBallState; }
            // Setting any state other than Shot hides the active trail. Leaving Pass drops the
            // pass target, so later pass checks never read a stale receiver.
            set
            {
                if (value != eBallState.Shot) hideTrail();
                if (m_eBallState == eBallState.Pass && value != eBallState.Pass) m_oPassTarget = null;
                
                m_eBallState = value;
            }
        }

        public PlayerEntity PlayerOwner
        {
            get { return m_oPlayerOwner; }
        }

        public PlayerEntity PassTarget
        {
            get { return m_oPassTarget; }
            set { m_oPassTarget = value; }
        }

        /// <summary>
        /// The touch history is kept newest first, so index 0 is the most recent toucher.
        /// </summary>
        public PlayerEntity PlayerLastTouched
        {
            get { return m_aoLastPlayerTouched.Count > 0 ? m_aoLastPlayerTouched[0] : null; }
        }

        public bool IsPredictionPresetShoot { set{m_bIsPredictionPresetShoot = value; } }
        public bool IsEvaulatingShootForPreset { set{m_bIsEvaluatingShootForPreset = value; } }
        public bool IsRealShootAsPreset { set { m_bIsRealShootAsPreset = value; } }


        public Vector3 FirstPositionOnHit{
            get {return m_v3FirstPositionOnHit;}
            set {m_v3FirstPositionOnHit = value;}
        }
        public Vector3 VelocityOnFirstBounce {
            get {return m_v3ForceOnFirstBounce;}
            set {m_v3ForceOnFirstBounce = value;}
        }
        public Vector3 TargetShoot {
            get {return m_v3TargetShoot;}
            set {m_v3TargetShoot = value;}
        }
        public PresetPoint.PresetValues ShootPresetValues {
            set {m_oPresetValues = value;}
        }


        public string Animation {
            get { return m_sAnimation; }
            set { m_sAnimation = value; }
        }

        //------------------------------------------------

        public override void Awake()
        {
            base.Awake();

            m_oTransform = transform;

            // Ties the prediction step to the physics step, so trajectory point i lines up with i
            // fixed updates after the hit.
            PERIOD = Time.fixedDeltaTime;

            // Cached once here; later runtime changes to m_fFriction or m_fMass don't reach the
            // parabola until this is recomputed.
            m_fFrictionByMass = m_fFriction / m_fMass;

            GameUtils.ms_oBall = this;

            m_vHitInitialPosition = transform.position;
        }

        public override void lateUpdate()
        {
            base.lateUpdate();

            // Stored for justBounced, which compares the next frame's vertical speed against this
            // value.
            m_v3PreviousVelocity = m_v3Velocity;
        }

        public float getIntensity()
        {
            // Speed as a percentage of m_fMaxIntensitySpeed, capped at 100. With the default of
            // 60, a speed of 30 gives 50.
            return Mathf.Clamp01(m_v3Velocity.magnitude / m_fMaxIntensitySpeed) * 100;
        }

        public float getTimeSinceDribble()
        {
            return GameplayManager.GameTime - m_fDribbledTime;
        }

        /// <summary>
        /// Maps the ball state to the hit type reported to the player. Shot, Rebound and Pass map
        /// to their counterparts; every other state maps to None.
        /// </summary>
        private void setHit(PlayerEntity _oPlayer)
        {
            eHitBall _eHitType;
            switch (BallState)
            {
                case eBallState.Shot: _eHitType = eHitBall.Shot; break;
                case eBallState.Rebound: _eHitType = eHitBall.Rebound; break;
                case eBallState.Pass: _eHitType = eHitBall.Pass; break;
                default:
                    _eHitType = eHitBall.None;
                    break;
            }

            setHit(_eHitType, _oPlayer);
        }

        private void setHit(eHitBall _eHitType, PlayerEntity _oPlayer)
        {
            m_eLastHitType = _eHitType;

            _oPlayer.onHitBall(_eHitType);

            setLastTouched(_oPlayer);
        }

        public void stealHit(PlayerEntity _oPlayer, Vector2 _v2Direction)
        {
            // Relaunches the ball along the XZ direction scaled by 10. The hit type is then set
            // explicitly to Steal instead of being derived from the state.
            GameUtils.shot(this, _oPlayer, _v2Direction.toVector3xz() * 10);

            setHit(eHitBall.Steal, _oPlayer);
        }

        public void deflectHit(PlayerEntity _oPlayer)
        {
            // Reverses the flight, then turns it about the vertical axis by a random angle in
            // m_vDeflectRange. The axis sign follows the sign of -x*z of the reversed velocity.
            // The final y flip restores the original vertical direction, so a falling ball keeps
            // falling.
            m_v3Velocity = m_v3Velocity * -1;

            float _fDegrees = RandomUtils.range(m_vDeflectRange);
            Vector3 _v3RotationAxis = (-m_v3Velocity.x * m_v3Velocity.z < 0) ? Vector3.up : Vector3.down;

            m_v3Velocity = Quaternion.AngleAxis(_fDegrees, _v3RotationAxis) * m_v3Velocity;
            m_v3Velocity.y = -m_v3Velocity.y;

            // Relaunches from the deflected velocity with the prediction recomputed.
            executeShot(_oPlayer, false, true);
        }

        public Vector3 getPositionForFormation()
        {
            // A forced formation position wins. Otherwise the owner's position is used while the
            // ball is held, else the ball's own position.
            return !m_bPositionForcedForFormation ? !m_oPlayerOwner ? transform.position : m_oPlayerOwner.transform.position : m_v3PositionForFormation;
        }

        public void stop()
        {
            m_v3Velocity = Vector3.zero;
            m_vFirstFixedAfterUpdatePosition = transform.position;
            m_vLastCheckedPosition = transform.position;
            // Marks the ball as rolling, so updateStep uses rolling integration, which does
            // nothing at zero speed, instead of replaying the old parabola.
            m_bRolling = true;

            resetTrajectory();
        }

        public void stopAtPosition(Vector3 _position)
        {
            transform.position = _position;

            stop();
        }

        /// <summary>
        /// Motion is cleared and the ball released from any owner before the trajectory and hit
        /// origin are rebased on its unparented position.
        /// </summary>
        public void resetBall()
        {
            stop();
            resetStates();
            activate();
            releaseBall();
            resetTrajectory();
            resetHit(transform.position, Vector3.zero);
            resetFormationPosition();
            m_oJumpBallRoot.SetActive(false);
        }

        public void resetTrajectory()
        {
            // With every point on the current position, trajectory queries return the ball's own
            // spot until a new prediction runs.
            for (int i = 0; i < m_avPoints.Length; i++)
                m_avPoints[i] = transform.position;

            m_iLastPredictedPoint = 0;

            m_iLastPointInsideCourt = 0;
        }

        /// <summary>
        /// Starts a new parabola segment: positions are evaluated from this origin and velocity
        /// with m_fHitTimer counting from zero, and the board/hoop count restarts.
        /// </summary>
        public void resetHit(Vector3 _vPosition, Vector3 _vVelocity)
        {
            m_iHitsOnBoardAndHoop = 0;

            m_vHitInitialPosition = _vPosition;
            m_vHitInitialVelocity = _vVelocity;
            m_fHitTimer = 0;
            m_vLastCheckedPosition = _vPosition;
        }

        public int getCurrentPoint()
        {
            // Index matching the time since the last segment start; for example, 0.1 s at a PERIOD
            // of 0.02 gives point 5. Because m_fHitTimer resets on every contact, this can differ
            // from an index measured from m_fHitTime.
            return Mathf.RoundToInt(m_fHitTimer / PERIOD);
        }

        public Vector3 getRealBallPosAtTime(float _fTimeDif)
        {
            // Evaluates the current segment _fTimeDif seconds ahead of m_fHitTimer, ignoring any
            // contact in between.
            return ParabolaUtils.updateTime(m_vHitInitialPosition, m_vHitInitialVelocity, m_fHitTimer + _fTimeDif, m_fGravity, Vector3.zero, m_fFrictionByMass);
        }

        public Vector3 getBallPosAtTime(float _fTime, float _fMaxHeight = 100f, float _fMinHeight = 0f, bool _bInterpolate = false)
        {
            getBallPosAtTime(ref _fTime, out Vector3 _v3BallPosition, _fMaxHeight, _fMinHeight, _bInterpolate);

            return _v3BallPosition;
        }

        /// <summary>
        /// Returns the first predicted point at or after the lookahead whose height lies within
        /// [_fMinHeight, _fMaxHeight]. _fTime grows by one PERIOD for each rejected point, so on
        /// success it holds that point's lookahead. A negative index returns false, the current
        /// position and time 0.
        /// </summary>
        public bool getBallPosAtTime(ref float _fTime, out Vector3 _vBallPos, float _fMaxHeight = 100f, float _fMinHeight = 0f, bool _bInterpolate = false)
        {
            // For example, 0.5 s since the prediction plus a 0.1 s lookahead at a PERIOD of 0.02
            // gives point 30.
            int _iPoint = Mathf.RoundToInt((GameplayManager.GameTime - m_fHitTime + _fTime) / PERIOD);

            if (_iPoint < 0)
            {
                _vBallPos = transform.position;
                _fTime = 0;
                return false;
            }
            else if (_iPoint > m_iLastPointInsideCourt)
            {
                // Past the in-court part of the path, the ball's own spot is used while it is
                // still inside the court, otherwise the last in-court point. The result reports
                // whether that point's height is in range, and _fTime is left unchanged.
                _vBallPos = SceneSingleton<CourtManager>.Instance.isInsideCourt(transform.position) ? transform.position : m_avPoints[m_iLastPointInsideCourt];
                return m_avPoints[m_iLastPointInsideCourt].y <= _fMaxHeight && m_avPoints[m_iLastPointInsideCourt].y >= _fMinHeight;
            }
            else
            {
                for (int i = _iPoint; i <= m_iLastPointInsideCourt; i++)
                {
                    if (m_avPoints[i].y <= _fMaxHeight && m_avPoints[i].y >= _fMinHeight)
                    {
                        _vBallPos = m_avPoints[i];
                        return true;
                    }

                    _fTime += PERIOD;
                }

                // When no point fits, the time becomes that of the last in-court point measured
                // from the prediction start.
                _fTime = m_iLastPointInsideCourt * PERIOD;
                _vBallPos = m_avPoints[m_iLastPointInsideCourt];

                return false;
            }
        }

        /// <summary>
        /// Scans from the current point for the first point lying at or behind the keeper's facing
        /// line, meaning at least 90 degrees off forward in XZ. It returns the point just before
        /// that one, with time relative to the current point, and falls back to the last in-court
        /// point.
        /// </summary>
        public void getBallPosForGKPenalty(out float _fTime, out Vector3 _vBallPos, PlayerEntity _oGK)
        {
            Vector3 _v3Forward = _oGK.getForward();

            Vector3 _v3PlayerPosition = _oGK.transform.position + _v3Forward * 0;

            Vector2 _v2Forward = _v3Forward.toVector2xz();

            int _iCurrentPoint = getCurrentPoint();

            for (int i = _iCurrentPoint; i <= m_iLastPredictedPoint; i++)
            {
                Vector2 _v2PointDirection = (m_avPoints[i] - _v3PlayerPosition).toVector2xz();

                if (Mathf.Abs(Utils.signedAngle(_v2PointDirection, _v2Forward)) >= 90)
                {
                    int _iPosition = i > _iCurrentPoint ? i - 1 : i;

                    _vBallPos = m_avPoints[_iPosition];
                    _fTime = (_iPosition - _iCurrentPoint) * PERIOD;
                    return;
                }
            }

            _fTime = m_iLastPointInsideCourt * PERIOD;
            _vBallPos = m_avPoints[m_iLastPointInsideCourt];
        }

        /// <summary>
        /// Returns the last in-court point with its time from the prediction start, a zero safe
        /// position and false.
        /// </summary>
        public bool getBallPosAtBasket(out float _fTime, out Vector3 _vBallPos, PlayerEntity _oGK, out Vector3 _vBallPosSafe)
        {
            _vBallPosSafe = Vector3.zero;

            int _iCurrentPoint = getCurrentPoint();

            _fTime = m_iLastPointInsideCourt * PERIOD;
            _vBallPos = m_avPoints[m_iLastPointInsideCourt];

            return false;

        }

        /// <summary>
        /// Finds the point from the current index through the last in-court point that is closest
        /// to _vPoint in XZ, among points whose height lies in the vertical window. _iIndexDelta
        /// then shifts the pick, clamped to the in-court range. The time returned is absolute game
        /// time; -1 means no point qualified or the current index is outside the prediction.
        /// </summary>
        public (Vector3 _v3Position, float _fTime) getNearestPointInTrajectory(Vector3 _vPoint, float _fMinVertical = 0, float _fMaxVertical = 100, int _iIndexDelta = 0)
        {
            int _iCurrentPoint = Mathf.RoundToInt((GameplayManager.GameTime - m_fHitTime) / PERIOD);

            if (_iCurrentPoint > m_iLastPointInsideCourt || _iCurrentPoint < 0)
                return (m_avPoints[m_iLastPointInsideCourt], -1);

            float _fCurrentDistance = float.MaxValue;
            int _iPoint = 0;
            bool _bAnyValid = false;

            for (int i = _iCurrentPoint; i <= m_iLastPointInsideCourt; i++)
            {
                if (!Utils.isBetween(m_avPoints[i].y, _fMinVertical, _fMaxVertical)) continue;

                float _fDistance = Utils.sqrDistanceXZ(_vPoint, m_avPoints[i]);

                if (_fDistance < _fCurrentDistance)
                {
                    _fCurrentDistance = _fDistance;
                    _iPoint = i;
                    _bAnyValid = true;
                }
            }

            if (_bAnyValid)
            {
                _iPoint = Mathf.Clamp(_iPoint + _iIndexDelta, 0, m_iLastPointInsideCourt);

                float _fTime = _iPoint * PERIOD + m_fHitTime;

                return (m_avPoints[_iPoint], _fTime);
            }

            return (m_avPoints[m_iLastPointInsideCourt], -1);
        }

        /// <summary>
        /// Tests each trajectory segment from the current point against a 100-unit XZ ray from
        /// _v2Origin. It returns the start of the first crossing segment with absolute game time,
        /// or the last in-court point and -1 when nothing crosses.
        /// </summary>
        public (Vector3 _v3Position, float _fTime) getIntersectionWithDirection(Vector2 _v2Origin, Vector2 v2Direction)
        {
            int _iCurrentPoint = Mathf.RoundToInt((GameplayManager.GameTime - m_fHitTime) / PERIOD);

            if (_iCurrentPoint < m_iLastPointInsideCourt && _iCurrentPoint >= 0)
            {
                for (int i = _iCurrentPoint; i <= m_iLastPointInsideCourt - 1; i++)
                {
                    if (Utils.isIntersecting(m_avPoints[i].toVector2xz(), m_avPoints[i + 1].toVector2xz(), _v2Origin, _v2Origin + v2Direction * 100, out Vector2 _v2Intersection))
                    {
                        float _fTime = i * PERIOD + m_fHitTime;

                        return (m_avPoints[i], _fTime);
                    }
                }
            }

            return (m_avPoints[m_iLastPointInsideCourt], -1);
        }

        /// <summary>
        /// Returns true whenever a player owns the ball, which makes updateStep skip physics. Until
        /// the ball is forced to the anchor, its local offset shrinks by m_vMoveToZeroSpeed*dt per
        /// call; a 0.5 offset closes in 0.1 s at the default speed of 5.
        /// </summary>
        private bool updateInHands(float _fDT)
        {
            if (!PlayerOwner) return false;

            if (!m_bForcedToZero)
            {
                float _fMagnitude = transform.localPosition.magnitude;
                float _fDistanceToAdvance = m_vMoveToZeroSpeed * _fDT;
                if (_fMagnitude <= _fDistanceToAdvance)
                {
                    m_bForcedToZero = true;
                    transform.localPosition = Vector3.zero;
                }
                else transform.localPosition -= transform.localPosition.normalized * _fDistanceToAdvance;
            }

            // Bounce events fire once each time the held ball dips to radius height and re-arm
            // when it rises above, so a dribble plays one event per floor contact.
            if (transform.position.y <= m_fRadius)
            {
                if (!m_bAnimatedBounceSoundDone)
                {
                    m_bAnimatedBounceSoundDone = true;
                    FENVERIXUtils.playEvents(m_oBounceEvents);
                }
            }
            else m_bAnimatedBounceSoundDone = false;

            return true;
        }

        /// <summary>
        /// Advances the ball by _fDT using either rolling motion or the parabola, then resolves the
        /// nearest contact along the swept step. Prediction mode ignores ownership and skips state
        /// changes, sounds and events. Returns true when this call handled a contact on any layer;
        /// results from the recursive remainder calls are not folded in.
        /// </summary>
        public bool updateStep(float _fDT, bool _bPrediction, int _iMaxBouncesLeft = MAX_BOUNCES)
        {
            if (!_bPrediction && updateInHands(_fDT)) return false;
            if (m_bExternalUpdate) return false;

            Vector3 _v3PositionBeforeIteration = m_vLastCheckedPosition;

            m_fHitTimer += _fDT;

            if (m_bRolling) updateRollingStep(_fDT);
            else
            {
                m_oTransform.position = ParabolaUtils.updateTime(m_vHitInitialPosition, m_vHitInitialVelocity,
                                                                 m_fHitTimer, m_fGravity, Vector3.zero, m_fFrictionByMass);
                // Velocity is the finite difference of this step's travel.
                m_v3Velocity = (m_oTransform.position - _v3PositionBeforeIteration) / _fDT;
            }

            DrawSegment(_v3PositionBeforeIteration, m_oTransform.position, UnityEngine.Color.black, 1f);

            Vector3 _v3Direction = m_oTransform.position - _v3PositionBeforeIteration;
            float _fMagnitude = _v3Direction.magnitude;

            int _iMask = BallState == eBallState.Pass ? LayerManager.ms_iMaskSceneCollisionsPass : LayerManager.ms_iMaskSceneCollisions;

            bool _bHitGround = false;
            m_vLastCheckedPosition = m_oTransform.position;

            int _iMaxHitNumberToEvaluate = 0;

            // The cast starts at the last checked position, so it also covers movement made by
            // rolling or by earlier recursive substeps.
            List<RaycastHit> _loPhysicHits = Physics.SphereCastAll(_v3PositionBeforeIteration, m_fRadius, _v3Direction.normalized, _fMagnitude, _iMask).toList();

            // Sorted by distance so the nearest contact is processed first.
            _loPhysicHits.Sort((RaycastHit oHit1, RaycastHit oHit2) => { return oHit1.distance.CompareTo(oHit2.distance); });

            for (int i = 0; i < _loPhysicHits.Count; i++)
            {
                var _oHitInfo = _loPhysicHits[i];

                // Only one contact is resolved per step. An ignored hit decrements the counter, so
                // the next nearest hit is tried.
                if (_iMaxHitNumberToEvaluate >= 1) continue;

                _iMaxHitNumberToEvaluate++;

                // A sphere cast that starts inside a collider reports distance 0 and a zero point.
                // The step's start position and a random upward-tilted normal are used instead, so
                // the ball is pushed out upward.
                if (_oHitInfo.distance == 0 && _oHitInfo.point == Vector3.zero)
                {
                    _oHitInfo.point = _v3PositionBeforeIteration;
                    _oHitInfo.normal = (Utils.randomDirectionXZ(Vector3.right) + Vector3.up * 1.2f).normalized;
                }


                // Snapshot taken so an ignored hit can be undone completely.
                RaycastHit _oLastHitInfo = m_oLastHitInfo;
                Vector3 _v3LastPosition = m_oTransform.position;
                Vector3 _v3LastVelocity = m_v3Velocity;

                m_oLastHitInfo = _oHitInfo;

                Vector3 _vHitPoint = _oHitInfo.point;

                // Places the ball touching the surface plus m_fBallSkin, so the next cast doesn't
                // start inside the collider.
                m_oTransform.position = _vHitPoint + _oHitInfo.normal * (m_fRadius + m_fBallSkin);

                float _fRestitutionXZ = m_fBounceRestitutionXZ;
                float _fRestitutionY = m_fBounceRestitutionY;
                // Bounciness scales both restitutions; for example, 0.5 turns 0.9/0.7 into
                // 0.45/0.35.
                if (_oHitInfo.collider.material != null)
                {
                    _fRestitutionXZ *= _oHitInfo.collider.material.bounciness;
                    _fRestitutionY *= _oHitInfo.collider.material.bounciness;
                }

                float _fPreviousSpeedY = m_v3Velocity.y;
                float _fPreviousSpeed = m_v3Velocity.magnitude;
                m_v3Velocity = UnityUtils.bounceVelocity(m_v3Velocity, _oHitInfo.normal, _fRestitutionXZ, _fRestitutionY);
                Vector3 _v3VelocityDirection = m_v3Velocity.normalized;

                float _fMaxImpulse = 1;

                bool _bHitIgnored = false;
                if (_oHitInfo.collider.gameObject.layer == LayerManager.ms_iLayerGround)
                {
                    if (!_bPrediction)
                    {
                        // Touching the floor turns a shot, rebound or unblockable flight into a
                        // free ball.
                        if (BallState == eBallState.Shot || BallState == eBallState.Rebound || BallState == eBallState.Unblockable)
                            BallState = eBallState.Free;
                    }

                    // During prediction, after a predicted score, the first floor contact is
                    // saved; the live score branch uses it to size the net movement.
                    if (_bPrediction && m_bScoreInPrediction && !m_bFirstGroundHitRead)
                    {
                        m_v3FirstHitOnFloorAfterScore = m_oTransform.position;
                        m_bFirstGroundHitRead = true;
                    }

                    if (m_v3Velocity.magnitude > 2 && !_bPrediction) SceneSingleton<AudioManager>.Instance.playSoundUnitByName("BallGroundHit");
                    _bHitGround = true;
                    // A shallow impact, with vertical speed above -0.1 by default, switches to
                    // rolling. A harder impact plays the bounce events outside prediction.
                    if (_fPreviousSpeedY > -m_fToRollVelocityY) toRoll(_vHitPoint);
                    else if (!_bPrediction) FENVERIXUtils.playEvents(m_oBounceEvents);

                    // Redirects the post-bounce velocity toward the pass target at the same speed.
                    // If that drops below 1 while the ball arrived at 1 or more, the plain bounce
                    // direction at speed 1 is used instead. The flag is consumed on this first
                    // floor contact.
                    if (m_bIsBouncePass)
                    {
                        m_v3Velocity = ParabolaUtils.getInitialVelocityAtSpeed(m_oTransform.position, m_vTargetAfterBouncePass, m_v3Velocity.magnitude, m_fGravity, Vector3.zero, m_fFrictionByMass, 20);
                        if (m_v3Velocity.magnitude < _fMaxImpulse && _fPreviousSpeed >= _fMaxImpulse)
                        {
                            m_v3Velocity = _v3VelocityDirection * _fMaxImpulse;
                        }

                        m_bIsBouncePass = false;
                    }
                }
                else if (_oHitInfo.collider.gameObject.layer == LayerManager.ms_iLayerBoard)
                {
                    // Board contacts are skipped while the last toucher is passing out of a
                    // rebound, or during a shot that checkOwnSideCollisions flags by the team
                    // side.
                    _bHitIgnored = canCollideWithBoard() ? checkOwnSideCollisions(_oHitInfo.collider.transform) : true;

                    if (!_bHitIgnored)
                    {
                        m_iHitsOnBoard++;
                        m_iHitsOnBoardAndHoop++;

                        if (!_bPrediction)
                        {
                            if (BallState == eBallState.Shot)
                            {
                                // The failed-shot event fires only for the first board contact.
                                // Switching the state to Rebound keeps later contacts from
                                // re-entering this branch.
                                if (m_bFailing)
                                {
                                    if (m_iHitsOnBoard == 1) SignalBus.AbstractFire<FailedShootEvent>(new FailedShootEvent(false, true, PlayerLastTouched));
                                    m_bHitOnBoard = true;
                                }
                                BallState = eBallState.Rebound;
                            }
                            else if (BallState == eBallState.Pass)
                            {
                                passFailed(eBallState.Rebound, true);
                            }
                        }

                        // Keeps a minimum speed of 1 off the board when the ball arrived at 1 or
                        // more.
                        if (m_v3Velocity.magnitude < _fMaxImpulse && _fPreviousSpeed >= _fMaxImpulse)
                        {
                            m_v3Velocity = _v3VelocityDirection * _fMaxImpulse;
                        }

                        if (!_bPrediction)
                        {
                            FENVERIXUtils.playEvents(m_oHitBoardEvents);
                            SceneSingleton<AudioManager>.Instance.playSoundUnitByName("BallBoardHit");
                        }
                    }
                }
                else if (_oHitInfo.collider.gameObject.layer == LayerManager.ms_iLayerHoop)
                {
                    _bHitIgnored = canCollideWithBoard() ? checkOwnSideCollisions(_oHitInfo.collider.transform) : true;

                    if (!_bHitIgnored)
                    {
                        m_iHitsOnHoop++;
                        m_iHitsOnBoardAndHoop++;

                        if (!_bPrediction)
                        {
                            // Any live rim contact clears possession and hides the trail, so a
                            // rimmed shot becomes a loose ball.
                            GameplayManager.Instance.setPossession(null);

                            hideTrail();

                            if (m_v3Velocity.magnitude > 2) SceneSingleton<AudioManager>.Instance.playSoundUnitByName("BallHoopHit");

                            if (m_bFailing)
                            {
                                if (m_iHitsOnHoop == 1) SignalBus.AbstractFire<FailedShootEvent>(new FailedShootEvent(false, true, PlayerLastTouched));
                                m_bHitOnHoop = true;
                            }

                            if (BallState == eBallState.Shot)
                                BallState = eBallState.Rebound;
                            else if (BallState == eBallState.Pass)
                            {
                                passFailed(eBallState.Rebound, true);
                            }
                        }
                    }
                }
                else if (_oHitInfo.collider.gameObject.layer == LayerManager.ms_iLayerPlayers)
                {
                    // Player contacts are skipped only while the ball is passing out of a rebound
                    // and the hit lies within 0.5 XZ units of the segment start. This lets the
                    // rebounder release the ball without hitting themselves.
                    _bHitIgnored = !canCollideWithPlayer(_oHitInfo);

                    if (!_bHitIgnored)
                    {
                        SignalBus.AbstractFire<BallPlayerHitEvent>(new BallPlayerHitEvent());

                        PlayerEntity _oPlayer = _oHitInfo.collider.GetComponentInParent<PlayerEntity>();

                        // setHit derives the hit type from the state before a pass is turned free
                        // on the next line.
                        _oPlayer.avoidGettingBall();

                        setHit(_oPlayer);

                        if (BallState == eBallState.Pass) BallState = eBallState.Free;

                    }
                }

                // Restores the snapshot, so the ignored collider has no effect and the loop moves
                // on to the next hit.
                if (_bHitIgnored)
                {
                    m_oLastHitInfo = _oLastHitInfo;

                    m_oTransform.position = _v3LastPosition;
                    m_v3Velocity = _v3LastVelocity;

                    _iMaxHitNumberToEvaluate--;

                    continue;
                }



                // Bookkeeping for the first board or hoop contact. While a preset is being
                // evaluated, the contact position and velocity are captured. For predicted or real
                // preset shots landing within 0.1 of the stored contact, the segment restarts from
                // the stored values, so repeated shots follow the same path after that contact.
                if (m_bIsEvaluatingShootForPreset && m_iHitsOnBoardAndHoop == 1)
                {
                    m_bIsEvaluatingShootForPreset = false;
                    m_v3FirstPositionOnHit = m_oTransform.position;
                    m_v3ForceOnFirstBounce = m_v3Velocity;
                    resetHit(m_oTransform.position, m_v3Velocity);
                }
                else if (m_bIsPredictionPresetShoot && m_iHitsOnBoardAndHoop == 1)
                {
                    if (Vector3.Distance(transform.position, m_oPresetValues.m_v3PositionOnFirstHit) < 0.1f)
                    {
                        resetHit(m_oPresetValues.m_v3PositionOnFirstHit, m_oPresetValues.m_v3ForceOnFirstBounce);
                    }
                    else
                    {
                        resetHit(m_oTransform.position, m_v3Velocity);
                    }
                    m_bIsPredictionPresetShoot = false;
                }
                else if (m_bIsRealShootAsPreset && !_bPrediction)
                {
                    if (Vector3.Distance(transform.position, m_oPresetValues.m_v3PositionOnFirstHit) < 0.1f)
                    {
                        resetHit(m_oPresetValues.m_v3PositionOnFirstHit, m_oPresetValues.m_v3ForceOnFirstBounce);
                        // The prediction restores the hit velocity from m_v3Velocity, which is the
                        // bounced velocity, so resetHit runs again to reinstate the preset force.
                        calculatePredictionWithCurrentBallSettings();
                        resetHit(m_oPresetValues.m_v3PositionOnFirstHit, m_oPresetValues.m_v3ForceOnFirstBounce);
                    }
                    else
                    {
                        resetHit(m_oTransform.position, m_v3Velocity);
                    }
                    m_bIsRealShootAsPreset = false;
                }
                else
                {
                    // Normal case: the new segment starts from the contact point with the bounced
                    // velocity.
                    resetHit(m_oTransform.position, m_v3Velocity);
                }

                // Simulates the rest of the step after the contact recursively. For example, with
                // _fDT at 0.02 and 40% of the cast length travelled, 0.008 s is used and 0.012 s
                // remains.
                if (_iMaxBouncesLeft > 0)
                {
                    float _fPercentageTravelled = Utils.distance(m_oTransform.position, _v3PositionBeforeIteration) / _fMagnitude;
                    float _fDTApplied = _fDT * _fPercentageTravelled;
                    float _fDTLeft = _fDT - _fDTApplied;
                    updateStep(_fDTLeft, _bPrediction, _iMaxBouncesLeft - 1);
                }
                
                _bHitGround = true;
            }

            // Checks whether the step passed through a hoop; the last argument picks the hoop by
            // the sign of the ball's x.
            if (GameUtils.ballInGoal(_v3PositionBeforeIteration, m_oTransform.position, m_oTransform.position.x < 0))
            {
                // In prediction, the net only damps the velocity and restarts the segment. For
                // example, (4, -6, 2) with 0.6 and 0.65 becomes (1.56, -3.6, 0.78). executeShot
                // also clears the first-ground flag so the next floor contact is stored.
                if (_bPrediction)
                {
                    m_v3Velocity *= m_fSNetRestitution;
                    m_v3Velocity.x *= m_fSXZNetRestitution;
                    m_v3Velocity.z *= m_fSXZNetRestitution;

                    executeShot(null, false, false);
                    resetHit(m_oTransform.position, m_v3Velocity);

                    m_bScoreInPrediction = true;
                }
                else
                {

                    // The scored hoop is taken from the side opposite the last toucher's team
                    // flag. The ring offset at hoop height and the predicted floor hit relative to
                    // the hoop give the two net displacement directions, both scaled by the curve
                    // at the floor-hit distance.
                    Transform _oCurrentHoop = SceneSingleton<CourtManager>.Instance.getHoopTransform(!PlayerLastTouched.m_oMyTeam.m_bLeftOrRightSide);

                    Vector3 _v3HoopShotPosition = m_oTransform.position;
                    _v3HoopShotPosition.y = _oCurrentHoop.position.y;

                    Vector3 _v3TopDisplacementDirection = _v3HoopShotPosition - _oCurrentHoop.position;

                    // Draw top ring collision
                    Debug.DrawLine(_oCurrentHoop.position, _v3HoopShotPosition, Color.yellow, 5);

                    Vector3 _v3FinalPositionProjection = m_v3FirstHitOnFloorAfterScore - _oCurrentHoop.position;
                    _v3FinalPositionProjection.y = m_v3FirstHitOnFloorAfterScore.y;
                    
                    Vector3 _v3FloorProjection = _oCurrentHoop.position;
                    _v3FloorProjection.y = m_v3FirstHitOnFloorAfterScore.y;

                    // Draw final hit collision
                    Debug.DrawLine(_v3FloorProjection, m_v3FirstHitOnFloorAfterScore, Color.yellow, 5);

                    DebugManager.log($"Displacement angle {_v3FinalPositionProjection.normalized.toVector2xz()} with a distance of {_v3FinalPositionProjection.magnitude}", eLogFlags.TALREFEN);

                    SceneSingleton<AudioManager>.Instance.playSoundUnitByName("BallNetHit");

                    bool _bLeftOrRight = PlayerLastTouched.m_oMyTeam.m_bLeftOrRightSide;
                    Vector2 _v2BallDirection = new Vector2(m_v3Velocity.x, m_v3Velocity.z);
                    
                    m_v2TopDisplacement = _v3TopDisplacementDirection.normalized.toVector2xz() * m_oNetMovementIntensityByVelocity.Evaluate(_v3FinalPositionProjection.magnitude);
                    m_v2ScoreHitGroundDisplacement = _v3FinalPositionProjection.normalized.toVector2xz() * m_oNetMovementIntensityByVelocity.Evaluate(_v3FinalPositionProjection.magnitude);
                    
                    // For teams whose side flag is false, every direction is negated.
                    if (!_bLeftOrRight)
                    {
                        _v2BallDirection.x *= -1f;
                        _v2BallDirection.y *= -1f;
                        m_v2TopDisplacement *= -1f;
                        m_v2ScoreHitGroundDisplacement *= -1f;
                    }

                    GameplayManager.Instance.BallScoreAngleEnter = _v2BallDirection.normalized;

                    m_v3Velocity *= m_fSNetRestitution;
                    m_v3Velocity.x *= m_fSXZNetRestitution;
                    m_v3Velocity.z *= m_fSXZNetRestitution;

                    // The score counts unless the ball is held, or the last toucher is dunking and
                    // no more than DUNK_FIX_DISTANCE seconds have passed on m_fHitTimer.
                    PlayerEntity _oLastPlayer = m_aoLastPlayerTouched[0];
                    if (!isInHands())
                    {
                        if (_oLastPlayer == null || !_oLastPlayer.isInDunk() || m_fHitTimer > DUNK_FIX_DISTANCE)
                            m_bScoreIn = true;
                    }

                    // Relaunches with a fresh prediction from the damped velocity, so trajectory
                    // queries follow the ball out of the net.
                    executeShot(null);
                    hideTrail();

                    if (BallState == eBallState.Pass) passFailed(eBallState.Free, true);
                }
            }
            else
            {
                // With no contact this step, a live pass that has moved past its receiver becomes
                // free without clearing possession.
                if (!_bPrediction && BallState == eBallState.Pass && _loPhysicHits.Count == 0 && isBallBeyondPassTarget(_v3PositionBeforeIteration.toVector2xz(), m_oTransform.position.toVector2xz(), _fDT))
                    passFailed(eBallState.Free, false);
            }

            return _bHitGround;
        }

        /// <summary>
        /// Returns true, marking the board or hoop contact as ignored, only during a shot where the
        /// last toucher's team side flag equals whether the collider sits at negative x.
        /// </summary>
        private bool checkOwnSideCollisions(Transform oTransform)
        {
            if (BallState == eBallState.Shot)
            {
                PlayerEntity _oPlayer = m_aoLastPlayerTouched[0];
                if (_oPlayer != null && _oPlayer.m_oMyTeam.m_bLeftOrRightSide == oTransform.position.x < 0)
                    return true;
            }

            return false;
        }

        private bool canCollideWithBoard()
        {
            return !isPassingOnRebound();
        }

        private bool canCollideWithHoop()
        {
            return !isPassingOnRebound();
        }

        private bool canCollideWithPlayer(in RaycastHit _oHitInfo)
        {
            return !isPassingOnRebound() || !isHitCloseInitialPosition(_oHitInfo);
        }

        /// <summary>
        /// True while the ball is held or being passed and the last toucher is in a rebound.
        /// </summary>
        private bool isPassingOnRebound()
        {
            PlayerEntity _oPlayer = PlayerLastTouched;
            return (m_eBallState == eBallState.InHands || m_eBallState == eBallState.Pass)
                && _oPlayer != null && _oPlayer.isInRebound();
        }

        private bool isHitCloseInitialPosition(in RaycastHit _oHitInfo)
        {
            // Squared distance against 0.25, meaning within 0.5 XZ units of the current segment
            // start, which moves on every contact.
            return Utils.sqrDistanceXZ(m_vHitInitialPosition, _oHitInfo.point) <= SQR_MAX_COLLIDER_PASSING;
        }

        /// <summary>
        /// If the target is standing still, the target's signed position along the ball's path from
        /// its previous point is compared with minus the contact radius. If the target is moving,
        /// the code intersects the target's motion segment with the ball's step. No crossing, or a
        /// crossing more than one radius behind the target along its motion, counts as beyond.
        /// </summary>
        private bool isBallBeyondPassTarget(Vector2 _v2PreviousBallPosition, Vector2 _v2CurrentBallPosition, float _fDeltaTime)
        {
            bool _bIsBeyondTarget = false;

            Vector2 _v2PassDirection = (_v2CurrentBallPosition - _v2PreviousBallPosition).normalized;

            Vector2 _v2TargetPosition = m_oPassTarget.m_vPosXZ;
            // Uses the receiver's planned destination while receiving, otherwise the target's
            // position _fDeltaTime ahead.
            Vector2 _v2TargetPositionLastFixedTick = m_oPassTarget.isReceiving() ?
                m_oPassTarget.PlayerReceiving.m_v2PlayerTargetPosition : m_oPassTarget.getPositionInTimeV2(_fDeltaTime);

            Vector2 _v2TargetVelocity = _v2TargetPositionLastFixedTick - _v2TargetPosition;

            float _fRightRadius = m_oPassTarget.m_oStats.m_fContactRadius;

            if (Utils.approximately(_v2TargetVelocity.SqrMagnitude(), 0))
            {
                _bIsBeyondTarget = Math2D.projectPointInLineDistance(_v2TargetPosition, _v2PreviousBallPosition, _v2PassDirection) < -_fRightRadius;
            }
            else
            {
                Vector2? _v2IndicutionPoint = Math2D.getLineIntersection(_v2TargetPosition, _v2TargetPositionLastFixedTick,
                                                                   _v2PreviousBallPosition, _v2CurrentBallPosition);

                _bIsBeyondTarget = (!_v2IndicutionPoint.HasValue || Math2D.projectPointInLineDistance(_v2IndicutionPoint.Value, _v2TargetPosition, _v2TargetVelocity.normalized) < -_fRightRadius);
            }

            return _bIsBeyondTarget;
        }

        private void passFailed(eBallState _eNewState, bool _bShouldSetNullPosession = true)
        {
            BallState = _eNewState;
            if (_bShouldSetNullPosession) GameplayManager.Instance.setPossession(null);
        }

        public void controlledByExternal(bool _bExternal)
        {
            m_bExternalUpdate = _bExternal;
        }

        private float getGameTime()
        {
            return GameplayManager.GameTime;
        }

        /// <summary>
        /// Lifts the ball so that its radius plus skin clears y = 0.
        /// </summary>
        public void assurePositionOverGround()
        {
            if (m_oTransform.position.y < m_fRadius + m_fBallSkin)
                Utils.setPositionY(m_oTransform, m_fRadius + m_fBallSkin);
        }

        /// <summary>
        /// Deceleration comes from the curve at horizontal speed over m_fRollingThresholdSpeed,
        /// times m_fRollingDeceleration; a speed of 2.5 with a threshold of 5 reads the curve at
        /// 0.5. Below a speed of 0.1 (squared 0.01), the ball stops and doesn't move this step.
        /// </summary>
        public void updateRollingStep(float _fDT)
        {
            if (!m_v3Velocity.magnitude.approximately(0))
            {
                float _fDeceleration = m_oVelocityToNormalizedRollingDecelerationMultiplier.Evaluate(m_v3Velocity.toVector2xz().magnitude / m_fRollingThresholdSpeed) * m_fRollingDeceleration;

                m_v3Velocity = m_v3Velocity.applyAcceleration(_fDeceleration, _fDT);

                if (m_v3Velocity.sqrMagnitude < 0.01f) { m_v3Velocity = Vector3.zero; return; }


                m_oTransform.position = m_oTransform.position + m_v3Velocity * _fDT;
            }
        }

        private void toRoll(Vector3 _vPoint)
        {
            m_bRolling = true;
            // Vertical speed is zeroed so rolling stays flat; _vPoint is not read.
            m_v3Velocity.y = 0;
        }

        private float getSpeedXZ()
        {
            return m_v3Velocity.toVector2xz().magnitude;
        }

        public bool isStopped()
        {
            return getSpeedXZ().approximately(0);
        }

        public bool isRolling()
        {
            return m_bRolling;
        }

        public bool justBounced()
        {
            // A floor bounce this frame means falling last frame, rising now and lower than 1
            // unit. It relies on lateUpdate having stored the previous velocity.
            return m_v3PreviousVelocity.y < 0 && m_v3Velocity.y > 0 && transform.position.y < 1f;
        }

        private void DrawPreviousTrajectory()
        {
        }

        private void DrawSegment(Vector3 _v1, Vector3 _v2, Color _oColor, float _fTime = 2f, bool _bAlt = false)
        {
        }

        /// <summary>
        /// Each prediction point not yet found tests the segment from the previous point to this
        /// one. On a match it stores the absolute time, the time since the prediction start and the
        /// position. Needs _iCurrentIndex to be at least 1.
        /// </summary>
        private void CheckPredictionPoints(int _iCurrentIndex)
        {
            for (int i = 0; i < m_aoPoints.Length; i++)
            {
                if (m_aoPoints[i].m_bFound) continue;

                if (m_aoPoints[i].check(m_avPoints[_iCurrentIndex - 1], m_avPoints[_iCurrentIndex], m_v3Velocity))
                {
                    m_aoPoints[i].m_bFound = true;
                    m_aoPoints[i].m_fTime = m_fHitTime + _iCurrentIndex * PERIOD;
                    m_aoPoints[i].m_fTimeSinceHit = _iCurrentIndex * PERIOD;
                    m_aoPoints[i].m_vPosition = m_avPoints[_iCurrentIndex];
                }
            }
        }
        


        //------------------------------------------------

        // STATES.

        public void throwJumpBall(float _fForce)
        {
            // Launches the ball straight up and starts both fill images empty.
            m_v3Velocity = Vector3.up * _fForce;
            executeShot(null, false, true);
            m_oJumpBallRoot.SetActive(true);
            m_aoJumpBallFill[0].fillAmount = 0;
            m_aoJumpBallFill[1].fillAmount = 0;
            BallState = eBallState.Free;
        }

        public void dunked(PlayerEntity _oPlayer)
        {
            // Sends the ball straight down at 10 units per second from its current position.
            m_v3Velocity = Vector3.up * -10;
            executeShot(_oPlayer);

            var _oStats = _oPlayer.getMatchStats();
            if (_oStats != null) _oStats.addValue(eAwardStat.DUNK, 1);

            BallState = eBallState.Unblockable;
            GameplayManager.Instance.setPossession(null);
            m_bScoreIn = true;

            // In party mode, a folded side, picked by whether the dunker's x is positive, cancels
            // the score.
            if (SceneSingleton<GameCommon>.Instance.isPartyMode())
            {
                if (SceneSingleton<PartyManager>.Instance.isFolded(_oPlayer.transform.position.x > 0))
                    m_bScoreIn = false;
            }
        }

        public void dunkFail(PlayerEntity _oPlayer)
        {
            // Takes the XZ direction from the ball toward the player, turns it by a random angle
            // between -30 and 30, tilts it up by 2.5 before normalizing, and applies a random
            // speed of 8 to 12.
            Vector3 _v3Direction = Utils.toVector3xz(Utils.rotateClockwise(GameUtils.posXZ(_oPlayer) - GameUtils.posXZ(this), RandomUtils.range(-30f, 30f)));
            m_v3Velocity = (_v3Direction + Vector3.up * 2.5f).normalized * RandomUtils.range(8f, 12f);
            executeShot(_oPlayer);

            BallState = eBallState.Rebound;
            GameplayManager.Instance.setPossession(null);
        }

        /// <summary>
        /// Common launch path. The preset flag is overwritten on every call, and the owner is
        /// released. The toucher is recorded and their collider disabled for 0.5 s. Then the path
        /// is predicted from the current position and m_v3Velocity.
        /// </summary>
        public void executeShot(PlayerEntity _oPlayer, bool bIsPresetShoot = false, bool _bCalculatePrediction = true)
        {
            m_bIsRealShootAsPreset = bIsPresetShoot;

            releaseBall();

            if (_oPlayer != null)
            {
                setLastTouched(_oPlayer);
                _oPlayer.disableCollider(0.5f);
            }

            if (_bCalculatePrediction) calculatePrediction();

            m_bFirstGroundHitRead = false;

            if (SceneSingleton<DebugManager>.Instance.m_bEnableBallTrajectoryDrawing)
            {
                for (int i = 0; i < m_avPoints.Length; i++) UnityUtils.DrawPoint(m_avPoints[i], 0.2f, UnityEngine.Color.green, 6);
            }
        }

        /// <summary>
        /// Predicts the path and reports whether it scores, replacing the trajectory.
        /// </summary>
        private bool checkSucceedShot()
        {
            calculatePrediction();

            if (SceneSingleton<DebugManager>.Instance.m_bEnableBallTrajectoryDrawing)
            {
                for (int i = 0; i < m_avPoints.Length; i++) UnityUtils.DrawPoint2(m_avPoints[i], 0.2f, Color.white, 6);
            }

            return m_bScoreInPrediction;
        }

        public float getTimeToReachSuccessShot(Vector3 _v3Origin, Vector3 _v3Target)
        {
            Vector2 _v2Direction = _v3Target.toVector2xz() - _v3Origin.toVector2xz();

            return m_oTimeToReachSuccessShot.Evaluate(_v2Direction.magnitude);
        }

        /// <summary>
        /// Picks the velocity that reaches the target in the time the curve gives for the XZ
        /// distance, then runs a full prediction to decide success. This replaces m_v3Velocity, the
        /// hit origin and the trajectory without releasing the ball.
        /// </summary>
        public bool calculateShot(Vector3 _v3Origin, Vector3 _v3Target)
        {
            if (m_bIsEvaluatingShootForPreset) m_v3TargetShoot = _v3Target;

            float _fTime = getTimeToReachSuccessShot(_v3Origin, _v3Target);

            m_v3Velocity = ParabolaUtils.getInitialVelocity(_v3Origin, _v3Target, _fTime, m_fGravity, Vector3.zero, m_fFrictionByMass);

            return checkSucceedShot();
        }

        private void calculatePrediction()
        {
            resetHit(transform.position, m_v3Velocity);
            calculatePredictionWithCurrentBallSettings();
        }

        /// <summary>
        /// Runs updateStep in prediction mode, one PERIOD per point, from the current position and
        /// velocity, then restores the transform and motion fields. It stops once speed reaches
        /// about zero and logs when every step is used without stopping. It fills the points, the
        /// last in-court index, the first floor bounce, the highest point, the prediction points,
        /// the score flag and the board/hoop count.
        /// </summary>
        private void calculatePredictionWithCurrentBallSettings()
        {
            m_bRolling = false;
            m_bHighestPointSaved = false;
            m_fHitTime = getGameTime();

            for (int i = 0; i < m_aoPoints.Length; i++) m_aoPoints[i].reset();

            // Snapshot of everything updateStep changes, restored after the loop.
            Vector3 _v3FinalTransform = transform.position;
            Vector3 _v3FinalHit = m_vHitInitialPosition;
            Vector3 _v3FinalVelocity = m_v3Velocity;
            Quaternion _v3FinalRotation = transform.rotation;
            Vector3 _v3FinalLastChecked = m_vLastCheckedPosition;
            bool _bFinalBouncePass = m_bIsBouncePass;
            bool _bFinalBoardShot = m_bIsBoardShot;
            bool _bGroundHit = false;
            bool _bResult = false;

            m_iLastPointInsideCourt = -1;
            m_iLastPredictedPoint = 0;
            m_fMaxHeight = 0;
            m_bScoreInPrediction = false;
            m_iHitsOnBoard = 0;
            m_iHitsOnHoop = 0;
            m_iHitsOnBoardAndHoop = 0;

            m_avPoints[0] = transform.position;

            for (int i = 1; i < m_avPoints.Length; i++)
            {
                bool _bHitSomething = updateStep(PERIOD, true, MAX_BOUNCES);

                m_avPoints[i] = transform.position;

                m_fMaxHeight = Mathf.Max(m_fMaxHeight, m_avPoints[i].y);

                // Only the first exit from the court is recorded; a path that starts outside the
                // court never sets it here.
                if (m_iLastPointInsideCourt == -1 && !SceneSingleton<CourtManager>.Instance.isInsideCourt(m_avPoints[i]) &&
                    SceneSingleton<CourtManager>.Instance.isInsideCourt(m_avPoints[i - 1]))
                {
                    m_iLastPointInsideCourt = i - 1;
                }

                if (_bHitSomething && !_bGroundHit &&
                    m_oLastHitInfo.collider.gameObject.layer == LayerManager.ms_iLayerGround)
                {
                    m_vFirstBounce = transform.position.toVector2xz();
                    m_vFirstBounce = transform.position.toYAt(0);
                    _bGroundHit = true;
                }

                float _fHeight = m_avPoints[i].y;
                // The jump highest point is the first point within 0.25 of m_fMaxReachableHeight.
                // If none is found, the fallback below takes the last point within 0.01 of the
                // maximum height.
                if (!m_bHighestPointSaved && Utils.approximately(_fHeight, m_fMaxReachableHeight, 0.25f))
                {
                    m_vJumpHighestPoint = m_avPoints[i];
                    m_bHighestPointSaved = true;
                }

                CheckPredictionPoints(i);

                // The prediction ends once the ball stops; this index bounds the keeper search and
                // the gizmo drawing.
                if (Utils.approximately(m_v3Velocity.magnitude, 0))
                {
                    m_v3Velocity = Vector3.zero;
                    m_iLastPredictedPoint = i;
                    _bResult = true;
                    break;
                }
            }

            if (!_bResult)
            {
                Debug.Log($"executeShot: Couldn't predict all the points. Ball Speed: {m_v3Velocity.print()}");
            }

            if (!m_bHighestPointSaved)
                for (int i = 0; i < m_avPoints.Length; i++)
                    if (Utils.approximately(m_fMaxHeight, m_avPoints[i].y, 0.01f))
                        m_vJumpHighestPoint = m_avPoints[i];

            transform.position = _v3FinalTransform;
            m_vHitInitialPosition = _v3FinalHit;
            transform.rotation = _v3FinalRotation;
            // Current and hit velocity both get the launch velocity and m_fHitTimer restarts, so
            // live simulation replays the parabola the prediction used.
            m_v3Velocity = m_vHitInitialVelocity = _v3FinalVelocity;
            m_vLastCheckedPosition = _v3FinalLastChecked;
            m_bIsBouncePass = _bFinalBouncePass;
            m_bIsBoardShot = _bFinalBoardShot;
            m_fHitTimer = 0;
            m_bIsEvaluatingShootForPreset = false;
            // The simulated board and hoop count survives here, while the live counters restart at
            // zero.
            m_iLastSimulationHitsOnBoardAndHoop = m_iHitsOnBoard + m_iHitsOnHoop;
            m_iHitsOnBoardAndHoop = 0;
            m_iHitsOnBoard = 0;
            m_iHitsOnHoop = 0;
            m_bRolling = false;

            // If the ball never left the court, queries run up to the stop point, which stays 0
            // when the loop never stopped.
            if (m_iLastPointInsideCourt == -1) m_iLastPointInsideCourt = m_iLastPredictedPoint;
        }

        /// <summary>
        /// Time is the XZ distance over horizontal speed; 3 units at 6 units per second evaluates
        /// the parabola at 0.5 s. A distance of zero or less returns the origin.
        /// </summary>
        public Vector3 calculateShotPositionAtDistance(Vector3 _v3Origin, Vector3 _v3Target, float _fDistanceXZ)
        {
            Vector2 _v2Direction = _v3Target.toVector2xz() - _v3Origin.toVector2xz();

            float _fTime = m_oTimeToReachSuccessShot.Evaluate(_v2Direction.magnitude);
            Vector3 _v3Velocity = ParabolaUtils.getInitialVelocity(_v3Origin, _v3Target, _fTime, m_fGravity, Vector3.zero, m_fFrictionByMass);


            float _fCalculateTime = _fDistanceXZ > 0 ? _fDistanceXZ / _v3Velocity.toVector2xz().magnitude : 0;
            return ParabolaUtils.updateTime(_v3Origin, _v3Velocity, _fCalculateTime, m_fGravity, Vector3.zero, m_fFrictionByMass);
        }

        public Vector3 calculateShotPositionAtDistance(float _fDistanceXZ)
        {

            // Horizontal speed comes from the current velocity, but the evaluation starts from the
            // current segment's start.
            float _fCalculateTime = _fDistanceXZ > 0 ? _fDistanceXZ / m_v3Velocity.toVector2xz().magnitude : 0;
            return ParabolaUtils.updateTime(m_vHitInitialPosition, m_vHitInitialVelocity, _fCalculateTime, m_fGravity, Vector3.zero, m_fFrictionByMass);
        }

        public void executeBoardShot(PlayerEntity _oPlayer = null)
        {
            // Set before executeShot so the prediction snapshot keeps it.
            m_bIsBoardShot = true;
            executeShot(_oPlayer);
        }

        public void dunkRebound(Vector3 _ballPosition, Vector3 _ringPointCollision)
        {
            stopAtPosition(_ballPosition);

            // The launch direction points from the ring contact to the ball. It is tilted by a
            // random angle of up to 20 degrees about its cross product with a copy whose y is
            // replaced by the ring height, then scaled by a random thrust between the minimum and
            // maximum.
            Vector3 ringToBallDirection = (_ballPosition - _ringPointCollision).normalized;

            if (SceneSingleton<DebugManager>.Instance.m_bEnableBallTrajectoryDrawing)
                Debug.DrawLine(_ringPointCollision, _ringPointCollision + ringToBallDirection.normalized, Color.red, 1);

            Vector3 yProjection = ringToBallDirection;
            yProjection.y = _ringPointCollision.y;

            if (SceneSingleton<DebugManager>.Instance.m_bEnableBallTrajectoryDrawing)
                Debug.DrawLine(_ringPointCollision, _ringPointCollision + yProjection.normalized, Color.blue, 1);

            Vector3 axis = Vector3.Cross(ringToBallDirection, yProjection);
            if (SceneSingleton<DebugManager>.Instance.m_bEnableBallTrajectoryDrawing)
                Debug.DrawLine(_ringPointCollision, _ringPointCollision + axis.normalized, Color.green, 1);

            Vector3 crossRotatedDirection = Quaternion.AngleAxis(UnityEngine.Random.Range(-20f, 20f), axis) * ringToBallDirection;
            if (SceneSingleton<DebugManager>.Instance.m_bEnableBallTrajectoryDrawing)
                Debug.DrawLine(_ringPointCollision, _ringPointCollision + crossRotatedDirection.normalized, Color.yellow, 1);

            float randomThrust = UnityEngine.Random.Range(m_fMinReboundThrust, m_fMaxReboundThrust);

            m_v3Velocity = crossRotatedDirection * randomThrust;
            executeShot(null);

        }

        private void StartSquash(Vector3 v3HitPosition, Vector3 v3ImpactVelocity)
        {
            // Impacts slower than 2.5 give no squash.
            if (v3ImpactVelocity.magnitude < 2.5f) return;

            m_v3LastSquashedPoint = v3HitPosition;

            DebugManager.log("StartSquash: v3HitPosition: " + v3HitPosition.ToString(), eLogFlags.TALREFEN);

            Vector3 _v3HitLocalPosition = this.transform.InverseTransformPoint(v3HitPosition);

            m_oBallSquash.localScale = Vector3.one;
            // Puts the squash pivot on the sphere surface in the hit direction, facing the centre.
            // The visuals are reparented under it, so scaling the pivot flattens the ball against
            // the contact point.
            m_oBallSquash.localPosition = _v3HitLocalPosition * (m_fRadius / _v3HitLocalPosition.magnitude);

            m_oBallSquash.transform.LookAt(this.transform);

            m_oBallViusalsParent.SetParent(m_oBallSquash, true);
            m_oSquashCoroutine = StartCoroutine(SquashEffect());

            DebugManager.log($"The squash point has a magnitude of {m_oBallSquash.localPosition.magnitude}", eLogFlags.TALREFEN);
        }

        /// <summary>
        /// Scales toward (1.3, 1.3, 0.8) over SQUASH_TIME_TO_MAX_SQUASH, then back toward one until
        /// 0.35 s in total. The second blend's t is elapsed time over 0.35, so it begins near 0.57
        /// rather than at zero.
        /// </summary>
        private IEnumerator SquashEffect()
        {
            float fElapsedTime = 0;

            while (fElapsedTime < SQUASH_TIME_TO_MAX_SQUASH)
            {
                fElapsedTime += Time.deltaTime;
                float fT = fElapsedTime / SQUASH_TIME_TO_MAX_SQUASH;

                m_oBallSquash.localScale = Vector3.Lerp(Vector3.one, new Vector3(1.3f, 1.3f, 0.8f), fT);

                yield return null;
            }

            const float _fTotalTime = 0.35f;
            while (fElapsedTime < _fTotalTime)
            {
                fElapsedTime += Time.deltaTime;
                float fT = fElapsedTime / _fTotalTime;

                Vector3 _newScale = Vector3.Lerp(new Vector3(1.3f, 1.3f, 0.8f), Vector3.one, fT);
                m_oBallSquash.localScale = _newScale;

                yield return null;
            }
        }

        //------------------------------------------------

        // CALLBACKS.

        public PredictionPoint getHighestPredictionPoint()
        {
            // Returns the first point flagged m_bGetHighestIfNotFound, or the default value when
            // no point is flagged.
            return m_aoPoints.toList().Find((PredictionPoint oPoint) => { return oPoint.m_bGetHighestIfNotFound; });
        }

        //------------------------------------------------

        // HELPERS.

        public bool isInHands()
        {
            return PlayerOwner != null;
        }

        /// <summary>
        /// resetBall runs first, so a held ball starts clean. With _bForceToZero false, the ball
        /// keeps its world offset and updateInHands glides it to the anchor.
        /// </summary>
        public void takeBall(PlayerEntity _oPlayer, bool _bForceToZero = false)
        {
            resetBall();

            BallState = eBallState.InHands;
            m_oPlayerOwner = _oPlayer;
            _oPlayer.onTakeBall();

            setLastTouched(_oPlayer);

            transform.SetParent(_oPlayer.m_oBallAnchor, true);

            m_bForcedToZero = _bForceToZero;
            if (_bForceToZero) transform.localPosition = Vector3.zero;
        }

        public void releaseBall()
        {
            // The owner is notified before being cleared; scale is reset to one after unparenting.
            if (m_oPlayerOwner != null)
            {
                m_oPlayerOwner.onReleaseBall();
                m_oPlayerOwner = null;
            }

            transform.SetParent(null);
            transform.localScale = Vector3.one;
        }

        public void leaveBall()
        {
            if (PlayerOwner != null)
            {
                // Shoots the ball in a short drop in front of and below the owner over 0.3 s,
                // before releasing it.
                GameUtils.shotTime(this, PlayerOwner, PlayerOwner.transform.position + PlayerOwner.getForward() + Vector3.down, 0.3f);
            }

            releaseBall();
        }

        /// <summary>
        /// A player who touches the ball twice in a row isn't added again. A new toucher goes to
        /// the front, and the list is trimmed by dropping the oldest entry past the cap. The
        /// position is refreshed on every call.
        /// </summary>
        private void setLastTouched(PlayerEntity _oPlayer)
        {
            if (_oPlayer == null) return;

            if (m_aoLastPlayerTouched.Count == 0 || m_aoLastPlayerTouched[0] != _oPlayer)
            {
                m_aoLastPlayerTouched.Insert(0, _oPlayer);
                if (m_aoLastPlayerTouched.Count > m_iMaxCountLastTouchedPlayers)
                    m_aoLastPlayerTouched.RemoveAt(m_iMaxCountLastTouchedPlayers);
            }

            m_vLastPlayerTouchedPosition = GameUtils.posXZ(_oPlayer);
        }

        /// <summary>
        /// Returns the most recent toucher from the given team, or null.
        /// </summary>
        public PlayerEntity getLastPlayerTouched(TeamEntity _oTeam)
        {
            for (int _iPlayerIndex = 0; _iPlayerIndex < m_aoLastPlayerTouched.Count; _iPlayerIndex++)
            {
                if (m_aoLastPlayerTouched[_iPlayerIndex] != null && m_aoLastPlayerTouched[_iPlayerIndex].m_oMyTeam == _oTeam)
                {
                    return m_aoLastPlayerTouched[_iPlayerIndex];
                }
            }

            return null;
        }

        public void setAppearance(string _sId)
        {
            setAppearance(m_oBallsParent, _sId);
        }

        /// <summary>
        /// Activates only the children whose UnlockableAsset id equals _sId. When both ids are null
        /// or empty, the child counts as the default and is activated. Every child is expected to
        /// carry the component.
        /// </summary>
        public static void setAppearance(Transform _oBallVisual, string _sId)
        {
            for (int _iChildIndex = 0; _iChildIndex < _oBallVisual.childCount; _iChildIndex++)
            {
                Component _oChild = _oBallVisual.GetChild(_iChildIndex);
                UnlockableAsset _oAsset = _oChild.GetComponent<UnlockableAsset>();

                string _sPrefabId = _oAsset.m_sID;
                bool _bIsActive;
                bool _bIsDefault(string _s) => Utils.isNullOrEmpty(_s);

                if (_bIsDefault(_sPrefabId) && _bIsDefault(_sId))
                {
                    _bIsActive = true;
                }
                else
                {
                    _bIsActive = _sPrefabId.Equals(_sId);
                }

                _oChild.gameObject.SetActive(_bIsActive);
            }
        }

        /// <summary>
        /// Both this and setNormal reapply the saved ball appearance after playing their events.
        /// </summary>
        public void setStandardBall()
        {
            FENVERIXUtils.playEvents(m_oSetStandardBall);
            setAppearance(SaveManager.saveData.m_sBallId);
        }

        public void setLiveBall()
        {
            FENVERIXUtils.playEvents(m_oSetLiveBall);
        }

        public void setNormal()
        {
            FENVERIXUtils.playEvents(m_oSetNormal);
            setAppearance(SaveManager.saveData.m_sBallId);
        }

        public void boomPrepare()
        {
            FENVERIXUtils.playEvents(m_oBoomBallPrepare);
        }

        public void boomActivate(bool stun = false)
        {
            SignalBus.AbstractFire<BombBallEvent>(new BombBallEvent(stun));
            FENVERIXUtils.playEvents(m_oBoomBallActivate);
        }

        public void shockPrepare()
        {
            FENVERIXUtils.playEvents(m_oShockBallPrepare);
        }

        public void shockActivate()
        {
            SignalBus.AbstractFire<ElectroBurstEvent>(new ElectroBurstEvent());
            FENVERIXUtils.playEvents(m_oShockBallActivate);
        }

        public void liveBallPrepare()
        {
            FENVERIXUtils.playEvents(m_oLiveBallPrepare);
        }

        public void liveBallActivate(bool isInHands = false)
        {
            SignalBus.AbstractFire<LiveBallEvent>(new LiveBallEvent(isInHands));
            FENVERIXUtils.playEvents(m_oLiveBallActivate);
        }

        public void showBall(bool _bValue)
        {
            gameObject.SetActive(_bValue);
            SceneSingleton<InGameUI>.Instance.showFakeShadow(_bValue);
        }

        //------------------------------------------------

        // DEBUG.

        private void OnDrawGizmos()
        {
            if (!m_bDebugState) return;

            Gizmos.color = Color.blue;
            Gizmos.DrawWireSphere(m_vFirstBounce, 0.3f);
            Gizmos.color = Color.green;
            Gizmos.DrawWireSphere(m_vJumpHighestPoint, 0.25f);
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(m_vTargetAfterBouncePass, 0.2f);
            Gizmos.color = Color.magenta;
            // Draws the predicted points up to, but not including, m_iLastPredictedPoint.
            Gizmos.DrawLineStrip(m_avPoints.AsSpan(0, m_iLastPredictedPoint), false);
        }

        //------------------------------------------------

        // CHECKS.

        public bool isGoaltending()
        {
            // In Shot, the ball counts as goaltending while descending; in Rebound, while over the
            // hoop; in any other state, whenever the ball is not in play.
            switch (BallState)
            {
                case eBallState.Shot: return m_v3Velocity.y < 0;
                case eBallState.Rebound: return GameUtils.isPositionOverHoop(transform.position);
                default:
                    return !GameplayManager.Instance.BallInPlay;
            }
        }

        //------------------------------------------------

        // FORMATION.

        public void forceFormationPosition(Vector3 _vPosition)
        {
            // getPositionForFormation returns this position until resetFormationPosition clears
            // the flag, which resetBall also does.
            m_bPositionForcedForFormation = true;
            m_v3PositionForFormation = _vPosition;
        }

        public void resetFormationPosition()
        {
            m_bPositionForcedForFormation = false;
        }

        public bool isSafeToEnd()
        {
            // Safe only outside Shot and Rebound, with no pending score, and with no owner who is
            // dunking or shooting.
            return BallState != eBallState.Shot && BallState != eBallState.Rebound && !m_bScoreIn &&
                (!PlayerOwner || (!PlayerOwner.isInDunk() && !PlayerOwner.isInShoot()));
        }

        /// <summary>
        /// Switching to another index hides and deactivates the old trail before the new one's
        /// particles play and its trail renderers emit. Calling again with the visible index does
        /// nothing.
        /// </summary>
        public void showTrail(int _iIndex)
        {
            if (!m_bTrailVisible || m_iCurrentTrail != _iIndex)
            {
                if (m_iCurrentTrail != _iIndex)
                    hideTrail(true);

                if (!m_bTrailVisible)
                {
                    m_iCurrentTrail = _iIndex;
                    m_aoTrails[m_iCurrentTrail].SetActive(true);
                    foreach (ParticleSystem _oPs in m_aoTrails[m_iCurrentTrail].GetComponentsInChildren<ParticleSystem>())
                    {
                        _oPs?.Play();
                    }
                    foreach (TrailRenderer _oTrail in m_aoTrails[m_iCurrentTrail].GetComponentsInChildren<TrailRenderer>())
                    {
                        _oTrail.emitting = true;
                    }
                    m_bTrailVisible = true;
                }
            }
        }

        /// <summary>
        /// Does nothing unless a trail is visible. It stops and clears the current trail's
        /// particles and stops emission, and deactivates the object only when forced.
        /// </summary>
        public void hideTrail(bool _bForce = false)
        {
            if (m_bTrailVisible)
            {
                m_bTrailVisible = false;
                foreach (ParticleSystem _oPs in m_aoTrails[m_iCurrentTrail].GetComponentsInChildren<ParticleSystem>())
                {
                    _oPs?.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
                }
                foreach (TrailRenderer _oTrail in m_aoTrails[m_iCurrentTrail].GetComponentsInChildren<TrailRenderer>())
                {
                    _oTrail.emitting = false;
                }

                if (_bForce) m_aoTrails[m_iCurrentTrail].SetActive(false);
            }
        }

        /// <summary>
        /// Unlike hideTrail, particles stop emitting without being cleared, every trail is
        /// deactivated, and the index returns to 0.
        /// </summary>
        public void hideTrails()
        {
            for (int i = 0; i < m_aoTrails.Count; i++)
            {
                foreach (ParticleSystem _oPs in m_aoTrails[i].GetComponentsInChildren<ParticleSystem>())
                {
                    _oPs?.Stop(true, ParticleSystemStopBehavior.StopEmitting);
                }
                foreach (TrailRenderer _oTrail in m_aoTrails[i].GetComponentsInChildren<TrailRenderer>())
                {
                    _oTrail.emitting = false;
                }
                m_aoTrails[i].SetActive(false);
            }
            m_bTrailVisible = false;
            m_iCurrentTrail = 0;
        }
    }
}
