/*
 * Shared gameplay enums and small interfaces for play, AI, playoffs, audio, input and logging;
 * nothing here holds state or runs logic. The [Flags] enums (ePlayerColliderPartSide, eLogFlags)
 * are bit sets meant to be combined with bitwise OR and tested with masks, so each member must
 * stay a distinct power of two. Other enums pin explicit numbers such as zero defaults or
 * sentinels, and the rest are numbered implicitly in declaration order, so reordering or inserting
 * members changes the integer behind every later name.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Rewired;

namespace bounce
{
	#region Player AI Enums.
	/// <summary>
	/// Any is 0: a CPU-only team reads the default as Cpu (TeamEntity.getNearestPlayerToPosition).
	/// </summary>
	public enum ControlledBy
	{
		Any = 0,
		Cpu,
		Player
	}

	public enum eAIAction
	{
		/// <summary>
		/// Numbered implicitly from 0 in declaration order, so inserting a member in the middle
		/// shifts the value of every member after it.
		/// </summary>
		JUMPBALLBLOCK,
		STEAL,
		JUSTSHOT,
		INTERCEPT_PASS,
		REBOUND,
		PASS,
		RUSH_TO_STEAL,
		LOSE_MARKER_WITHOUT_BALL,
		DUNK,
		JUMP_BLOCK_DUNK,
		SHOOT
	}
	#endregion
	//----------------------------------------------------------------------------------------------------------
	#region Player Motion Enums.
	public enum eAwardStat
	{
		BLOCK_SHOT,
		DUNK,
		PASS,
		JUMP,
		SPRINT,
		SCORE,
		STEAL,
		SCORE_PAINT,
		SCORE_3_POINTERS,
		SCORE_FROM_OTHER_COURT,
		INTERCEPT,
		SCORE_BUZZ_BEATER,
		SCORE_FARTHEST,
		REBOUND,
		SCORE_1ST,
		SCORE_ELECTRIC,
		SCORE_ENERGIZED,
		PASS_ICED,
		SCORE_GOLDEN,
		SCORE_TICKING
	}

	public enum eBallState
	{
		/// <summary>
		/// Free is pinned to 0, so an unassigned eBallState reads as Free; the later states count
		/// up from InHands at 1 to Idle at 7.
		/// </summary>
		Free = 0,
		InHands,
		Pass,
		Shot,
		Rebound,
		PreparingShot,
		Unblockable,
		Idle
	}
	#endregion
	//----------------------------------------------------------------------------------------------------------
	#region User Inventory Defines.

	#endregion
	//----------------------------------------------------------------------------------------------------------
	#region Player Ball Physics Enums



	#endregion
	//----------------------------------------------------------------------------------------------------------
	#region FENVERIX Enums

	#endregion
	//----------------------------------------------------------------------------------------------------------
	#region Test Condition
	public enum TestDifficultyMode
	{
		/// <summary>
		/// Regular is 0, so an unassigned mode falls back to the regular difficulty rather than
		/// either test option.
		/// </summary>
		Regular = 0,
		UseTestValue,
		UseTestDifficultyObject
	}
	#endregion
	//----------------------------------------------------------------------------------------------------------
	#region Motion Delegates/Interfaces
	public interface ITriggerable
	{
		void OnTriggerEnter();
		void OnTriggerExit();
		void OnTriggerStay();
	}
	#endregion
	//----------------------------------------------------------------------------------------------------------
	#region Play Offs

	/// <summary>
	/// What a tournament strategy needs to start its empty data (see PlayOffsInitializationData).
	/// </summary>
	public interface ITournamentInitializationStrategyData
	{
	}

	public interface ISeasonTournamentStrategy
	{
		/// <summary>
		/// The interface only fixes 0 as the default team ID when a caller omits it; what 0 means
		/// is left to each implementation.
		/// </summary>
		void CreateTournament(int iPlayingTeamID = 0);

		/// <summary>
		/// mData defaults to null, so implementations may be called with no initialization data at
		/// all.
		/// </summary>
		void InitializateNewTournamentEmptyData(ITournamentInitializationStrategyData mData = null);

		void MarkMatchAsCompleted(MatchState oMatchState);
	}

	public enum ePlayOffsTournamentState
	{
		NotStarted = 0,
		Creating,
		Playing,
		Finals,
		Ended
	}

	public enum ePlayOffsType
	{
		/// <summary>
		/// The integer values run 0 to 3 and are not the bracket sizes in the names; PlayOffs8, for
		/// example, is 2.
		/// </summary>
		PlayOffs32 = 0,
		PlayOffs16,
		PlayOffs8,
		MANUAL
	}

	public enum ePredictedPossession
	{
		/// <summary>
		/// Uncertain sits between Team1 at 0 and Team2 at 2, so its value is 1.
		/// </summary>
		Team1 = 0,
		Uncertain,
		Team2,
	}

	public enum ePredictedReachability
	{
		/// <summary>
		/// Values rise from No at 0 through Maybe at 1 to Yes at 2.
		/// </summary>
		No = 0,
		Maybe,
		Yes,
	}

	public enum ePredictionPoint
	{
		HighestPoint = 0,
	}

	public enum ePlayOffsNotificationType
	{
		/// <summary>
		/// Numbering starts at 1, so the default value 0 matches neither member.
		/// </summary>
		PlayOffsWon = 1,
		PlayOffsLost = 2
	}

	#endregion
	//----------------------------------------------------------------------------------------------------------
	#region Move Ball Enums

	public enum eMoveBallAction
	{
		TWOPOINT_SHOT = 0,
		THREEPOINT_SHOT,
		PASS,
		DUNK,
		ALLEY_UP,
		/// <summary>
		/// COUNT equals 5, the number of actions declared before it; it is a count, not an action.
		/// </summary>
		COUNT
	}

	#endregion
	//----------------------------------------------------------------------------------------------------------
	#region Audio Enums

	public enum eVibrate
	{
		SOFT,
		MEDIUM,
		STRONG,
		/// <summary>
		/// A leading underscore is needed because C# identifiers cannot begin with a digit.
		/// </summary>
		_2Point,
		_3Point,
	}

	public enum eAudioFade
	{
		None = 0,
		Sound,
		Music,
		All
	}

	//Each enum is one theme and one list reflect each type
	public enum eMusicThemesType
	{
		/// <summary>
		/// None and ToStop, at 5 and 6, sit between theme members, so not every value from 0 to 10
		/// is a playable theme.
		/// </summary>
		MainTheme = 0,
		MenuTheme,
		AvatarEditorTheme,
		PracticeModeTheme,
		PartyModeTheme,
		None,
		ToStop,
		EndMatchTheme,
		MatchTheme,
		HalfTimeTheme,
		VictoryTheme,

	};

	public enum NarrationPriority
	{
		/// <summary>
		/// None is -1, below Background at 0; Low through Absolute run 1 to 5, and Total is pinned
		/// far above them at 100.
		/// </summary>
		None = -1,
		Background = 0,
		Low,
		Medium,
		High,
		Critical,
		Absolute,
		Total = 100
	}

	#endregion
	//----------------------------------------------------------------------------------------------------------
	#region Hit Ball Delegates/Interfaces/Enums
	public enum eHitBall
	{
		None = 0,
		Pass,
		Shot,
		Steal,
		Rebound
	}
	#endregion
	//----------------------------------------------------------------------------------------------------------
	#region Player Colliders
	[Serializable]
	[Flags]
	public enum ePlayerColliderPartSide
	{
		/// <summary>
		/// Bits start at 1 &lt;&lt; 1, so LEFT is 2 and RIGHT is 4; no member is 0, and both sides
		/// combined is 6.
		/// </summary>
		LEFT = 1 << 1,
		RIGHT = 1 << 2
	}
	#endregion
	//----------------------------------------------------------------------------------------------------------
	#region Selection elements interfaces
	// Select element interfaces
	public interface ISelectEventHandler
	{
		/// <summary>
		/// A settable callback that receives the handler itself as its argument.
		/// </summary>
		Action<ISelectEventHandler> m_OnSelect { get; set; }
	}
	#endregion
	//----------------------------------------------------------------------------------------------------------
	#region Logs
	[Flags]
	public enum eLogFlags
	{
		/// <summary>
		/// Each category owns one bit from 1 up to 2048, so categories combine, for example
		/// GAMEPLAY | MENU is 4 | 128 = 132.
		/// </summary>
		NONE = 0,
		FENVERIX = 1 << 0,
		ALSAVIO = 1 << 1,
		GAMEPLAY = 1 << 2,
		MOTIONS = 1 << 3,
		AVATAR_EDITOR = 1 << 4,
		ZENMEZO = 1 << 5,
		TALREFEN = 1 << 6,
		MENU = 1 << 7,
		TEMP = 1 << 8,
		SIGNALBUS = 1 << 9,
		DIEGO = 1 << 10,
		PITIKU = 1 << 11
	}
	#endregion
	//----------------------------------------------------------------------------------------------------------
	#region Automated

	public enum eTargetAfterCancelAutomated
	{
		/// <summary>
		/// Move is 0, so it is the value an unassigned field holds.
		/// </summary>
		Move = 0,
		MoveBall
	}
	#endregion
}
