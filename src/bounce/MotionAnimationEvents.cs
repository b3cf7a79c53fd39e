/*
 * Receives animation events, forwarding ReleaseBall and TakeBall to the parent PlayerBallRotator;
 * the other handlers do nothing.
 */
using UnityEngine;

namespace bounce {
	public class MotionAnimationEvents : MonoBehaviour {
		PlayerBallRotator m_oBallRotator;

		/// <summary>
		/// Looks the rotator up in the parents once and caches it.
		/// </summary>
		PlayerBallRotator getBallRotator() {
			if (this.m_oBallRotator == null) {
				this.m_oBallRotator = this.GetComponentInParent<PlayerBallRotator>();
			}
			return this.m_oBallRotator;
		}

		public void ReleaseBall() {
			this.getBallRotator().ballInHands(false);
		}

		public void TakeBall() {
			this.getBallRotator().ballInHands(true);
		}

		public void Event() {

		}

		public void Land() {

		}

		public void Contact() {
		}

		public void shoot() {
		}
	}
}
