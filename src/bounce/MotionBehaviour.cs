/*
 * Base behavior caching the Motion found in its parents at initialization.
 */
using UnityEngine;

namespace bounce {
	public class MotionBehaviour : PlayerBehavior {
		protected Motion m_oMotion;

		protected override void initialize() {
			base.initialize();
			this.m_oMotion = this.GetComponentInParent<Motion>();
		}
	}
}
