/*
 * Lets any type supply a single 3D position on request.
 */
using UnityEngine;

namespace bounce
{
	public interface IPositionGetter
	{
		Vector3 getPosition();
	}
}
