/*
 * Default camera target: the holder's position while someone holds the ball, otherwise the ball's
 * own position.
 */
using UnityEngine;

namespace bounce
{
public class PositionGetter : IPositionGetter
{
	/// <summary>
	/// Taken from GameUtils.ms_oBall when the getter is constructed.
	/// </summary>
	private BallEntity m_oBall = GameUtils.ms_oBall;

	public Vector3 getPosition ()
	{
		if(m_oBall.PlayerOwner != null)
		{
			return m_oBall.PlayerOwner.transform.position;
		}
		else
		{
			return m_oBall.transform.position;
		}
	}

}
}
