/*
 * While a player is in this state, its formation target passes through a lose-marker modifier that
 * is configured once from the serialized distances. activate installs the modifier and deactivate
 * removes it. canLoseMarker answers false, and isThrowInSequenceRunning forwards to the gameplay
 * manager.
 */
using UnityEngine;

namespace bounce
{
	public class ReceivingThrowInBehaviour : PlayerBehavior
	{
		[SerializeField] private float m_fMaxDistanceFromFormation;
		[SerializeField] private float m_fMinDistanceFromBallInTrajectory;
		[SerializeField] private float m_fMaxTargetTolerance;
		[SerializeField] private float m_fRivalsFutureTimeOffset;

		/// <summary>
		/// A single modifier instance is reused across every activation.
		/// </summary>
		private readonly LoseMarkerWithoutBallTargetModifier m_oTargetModifier = new LoseMarkerWithoutBallTargetModifier();

		protected override void initialize()
		{
			base.initialize();
			m_oTargetModifier.initialize(m_oPlayer, m_oBall);
			m_oTargetModifier.setup(m_fMaxDistanceFromFormation, m_fMinDistanceFromBallInTrajectory, m_fMaxTargetTolerance, m_fRivalsFutureTimeOffset);
		}

		public override void activate()
		{
			base.activate();
			m_oPlayer.setFormationTargetModifier(m_oTargetModifier);
		}

		public override void deactivate()
		{
			base.deactivate();
			m_oPlayer.setFormationTargetModifier(null);
		}

		public bool isThrowInSequenceRunning()
		{
			return StateMachineSingleton<GameplayManager>.Instance.isThrowInSequenceRunning();
		}

		public bool canLoseMarker()
		{
			return false;
		}
	}
}
