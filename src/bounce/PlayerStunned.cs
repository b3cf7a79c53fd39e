/*
 * Drives a knock-down slide after a hit. setupStunnedIndex picks a fall entry, fixes a start
 * point, speed and direction, and switches to this state. Each update then moves the player along
 * that direction at a curve-scaled speed for the fall's duration. Ball pickup is blocked for that
 * duration, and the end point can be predicted. If the player is already stunned,
 * setupStunnedIndex only swaps the fall entry and keeps the current direction and speed.
 */
using System;
using UnityEngine;

namespace bounce
{
	public class PlayerStunned : PlayerBehavior, IPlayerAutomated
	{
		[Serializable]
		public class sFallData
		{
			public string m_sAnimation;
			public AnimationCurve m_oTimeNToSpeedN;
			public float m_fDuration;
			public GameObject m_oEvents;
			// How much time left to fade from one direction to the other ball-player direction
			public float m_fCurrentDirectionPercentage = 0.8f;
			public float m_fMinimumSpeed = 4f;
		}

		public PlayerAnimatorPlay m_oAnimator;
		public string m_sExitTrigger;
		public sFallData[] m_asFalls;

		private float m_fInitialSpeed;
		private Vector2 m_vInitPos;
		private Vector2 m_vDirection;
		private sFallData m_sCurrentFall;
		private float m_fProgress;

		public void setupStunnedIndex(Vector2 _vHitDirection, int _iIndex)
		{
			m_sCurrentFall = m_asFalls[_iIndex];

			// if is not active, then calculate direction, set forward and set state
			if (!m_oState.isActiveAndEnabled)
			{
				m_oAnimator.setStateName(m_sCurrentFall.m_sAnimation);
				m_vInitPos = GameUtils.posXZ(m_oPlayer);
				// avoid weird effects from the collider and a ball hmmm... -> use at least min speed
				m_fInitialSpeed = Mathf.Max(m_oPlayer.m_vVelocity.magnitude, m_sCurrentFall.m_fMinimumSpeed);
				// make transition between direction ball player to direction player
				m_vDirection = (Vector2.Lerp(_vHitDirection, m_oPlayer.m_vVelocity.normalized, m_sCurrentFall.m_fCurrentDirectionPercentage)).normalized;
				m_oPlayer.setWantedForward(m_vDirection.toVector3xz(), true);
				m_oPlayer.setFacingMovement(true);
				m_oState.changeToMe(false);
			}
		}

		public override void activate()
		{
			base.activate();
			m_fProgress = 0f;
			m_oPlayer.avoidGettingBallTime(m_sCurrentFall.m_fDuration);

			// flow events
			GameObject oEvents = m_sCurrentFall.m_oEvents;
			// ReferenceEquals bypasses Unity's overloaded null check, so only an unassigned field
			// skips the events.
			if (!ReferenceEquals(oEvents, null))
				FENVERIXUtils.playEvents(oEvents);
		}

		public override void update()
		{
			base.update();

			Vector2 initPos = GameUtils.posXZ(m_oPlayer);

			// update velocity, position and 'physic'
			m_fProgress = m_oState.m_fTimer / m_sCurrentFall.m_fDuration;
			// The curve maps normalized time to a speed factor. For example, curve 0.5, initial
			// speed 6 and a 0.02 s frame give a step of 0.06 units.
			var offset = m_sCurrentFall.m_oTimeNToSpeedN.Evaluate(m_fProgress) * m_fInitialSpeed * Time.deltaTime;
			m_oPlayer.updatePosition(m_vDirection * offset, false);

			Vector2 finalPos = GameUtils.posXZ(m_oPlayer);
			// Velocity comes from the displacement actually applied, so it matches whatever
			// updatePosition allowed.
			m_oPlayer.m_vVelocity = (finalPos - initPos) / Time.deltaTime;
			m_oState.m_oStateMachine.cleanOnTransition();

			// finished
			if (m_fProgress >= 1f)
				m_oPlayer.toMove(true);
		}

		public override void deactivate()
		{
			base.deactivate();
			if (m_fProgress < 1f)
				Debug.Log("Stunned: exit before time");
		}

		public float getTimeLeft()
		{
			return m_sCurrentFall.m_fDuration - this.m_oState.m_fTimer;
		}

		public Vector2 getFinalPosition()
		{
			// Scales the curve's accumulated value over 0..1, sampled every 0.05, by speed,
			// direction and duration.
			return m_vInitPos + m_vDirection * m_fInitialSpeed * UnityUtils.getCurveAccumulatedValue(m_sCurrentFall.m_oTimeNToSpeedN, 0, 1, 0.05f) * m_sCurrentFall.m_fDuration;
		}

		public Vector3 getPositionInTime(float _fTime)
		{
			return m_vInitPos + m_vDirection * m_fInitialSpeed * UnityUtils.getCurveAccumulatedValue(m_sCurrentFall.m_oTimeNToSpeedN, 0, 1, 0.05f) * (m_oState.m_fTimer + _fTime);
		}
	}
}
