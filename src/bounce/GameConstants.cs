namespace bounce
{
	using System;
	using UnityEngine;

	//----------------------------------------------------------------------------------------------------------
	#region Match Enums.
	public delegate bool StateHandler(State _oState);

	public delegate bool ValidTargetStateHandler(State _oSourceState);

	/// <summary>
	/// Flags: a state can carry both conditions at once, and NONE (0) means no condition is set.
	/// </summary>
	[Flags]
	public enum StateCondition
	{
		NONE = 0,

		JUMPBALLBLOCK = 1 << 0,
		STEAL = 1 << 1
	}

	public enum eUnlockType
	{
		TEAM_WIN = 0,
		ACHIEVEMENT,
		RANDOM,
		EVENT
	}

	/// <summary>
	/// Only two modes are defined, so checks for anything other than QUICK_MATCH amount to
	/// PLAYOFFS.
	/// </summary>
	public enum eGameMode
	{
		QUICK_MATCH,
		PLAYOFFS,
	}

	/// <summary>
	/// The in-season tournament's knockout rounds, as the starting rounds of
	/// InSeasonCPU.CreateInSeasonCPUTournament.
	/// </summary>
	public static class eSeasonMatchType
	{
		public const int INSEASON_QUARTERS = 1;
		public const int INSEASON_SEMIS = 2;
	}

	public enum eTournamentType
	{
		Season,
		PlayOffs
	}

	/// <summary>
	/// Empty is the first value (0), so a default-initialized game type reads as Empty.
	/// </summary>
	public enum eSeasonGamesType
	{
		Empty,
		RegularSeasonGame,
		InSeasonTournamentGame,
		InSeasonQuarterfinalsGame,
		InSeasonSemifinalsGame,
		InSeasonFinalsGame,
		PlayInTournamentGame,
		PlayInTournamentFinalsGame,
		PlayoffsGame,
		PlayoffsFinalsGame,
		InSeasonCPU,
	}

	#endregion
	//----------------------------------------------------------------------------------------------------------
	#region Tutorial Enums.
	public enum ePractice
	{
		/// <summary>
		/// NONE is 0, so a default value means no practice mode has been chosen.
		/// </summary>
		NONE = 0,
		ROOKIE,
		PRO,
		FREE
	}
	#endregion
	//----------------------------------------------------------------------------------------------------------
	#region User Inventory Enums.

	[Serializable]
	public enum eAvatarType
	{
		/// <summary>
		/// Values are set explicitly because the enum is serialized; renumbering would change
		/// stored data.
		/// </summary>
		BUNDLED = 0,
		MASCOT = 1,
		EDITOR = 2
	}

	#endregion
	//----------------------------------------------------------------------------------------------------------
	#region Avatar Customization Enums.
	/// <summary>
	/// What an avatar control changes on the model.
	/// </summary>
	public enum ControlType
	{
		MeshSelect,
		MeshChange,
		MoveRelative,
		RotateAxis,
		AnimationLayer,
		AnimatorParameterFloat,
		Blendshape,
		Scale,
		ScaleDecal,
		Color,
		VertexColor,
		TextureChange,
		SpriteChange,
		Text
	}

	public enum ControlValueType
	{
		Float,
		Color,
		String
	}

	/// <summary>
	/// The avatar editor's category screens; the scene names them.
	/// </summary>
	public enum CustomizableCategoriesEnum
	{
	}
	#endregion
	//----------------------------------------------------------------------------------------------------------
	#region User Profile Enums.

	public enum eGender
	{
		ANY = 0,
		MALE,
		FEMALE
	}
	#endregion
	//----------------------------------------------------------------------------------------------------------
	#region App Flow Enums.

	[Flags]
	public enum eMechanics
	{
		NONE = 0,
		MOVE = 1 << 0,
		PASS = 1 << 1,
		SHOOT = 1 << 2,
		DUNK = 1 << 3,
		STEAL = 1 << 4,
		INTERCEPT = 1 << 5,
		JUMP = 1 << 6,
		REBOUND = 1 << 7,
		SPRINT = 1 << 8,
		AI = 1 << 9
	}
	#endregion
	//----------------------------------------------------------------------------------------------------------
	#region Motion Controller Enums.
	public enum eSortPlayers
	{
		LeftToRight = 0,
		RightToLeft,
		ByDistance
	}

	[Flags]
	public enum eAvatarFilter
	{
		ALL = 1 << 1,
		BUNDLED = 1 << 2,
		MASCOTS = 1 << 3,
		EDITOR = 1 << 4,
		FAVORITES = 1 << 5,
		SUPERFANS = 1 << 6,
	}

	/// <summary>
	/// Members have no explicit values; if these are stored as integers, reordering changes their
	/// meaning.
	/// </summary>
	public enum eUnlockedItem
	{
		MASCOT,
		SHOES,
		HAT_HEADBAND,
		GOGGLES,
		SLEEVE,
		FX_TRAIL,
		BALL,
		JERSEY,
		LOGO,
		MOUTH,
		EYES,
		SUPERFAN
	}
	#endregion
	//----------------------------------------------------------------------------------------------------------
	#region Player AI Enums.

	public enum eSeasonSubState
	{
		None,
		RegularSeason,
		RegularSeasonPlayInClassified,
		SeasonPlayOffsFromPlayIn,
		SeasonDirectPlayOffs,
		SeasonStatus,
		SeasonLost,
	}

	public enum eSeasonTournamentState
	{
		NonStarted,
		RegularSeason,
		RegularSeasonPlayInClassified,
		InSeasonFinals,
		PlayIn,
		PlayOffs,
		Ended
	}

	/// <summary>
	/// Empty is placed last rather than at 0, so a default value of this enum is
	/// InSeasonQuarterfinalsGreeting, not Empty.
	/// </summary>
	public enum eSeasonNotificationType
	{
		InSeasonQuarterfinalsGreeting,			//Before in-season quarters play
		InSeasonSemiFinalsGreeting,				//Before in-season semis play
		InSeasonFinalsGreeting,					//Before in-season final play

		SeasonEndNoPlayoffsOrPlayIns,			//season end without playoffs or playins
		PlayInTournamentClassification,			//Victory in playin or playoffs

		PlayoffsClassification,					//Before playoffs
		SeasonEnded,							//end of season
		PlayoffsVictory,						//won in 1st round of playoffs
		PlayOffsSecondRoundClassification,		//won in 2nd round of playoffs
		PlayOffsThirdRoundClassification,		//won in 3rd round of playoffs
		PlayOffsFinalsClassification,			//won the whole playoffs

		SeasonLostInPlayOffs,					//lost in 1st round of playoffs
		PlayoffsSecondPlace,					//lost in 2nd round of playoffs
		AlmostMadeItPlayIn,						//lost in 3rd round of playoffs or played playin but did not make it in the last game

		InSeasonQuartersLost,					//lost in 1st round of in-season			
		InSeasonSemisFinalsLost,				//lost in 2nd round of in-season
		InSeasonFinalsLost,						//lost in final round of in-season
		InSeasonFinalsWon,						//won	
		Empty,
	}

	#endregion
	//----------------------------------------------------------------------------------------------------------
	#region Main Menu Navigation Enums.

	[Flags]
	public enum ePlatform
	{
		NONE = 0,
		SWITCH = 1 << 0,
		SWITCH_NEXT = 1 << 1,
		PS4 = 1 << 2,
		PS5 = 1 << 3,
		XONE = 1 << 4,
		XSERIESX = 1 << 5,
		PC = 1 << 6,
		STEAM = 1 << 7,
		EPIC = 1 << 8,
		WINDOWS_STORE = 1 << 9,
		EDITOR = 1 << 10,
	}

	#endregion
	//----------------------------------------------------------------------------------------------------------
	#region Gameplay Enums.

	public enum eDivision
	{
		/// <summary>
		/// NONE is 0, so a team with no division set reads as NONE.
		/// </summary>
		NONE = 0,
		Atlantic,
		Central,
		Southeast,
		Northwest,
		Pacific,
		Southwest
	}

	public enum eGameplayMode
	{
		Match,
		Practice,
		STORY
	}

	#endregion
	//----------------------------------------------------------------------------------------------------------
	#region Uploader Service Manager Enums.
	#endregion
	//----------------------------------------------------------------------------------------------------------
	#region FENVERIX

	public enum eFENVERIXComponent
	{
		State,
		Behavior,
		Event,
		Transition
	}

	public enum eCheckParticleSystem
	{
		KILL
	}

	public enum eParticleBehaviour
	{
		FREEZE,
		KILL
	}
	#endregion
	//----------------------------------------------------------------------------------------------------------
	#region Gamplay Modifiers

	public enum ePartyModifier
	{
		BoomBall,
		LiveBall,
		Dynamic3PointSize,
		Dynamic3PointShape,
		DynamicRim,
		FoldingRim,
		BasketPosition,
		ElectroBall,
		BoostTheShot,
		HurryUp,
		FreeEnergyDrinks,
		GoldStreak,
		ExtraScoreZones,
		None
	}
	#endregion
}
