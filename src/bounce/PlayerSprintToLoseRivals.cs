/*
 * Decides from time to time whether an AI player should sprint. Each recheck requires the player
 * to be moving and allowed to move, and then asks three things: can it sprint (already sprinting
 * or a probability roll), is the path ahead clear, and is a rival close. A rival counts as close
 * when it sits within a radius scaled by two angle curves. The result is written to the player's
 * AI sprint flag; between rechecks, or while stopped, the flag keeps its last value, and
 * deactivating clears it.
 */
using UnityEngine;

namespace bounce
{
	public class PlayerSprintToLoseRivals : PlayerBehavior
	{

		[SerializeField] private float m_fFreePathLength = default;
		[SerializeField] private float m_fMinimimRivalDistanceFromFreePath = default;
		[SerializeField] private float m_fMaximumRivalDetectionRadius = default;
		[SerializeField] private AnimationCurve m_oRadiusMutiplierGivenPlayerRivalToPlayerDirectionAngle = default;
		[SerializeField] private AnimationCurve m_oRadiusMultiplierGivenRivalPlayerToRivalDirectionAngle = default;
		[SerializeField] private float m_fSprintRecheckTime = default;

		private Timer m_oTimerToRecheckSprint;
		private bool IsStoppedOrStopping
		{
			get
			{
				return m_oPlayer.getInputVector().isZero() || !m_oPlayer.isMechanicAllowed(eMechanics.MOVE);
			}
		}

		public override void activate()
		{
			base.activate();
			// A zero-length timer makes the first update recheck at once.
			m_oTimerToRecheckSprint.start(0f, 0f);
		}

		public override void deactivate()
		{
			base.deactivate();
			updateSprinting(false);
		}

		public override void update()
		{
			base.update();
			// While stopped the recheck is skipped and the timer stays finished, so checking
			// resumes on the first moving frame.
			if (m_oTimerToRecheckSprint.isFinished() && !IsStoppedOrStopping)
			{
				Vector2 v2PlayerPosition = m_oPlayer.m_vPosXZ;
				Vector2 v2PlayerDirection = getCurrentDirection(m_oPlayer);

				bool bSprint = canSprintWithBall() && isFreePath(v2PlayerPosition, v2PlayerDirection) && isAnyRivalInsideRadius(v2PlayerPosition, v2PlayerDirection);

				updateSprinting(bSprint);

				m_oTimerToRecheckSprint.start(m_fSprintRecheckTime, 0f);
			}
		}

		private void updateSprinting(bool _bSprint)
		{
			m_oPlayer.m_bAISprint = _bSprint;
			// The trail follows the player's real sprint state, which may differ from the
			// requested flag.
			_bSprint = m_oPlayer.isSprinting();
			m_oPlayer.showTrail(_bSprint);
		}

		private Vector2 getCurrentDirection(PlayerEntity _oPlayer)
		{
			Vector2 v2MoveVector = _oPlayer.m_vMoveVector.get();
			// Falls back to the facing direction when there is no move input.
			if (!Mathf.Approximately(v2MoveVector.magnitude, 0f))
			{
				return v2MoveVector;
			}
			return _oPlayer.getForward().toVector2xz();
		}

		private bool canSprintWithBall()
		{
			return m_oPlayer.isSprinting() || Utils.evaluateProbability(m_oPlayer.DifficultyStats.m_fSprintWithBallProbability);
		}

		private bool isFreePath(Vector2 _v2PlayerPosition, Vector2 _v2PlayerDirection)
		{
			// Squared distances are compared to avoid a square root.
			return (GameUtils.distanceToOpponentInTrajectorySqr(m_oPlayer, _v2PlayerPosition + _v2PlayerDirection * m_fFreePathLength) > m_fMinimimRivalDistanceFromFreePath * m_fMinimimRivalDistanceFromFreePath);
		}

		private bool isAnyRivalInsideRadius(Vector2 _v2PlayerPosition, Vector2 _v2PlayerDirection)
		{
			bool bIsAnyRivalInsideRadius = false;
			PlayerEntity[] aoRivals = m_oPlayer.m_oMyTeam.getRivalTeam().m_aoPlayers;
			// Stops at the first rival found and skips inactive rival objects.
			for (int p = 0; !bIsAnyRivalInsideRadius && p < aoRivals.Length; p++)
			{
				PlayerEntity oRival = aoRivals[p];
				if (oRival.gameObject.activeSelf)
				{
					bIsAnyRivalInsideRadius = isRivalInsideRadius(oRival, oRival.m_vPosXZ, _v2PlayerPosition, _v2PlayerDirection);
				}
			}
			return bIsAnyRivalInsideRadius;
		}

		private float getRivalDetectionRadius(PlayerEntity _oRival, Vector2 _v2PlayerDirection, Vector2 _v2PlayerToRivalVector)
		{
			return m_fMaximumRivalDetectionRadius * getRadiusMutiplierGivenPlayerRivalToDirectionAngle(_v2PlayerDirection, _v2PlayerToRivalVector) * getRadiusMultiplierGivenRivalPlayerToRivalDirectionAngle(getCurrentDirection(_oRival), -_v2PlayerToRivalVector);
		}

		private bool isRivalInsideRadius(PlayerEntity _oRival, Vector2 _v2RivalPosition, Vector2 _v2PlayerPosition, Vector2 _v2PlayerDirection)
		{
			Vector2 v2PlayerToRivalVector = _v2RivalPosition - _v2PlayerPosition;
			float fSqrDistance = v2PlayerToRivalVector.sqrMagnitude;
			// The unscaled maximum radius is tested first, so multipliers above 1 can never widen
			// detection beyond it.
			bool bIsRivalInsideRadius = fSqrDistance < m_fMaximumRivalDetectionRadius * m_fMaximumRivalDetectionRadius;
			if (bIsRivalInsideRadius)
			{
				float fDetectionRadius = getRivalDetectionRadius(_oRival, _v2PlayerDirection, v2PlayerToRivalVector);
				bIsRivalInsideRadius = fSqrDistance < fDetectionRadius * fDetectionRadius;
			}
			return bIsRivalInsideRadius;
		}

		private float getRadiusMutiplierGivenPlayerRivalToDirectionAngle(Vector2 _v2PlayerDirection, Vector2 _v2PlayerToRivalVector)
		{
			float fPlayerRivalToPlayerDirectionAngle = Utils.unsignedAngle(_v2PlayerDirection, _v2PlayerToRivalVector);
			// The angle is normalised to [0,1], so the curve is read at 0 for a rival straight
			// ahead and at 1 for one directly behind.
			return m_oRadiusMutiplierGivenPlayerRivalToPlayerDirectionAngle.Evaluate(fPlayerRivalToPlayerDirectionAngle / 180f);
		}

		private float getRadiusMultiplierGivenRivalPlayerToRivalDirectionAngle(Vector2 _v2RivalDirection, Vector2 _v2RivalToPlayerVector)
		{
			// An angle of 0 means the rival is heading straight at the player.
			float fPlayerToRivalRivalPlayerAngle = Utils.unsignedAngle(_v2RivalDirection, _v2RivalToPlayerVector);
			return m_oRadiusMultiplierGivenRivalPlayerToRivalDirectionAngle.Evaluate(fPlayerToRivalRivalPlayerAngle / 180f);
		}
	}
}
