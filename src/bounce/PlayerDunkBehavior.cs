/*
 * Base for dunk phases; finds the parent PlayerDunk at initialization when none is set.
 */
using UnityEngine;

namespace bounce {
	public class PlayerDunkBehavior : PlayerBehavior {
		protected PlayerDunk m_oDunk;

		protected override void initialize() {
			base.initialize();

			if (this.m_oDunk == null) {
				this.m_oDunk = this.transform.GetComponentInParent<PlayerDunk>();
			}
		}
	}
}
