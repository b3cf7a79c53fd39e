/*
 * Runs an AI player in one chosen direction and picks that direction again whenever a timer fires.
 * activate rerolls the time and speed ranges and fixes an intensity multiplier. update does
 * nothing under human control; otherwise it moves at maximum sprint speed scaled by both
 * multipliers. In offensive mode the direction points toward free space along the court end;
 * otherwise it points away from a teammate expected to own the ball. deactivate resets the base
 * intensity to 0.2.
 */
using UnityEngine;





//----------------------------------------------------------------------------//
// CLASSES                                                                    //
//----------------------------------------------------------------------------//
namespace bounce
{
	//----------------------------------------------------------------------------//
	// CLASSES                                                                    //
	//----------------------------------------------------------------------------//
	public class PlayerLosingMarker : PlayerBehavior
	{
		//----------------------------------------------------------------------------//
		// MEMBERS                                                                    //
		//----------------------------------------------------------------------------//
		public RangedValue m_oTimeLosingMarker;
		public RangedValue m_oSpeedMultiplier;
		public SimpleTimer m_oRecalculateDirectionTimer;
		private float m_fIntensityMultiplier;
		private Vector2 m_vDirection;
		// true when this player is trying to get open by running when the ball was far away
		[HideInInspector] public bool m_bOffensive = false;


		//----------------------------------------------------------------------------//
		// METHODS                                                                    //
		//----------------------------------------------------------------------------//
	#region PlayerBehavior implementation
		public override void activate()
		{
			base.activate();
			m_oTimeLosingMarker.recalculate();
			m_oSpeedMultiplier.recalculate();
			// Maps court-distance intensity to a multiplier that holds for the whole activation;
			// for example, 60 gives (60+40)*0.01 = 1.0 and 0 gives 0.4.
			m_fIntensityMultiplier = (SceneSingleton<AIManager>.Instance.getCourtDistanceIntensity(m_oPlayer) + 40.0f) * 0.01f;
		} // activate()
		
		private bool recalculateDirection()
		{
			Vector2 vToCourtDir = GameUtils.getToCourtEndDirection(m_oPlayer);
			if (m_bOffensive)
			{
				Vector2 vNewDirection = SceneSingleton<AIManager>.Instance.getFreeestDirection(m_oPlayer, vToCourtDir, 90.0f, 10.0f, 5.0f, 10);
				Vector2 vLookingPos = m_oPlayer.m_vPosXZ + vNewDirection * 10.0f;
				// A probe point 10 units ahead must lie inside the court with the -5 margin;
				// otherwise the old direction is kept and this update skips movement.
				if (!SceneSingleton<CourtManager>.Instance.isInsideCourt(vLookingPos, -5.0f))
				{
					return false;
				}
				m_vDirection = vNewDirection;
				return true;
			}
			else
			{
				PlayerEntity oExpectedPlayerOwner = SceneSingleton<AIManager>.Instance.getExpectedPlayerOwner();
				if (oExpectedPlayerOwner != null && oExpectedPlayerOwner.m_oMyTeam == m_oPlayer.m_oMyTeam)
				{
					Vector2 vPosOwner = oExpectedPlayerOwner.m_vPosXZ;
					// The search starts from the direction that points from the expected ball
					// owner to this player.
					Vector2 vDir = (m_oPlayer.m_vPosXZ - vPosOwner).normalized;
					m_vDirection = SceneSingleton<AIManager>.Instance.getFreeestDirection(m_oPlayer, vDir, 120.0f, 10.0f, 5.0f, 10);
					Vector2 vLookingPos = vPosOwner + m_vDirection * 10.0f;
					// Re-aims from this player toward a point 10 units from the owner, so the
					// final direction differs from the searched one.
					m_vDirection = (vLookingPos - m_oPlayer.m_vPosXZ).normalized;
					return true;
				}
			}
			// Also reached when no teammate is expected to own the ball.
			return false;
		}

		public override void update()
		{
			base.update();

			//If the human has control, there's nothing more to do here
			if (m_oPlayer.assureHumanControl())
			{
				return;
			}

			if (m_oRecalculateDirectionTimer.updateTimer())
			{
				if (!recalculateDirection())
				{
					// A failed recalculation leaves the player unmoved this frame; between timer
					// ticks the last direction is reused.
					return;
				}
			}
			
			m_oPlayer.m_vMoveVector.setManually(m_vDirection);
			m_oPlayer.updateVelocityStepAtSpeed(m_vDirection, m_oPlayer.getMaxSpeed(false, true) * m_fIntensityMultiplier * (float)m_oSpeedMultiplier);
			m_oPlayer.updatePositionStep(true);
		} //update

		public override void deactivate()
		{
			base.deactivate();
			m_oPlayer.setBasePlayerIntensity(0.2f);
		} // deactivate()
		#endregion
	} //PlayerLosingMarker
} //namespace bounce
