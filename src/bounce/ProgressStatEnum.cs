/*
 * Progress stats with explicit values 0 to 3, fixing each name's number.
 */
namespace bounce
{
	using TMPro;
	using UnityEngine;

	public enum ProgressStatEnum
	{
		PLAYOFF_MATCHES_WON = 0,
		JUMP_BALLS_WON = 1,
		SCORED_1ST_POINT = 2,
		SCORE_WITH_MASCOT = 3
	}
}
