/*
 * Motion behavior whose activate, update and deactivate just run the base versions.
 */
namespace bounce {
	public class Motion_Contact : MotionBehaviour {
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
