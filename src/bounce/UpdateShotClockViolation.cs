/*
 * Shot-clock violation state that adds nothing of its own; activate and update only forward to the
 * base match state.
 */
using UnityEngine;

namespace bounce
{
	public class UpdateShotClockViolation : UpdateMatchState
	{
		//------------------------------------------
		public override void activate()
		{
			base.activate();
		}

		//------------------------------------------
		public override void update()
		{
			base.update();	
		}
	}
}
