/*
 * Scene singleton whose reset puts its transform back at the origin, with no rotation and unit
 * scale.
 */
using UnityEngine;

namespace bounce
{
	public class MenuCameraFinder : SceneSingleton<MenuCameraFinder>
	{
		public void reset()
		{
			base.transform.position = Vector3.zero;
			base.transform.rotation = Quaternion.identity;
			base.transform.localScale = Vector3.one;
		}
	}
}
