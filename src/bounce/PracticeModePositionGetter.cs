/*
 * Camera target for practice mode that always follows the first player of the first team.
 */
using UnityEngine;

namespace bounce
{
public class PracticeModePositionGetter : IPositionGetter
{
	private PlayerEntity m_oPlayer;

	public Vector3 getPosition()
	{
		return m_oPlayer.transform.position;
	}

	public PracticeModePositionGetter()
	{
		// Resolved once at construction and held for the getter's lifetime.
		m_oPlayer = StateMachineSingleton<GameplayManager>.Instance.m_aoTeams[ 0 ].m_aoPlayers[ 0 ];
	}
}
}
