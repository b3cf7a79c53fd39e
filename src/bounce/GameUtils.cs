/*
 * Helpers for a ball game's player, ball and court logic, written as extension and static methods
 * over the game's entities. There are distance and nearest-player queries against points, segments
 * and circles; ball-launch helpers that pick a target and velocity and then call executeShot; pass
 * setup that predicts where the receiver will be; and checks for scoring, shot validity and
 * position clamping around the hoops. Much of the ball code reads the static ms_oBall, so that
 * field must be set before any ball-related helper runs. getTargetDodging depends on
 * distanceToOpponentInTrajectoryCheap writing m_oOpponentFound first, so those two share state and
 * run in a fixed order. Court geometry comes from SceneSingleton<CourtManager> and team sides from
 * TeamEntity.m_bLeftOrRightSide.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using System.Collections.Generic;
using Random = System.Random;
using UnityEngine.SceneManagement;
using Rewired;
using UnityEngine.EventSystems;
using TMPro;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;

namespace bounce
{
    public static class GameUtils
    {
        /// <summary>
        /// The shared ball used by every ball distance, touch, pass and hoop helper below; each of
        /// them dereferences it without a null check, so it must be assigned before they are
        /// called.
        /// </summary>
        public static BallEntity ms_oBall = null;
        /// <summary>
        /// Scratch result written by distanceToOpponentInTrajectoryCheap with the rival nearest a
        /// point along the path, and read straight after by getTargetDodging; any call in between
        /// overwrites it.
        /// </summary>
        public static PlayerEntity m_oOpponentFound = null;
        /// <summary>
        /// Floor applied by limitSpeed and limitVelocity.
        /// </summary>
        const float MINIMUM_SPEED = 1.75f;
        /// <summary>
        /// Number of random targets shotSuccess and shotFail try before falling back to a forced
        /// target.
        /// </summary>
        const int MAX_TRIES = 5;


        // ------------------------------------------------------
        // gameplay refactor
        // ------------------------------------------------------
        public static Vector2 posXZ(this GameEntity _o)
        {
            // Uses the entity's transform, unlike m_vPosXZ, which is a stored field.
            return Utils.posXZ(_o.transform);
        }

        /// <summary>
        /// Linear blend where _v.x is the value at 0 and _v.y the value at 100; for example (2, 6)
        /// at 25 gives (6*25 + 2*75) * 0.01 = 3. Percentages outside 0–100 extrapolate, so callers
        /// can pass the result of clamp100 first.
        /// </summary>
        public static float interpolate100(this Vector2 _v, float _fPercentage100)
        {
            return (_v.y * _fPercentage100 + _v.x * (100 - _fPercentage100)) * 0.01f;
        }

        public static float clamp100(this float _f)
        {
            return Mathf.Clamp(_f, 0, 100);
        }

        /// <summary>
        /// Returns the smallest squared distance from any player to the segment, or float.MaxValue
        /// when the array is empty.
        /// </summary>
        public static float getSqrDistanceFromSegmentToPlayer(Vector2 _vP1, Vector2 _vP2, PlayerEntity[] _aoPlayers)
        {
            float fDist = float.MaxValue;
            for (int i = 0; i < _aoPlayers.Length; ++i)
            {
                float fNewDist = Utils.getSqrDistanceToSegment(_aoPlayers[i].m_vPosXZ, _vP1, _vP2);
                if (fNewDist < fDist)
                {
                    fDist = fNewDist;
                }
            }
            return fDist;
        }

        /// <summary>
        /// Rebuilds the line as a circle in its local XY plane, offset from its localPosition. The
        /// point count grows with radius and is capped at 128; a radius of 1 gives about PI /
        /// sin(PI/128) ≈ 128 points and a radius of 0.5 about 64.
        /// </summary>
        public static void calculateCircle(this LineRenderer _oLine, float _fRadius)
        {
            const float fMAX_SPACING = Mathf.PI / 128.0f;

            // A radius of zero or less gives zero points, so the loop below never runs and the 360
            // / iPoints step is never evaluated.
            int iPoints = (int)Mathf.Clamp(Mathf.PI * (_fRadius / Mathf.Sin(fMAX_SPACING)), 0, 128);

            _oLine.positionCount = iPoints;

            float fAngle = 0.0f;
            for (int i = 0; i < _oLine.positionCount; i++)
            {
                float x = Mathf.Sin(Mathf.Deg2Rad * fAngle) * _fRadius;
                float y = Mathf.Cos(Mathf.Deg2Rad * fAngle) * _fRadius;

                _oLine.SetPosition(i, _oLine.transform.localPosition + new Vector3(x, y, 0));

                // The angle is stepped in degrees, and the loop converts it to radians, so the
                // last point stops one step short of closing the circle.
                fAngle += (360.0f / iPoints);
            }
        }

        /// <summary>
        /// Maps a 0–100 percentage to 0–1 through UnityUtils.map, so 50 becomes 0.5.
        /// </summary>
        public static float map100To1(this float _f)
        {
            return UnityUtils.map(_f, 0, 100, 0, 1);
        }

        /// <summary>
        /// Tests each rival against a chain of circles placed along _vDirection from the player.
        /// Circle j is centered at playerPos + _vDirection * _afDistanceToCenter[j] with radius
        /// _afRadius[j], so the two arrays must be the same length or longer. Because the direction
        /// is not normalized here, centers scale with its length. Among the rivals inside any
        /// circle, the one nearest the player is returned, or null if none is inside.
        /// </summary>
        public static PlayerEntity nearestRivalCircles(this PlayerEntity _oPlayer, Vector2 _vDirection, float[] _afRadius, float[] _afDistanceToCenter)
        {
            Vector2 vPlayerPos = _oPlayer.m_vPosXZ;
            PlayerEntity[] aoRivals = _oPlayer.m_oMyTeam.getRivalTeam().m_aoPlayers;

            float fMinorDistance = Mathf.Infinity;
            int iIndex = -1;

            for (int i = 0; i < aoRivals.Length; ++i)
            {
                for (int j = 0; j < _afRadius.Length; ++j)
                {
                    Vector2 vPositionToCheckFromPlayer = vPlayerPos + _vDirection * _afDistanceToCenter[j];

                    float fSqrRadius = _afRadius[j] * _afRadius[j];
                    // Compares squared distances to avoid a square root; fSqrRadius is the
                    // matching squared radius.
                    if (Utils.sqrDistance(aoRivals[i].m_vPosXZ, vPositionToCheckFromPlayer) < fSqrRadius)
                    {
                        float fDist = Utils.sqrDistance(vPlayerPos, aoRivals[i].m_vPosXZ);
                        if (fMinorDistance > fDist)
                        {
                            fMinorDistance = fDist;
                            iIndex = i;
                            // Once a rival is inside a circle its distance to the player is the
                            // same for every other circle, so the remaining circles can be
                            // skipped.
                            break;
                        }
                    }
                }
            }

            if (iIndex != -1)
            {
                return aoRivals[iIndex];
            }

            return null;
        }

        /// <summary>
        /// Single-circle form of nearestRivalCircles, built from one-element arrays.
        /// </summary>
        public static PlayerEntity nearestRivalCircle(this PlayerEntity _oPlayer, Vector2 _vDirection, float _fRadius, float _fDistanceToCenter)
        {
            return nearestRivalCircles(_oPlayer, _vDirection, new float[] { _fRadius }, new float[] { _fDistanceToCenter });
        }

        /// <summary>
        /// Linear scan of the rival team by squared XZ distance; returns null only when the rival
        /// team has no players.
        /// </summary>
        public static PlayerEntity getNearestRival(this PlayerEntity _oPlayer)
        {
            PlayerEntity[] aoRivals = _oPlayer.m_oMyTeam.getRivalTeam().m_aoPlayers;

            float fMinorDistance = Mathf.Infinity;
            int iIndex = -1;

            for (int i = 0; i < aoRivals.Length; ++i)
            {
                float fDist = Utils.sqrDistance(_oPlayer.m_vPosXZ, aoRivals[i].m_vPosXZ);
                if (fMinorDistance > fDist)
                {
                    fMinorDistance = fDist;
                    iIndex = i;
                }

            }

            if (iIndex != -1)
            {
                return aoRivals[iIndex];
            }
            return null;
        }

        /// <summary>
        /// Falls back to 100 when no rival exists, so callers comparing against a threshold treat
        /// "no rival" as far away.
        /// </summary>
        public static float distanceToNearestRival(this PlayerEntity _oPlayer)
        {
            PlayerEntity oRival = _oPlayer.getNearestRival();
            if (oRival != null)
            {
                return _oPlayer.distance(oRival);
            }

            return 100;
        }


        /// NEAREST PLAYER UTILS
        public static PlayerEntity getNearestRivalToSegment(this PlayerEntity _oPlayer, Vector3 _v3StartPoint, Vector3 _v3EndPoint, float _fTimeOffset, out float _fNearestSqrDistanceToSegment, out Vector3 _v3ProjectedPointInSegment)
        {

            // 3D overload, which also reports where on the segment the nearest rival projects. The
            // rival array is copied into a list for the shared routine.
            return getNearestPlayerToSegment(Utils.toList(_oPlayer.m_oMyTeam.getRivalTeam().m_aoPlayers), _v3StartPoint, _v3EndPoint, _fTimeOffset, out _fNearestSqrDistanceToSegment, out _v3ProjectedPointInSegment);
        }
        /// <summary>
        /// Returns the player closest to the segment and fills both outs from that player. The
        /// direction and length are computed once and passed down so each player's test avoids
        /// recomputing them. With an empty list the result is null, the distance stays Infinity and
        /// the projected point is Vector3.zero.
        /// </summary>
        public static PlayerEntity getNearestPlayerToSegment(List<PlayerEntity> _aoPlayers, Vector3 _v3StartPoint, Vector3 _v3EndPoint, float _fTimeOffset, out float _fNearestSqrDistanceToSegment, out Vector3 _v3ProjectedPointInSegment)
        {
            PlayerEntity oNearestPlayer = null;
            _fNearestSqrDistanceToSegment = Mathf.Infinity;
            _v3ProjectedPointInSegment = Vector3.zero;

            Vector3 v3Direction = _v3EndPoint - _v3StartPoint;
            Vector3 v3NormalizedDirection = v3Direction.normalized;
            float fLength = v3Direction.magnitude;

            foreach (PlayerEntity oPlayer in _aoPlayers)
            {
                Vector3 v3CurrentProjectionPointInSegment;
                // A positive _fTimeOffset makes the test use each player's predicted position that
                // far ahead, not the current one.
                float fDist = oPlayer.getSqrDistanceToSegment(_v3StartPoint, _v3EndPoint, v3NormalizedDirection, fLength, _fTimeOffset, out v3CurrentProjectionPointInSegment);
                if (_fNearestSqrDistanceToSegment > fDist)
                {
                    _fNearestSqrDistanceToSegment = fDist;
                    _v3ProjectedPointInSegment = v3CurrentProjectionPointInSegment;

                    oNearestPlayer = oPlayer;
                }
            }

            return oNearestPlayer;
        }

        /// <summary>
        /// 2D form; returns only the squared distance, not a projected point.
        /// </summary>
        public static PlayerEntity getNearestRivalToSegment(this PlayerEntity _oPlayer, Vector2 _v2StartPoint, Vector2 _v2EndPoint, float _fTimeOffset, out float _fNearestSqrDistanceToSegment)
        {
            return getNearestPlayerToSegment(Utils.toList(_oPlayer.m_oMyTeam.getRivalTeam().m_aoPlayers), _v2StartPoint, _v2EndPoint, _fTimeOffset, out _fNearestSqrDistanceToSegment);
        }

        /// <summary>
        /// Same scan as the 3D version, but on XZ positions with no projected point; null and
        /// Infinity on an empty list.
        /// </summary>
        public static PlayerEntity getNearestPlayerToSegment(List<PlayerEntity> _aoPlayers, Vector2 _v2StartPoint, Vector2 _v2EndPoint, float _fTimeOffset, out float _fNearestSqrDistanceToSegment)
        {

            PlayerEntity oNearestPlayer = null;
            _fNearestSqrDistanceToSegment = Mathf.Infinity;

            Vector2 v2Direction = _v2EndPoint - _v2StartPoint;
            Vector2 v2NormalizedDirection = v2Direction.normalized;
            float fLength = v2Direction.magnitude;

            foreach (PlayerEntity oPlayer in _aoPlayers)
            {

                float fDist = oPlayer.getSqrDistanceToSegment(_v2StartPoint, _v2EndPoint, v2NormalizedDirection, fLength, _fTimeOffset);

                if (_fNearestSqrDistanceToSegment > fDist)
                {
                    _fNearestSqrDistanceToSegment = fDist;

                    oNearestPlayer = oPlayer;
                }
            }

            return oNearestPlayer;
        }

        /// <summary>
        /// Scans every player known to GameplayManager, both teams, skipping _oIgnoredPlayer, which
        /// is typically the passer or ball holder; null if no other player exists.
        /// </summary>
        public static PlayerEntity getNearestPlayerToSegment(Vector2 _v2StartPoint, Vector2 _v2EndPoint, float _fTimeOffset, in PlayerEntity _oIgnoredPlayer, out float _fNearestSqrDistanceToSegment)
        {
            PlayerEntity oNearestPlayer = null;
            _fNearestSqrDistanceToSegment = Mathf.Infinity;

            Vector2 v2Direction = _v2EndPoint - _v2StartPoint;
            Vector2 v2NormalizedDirection = v2Direction.normalized;
            float fLength = v2Direction.magnitude;

            foreach (PlayerEntity oPlayer in StateMachineSingleton<GameplayManager>.Instance.GetPlayerEntities())
            {

                if (_oIgnoredPlayer == oPlayer) continue;
                float fDist = oPlayer.getSqrDistanceToSegment(_v2StartPoint, _v2EndPoint, v2NormalizedDirection, fLength, _fTimeOffset);

                if (_fNearestSqrDistanceToSegment > fDist)
                {
                    _fNearestSqrDistanceToSegment = fDist;

                    oNearestPlayer = oPlayer;
                }

            }
            return oNearestPlayer;
        }


        /// <summary>
        /// Finds the first player standing in the way of a straight move from source to target. A
        /// player counts only if their projection onto the move lies strictly between the two ends
        /// and their perpendicular distance is under _fMinimumDistanceToRadius plus their contact
        /// radius. Among those, the one whose projection is nearest the source wins. For example,
        /// with source (0,0), target (10,0), margin 0.5 and contact radius 0.5, a player at (4,0.8)
        /// projects to 4 and lies 0.8 &lt; 1.0 away, so they block unless someone projects before
        /// 4. _fTimeOffset is accepted here.
        /// </summary>
        public static PlayerEntity getOccluderPlayer(List<PlayerEntity> _oPlayers, Vector2 _v2SourcePosition, Vector2 _v2TargetPosition, float _fMinimumDistanceToRadius, float _fTimeOffset = 0.0f)
        {
            PlayerEntity Result = null;

            var vTotalMove = _v2TargetPosition - _v2SourcePosition;
            float fTotalDistance = vTotalMove.magnitude;

            var vTotalMoveNormalized = vTotalMove.normalized;
            float fLowestDistance = Mathf.Infinity;

            foreach (var P in _oPlayers)
            {
                var vPlayerPos = P.m_vPosXZ;
                float fMinimumDistance = _fMinimumDistanceToRadius + P.m_oStats.m_fContactRadius;

                float fProjectedDistanceForPoint = Math2D.projectPointInLineDistance(vPlayerPos, _v2SourcePosition, vTotalMoveNormalized);

                // The condition checks projection range first, then whether this player is nearer
                // the source than the best so far, and only then the squared perpendicular
                // distance, compared against the squared combined radius.
                if (fProjectedDistanceForPoint > 0 && fProjectedDistanceForPoint < fTotalDistance && fLowestDistance > fProjectedDistanceForPoint && Utils.sqrDistance(vPlayerPos, _v2SourcePosition + vTotalMoveNormalized * fProjectedDistanceForPoint) < fMinimumDistance * fMinimumDistance)
                {
                    fLowestDistance = fProjectedDistanceForPoint;
                    Result = P;
                }
            }

            return Result;
        }

        /// <summary>
        /// Uses the predicted position when _fTimeOffset is positive, otherwise the stored XZ
        /// position, and delegates the point-segment math to Math2D.
        /// </summary>
        public static float getSqrDistanceToSegment(this PlayerEntity _oPlayer, Vector2 _v2StartPoint, Vector2 _v2EndPoint, Vector2 _v2SegmentDirection, float _fSegmentLength, float _fTimeOffset)
        {
            return Math2D.getSqrDistanceToSegment(_fTimeOffset > 0 ? _oPlayer.getPositionInTimeV2(_fTimeOffset) : _oPlayer.m_vPosXZ, _v2StartPoint, _v2EndPoint, _v2SegmentDirection, _fSegmentLength);
        }

        /// <summary>
        /// 3D variant, which uses the transform position or getPositionInTimeV3; the projection
        /// point is returned through the out parameter and the result is the squared distance from
        /// the player to it.
        /// </summary>
        public static float getSqrDistanceToSegment(this PlayerEntity _oPlayer, Vector3 _v3StartPoint, Vector3 _v3EndPoint, Vector2 _v2SegmentDirection, float _fSegmentLength, float _fTimeOffset, out Vector3 _v3ProjectedPointInSegment)
        {
            Vector3 v3PlayerPosition = _fTimeOffset > 0 ? _oPlayer.getPositionInTimeV3(_fTimeOffset) : _oPlayer.transform.position;
            _v3ProjectedPointInSegment = Math3d.ProjectPointOnLineSegment(_v3StartPoint, _v2SegmentDirection, _v2SegmentDirection, _fSegmentLength, v3PlayerPosition);

            return Utils.sqrDistance(_v3ProjectedPointInSegment, v3PlayerPosition);
        }


        /// <summary>
        /// Two players are rivals when their team references differ, so it compares objects, not
        /// team indices.
        /// </summary>
        public static bool isRival(this PlayerEntity _oP1, PlayerEntity _oP2)
        {
            return _oP1.m_oMyTeam != _oP2.m_oMyTeam;
        }

        public static bool isRival(this PlayerEntity _oP1, TeamEntity _oTeam)
        {
            return _oP1.m_oMyTeam != _oTeam;
        }

        /// <summary>
        /// Raises any value under MINIMUM_SPEED (1.75) to it; 0.5 becomes 1.75 and 3 stays 3.
        /// </summary>
        public static float limitSpeed(float _fValue)
        {
            if (_fValue < MINIMUM_SPEED)
            {
                return MINIMUM_SPEED;
            }
            return _fValue;
        }

        /// <summary>
        /// Keeps the direction but lifts the length to MINIMUM_SPEED. A zero vector normalizes to
        /// zero in Unity, so it stays zero instead of gaining a direction.
        /// </summary>
        public static Vector2 limitVelocity(Vector2 _vVelocity)
        {
            if (_vVelocity.magnitude < MINIMUM_SPEED)
            {
                return _vVelocity.normalized * MINIMUM_SPEED;
            }
            return _vVelocity;
        }


        /// <summary>
        /// True when AIManager's expected ball owner is this exact player.
        /// </summary>
        public static bool isPredictedOwner(this PlayerEntity _oPlayer)
        {
            return SceneSingleton<AIManager>.Instance.getExpectedPlayerOwner() == _oPlayer;
        }
        /// <summary>
        /// Maps team index 0 to ePredictedPossession.Team1 and index 1 to Team2; any other index or
        /// possession value gives false.
        /// </summary>
        public static bool belongsTo(this ePredictedPossession _iPossession, PlayerEntity _oPlayer)
        {
            if (_oPlayer.m_oMyTeam.m_iTeamIndex == 0 && _iPossession == ePredictedPossession.Team1)
            {
                return true;
            }
            else if (_oPlayer.m_oMyTeam.m_iTeamIndex == 1 && _iPossession == ePredictedPossession.Team2)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Keeps the target unless the cheap trajectory check finds a rival within 0.5 of the
        /// straight path. In that case the target moves to a point beside that rival, 0.5 to the
        /// side and 0.25 beyond them toward the original target, with the side chosen by the sign
        /// of the angle between player→rival and rival→target.
        /// </summary>
        public static Vector2 getTargetDodging(this PlayerEntity _oPlayer, Vector2 _vTarget)
        {
            Vector2 vBetDir = _vTarget - _oPlayer.m_vPosXZ;

            if (_oPlayer.distanceToOpponentInTrajectoryCheap(vBetDir.normalized, vBetDir.magnitude) < 0.5f)
            {
                // m_oOpponentFound was set by distanceToOpponentInTrajectoryCheap on the line
                // above, so this must stay directly after that call.
                Vector2 vDirectPlayerToTarget = _vTarget - m_oOpponentFound.m_vPosXZ;
                vDirectPlayerToTarget.Normalize();

                if (Utils.signedAngle(m_oOpponentFound.m_vPosXZ - _oPlayer.m_vPosXZ, vDirectPlayerToTarget) < 0)
                {
                    _vTarget = m_oOpponentFound.m_vPosXZ + Utils.getLeft(vDirectPlayerToTarget) * 0.5f + vDirectPlayerToTarget * 0.25f;
                }
                else
                {
                    _vTarget = m_oOpponentFound.m_vPosXZ + Utils.getRight(vDirectPlayerToTarget) * 0.5f + vDirectPlayerToTarget * 0.25f;
                }
            }
            return _vTarget;
        }

        /// <summary>
        /// Checks only one rival: the one nearest the point 60% of the way along the path. It
        /// records that rival in m_oOpponentFound and returns that rival's real distance to the
        /// full segment from the player to playerPos + _vDirection * _fDistance. _vDirection is
        /// expected to be normalized.
        /// </summary>
        public static float distanceToOpponentInTrajectoryCheap(this PlayerEntity _oPlayer, Vector2 _vDirection, float _fDistance)
        {
            PlayerEntity oNearestPlayerToEndPos = _oPlayer.m_oMyTeam.getRivalTeam().getNearestPlayer(_oPlayer.m_vPosXZ + _vDirection * (_fDistance * 0.6f));
            m_oOpponentFound = oNearestPlayerToEndPos;
            return Utils.getDistanceToSegment(oNearestPlayerToEndPos.m_vPosXZ, _oPlayer.m_vPosXZ, _oPlayer.m_vPosXZ + _vDirection * _fDistance);
        }

        /// <summary>
        /// Same minimum as distanceToOpponentInTrajectorySqr, but it reads positions through
        /// posXZ() from the transforms instead of the stored m_vPosXZ fields.
        /// </summary>
        public static float distanceToOpponentInTrajectorySqrNonCached(this PlayerEntity _oPlayer, Vector2 _vTarget)
        {
            PlayerEntity[] aoOpponents = _oPlayer.m_oMyTeam.getRivalTeam().m_aoPlayers;

            float fMinSqrDist = float.MaxValue;

            for (int i = 0; i < aoOpponents.Length; ++i)
            {
                // Segment runs from this player to _vTarget; the result is float.MaxValue when the
                // rival team is empty.
                float fDist = Utils.getSqrDistanceToSegment(aoOpponents[i].posXZ(), _oPlayer.posXZ(), _vTarget);
                if (fDist < fMinSqrDist)
                {
                    fMinSqrDist = fDist;
                }
            }
            return fMinSqrDist;
        }

        /// <summary>
        /// Minimum squared distance from any rival's stored XZ position to the segment
        /// player→_vTarget; float.MaxValue with no rivals.
        /// </summary>
        public static float distanceToOpponentInTrajectorySqr(this PlayerEntity _oPlayer, Vector2 _vTarget)
        {
            PlayerEntity[] aoOpponents = _oPlayer.m_oMyTeam.getRivalTeam().m_aoPlayers;

            float fMinSqrDist = float.MaxValue;

            for (int i = 0; i < aoOpponents.Length; ++i)
            {
                float fDist = Utils.getSqrDistanceToSegment(aoOpponents[i].m_vPosXZ, _oPlayer.m_vPosXZ, _vTarget);
                if (fDist < fMinSqrDist)
                {
                    fMinSqrDist = fDist;
                }
            }
            return fMinSqrDist;
        }

        /// <summary>
        /// Square root of the squared form; an empty rival team gives sqrt(float.MaxValue), a large
        /// finite value.
        /// </summary>
        public static float distanceToOpponentInTrajectory(this PlayerEntity _oPlayer, Vector2 _vTarget)
        {
            return Mathf.Sqrt(_oPlayer.distanceToOpponentInTrajectorySqr(_vTarget));
        }

        public static Vector2 getOwnGoalPosition(this PlayerEntity _oPlayer)
        {
            // Uses the team's board position flattened to XZ, not the hoop transform.
            return _oPlayer.m_oMyTeam.getBoardPosition().toVector2xz();
        }

        public static Vector3 getOwnGoalPositionV3(this PlayerEntity _oPlayer)
        {
            return _oPlayer.m_oMyTeam.getBoardPosition();
        }

        public static Vector2 getOwnGoalDirection(this PlayerEntity _oPlayer)
        {
            return (_oPlayer.m_oMyTeam.getBoardPosition().toVector2xz() - _oPlayer.m_vPosXZ).normalized;
        }

        public static Vector2 getRivalGoalPosition(this PlayerEntity _oPlayer)
        {
            return _oPlayer.m_oMyTeam.getRivalTeam().getBoardPosition().toVector2xz();
        }

        public static Vector2 getRivalGoalPosition(this PlayerEntity _oPlayer, float _fDistance)
        {
            // Point _fDistance short of the rival board toward court center, since
            // getToCourtEndDirection points at that board's end.
            return _oPlayer.m_oMyTeam.getRivalTeam().getBoardPosition().toVector2xz() - _oPlayer.getToCourtEndDirection() * _fDistance;
        }

        public static Vector2 getRivalHoopDirection(this PlayerEntity _oPlayer)
        {
            return (_oPlayer.m_oMyTeam.getRivalTeam().getBoardPosition().toVector2xz() - _oPlayer.m_vPosXZ).normalized;
        }

        /// <summary>
        /// Teams with m_bLeftOrRightSide true attack toward +x, others toward −x.
        /// </summary>
        public static Vector2 getToCourtEndDirection(this PlayerEntity _oPlayer)
        {
            return _oPlayer.m_oMyTeam.m_bLeftOrRightSide ? Vector2.right : Vector2.left;
        }

        /// <summary>
        /// Distance along x from the player to the court end they attack. On a 28-wide court, a +x
        /// team player at x = 4 gets 14 − 4 = 10, and a −x team player at x = 4 gets 4 + 14 = 18.
        /// </summary>
        public static float getToFieldEndDistance(this PlayerEntity _oPlayer)
        {
            return _oPlayer.m_oMyTeam.m_bLeftOrRightSide ? SceneSingleton<CourtManager>.Instance.m_vCourtSize.x * 0.5f - _oPlayer.m_vPosXZ.x : _oPlayer.m_vPosXZ.x + SceneSingleton<CourtManager>.Instance.m_vCourtSize.x * 0.5f;
        }

        public static float getAttackingDistanceTo(this PlayerEntity _oPlayer, Vector2 _vTarget)
        {
            // Signed progress toward the attacked end; positive means _vTarget is further along
            // the attack direction than the player.
            return _oPlayer.m_oMyTeam.m_bLeftOrRightSide ? _vTarget.x - _oPlayer.m_vPosXZ.x : -(_vTarget.x - _oPlayer.m_vPosXZ.x);
        }

        /// <summary>
        /// True when the player is within GameplayManager's straight-ball distance and moving
        /// within half of its straight-ball angle of the ball direction; for a 60° setting the move
        /// must be within 30° either side. Standing exactly on the ball, an inactive ball, or a
        /// zero move all give false.
        /// </summary>
        public static bool isGoingToBall(this PlayerEntity _oPlayer, Vector2 _vMove)
        {
            if (Utils.approximately(_oPlayer.sqrDistanceToBallXZ(), 0) || !ms_oBall.gameObject.activeSelf)
            {
                return false;
            }
            if (_oPlayer.sqrDistanceToBallXZ() < StateMachineSingleton<GameplayManager>.Instance.m_fStraightBallDistanceSqr
                &&
                !_vMove.isZero())
            {
                Vector2 vBallDir = _oPlayer.vectorToBallXZ().normalized;
                if (_vMove.signedAngle(vBallDir).absolute() < StateMachineSingleton<GameplayManager>.Instance.m_fStraightBallAngle * 0.5f)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Steps along the ball's predicted path in PERIOD increments, starting from max(PERIOD,
        /// _fHitTime), and stops at the first sample the player can reach in time. A sample is
        /// reachable when the player's travel time to the ball's XZ minus _vOffsetXZ, plus
        /// _fHitTime, is at most the ball time. Sampling stops once ball time passes 5 or
        /// getBallPosAtTime fails. On failure the outs fall back to the ball's current position and
        /// the last ball time, and false is returned.
        /// </summary>
        public static bool fastestPointToBall(this PlayerEntity _oPlayer, BallEntity _oBall, out Vector2 _vPlayerPosition, out Vector3 _vBallPosition, out float _fPlayerTime, out float _fBallTime, float _fMaxSpeed, Vector2 _vOffsetXZ, float _fMaxHeight, float _fMinHeight, float _fHitTime, float _fPreHitMovevement, bool _bRefined = false)
        {
            float PASSING_RADIUS = 5.0f;
            float fTimeInterval = _oBall.PERIOD;
            float fPlayerTimeInterval = _oBall.PERIOD;

            _fBallTime = Mathf.Max(fTimeInterval, _fHitTime);

            while (_fBallTime < PASSING_RADIUS)
            {
                // Ball time is passed by ref, so getBallPosAtTime may adjust it; the next step
                // adds to the adjusted value.
                if (!_oBall.getBallPosAtTime(ref _fBallTime, out _vBallPosition, _fMaxHeight, _fMinHeight, false))
                {
                    break;
                }

                Vector2 vTarget = _vBallPosition.toVector2xz() - _vOffsetXZ;

                // With _bRefined, the time budget passed on is the ball time minus the hit time;
                // otherwise −1 is passed.
                _fPlayerTime = _oPlayer.timeToReachTarget(vTarget, _fPreHitMovevement, _fMaxSpeed, out _vPlayerPosition, false, 0, _bRefined ? _fBallTime - _fHitTime : -1.0f);
                // The approximate comparison accepts samples where both times match within float
                // error, which the strict <= could reject.
                if (_fPlayerTime + _fHitTime <= _fBallTime || Utils.approximately(_fPlayerTime + _fHitTime, _fBallTime))
                {
                    return true;
                }

                _fBallTime = _fBallTime + fPlayerTimeInterval;
            }

            _vBallPosition = _oBall.transform.position;
            _vPlayerPosition = _oBall.transform.position.toVector2xz() - _vOffsetXZ;
            _fPlayerTime = _fBallTime;

            return false;
        }

        /// <summary>
        /// Estimates where a catcher should run to meet a moving target. If either speed is 0.1 or
        /// less, the target's current position is returned. Otherwise the catcher is projected onto
        /// the target's line of motion, clamped so it never falls behind the target. The catcher's
        /// time to reach that point sets how far the target travels. Example: target at (0,0)
        /// moving (2,0), catcher at (4,3) at speed 3, and a projection 4 ahead: the projected point
        /// is (4,0) and 3 away, so time 1 and travel 2 give (2,0). Since 2 &lt; 4 and the catcher
        /// is about 37° off the velocity, (4,0) is returned instead.
        /// </summary>
        public static Vector2 getInterceptionPoint(Vector2 _v2TargetPosition, Vector2 _v2TargetVelocity, Vector2 _v2CatcherPosition, float _fCatcherSpeed)
        {
            Vector2 v2Result = _v2TargetPosition;

            float fTargetSpeed = _v2TargetVelocity.magnitude;

            if (_fCatcherSpeed > 0.1f && fTargetSpeed > 0.1f)
            {
                Vector2 v2NormalizedVelocity = _v2TargetVelocity.normalized;
                float fProjectedDistance = Math2D.projectPointInLineDistance(_v2CatcherPosition, _v2TargetPosition, v2NormalizedVelocity);

                Vector2 v2Projected = _v2TargetPosition + Mathf.Max(0.0f, fProjectedDistance) * v2NormalizedVelocity;

                float fIntercceptionTime = Utils.distance(_v2CatcherPosition, v2Projected) / _fCatcherSpeed;

                float fMovement = fTargetSpeed * fIntercceptionTime;

                v2Result = _v2TargetPosition + fMovement * v2NormalizedVelocity;

                // Waiting at the projected point is used only when the target hasn't reached it
                // yet and the catcher is more than 20° to the side; nearly head-on catchers keep
                // the travelled-point estimate.
                if ((fMovement < fProjectedDistance) && Vector2.Angle(v2NormalizedVelocity, _v2CatcherPosition - _v2TargetPosition) > 20)
                {
                    v2Result = v2Projected;
                }
            }
            return v2Result;
        }

        /// <summary>
        /// Uses the player's ball contact radius from their stats.
        /// </summary>
        public static bool touchesBall(this PlayerEntity _oPlayer, bool _bIgnoreHeight = false)
        {
            return _oPlayer.touchesBall(_oPlayer.m_oStats.m_fContactRadiusBall, _bIgnoreHeight);
        }

        /// <summary>
        /// Compares squared XZ distance with the squared radius. The ball must also be below the
        /// player's contact height unless _bIgnoreHeight is set.
        /// </summary>
        public static bool touchesBall(this PlayerEntity _oPlayer, float _fContactRadius, bool _bIgnoreHeight = false)
        {
            return _oPlayer.sqrDistanceToBallXZ() < _fContactRadius * _fContactRadius && (_bIgnoreHeight || ms_oBall.transform.position.y < _oPlayer.m_oStats.m_fContactHeightBall);
        }

        // the next two functions return distance to ball in the XZ surface
        public static float sqrDistanceToBallXZ(this PlayerEntity _oPlayer)
        {
            // Uses both transforms directly.
            return Utils.sqrDistanceXZ(_oPlayer.transform.position, ms_oBall.transform.position);
        }

        public static float distanceToBallXZ(this PlayerEntity _oPlayer)
        {
            // Uses posXZ() on both transforms, not the stored m_vPosXZ.
            return Utils.distance(_oPlayer.posXZ(), ms_oBall.posXZ());
        }

        // the next two functions return distance to ball in the 3d space
        public static float sqrDistanceToBall(this PlayerEntity _oPlayer)
        {
            // Includes height, unlike the XZ helpers above.
            return Utils.sqrDistance(_oPlayer.transform.position, ms_oBall.transform.position);
        }

        public static float distanceToBall(this PlayerEntity _oPlayer)
        {
            return Utils.distance(_oPlayer.transform.position, ms_oBall.transform.position);
        }

        public static Vector2 vectorToBallXZ(this PlayerEntity _oPlayer)
        {
            // Uses stored XZ positions and is not normalized; its length is the XZ distance.
            return ms_oBall.m_vPosXZ - _oPlayer.m_vPosXZ;
        }

        public static float distance(this GameEntity _o, GameEntity _oTarget)
        {
            // XZ distance using the stored m_vPosXZ fields.
            return Utils.distance(_o.m_vPosXZ, _oTarget.m_vPosXZ);
        }

        public static Vector2 direction(this GameEntity _o, GameEntity _oTarget)
        {
            // Unit direction on the XZ plane; it is zero when both entities share a position.
            return (_oTarget.m_vPosXZ - _o.m_vPosXZ).normalized;
        }

        public static float distanceXZ(this GameEntity _o, Vector2 _vTarget)
        {
            return Utils.distance(_o.posXZ(), _vTarget);
        }

        public static float sqrDistanceXZ(this GameEntity _o, Vector2 _vTarget)
        {
            return Utils.sqrDistance(_o.posXZ(), _vTarget);
        }


        /// <summary>
        /// A positive blend time cross-fades into the state; zero or less jumps straight to it with
        /// Play.
        /// </summary>
        public static void playPlayerAnimation(this PlayerEntity _oPlayer, string _sAnim, float _fBlendTime = 0.0f)
        {
            if (_fBlendTime > 0.0f)
            {
                _oPlayer.m_oAnimator.CrossFade(_sAnim, _fBlendTime);
                return;
            }
            _oPlayer.m_oAnimator.Play(_sAnim);
        }

        /// <summary>
        /// Solves the launch velocity from the ball's position to _vTarget at _fSpeed, under the
        /// ball's gravity and friction, then hands off to executeShot.
        /// </summary>
        public static void shot(this BallEntity _oBall, PlayerEntity _oPlayer, Vector3 _vTarget, float _fSpeed)
        {
            _oBall.m_v3Velocity = ParabolaUtils.getInitialVelocityAtSpeed(_oBall.transform.position, _vTarget, _fSpeed, _oBall.m_fGravity, Vector3.zero, _oBall.m_fFrictionByMass);
            _oBall.executeShot(_oPlayer);
        }

        /// <summary>
        /// Uses the caller's velocity unchanged.
        /// </summary>
        public static void shot(this BallEntity _oBall, PlayerEntity _oPlayer, Vector3 _vVelocity)
        {
            _oBall.m_v3Velocity = _vVelocity;
            _oBall.executeShot(_oPlayer);
        }

        /// <summary>
        /// Like shot but solved for a flight time instead of a speed.
        /// </summary>
        public static void shotTime(this BallEntity _oBall, PlayerEntity _oPlayer, Vector3 _vTarget, float _fTime)
        {
            _oBall.m_v3Velocity = ParabolaUtils.getInitialVelocity(_oBall.transform.position, _vTarget, _fTime, _oBall.m_fGravity, Vector3.zero, _oBall.m_fFrictionByMass);
            _oBall.executeShot(_oPlayer);
        }

        /// <summary>
        /// Aims for a made basket: up to MAX_TRIES random points inside the hoop circle at hoop
        /// height are tried until calculateShot accepts one. A clean score aims dead center on
        /// every try. If none succeeds, the hoop center is used whatever calculateShot returns.
        /// </summary>
        public static void shotSuccess(this BallEntity _oBall, Vector3 _v3Source, Transform _oHoopTransform, bool _bCleanScore = false)
        {
            _oBall.m_bFailing = false;
            _oBall.m_bCleanShot = _bCleanScore;

            Vector2 v2Hoop = _oHoopTransform.position.toVector2xz();
            float fHoopRadius = SceneSingleton<CourtManager>.Instance.getHoopRadius(_oHoopTransform);

            bool bFound = false;

            // The owner is read before releaseBall is called and passed to executeShot at the end.
            PlayerEntity oPlayer = _oBall.PlayerOwner;
            _oBall.releaseBall();

            for (int i = 0; i < MAX_TRIES && !bFound; ++i)
            {
                Vector2 v2Target = Utils.randomPointInCircle(v2Hoop, fHoopRadius, null);
                if (_bCleanScore)
                {
                    v2Target = v2Hoop;
                }

                Vector3 v3Target = v2Target.toVector3xz() + Vector3.up * _oHoopTransform.position.y;

                bFound = _oBall.calculateShot(_v3Source, v3Target);
            }

            if (!bFound)
            {
                Debug.LogWarning("Forced succeed position");
                _oBall.calculateShot(_v3Source, _oHoopTransform.position);
            }

            _oBall.executeShot(oPlayer);
        }

        /// <summary>
        /// Aims for a miss. Random targets come from a ring just outside the hoop, and a target is
        /// kept when calculateShot rejects it. The ring's width is the fail ratio times 0.1, so a
        /// ratio of 5 gives radii from r+0.05 to r+0.55. After MAX_TRIES without a miss, a point 1
        /// beyond the padded radius is forced.
        /// </summary>
        public static void shotFail(this BallEntity _oBall, Vector3 _vSource, Transform _oHoopTransform, float _fFailRatio)
        {
            _oBall.m_bCleanShot = false;
            _oBall.m_bFailing = true;
            Vector2 v2Hoop = _oHoopTransform.position.toVector2xz();
            float fHoopRadius = SceneSingleton<CourtManager>.Instance.getHoopRadius(_oHoopTransform) + 0.05f;
            bool bFound = false;

            PlayerEntity oPlayer = _oBall.PlayerOwner;
            _oBall.releaseBall();
            // The debug fail switch zeroes the ratio, collapsing the ring to the radius r+0.05.
            if (oPlayer != null && oPlayer.isForcingFailDebug())
            {
                _fFailRatio = 0.0f;
            }

            _fFailRatio *= 0.1f;

            for (int i = 0; i < MAX_TRIES && !bFound; ++i)
            {
                Vector3 v3Target = Utils.randomPointInAnnulus(v2Hoop, fHoopRadius, fHoopRadius + _fFailRatio, null).toVector3xz() + Vector3.up * _oHoopTransform.position.y;
                // The result is inverted, so a rejected shot counts as found.
                bFound = !_oBall.calculateShot(_vSource, v3Target);
            }

            if (!bFound)
            {
                Debug.LogWarning("Forced fail position");
                Vector3 v3Target = Utils.randomPointInAnnulus(v2Hoop, fHoopRadius + 1.0f, fHoopRadius + 1.0f, null).toVector3xz() + Vector3.up * _oHoopTransform.position.y;
                _oBall.calculateShot(_vSource, v3Target);
            }

            _oBall.executeShot(oPlayer, false, false);
        }

        /// <summary>
        /// Moves the ball to _vSource before solving so calculateShot and executeShot start from
        /// that point.
        /// </summary>
        public static void ShootManual(this BallEntity _oBall, Vector3 _vSource, Vector3 _vTarget)
        {
            PlayerEntity oPlayer = _oBall.PlayerOwner;
            _oBall.releaseBall();

            _oBall.transform.position = _vSource;

            _oBall.calculateShot(_vSource, _vTarget);

            _oBall.executeShot(oPlayer, false, false);
        }


        /// <summary>
        /// Builds a shot that hits the backboard. The ball is teleported to a start point near the
        /// hoop, then given a velocity that reaches the board in _fTimeToReachBoard. The point to
        /// travel to after the board hit is stored for the ball: the hoop when _bInOrOut is true,
        /// an outward point otherwise.
        /// </summary>
        public static void boardShot(this BallEntity _oBall, bool _bLeftOrRight, bool _bInOrOut, float _fDistanceFromHoop, float _fTimeToReachBoard = 0.5f)
        {
            // this fn makes a shot that hits the backboard
            // set boolean control
            Vector3 v3Target = SceneSingleton<CourtManager>.Instance.getBoardPosition(_bLeftOrRight);
            var vHoopPos = SceneSingleton<CourtManager>.Instance.getHoopTransform(_bLeftOrRight).position;

            _oBall.m_bIsBoardShot = true;
            var vBallPos = _oBall.transform.position;
            var vHoopAwayFromSource = vHoopPos.toYAt(vHoopPos.y);


            // |x| at or beyond the hoop means the ball is level with or behind the hoop toward the
            // end line, so the start is shifted sideways along z instead.
            if (Mathf.Abs(vBallPos.x) >= Mathf.Abs(vHoopPos.x))
            {
                // The shift goes to the ball's own z side, with z = 0 counting as positive.
                if (vBallPos.z >= 0)
                {
                    vHoopAwayFromSource += Vector3.forward * _fDistanceFromHoop;
                }
                else
                {
                    vHoopAwayFromSource -= Vector3.forward * _fDistanceFromHoop;
                }
                if (_bInOrOut)
                {
                    _oBall.m_vTargetAfterHitBoardShot = vHoopPos;
                }
                else
                {
                    Vector3 vAux = vHoopAwayFromSource;
                    // Multiplying z by −2 mirrors the start across the court's z = 0 line and
                    // doubles the offset; a start at z = 0.6 leads to z = −1.2.
                    vAux.z *= -2;
                    _oBall.m_vTargetAfterHitBoardShot = vAux;
                }
            }
            else
            {
                // In front of the hoop the start is pushed from the hoop toward the ball by twice
                // the hoop radius. y is zeroed after scaling, so the horizontal push is at most 2r
                // and shorter when the ball is above or below the hoop.
                var vNormal = (_oBall.transform.position - vHoopPos).normalized;
                var fHoopRadius = SceneSingleton<CourtManager>.Instance.getHoopRadius(_bLeftOrRight);
                vNormal *= fHoopRadius * 2;
                vNormal.y = 0;
                vHoopAwayFromSource += vNormal;

                if (_bInOrOut)
                {
                    _oBall.m_vTargetAfterHitBoardShot = vHoopPos;
                }
                else
                {
                    // A miss continues outward along the same horizontal push, twice as far again
                    // past the start.
                    Vector3 vAux = vHoopAwayFromSource + (vNormal * 2);
                    _oBall.m_vTargetAfterHitBoardShot = vAux;
                    vAux.DrawPoint(0.25f, Color.yellow, 5.0f);
                }
            }

            // The ball is moved before the velocity is solved, because the solve reads
            // transform.position.
            _oBall.transform.position = vHoopAwayFromSource;

            _oBall.m_v3Velocity = ParabolaUtils.getInitialVelocity(_oBall.transform.position, v3Target, _fTimeToReachBoard, _oBall.m_fGravity, Vector3.zero,
                                                                        _oBall.m_fFrictionByMass);

            _oBall.executeBoardShot();
        }

        /// <summary>
        /// Checks whether the step from the previous to the current ball position passes down
        /// through the hoop circle. The step is extended as a line to hoop height; for example,
        /// prev y 3.2, current y 2.9 and hoop y 3.05 give fraction 0.5, the midpoint. The point
        /// must fall inside the hoop radius, with the previous point above the hoop and the current
        /// point at or below it. A level step divides by zero, but the height checks then fail, so
        /// it returns false.
        /// </summary>
        public static bool ballInGoal(Vector3 _vPreviousPoint, Vector3 _vCurrentPoint, bool _bLeftOrRight)
        {
            var vDirection = _vCurrentPoint - _vPreviousPoint;
            var vHoopPosition = SceneSingleton<CourtManager>.Instance.getHoopTransform(_bLeftOrRight).position;
            var fMagnitude = (vHoopPosition.y - _vPreviousPoint.y) / vDirection.y;

            var fX = _vPreviousPoint.x + vDirection.x * fMagnitude;
            var fZ = _vPreviousPoint.z + vDirection.z * fMagnitude;

            Vector3 vIntersectionPoint = new Vector3(fX, vHoopPosition.y, fZ);

            var fHoopRadius = SceneSingleton<CourtManager>.Instance.getHoopRadius(_bLeftOrRight);
            return Utils.isPointInCircle(vHoopPosition.xz(), fHoopRadius, vIntersectionPoint.xz()) && _vPreviousPoint.y > vHoopPosition.y && _vCurrentPoint.y <= vHoopPosition.y;
        }

        /// <summary>
        /// Same downward-crossing test as ballInGoal, against the net transform's height and
        /// getNetRadius.
        /// </summary>
        public static bool ballInNet(Vector3 _vPreviousPoint, Vector3 _vCurrentPoint, bool _bLeftOrRight)
        {
            var vDirection = _vCurrentPoint - _vPreviousPoint;
            var vNetPosition = SceneSingleton<CourtManager>.Instance.getNetTransform().position;
            var fMagnitude = (vNetPosition.y - _vPreviousPoint.y) / vDirection.y;

            var fX = _vPreviousPoint.x + vDirection.x * fMagnitude;
            var fZ = _vPreviousPoint.z + vDirection.z * fMagnitude;

            Vector3 vIntersectionPoint = new Vector3(fX, vNetPosition.y, fZ);

            var fNetRadius = SceneSingleton<CourtManager>.Instance.getNetRadius();
            return Utils.isPointInCircle(vNetPosition.xz(), fNetRadius, vIntersectionPoint.xz()) && _vPreviousPoint.y > vNetPosition.y && _vCurrentPoint.y <= vNetPosition.y;
        }

        public static Vector3 applyEffectForce(this Vector3 _vVelocity, bool _bUpOrDown, float _fLateralEffect)
        {
            // this must keep the velocity and _bUpOrDown is irrelevant for the moment
            _vVelocity = Utils.rotateAroundAxis(_vVelocity, Vector3.up, 0.0174533f * _fLateralEffect * 0.3f); // degrees to radians and .3 factor effect

            // For example, a lateral effect of 10 turns the velocity 3 degrees about the vertical
            // axis; its length is unchanged.
            return _vVelocity;
        }

        /// <summary>
        /// Re-expresses _vRelativeEffect from a frame facing Vector3.forward into one facing
        /// _vDirection, both upright, through UnityUtils.transformPoint.
        /// </summary>
        public static Vector3 calculateEffect(Vector3 _vRelativeEffect, Vector3 _vDirection)
        {
            return UnityUtils.transformPoint(_vRelativeEffect, Vector3.zero, Vector3.forward, Vector3.up, Vector3.zero,
                                      _vDirection, Vector3.up);
        }

        /// <summary>
        /// Distance along x from the ball to the end corner picked by the team's side, divided by
        /// court width. On a 28-wide court with that corner at x = 14, a ball at x = 0 gives 0.5.
        /// </summary>
        public static float getDistanceToEndFieldNormalized(this BallEntity _oBall, TeamEntity _oRelativeToTeam)
        {
            // take into account that normally the first team is at the right ('Vector3.left'), so in that case the field end for that team will be in the left, and viceversa. So the normalized distance will change.
            return Mathf.Abs(((_oRelativeToTeam.m_bLeftOrRightSide ? SceneSingleton<CourtManager>.Instance.m_oCornerFarRight.position.x : SceneSingleton<CourtManager>.Instance.m_oCornerFarLeft.position.x)
                            - _oBall.transform.position.x) / SceneSingleton<CourtManager>.Instance.m_vCourtSize.x);
        }

        public static void bouncePass(this BallEntity _oBall, PlayerEntity _oPlayer, Vector3 _vBounceTarget, Vector3 _vTarget, float _fTime)
        {
            // set booleans
            _oBall.m_bIsBouncePass = true;
            // The final receiver point is stored for use after the bounce; the shot itself only
            // aims at _vBounceTarget.
            _oBall.m_vTargetAfterBouncePass = _vTarget;

            _oBall.shotTime(_oPlayer, _vBounceTarget, _fTime);
        }



        /// <summary>
        /// A teammate waiting for an alley-oop takes priority. Otherwise the best teammate in the
        /// input direction from the ball is chosen, excluding the passer, and the result may be
        /// null.
        /// </summary>
        public static PlayerEntity getPassTarget(this PlayerEntity _oPlayer)
        {
            var oClosestPlayer = _oPlayer.m_oMyTeam.getAlleyOopReceiver();

            if (oClosestPlayer == null)
            {
                var vInput = _oPlayer.getInputVectorDefault(true);
                oClosestPlayer = _oPlayer.m_oMyTeam.getBestPlayerInDirection(ms_oBall.m_vPosXZ, vInput, _oPlayer);
            }

            return oClosestPlayer;
        }

        /// <summary>
        /// Picks the target with getPassTarget and passes at the passer's normal pass speed.
        /// </summary>
        public static void pass(PlayerEntity _oPlayer)
        {
            var oClosestPlayer = getPassTarget(_oPlayer);
            pass(_oPlayer, oClosestPlayer);
        }

        public static void pass(PlayerEntity _oPassingPlayer, PlayerEntity _oReceivingPlayer)
        {
            pass(_oPassingPlayer, _oReceivingPlayer, _oPassingPlayer.m_oStats.PassSpeed);
        }

        /// <summary>
        /// Launches a pass and sets up the receiver, in three modes. A receiver who is not in an
        /// automated action, or who is shooting, gets a lead pass to a predicted chest-height
        /// point. A dunking receiver gets an alley-oop at the faster alley-oop speed. Any other
        /// receiver gets a lead pass to a point 1.2 above them. In all cases flight time is
        /// distance over speed, computed once to predict the receiver and again for the adjusted
        /// aim. For example, 8 units at speed 10 gives 0.8 s. The ball always ends in Pass state
        /// with PassTarget set.
        /// </summary>
        public static void pass(PlayerEntity _oPassingPlayer, PlayerEntity _oReceivingPlayer, float _fPassSpeed)
        {
            Vector3 vBallPos = ms_oBall.transform.position;
            Vector2 v2Pos = vBallPos.toVector2xz();

            _oPassingPlayer.getMatchStats()?.addValue(eAwardStat.PASS, 1);

            _oPassingPlayer.m_oPlayerBallRotator.ballInHands(false);

            if (_oReceivingPlayer.getActiveAction().getActiveChildStateComponent<IPlayerAutomated>() == null || _oReceivingPlayer.isInShoot())
            {
                Vector3 vReceiverPos = _oReceivingPlayer.transform.position;
                // First estimate, using the receiver's current position.
                float fTime = Utils.distance(v2Pos, vReceiverPos.toVector2xz()) / (_fPassSpeed);

                Vector3 vProjectedPos = _oReceivingPlayer.getPositionInTimeV3(fTime);
                Vector2 vClampedPos = vProjectedPos.toVector2xz();

                // The court rectangle shrunk by the player radius keeps the whole body inside when
                // clamping.
                Rect rCourtReduced = UnityUtils.expand(SceneSingleton<CourtManager>.Instance.m_rCourt, -_oReceivingPlayer.m_oStats.m_fPlayerRadius);
                if (_oReceivingPlayer.m_bKeepInsideField && !rCourtReduced.Contains(vClampedPos))
                {
                    vClampedPos = UnityUtils.clamp(vClampedPos, rCourtReduced);
                    vProjectedPos = vClampedPos.toVector3xz() + Vector3.up * vProjectedPos.y;
                }

                // The aim point is 0.4 back toward the ball and 1 up from the predicted feet, so
                // the ball arrives in front of the chest.
                vReceiverPos = vProjectedPos + (vBallPos.toVector2xz() - vProjectedPos.toVector2xz()).normalized.toVector3xz() * 0.4f + Vector3.up * 1.0f;

                // Time is recomputed for the adjusted aim, and this second time is both used for
                // the throw and given to the receiver.
                fTime = Utils.distance(v2Pos, vReceiverPos.toVector2xz()) / (_fPassSpeed);
                ms_oBall.shotTime(_oPassingPlayer, vReceiverPos, fTime);
                UnityUtils.DrawPoint2(vReceiverPos, 0.5f, Color.red, 2);
                _oReceivingPlayer.PlayerReceiving.m_v2PlayerTargetPosition = vClampedPos; //this position tells the target when to receive the shot (chestpass)
                _oReceivingPlayer.PlayerReceiving.m_fPredictedBallTime = fTime;
                _oReceivingPlayer.receive(_oPassingPlayer);
            }
            else if (_oReceivingPlayer.isInDunk(false, true))
            {
                _fPassSpeed = _oPassingPlayer.m_oStats.PassSpeedAllieOop;
                Vector2 v2PosReceiver = _oReceivingPlayer.posXZ();
                float fTime = Utils.distance(v2Pos, v2PosReceiver) / (_fPassSpeed);

                // Predicts where the jumping receiver will be at the first time estimate, adds the
                // dunk's receive offset, then re-times the throw to that point.
                var v3AllieOopTarget = _oReceivingPlayer.m_oCurrentDunk.getPositionInTimeInJump(fTime) + _oReceivingPlayer.m_oCurrentDunk.getAllieOopReceiveOffset();
                fTime = Utils.distance(v2Pos, v3AllieOopTarget.toVector2xz()) / (_fPassSpeed);

                // If the dunk accepts the alley-oop at this arrival time the ball goes to the jump
                // point; otherwise it is thrown to the same XZ at height 1.
                if (_oReceivingPlayer.m_oCurrentDunk.alleyOop(fTime))
                {
                    ms_oBall.shotTime(_oPassingPlayer, v3AllieOopTarget, fTime);
                }
                else
                {
                    v3AllieOopTarget.y = 1.0f;
                    ms_oBall.shotTime(_oPassingPlayer, v3AllieOopTarget, fTime);
                }

                UnityUtils.DrawPoint2(v3AllieOopTarget, 0.5f, Color.red, 2);
            }
            else
            {
                Debug.Log("Receiving in " + _oReceivingPlayer.getActiveAction().name);
                Vector2 v2ReceiverPos = _oReceivingPlayer.posXZ();
                float fTime = Utils.distance(v2Pos, v2ReceiverPos) / (_fPassSpeed);

                // Unlike the first branch, this aim point is not clamped to the court and
                // PlayerReceiving is not filled in; only m_bReceiving is set.
                Vector3 v3ReceiverPos = _oReceivingPlayer.getPositionInTimeV3(fTime) + Vector3.up * 1.2f; // increment the position so the players body doesnt collide with the ball

                fTime = Utils.distance(v2Pos, v3ReceiverPos.toVector2xz()) / (_fPassSpeed);
                ms_oBall.shotTime(_oPassingPlayer, v3ReceiverPos, fTime);
                UnityUtils.DrawPoint2(v3ReceiverPos, 0.5f, Color.red, 2);

                _oReceivingPlayer.m_bReceiving = true;
            }

            ms_oBall.BallState = eBallState.Pass;
            ms_oBall.PassTarget = _oReceivingPlayer;
        }

        /// <summary>
        /// The hoop is chosen by isAttackingLeftHoop. True when the point is higher than 0.5 below
        /// the hoop and within hoop radius plus ball radius in XZ.
        /// </summary>
        public static bool isPositionOverHoop(Vector3 _vPosition)
        {
            var bIsLeftHoop = isAttackingLeftHoop();
            Transform oHoop = SceneSingleton<CourtManager>.Instance.getHoopTransform(bIsLeftHoop);
            float fRadius = SceneSingleton<CourtManager>.Instance.getHoopRadius(bIsLeftHoop);
            return _vPosition.y > oHoop.position.y - 0.5f && Utils.distance(_vPosition.toVector2xz(), oHoop.posXZ()) < fRadius + ms_oBall.m_fRadius;
        }

        public static bool isValidShotPosition(Vector2 _v2PlayerPosition, bool _bIsLeftHoop)
        {
            // Valid means neither behind the board nor under the hoop.
            return !isBehindBoard(_v2PlayerPosition, _bIsLeftHoop) && !isUnderHoop(_v2PlayerPosition, _bIsLeftHoop);
        }
        /// <summary>
        /// Measures the angle between the outward direction (−x for the left hoop, +x for the
        /// right) and board→player. Any angle under 95° counts as behind, so a thin band slightly
        /// in front of the board line is included too.
        /// </summary>
        public static bool isBehindBoard(Vector2 _v2PlayerPosition, bool _bIsLeftHoop)
        {
            Vector2 v2Left = _bIsLeftHoop ? Vector2.left : Vector2.right;
            Vector2 v2Board = SceneSingleton<CourtManager>.Instance.getBoardPosition(_bIsLeftHoop).toVector2xz();
            Vector2 v2PlayerDirection = (_v2PlayerPosition - v2Board).normalized;

            return (Mathf.Abs(Utils.signedAngle(v2Left, v2PlayerDirection)) < 95f);
        }

        /// <summary>
        /// The distance is measured from the board position, not the hoop transform. The threshold
        /// is (2·hoop radius + 2·ball radius)·factor; radii 0.23 and 0.12 with factor 1 give 0.7.
        /// </summary>
        public static bool isUnderHoop(Vector2 _v2PlayerPosition, bool _bIsLeftHoop, float _fDistanceFactor = 1f)
        {
            Vector2 v2Hoop = SceneSingleton<CourtManager>.Instance.getBoardPosition(_bIsLeftHoop).toVector2xz();
            float fHoopRadius = SceneSingleton<CourtManager>.Instance.getHoopRadius(_bIsLeftHoop);
            float fTargetDistance = (2f * fHoopRadius + 2f * ms_oBall.m_fRadius) * _fDistanceFactor;
            return Utils.sqrDistance(v2Hoop, _v2PlayerPosition) < fTargetDistance * fTargetDistance;
        }

        /// <summary>
        /// Pushes the player's XZ position onto a shootable spot for the hoop on their half, with x
        /// &lt; 0 meaning the left hoop. A position behind the board first has its x set just
        /// inside the board by player radius plus ball radius. Then a position still under the hoop
        /// is pushed to that same combined radius from the hoop, always on the court side.
        /// </summary>
        public static Vector2 getValidShootPosition(this PlayerEntity _oPlayer)
        {
            Vector2 v2PlayerPosition = _oPlayer.posXZ();
            bool bIsLeftHoop = v2PlayerPosition.x < 0;
            // Same logic as getClosestToBallOverHoopValidPosition(), but better matches shoot case (points would be taken back)
            if (isBehindBoard(v2PlayerPosition, bIsLeftHoop))
            {
                Vector2 v2Board = SceneSingleton<CourtManager>.Instance.getBoardPosition(bIsLeftHoop).toVector2xz();
                v2PlayerPosition.x = Mathf.Sign(v2PlayerPosition.x) * (Mathf.Abs(v2Board.x) - _oPlayer.m_oStats.m_fPlayerRadius - ms_oBall.m_fRadius);
            }

            if (isUnderHoop(v2PlayerPosition, bIsLeftHoop, 1f))
            {
                Vector2 v2Hoop = SceneSingleton<CourtManager>.Instance.getHoopTransform(bIsLeftHoop).posXZ();
                Vector2 _v2PlayerDirection = (v2PlayerPosition - v2Hoop).normalized;
                // The x of the direction is forced toward court center, so the push never points
                // behind the board.
                _v2PlayerDirection.x = Mathf.Abs(_v2PlayerDirection.x) * (bIsLeftHoop ? 1 : -1);

                v2PlayerPosition = v2Hoop + _v2PlayerDirection * (_oPlayer.m_oStats.m_fPlayerRadius + ms_oBall.m_fRadius);
            }

            return v2PlayerPosition;
        }

        /// <summary>
        /// The default clearance is two hoop radii plus two ball radii, with a 90° minimum back
        /// angle.
        /// </summary>
        public static Vector2 getClosestToBallOverHoopValidPosition(Vector2 _v2PlayerPosition, bool _bIsLeftHoop, float _fMaximumOffset = 0f)
        {
            float fHoopRadius = SceneSingleton<CourtManager>.Instance.getHoopRadius(_bIsLeftHoop);
            float fMinimumDistanceToHoop = 2f * fHoopRadius + 2f * ms_oBall.m_fRadius;
            return getClosestToBallOverHoopValidPosition(_v2PlayerPosition, _bIsLeftHoop, fMinimumDistanceToHoop, _fMaximumOffset, 90f);
        }

        /// <summary>
        /// Gives a point at a fixed clearance from the hoop, in the player's direction from the
        /// board. The clearance is extended by a random part of _fMaximumOffset. A direction that
        /// is within _fMinimumBackAngle of straight outward is replaced by the outward vector
        /// rotated clockwise by that angle, negated when the signed angle is negative.
        /// Mathf.Sign(0) is 1, so a player exactly on the outward line gets the unnegated rotation.
        /// </summary>
        public static Vector2 getClosestToBallOverHoopValidPosition(Vector2 _v2PlayerPosition, bool _bIsLeftHoop, float _fMinimumDistanceToHoop, float _fMaximumOffset, float _fMinimumBackAngle)
        {
            CourtManager oCourt = SceneSingleton<CourtManager>.Instance;
            Vector2 v2Left = _bIsLeftHoop ? Vector2.left : Vector2.right;
            Vector2 v2Board = oCourt.getBoardPosition(_bIsLeftHoop).toVector2xz();
            Vector2 v2PlayerDirection = (_v2PlayerPosition - v2Board).normalized;
            float fSignedAngle = Utils.signedAngle(v2Left, v2PlayerDirection);

            if (Mathf.Abs(fSignedAngle) < _fMinimumBackAngle)
            {
                v2PlayerDirection = Mathf.Sign(fSignedAngle) * v2Left.rotateClockwise(_fMinimumBackAngle);
            }

            float fOffset = _fMaximumOffset * RandomUtils.value();
            return oCourt.getHoopTransform(_bIsLeftHoop).posXZ() + v2PlayerDirection * (_fMinimumDistanceToHoop + fOffset);
        }

        /// <summary>
        /// Returns the ball's XZ unless the ball is over the attacked hoop, where standing is
        /// replaced by a nearby valid spot around the hoop.
        /// </summary>
        public static Vector2 getClosestToBallValidPosition(Vector2 _v2PlayerPosition, Vector3 _v3BallPosition, float _fMaximumOffset = 0f)
        {
            Vector2 v2TargetPosition = _v3BallPosition.toVector2xz();

            if (isPositionOverHoop(_v3BallPosition))
            {
                v2TargetPosition = getClosestToBallOverHoopValidPosition(_v2PlayerPosition, isAttackingLeftHoop(), _fMaximumOffset);
            }

            return v2TargetPosition;
        }

        public static Vector2 getClosestToAttackingHoopValidPosition(Vector2 _v2PlayerPosition, float _fMaximumOffset = 0.0f)
        {
            return getClosestToBallOverHoopValidPosition(_v2PlayerPosition, isAttackingLeftHoop(), _fMaximumOffset);
        }

        public static Vector2 getClosestToRivalHoopValidPosition(PlayerEntity _oPlayer, Vector2 _v2Position, float _fMaximumOffset = 0.0f)
        {
            // Teams with m_bLeftOrRightSide true attack +x, so the hoop they attack is the right
            // one and this passes the negation as the left-hoop flag.
            return getClosestToBallOverHoopValidPosition(_v2Position, !_oPlayer.m_oMyTeam.m_bLeftOrRightSide, _fMaximumOffset);
        }

        public static bool isAttackingLeftHoop()
        {
            // if the current player controls the ball and he's going to the rival hoop, return if he's in the left side.
            if (ms_oBall.BallState != eBallState.Shot)
            {
                // Outside a shot the attacked hoop is taken as the one on the ball's current half,
                // x < 0 meaning left.
                return ms_oBall.posX() < 0;
            }

            // if not you must check which player has thrown the ball, and return if he touched the ball in the left/right side.
            return !StateMachineSingleton<GameplayManager>.Instance.m_oBall.PlayerLastTouched.m_oMyTeam.m_bLeftOrRightSide;
        }

        /// <summary>
        /// Converts to MM:SS by truncation; 125.7 gives "02:05". Minutes are not capped, so 3725
        /// gives "62:05". Zero or negative times show "00:00".
        /// </summary>
        public static string secondsToFormatedString(float _fTimeInSeconds)
        {
            if (_fTimeInSeconds > 0.0f)
            {
                int mins = (int)(_fTimeInSeconds / 60.0f);
                int secs = (int)(_fTimeInSeconds % 60.0f);

                return mins.ToString("00") + ":" + secs.ToString("00");
            }
            else
            {
                return "00:00";
            }
        }

        /// <summary>
        /// Index 0 gets team 1's mask; every other index, including invalid ones, gets team 2's.
        /// </summary>
        public static int getTeamCollisions(int _iIndex)
        {
            if (_iIndex == 0)
            {
                return LayerManager.ms_iMaskTeam1Collisions;
            }
            return LayerManager.ms_iMaskTeam2Collisions;
        }

        /// <summary>
        /// Same rule as getTeamCollisions: 0 maps to team 1, anything else to team 2.
        /// </summary>
        public static int getTeamLayer(int _iIndex)
        {
            if (_iIndex == 0)
            {
                return LayerManager.ms_iLayerTeam1;
            }
            return LayerManager.ms_iLayerTeam2;
        }

        /// <summary>
        /// Enables each collider and moves its GameObject to the all-teams layer, which affects
        /// every other component on that object.
        /// </summary>
        public static void enableAndAssignAllTeams(this Collider2D[] _oColliders)
        {
            for (int i = 0; i < _oColliders.Length; ++i)
            {
                _oColliders[i].enabled = true;
                _oColliders[i].gameObject.layer = LayerManager.ms_iLayerAllTeams;
            }
        }

        /// <summary>
        /// The layer is resolved once and then applied to every collider, enabling each one.
        /// </summary>
        public static void enableAndAssign(this Collider2D[] _oColliders, int _iTeamIndex)
        {
            int iLayerTeam = getTeamLayer(_iTeamIndex);

            for (int i = 0; i < _oColliders.Length; ++i)
            {
                _oColliders[i].enabled = true;
                _oColliders[i].gameObject.layer = iLayerTeam;
            }
        }

        /// <summary>
        /// Only disables; layers are left as they were, so a later enable call reassigns them.
        /// </summary>
        public static void disable(this Collider2D[] _oColliders)
        {
            for (int i = 0; i < _oColliders.Length; ++i)
            {
                _oColliders[i].enabled = false;
            }
        }

        /// <summary>
        /// Always reports STEAM.
        /// </summary>
        public static ePlatform getCurrentPlatform()
        {
            return ePlatform.STEAM;
        }

        public static bool checkPlatform(this ePlatform _ePlatform)
        {
            // NONE passes on every platform; any other value is checked with contains against the
            // current platform.
            return _ePlatform == ePlatform.NONE || getCurrentPlatform().contains(_ePlatform);
        }

        public static bool checkUnlock(this string _sUnlockId)
        {
            // A null or empty id counts as already unlocked; otherwise the id must be in the saved
            // unlocked list.
            return _sUnlockId.isNullOrEmpty() || SaveManager.saveData.m_aoUnlockedUnlockables.Contains(_sUnlockId);
        }

        /// <summary>
        /// Produces a new list in the same order, one entry per Resource, holding each m_oResource
        /// as it stands, nulls included.
        /// </summary>
        public static List<UnityEngine.Object> getObjects(this List<Resource> _aoList)
        {
            var aoRes = new List<UnityEngine.Object>();

            for (int i = 0; i < _aoList.Count; i++)
            {
                aoRes.Add(_aoList[i].m_oResource);
            }

            return aoRes;
        }
    }
}
