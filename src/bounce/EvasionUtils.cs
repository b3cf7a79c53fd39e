/*
 * Works out how a player should step around other players, using XZ-plane positions as Vector2.
 * getBestPointAroundPlayers asks GameUtils.getOccluderPlayer for a blocking player, builds a left
 * and a right detour point beside it, and keeps the one nearer the destination that the court rule
 * allows. getMinRadiusOccupationAware raises a wanted radius to the contact radius of a player
 * standing on the destination. getEvasionSpeedMultiplier slows one of two close players. Every
 * query rebuilds its candidate list from GameplayManager, leaving out the player itself and its
 * coverer rival.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace bounce
{
	public static class EvasionUtils
	{
		/// <summary>
		/// Returns true only when an occluder is found; otherwise the out point is the unchanged
		/// destination and the occluder is null.
		/// </summary>
		public static bool getBestPointAroundPlayers(this PlayerEntity _oPlayer, Vector2 _v2Destination, float _fTimeOffset, out Vector2 _v2BestPointAroundPlayers, out PlayerEntity _oOccluderPlayer)
		{
			_v2BestPointAroundPlayers = _v2Destination;

			_oOccluderPlayer = getOccluderPlayer(_oPlayer, _v2Destination, _fTimeOffset);
			bool bEvasionRequired = _oOccluderPlayer != null;
			if (bEvasionRequired)
			{
				float fPlayerRadius;
				Vector2 v2PlayerPosition = _oPlayer.posXZ();
				Vector2 v2OccluderPosition = _oOccluderPlayer.posXZ();
				Vector2 v2PlayerToOccluderDirection = v2PlayerPosition - v2OccluderPosition;
				Vector2 v2PlayerToOccluderPerpendicular = Vector2.Perpendicular(v2PlayerToOccluderDirection).normalized;

				// Fallback avoid points.
				float fMinimumDistanceBetweenPlayerCenters = _oPlayer.m_oStats.m_fContactRadius + _oOccluderPlayer.m_oStats.m_fContactRadius;
				// Squared sum of both contact radii, so distances compare without square roots;
				// radii 0.4 and 0.5 give 0.9 and 0.81.
				float fSquareMinimumDistanceBetweenPlayerCenters = fMinimumDistanceBetweenPlayerCenters * fMinimumDistanceBetweenPlayerCenters;
				Vector2 getFallbackAvoidPoint(float fSign)
				{
					// Signs +1 and -1 give points on either side of the player, one summed radius
					// away along the perpendicular to the player-occluder line.
					return v2PlayerPosition + v2PlayerToOccluderPerpendicular * fSign * fMinimumDistanceBetweenPlayerCenters;
				}

				// Player avoid point calculations.
				float getPlayerAvoidPointScore(Vector2 _v2AvoidPoint)
				{
					// Points outside the court shrunk by fPlayerRadius score infinity and lose to
					// any in-court point; otherwise the lower squared distance to the destination
					// wins. fPlayerRadius is captured here but assigned later, so this function
					// must only be called after that assignment.
					if (_oPlayer.m_bKeepInsideField && 
						!SceneSingleton<CourtManager>.Instance.isInsideCourt(_v2AvoidPoint, -fPlayerRadius))
					{
						return float.PositiveInfinity;
					}
					else
					{
						return Utils.sqrDistance(_v2AvoidPoint, _v2Destination);
					}
				}

				Vector2 v2BestPlayerLeftAvoidPoint;
				Vector2 v2BestPlayerRightAvoidPoint;

				// Touching or overlapping players take the fixed sideways points instead of the
				// construction around the occluder.
				if (Utils.sqrDistance(v2PlayerPosition, v2OccluderPosition) <= fSquareMinimumDistanceBetweenPlayerCenters)
				{
					v2BestPlayerLeftAvoidPoint = getFallbackAvoidPoint(1f);
					v2BestPlayerRightAvoidPoint = getFallbackAvoidPoint(-1f);
				}
				else
				{
					(Vector2 v2PointAroundOccluderPositionLeft, Vector2 v2PointAroundOccluderPositionRight) =
						Math2D.getPointsAroundRadius(v2PlayerPosition, v2OccluderPosition, fMinimumDistanceBetweenPlayerCenters);

					Vector2 v2OccluderToDestinationDirection = _v2Destination - v2OccluderPosition;
					Vector2 v2OccluderToDestinationPerpendicular = Vector2.Perpendicular(v2OccluderToDestinationDirection).normalized;

					// These points are used to avoid the player being too far away from the occluder.
					float fMaxAvoidPointRadius = 3 * fMinimumDistanceBetweenPlayerCenters;
					// Candidates farther than three summed radii from the occluder are rejected,
					// e.g. 2.7 units (squared 7.29) for radii 0.4 and 0.5.
					float fSquareMaxAvoidPointOccluderDistance = fMaxAvoidPointRadius * fMaxAvoidPointRadius;

					Vector2 getClosestPointToAvoidDirection(Vector2 _v2PointAroundOccluder)
					{
						Vector2 v2AvoidPoint;

						// Crosses the line from the player through the point around the occluder
						// with the line through the occluder at right angles to the destination
						// direction. No crossing, a crossing within the summed radii of the
						// player, or one beyond the limit above falls back to a sideways point.
						Vector2? v2LineIntersection = Math2D.getLineIntersection(v2PlayerPosition, _v2PointAroundOccluder,
																				 v2OccluderPosition, v2OccluderPosition + v2OccluderToDestinationPerpendicular);
						if (v2LineIntersection != null)
						{
							v2AvoidPoint = (Vector2)v2LineIntersection;

							bool bPointIsOk = Utils.sqrDistance(v2AvoidPoint, v2PlayerPosition) > fSquareMinimumDistanceBetweenPlayerCenters &&
											  Utils.sqrDistance(v2AvoidPoint, v2OccluderPosition) <= fSquareMaxAvoidPointOccluderDistance;

							if (!bPointIsOk)
							{
								// The sign of the destination's projected distance picks the side;
								// Mathf.Sign gives 1 for zero, so a centred destination takes the
								// +1 point.
								v2AvoidPoint = getFallbackAvoidPoint(Mathf.Sign(Math2D.projectPointInLineDistance(_v2Destination, v2PlayerPosition, v2PlayerToOccluderPerpendicular)));
							}
						}
						else
						{
							v2AvoidPoint = getFallbackAvoidPoint(Mathf.Sign(Math2D.projectPointInLineDistance(_v2Destination, v2PlayerPosition, v2PlayerToOccluderPerpendicular)));
						}

						return v2AvoidPoint;
					}

					v2BestPlayerLeftAvoidPoint = getClosestPointToAvoidDirection(v2PointAroundOccluderPositionLeft);
					v2BestPlayerRightAvoidPoint = getClosestPointToAvoidDirection(v2PointAroundOccluderPositionRight);
				}

				Vector2 v2PlayerVelocity = _oPlayer.getForward().toVector2xz();
				fPlayerRadius = _oPlayer.m_oStats.m_fContactRadius + 0.5f;

				float fSquareLeftScore = getPlayerAvoidPointScore(v2BestPlayerLeftAvoidPoint);
				float fSquareRightScore = getPlayerAvoidPointScore(v2BestPlayerRightAvoidPoint);
				// Ties, including both points scoring infinity, choose the right point.
				_v2BestPointAroundPlayers = fSquareLeftScore < fSquareRightScore ? v2BestPlayerLeftAvoidPoint : v2BestPlayerRightAvoidPoint;
			}

			return bEvasionRequired;
		}

		/// <summary>
		/// E.g. wanted 0.3 with the destination inside a player of radius 0.5 gives 0.5; with no
		/// overlapped player the wanted radius is returned.
		/// </summary>
		public static float getMinRadiusOccupationAware(PlayerEntity _oPlayer, Vector2 _v2Destination, float _fWantedRadius)
		{
			return Mathf.Max(_fWantedRadius, getOverlappedPlayer(_oPlayer, _v2Destination)?.m_oStats.m_fContactRadius ?? 0);
		}

		public static float getEvasionSpeedMultiplier(PlayerEntity _oPlayer, PlayerEntity _oOccluderPlayer, Vector2 _v2AvoidPoint, Vector2 _v2TargetPoint)
		{
			float fSpeedMultiplier = 1f;
			if (_oOccluderPlayer != null)
			{
				Vector2 v2OccluderPosition = _oOccluderPlayer.posXZ();
				Vector2 v2PlayerPosition = _oPlayer.posXZ();
				Vector2 v2OccluderVelocity = _oOccluderPlayer.m_vVelocity;
				float fOccluderSpeed = v2OccluderVelocity.magnitude;
				float fOccupationRadius = _oPlayer.m_oStats.m_fContactRadius + _oOccluderPlayer.m_oStats.m_fContactRadius + .25f;
				if (fOccluderSpeed > .5f && 
					Utils.sqrDistance(v2OccluderPosition, v2PlayerPosition) < fOccupationRadius * fOccupationRadius)
				{
					// Only the lower-id player of a pair slows, so two players never both yield to
					// each other.
					if (_oPlayer.m_iPlayerId < _oOccluderPlayer.m_iPlayerId)
					{
						Vector2? v2PlayerOccluderAvoidPerpendicularIntersection = Math2D.getLineIntersection(v2OccluderPosition, v2OccluderPosition + v2OccluderVelocity,
																											 _v2AvoidPoint, _v2TargetPoint);

						if (v2PlayerOccluderAvoidPerpendicularIntersection != null)
						{
							Vector2 v2AvoidOrTargetPerpendicularIntersection = (Vector2)v2PlayerOccluderAvoidPerpendicularIntersection;
							float fProjectedDistanceToVelocityLine = Math2D.projectPointInLineDistance(v2AvoidOrTargetPerpendicularIntersection,
																									   _oPlayer.m_vPosXZ,
																									   _oPlayer.m_vVelocity);

							if (fProjectedDistanceToVelocityLine > 0f)
							{
								float fPlayerSpeed = _oPlayer.m_vVelocity.magnitude;
								if (fPlayerSpeed > 0f)
								{
									// Reached only for a close occluder faster than 0.5 whose
									// velocity line crosses the avoid-to-target line ahead of the
									// player. It caps speed at half the occluder's: occluder 3 and
									// player 4 give 1.5 / 4 = 0.375, while player 1 gives 1.
									fSpeedMultiplier = Mathf.Min(fOccluderSpeed / 2f, fPlayerSpeed) / fPlayerSpeed;
								}
							}
						}
					}
				}
			}
			return fSpeedMultiplier;
		}

		#region Private

		private static PlayerEntity getOccluderPlayer(PlayerEntity _oPlayer, Vector2 _v2TargetPosition, float _fTimeOffset = 0)
		{
			List<PlayerEntity> aoPotentialOccluders = getPotentialOccluders(_oPlayer);
			return GameUtils.getOccluderPlayer(aoPotentialOccluders, _oPlayer.m_vPosXZ, _v2TargetPosition, _oPlayer.m_oStats.m_fContactRadius, _fTimeOffset);
		}

		private static PlayerEntity getOverlappedPlayer(PlayerEntity _oPlayer, Vector2 _v2Position)
		{
			PlayerEntity oOverlappingPlayer = null;
			List<PlayerEntity> aoPotentialOccluders = getPotentialOccluders(_oPlayer);

			foreach (PlayerEntity oPotentialOccluder in aoPotentialOccluders)
			{
				// Inclusive test; the first overlapping player in list order is returned.
				if (oPotentialOccluder.m_oStats.m_fContactRadiusSqr >= Utils.sqrDistance(_v2Position, oPotentialOccluder.posXZ()))
				{
					oOverlappingPlayer = oPotentialOccluder;
					break;
				}
			}

			return oOverlappingPlayer;
		}

		private static List<PlayerEntity> getPotentialOccluders(PlayerEntity _oPlayer)
		{
			// A copy, so the removals below leave the manager's list untouched.
			List<PlayerEntity> aoPotentialOccluders = new List<PlayerEntity>(StateMachineSingleton<GameplayManager>.Instance.GetPlayerEntities());
			aoPotentialOccluders.Remove(_oPlayer);
			PlayerEntity covererRival = _oPlayer.GetCovererRival();
			if (!(covererRival is null))
			{
				aoPotentialOccluders.Remove(covererRival);
			}

			return aoPotentialOccluders;
		}

		#endregion
	}
}
