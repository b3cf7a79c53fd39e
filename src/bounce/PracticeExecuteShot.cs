/*
 * Practice step that marks the shared ball as a shot and sends it toward the hoop from its current
 * position as a failed shot.
 */
using UnityEngine;

namespace bounce
{
    public class PracticeExecuteShot : Behavior
	{
		public override void activate()
		{
			base.activate();
			
			GameUtils.ms_oBall.BallState = eBallState.Shot;
			GameUtils.shotFail( GameUtils.ms_oBall, GameUtils.ms_oBall.transform.position, SceneSingleton<CourtManager>.Instance.getHoopTransform( false ), 0f );
		}
	}
}
