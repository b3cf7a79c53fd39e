/*
 * Searches for a spot near a target where a player can receive the ball with no rival blocking the
 * line from the ball owner. getBestLoseMarkerPosition starts from the rival blocking the line to
 * the target and takes the two candidate points beside it. It then re-checks each candidate
 * against the unchecked rivals, swapping in points around each new blocker as the angular window
 * around the owner-to-target line widens. getLoseMarkerPoints does one such step: it finds the
 * blocking rival, builds points around it, projects them onto lines from the owner, pulls them
 * back to the court and drops those too far from the target. The result is the surviving candidate
 * nearest the player, or null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace bounce
{
	public static class LoseMarkerUtils
	{
		//-----------------------------------------------------------------------------------
		// getBestLoseMarkerPosition
		// Returns the point where the player can be to lose his UB-Mark.
		//-----------------------------------------------------------------------------------
		public static Vector2? getBestLoseMarkerPosition(this PlayerEntity _oPlayer, Vector2 _v2BallOwnerPosition, Vector2 _v2TargetPosition,
														 float _fMinimumRivalBallDistance, float _fMaximumDistanceFromTarget, float _fTimeOffset)
		{
			// Working set of rivals not yet handled; each rival found blocking is removed from it.
			List<PlayerEntity> oRemainingRivals = _oPlayer.m_oMyTeam.getRivalTeam().m_aoPlayers.toList();
			float fPlayerRadius = _oPlayer.m_oStats.m_fContactRadius;
			float fMaximumSquareDistanceFromTarget = _fMaximumDistanceFromTarget * _fMaximumDistanceFromTarget;
			Vector2? v2BestLoseMarkerPosition = null;

			PlayerEntity getLocalLoseMarkerPoints(Vector2 _v2CurrentPlayerPosition, out Vector2? _v2CurrentLoseMarkerPoint1, out Vector2? _v2CurrentLoseMarkerPoint2)
			{
				return getLoseMarkerPoints(oRemainingRivals, _v2CurrentPlayerPosition, _v2BallOwnerPosition, fPlayerRadius, _fMinimumRivalBallDistance,
										   _v2TargetPosition, fMaximumSquareDistanceFromTarget, _fTimeOffset,
										   out _v2CurrentLoseMarkerPoint1, out _v2CurrentLoseMarkerPoint2);
			}

			// If no rival blocks the owner-to-target line at all, the method returns null rather
			// than the target.
			PlayerEntity oClosestRivalToTargetPoint = getLocalLoseMarkerPoints(_v2TargetPosition, out Vector2? v2PointAroundRivalLeft, out Vector2? v2PointAroundRivalRight);
			if (!(oClosestRivalToTargetPoint is null))
			{
				oRemainingRivals.Remove(oClosestRivalToTargetPoint);

				// We need a reference object to project our own positions into. In this case is the line between the ball and the target.
				float fCurrentRightAngle = 0;
				float fCurrentLeftAngle = 0;

				Vector2 v2BallToPlayerDelta = _v2TargetPosition - _v2BallOwnerPosition;

				float fRivalPositionAngleToTarget = v2PointAroundRivalLeft.HasValue ? Utils.signedAngle(v2BallToPlayerDelta, v2PointAroundRivalLeft.Value - _v2BallOwnerPosition) : float.PositiveInfinity;
				float fOtherRivalPositionAngleToTarget = v2PointAroundRivalRight.HasValue ? Utils.signedAngle(v2BallToPlayerDelta, v2PointAroundRivalRight.Value - _v2BallOwnerPosition) : float.NegativeInfinity;

				// The angular window: the larger signed angle from the owner-to-target line is the
				// right bound, the smaller the left; a missing point makes its bound infinite.
				fCurrentRightAngle = Mathf.Max(fRivalPositionAngleToTarget, fOtherRivalPositionAngleToTarget);
				fCurrentLeftAngle = Mathf.Min(fRivalPositionAngleToTarget, fOtherRivalPositionAngleToTarget);

				#region Local methods

				// Returns false when the point's angle lies beyond the current window, widening
				// that bound in place as a side effect, so the order of calls matters. A null
				// point, or one inside the window, returns true.
				bool isPointValid(Vector2? _v2NextLoseMarkerPoint)
				{
					bool bPointValid = true;
					if (_v2NextLoseMarkerPoint != null)
					{
						float fAngleToTarget = Utils.signedAngle(v2BallToPlayerDelta, _v2NextLoseMarkerPoint.Value - _v2BallOwnerPosition);
						if (fAngleToTarget > fCurrentRightAngle)
						{
							fCurrentRightAngle = fAngleToTarget;
							bPointValid = false;
						}
						else if (fAngleToTarget < fCurrentLeftAngle)
						{
							fCurrentLeftAngle = fAngleToTarget;
							bPointValid = false;
						}
					}

					return bPointValid;
				}

				PlayerEntity passOverPlayerPoint(ref Vector2? _v2CurrentLoseMarkerPoint)
				{
					// Checks whether a remaining rival blocks the owner-to-candidate line; with no
					// blocker it returns null and leaves the candidate unchanged, marking that
					// side clear.
					PlayerEntity oRivalClosestToPoint = getLocalLoseMarkerPoints(_v2CurrentLoseMarkerPoint.Value, out Vector2? v2CurrentLoseMarkerPoint1, out Vector2? v2CurrentLoseMarkerPoint2);
					if (oRivalClosestToPoint != null)
					{
						bool bCurrentPointFound = false;

						// Check if points are valid or can replace useful point
						if (!isPointValid(v2CurrentLoseMarkerPoint1))
						{
							// Points that widen the window replace the candidate; when both do,
							// the second, checked after, is kept.
							_v2CurrentLoseMarkerPoint = v2CurrentLoseMarkerPoint1;
							bCurrentPointFound = true;
						}

						if (!isPointValid(v2CurrentLoseMarkerPoint2))
						{
							_v2CurrentLoseMarkerPoint = v2CurrentLoseMarkerPoint2;
							bCurrentPointFound = true;
						}

						if (!bCurrentPointFound) 
						{
							// If no one of the points is valid, it means that the first point opened the maximum possible angles and the second point (always under or equal to the first) are not useful.
							// We set the awaited side to a extremum value in order to force the next points be directed out of the current ones.
							if (Utils.signedAngle(v2BallToPlayerDelta, _v2CurrentLoseMarkerPoint.Value - _v2BallOwnerPosition) >= 0f)
							{
								fCurrentRightAngle = float.PositiveInfinity;
							}
							else
							{
								fCurrentLeftAngle = float.NegativeInfinity;
							}

							// With the candidate null, the loop stops calling passOverPlayerPoint
							// for that side.
							_v2CurrentLoseMarkerPoint = null; // So the next point will be recalculated from the target perspective.
						}
					}

					return oRivalClosestToPoint;
				}
				#endregion

				bool hasBestPointBeenFound = false;
				// Ends when neither side finds a blocker or no rivals remain; a side whose
				// candidate is null reports no blocker.
				while (!hasBestPointBeenFound && oRemainingRivals.Count > 0)
				{
					PlayerEntity oCurrentClosestToTargetPointRivalLeft = null;
					if (v2PointAroundRivalLeft != null)
					{
						oCurrentClosestToTargetPointRivalLeft = passOverPlayerPoint(ref v2PointAroundRivalLeft);
					}
					PlayerEntity oCurrentClosestToTargetPointRivalRight = null;
					if (v2PointAroundRivalRight != null)
					{
						oCurrentClosestToTargetPointRivalRight = passOverPlayerPoint(ref v2PointAroundRivalRight);
					}

					hasBestPointBeenFound = oCurrentClosestToTargetPointRivalLeft == null && oCurrentClosestToTargetPointRivalRight == null;

					if (!hasBestPointBeenFound)
					{
						// Update only if they are not same object
						if (oCurrentClosestToTargetPointRivalLeft != null)
						{
							oRemainingRivals.Remove(oCurrentClosestToTargetPointRivalLeft);
						}
						if (oCurrentClosestToTargetPointRivalRight != null && oCurrentClosestToTargetPointRivalRight != oCurrentClosestToTargetPointRivalLeft)
						{
							oRemainingRivals.Remove(oCurrentClosestToTargetPointRivalRight);
						}
					}

				}

				Vector2 v2PlayerPosition = _oPlayer.posXZ();
				// Picks the candidate closer to the player's current position; with both null, the
				// comparison of two infinities is false and null is returned.
				float fSquareDistanceToLeftPoint = v2PointAroundRivalLeft.HasValue ? Utils.distance(v2PointAroundRivalLeft.Value, v2PlayerPosition) : float.PositiveInfinity;
				float fSquareDistanceToRightPoint = v2PointAroundRivalRight.HasValue ? Utils.distance(v2PointAroundRivalRight.Value, v2PlayerPosition) : float.PositiveInfinity;
				v2BestLoseMarkerPosition = fSquareDistanceToLeftPoint < fSquareDistanceToRightPoint ? v2PointAroundRivalLeft : v2PointAroundRivalRight;
			}

			return v2BestLoseMarkerPosition;
		}

		#region Private

		//-----------------------------------------------------------------------------------
		// getLoseMarkerPoints
		// Returns the two lose mark point for a player.
		//-----------------------------------------------------------------------------------
		private static PlayerEntity getLoseMarkerPoints(List<PlayerEntity> _aoRivals, Vector2 _v2PlayerPosition, Vector2 _v2ThrowerPosition,
														float _fPlayerRadius, float _fMinDistanceRivalToBall, Vector2 _v2TargetPosition,
														float _fMaxSquareDistanceFromTarget, float _fTimeOffset, 
														out Vector2? _v2LoseMarkerPoint1, out Vector2? _v2LoseMarkerPoint2)
		{
			
			// Projects the player onto the line from the thrower through the given point, by
			// crossing it with the perpendicular through the player, giving the point on that line
			// nearest the player.
			Vector2? getClosestPointToAvoidDirection(Vector2 _v2AvoidPoint)
			{
				Vector2 v2ThrowerToRivalDirection = _v2AvoidPoint - _v2ThrowerPosition;
				Vector2 v2ThrowerToRivalPerpendicular = Vector2.Perpendicular(v2ThrowerToRivalDirection);
				Vector2? v2AvoidPoint = Math2D.getLineIntersection(_v2ThrowerPosition, _v2AvoidPoint,
																   _v2PlayerPosition, _v2PlayerPosition + v2ThrowerToRivalPerpendicular);

				// Outside the court shrunk by the player radius, the point becomes the court-edge
				// point aligned from the thrower. That edge point is kept only when it projects
				// farther along the thrower direction than the original point; otherwise the point
				// is dropped.
				if (v2AvoidPoint != null && !SceneSingleton<CourtManager>.Instance.isInsideCourt((Vector2)v2AvoidPoint, -_fPlayerRadius))
				{
					Vector2? v2AlignedPoint = SceneSingleton<CourtManager>.Instance.getAlignedPointOnEdge(_v2ThrowerPosition, (Vector2)v2AvoidPoint, -_fPlayerRadius);
					if (v2AlignedPoint != null)
					{
						Vector2 v2EdgePoint = (Vector2)v2AlignedPoint;
						Vector2 v2FullDirection = (Vector2)v2AvoidPoint - _v2ThrowerPosition;
						Vector2 v2NormalizedFullDirectionn = v2FullDirection.normalized;
						float fEdgeProjection = Math2D.projectPointInLineDistance(v2EdgePoint, _v2ThrowerPosition, v2NormalizedFullDirectionn);
						v2AvoidPoint = fEdgeProjection > v2FullDirection.magnitude ? (Vector2?)v2EdgePoint : null;
					}
				}

				// Points farther from the target than the allowed distance are dropped, e.g. a
				// 5-unit limit arrives here squared as 25.
				if(v2AvoidPoint != null && Utils.sqrDistance((Vector2)v2AvoidPoint, _v2TargetPosition) > _fMaxSquareDistanceFromTarget)
				{
					v2AvoidPoint = null;
				}

				return v2AvoidPoint;
			}

			_v2LoseMarkerPoint1 = null;
			_v2LoseMarkerPoint2 = null;

			// Required clearance between rival and thrower: ball radius plus the requested
			// minimum, e.g. 0.12 + 0.5 = 0.62.
			float fMinDistanceRivalToThrower = GameUtils.ms_oBall.m_fRadius + _fMinDistanceRivalToBall;
			PlayerEntity oRivalNearestToAvoidPlayer = GameUtils.getOccluderPlayer(_aoRivals, _v2ThrowerPosition, _v2PlayerPosition, fMinDistanceRivalToThrower, _fTimeOffset);
			if (oRivalNearestToAvoidPlayer != null)
			{
				// With a positive time offset the rival's predicted position is used, matching the
				// offset given to the occluder search.
				Vector2 v2RivalPosition = _fTimeOffset > 0 ? oRivalNearestToAvoidPlayer.getPositionInTimeV2(_fTimeOffset) : oRivalNearestToAvoidPlayer.posXZ();
				float fRivalRadius = oRivalNearestToAvoidPlayer.m_oStats.m_fContactRadius;
				// Points around the rival sit this far from it, e.g. contact radius 0.4 plus 0.62
				// gives 1.02.
				float fRivalAvoidRadius = fRivalRadius + fMinDistanceRivalToThrower;
				float fRivalAvoidSquareDistance = fRivalAvoidRadius * fRivalAvoidRadius;

				Vector2 v2PointAroundRivalRight;
				Vector2 v2PointAroundRivalLeft;

				if (Utils.sqrDistance(v2RivalPosition, _v2ThrowerPosition) < fRivalAvoidSquareDistance)
				{
					// If the player is very close, we decide the points to generate with a perpendicular line pointing in a right angle from the player instead of the rival perspective.
					Vector2 v2NormalizedPlayerToRivalPerpendicular = Vector2.Perpendicular(v2RivalPosition - _v2PlayerPosition).normalized;
					v2PointAroundRivalRight = _v2PlayerPosition - v2NormalizedPlayerToRivalPerpendicular * fRivalAvoidRadius;
					v2PointAroundRivalLeft = _v2PlayerPosition + v2NormalizedPlayerToRivalPerpendicular * fRivalAvoidRadius;
				}
				else
				{
					(v2PointAroundRivalLeft, v2PointAroundRivalRight) = Math2D.getPointsAroundRadius(_v2ThrowerPosition, v2RivalPosition, fRivalAvoidRadius);
				}

				_v2LoseMarkerPoint1 = getClosestPointToAvoidDirection(v2PointAroundRivalLeft);
				_v2LoseMarkerPoint2 = getClosestPointToAvoidDirection(v2PointAroundRivalRight);
			}

			// Returns the blocking rival, or null with both out points null when no rival blocks
			// the thrower-to-player line.
			return oRivalNearestToAvoidPlayer;
		}

		#endregion
	}
}
