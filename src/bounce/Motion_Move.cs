/*
 * Motion behavior holding a serialized duration plus horizontal and vertical curves with their
 * maximum distances, while activate, update and deactivate only call the base versions.
 */
using UnityEngine;

namespace bounce {
	public class Motion_Move : MotionBehaviour {
		[SerializeField]
		float m_fDuration;
		[SerializeField]
		AnimationCurve m_oCurveHorizontal;
		[SerializeField]
		float m_fMaxDistanceHorizontal;
		[SerializeField]
		AnimationCurve m_oCurveVertical;
		[SerializeField]
		float m_fMaxDistanceVertical;

		public override void activate() {
			base.activate();
		}

		public override void update() {
			base.update();
		}

		public override void deactivate() {
			base.deactivate();
		}
	}
}
