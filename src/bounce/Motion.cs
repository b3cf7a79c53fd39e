/*
 * Player behavior whose activate, update and deactivate just defer to the base class.
 */
namespace bounce {
	public class Motion : PlayerBehavior {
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
