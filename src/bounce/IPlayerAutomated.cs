/*
 * Exposes remaining time, final 2D position and position at a time.
 */
namespace bounce
{
	using UnityEngine;

	public interface IPlayerAutomated
	{
		float getTimeLeft();

		Vector2 getFinalPosition();

		Vector3 getPositionInTime(float _fTime);
	}
}
