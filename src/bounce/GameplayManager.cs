/*
 * Runs one basketball match as a singleton state machine. initializeMode builds the two teams and
 * their players from scene objects, copies the chosen match settings into a fresh MatchState, and
 * starts either the practice flow or the normal flow. Each frame, updateGameplay advances AI,
 * teams, ball, players, combat and the mode, then calls updateMatch. updateMatch picks, in
 * priority order, between abandoning, ending the period, scoring, out-of-bounds throw-ins and shot
 * clock violations. Each outcome switches to one of the inspector-assigned State components,
 * usually after m_oUpdateThrowIn is given a thrower and a spot. Possession lives in
 * m_oTeamPossession and its previous value, which only setPossession writes and which also
 * restarts the possession clock in MatchState.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace bounce
{
	public class GameplayManager : StateMachineSingleton<GameplayManager>
	{
		/// <summary>
		/// Filled by readPlayerIds with each team's input player ids from the match settings; the
		/// empty initial arrays stay until initializeMode or assignInputs runs.
		/// </summary>
		[System.NonSerialized] public int[]					m_aiPlayerIdsTeam0 = new int[]{};
		[System.NonSerialized] public int[]					m_aiPlayerIdsTeam1 = new int[]{};
		/// <summary>
		/// Read here by setTempSettings, which splits on commas and runs int.Parse on each piece,
		/// so an entry such as "0,,8" or a letter throws a FormatException, while spaces around a
		/// number are accepted.
		/// </summary>
		[Tooltip("Comma separated integers (f.e. 0,8)")]
		public string m_sPlayersTeam0;
		[Tooltip("Comma separated integers (f.e. 1,2)")]
		public string m_sPlayersTeam1;

		public const string DISABLE_SCORE					= "DisableScore";
		public const string DISABLE_THROWIN					= "DisableThrowIn";
		public const string DISABLE_SHOT_CLOCK				= "DisableShotClock";
		public const string DISABLE_PERIOD_CHANGE			= "DisablePeriodChange";
		public const string DISABLE_JUMP					= "DisableJump";
		public const string DISABLE_REBOUND					= "DisableRebound";
		public const string DISABLE_STEAL					= "DisableSteal";
		public const string DISABLE_INTERCEPT				= "DisableIntercept";
		public const string DISABLE_STAMINA					= "DisableStamina";
		public const string DISABLE_AI_COVERS				= "DisableAICovers";
		public const string DISABLE_AI_LOSE_MARKERS			= "DisableAILoseMarkers";
		public const string DISABLE_AI_MOVE_BALL			= "DisableAIMoveBall";
		public const string DISABLE_PLAYER_CONTROL			= "DisablePlayerControl";

		/// <summary>
		/// This class reads only the score, throw-in, shot clock and period change flags. Score
		/// stops score() after the points are recorded, throw-in skips out-of-bounds detection,
		/// shot clock skips violations, and period change makes endPeriod and gotoNextMatchPeriod
		/// return at once. m_bDisableAILoseMarkers is the only flag that starts true.
		/// </summary>
		[System.NonSerialized] public bool					m_bDisableScore						;
		[System.NonSerialized] public bool					m_bDisableThrowIn					;
		[System.NonSerialized] public bool					m_bDisableShotClock					;
		[System.NonSerialized] public bool					m_bDisablePeriodChange				;
		[System.NonSerialized] public bool					m_bDisableAICovers					;
		[System.NonSerialized] public bool					m_bDisableAILoseMarkers				= true						;
		[System.NonSerialized] public bool					m_bDisableSteal						;
		[System.NonSerialized] public bool					m_bDisableJump						;
		[System.NonSerialized] public bool					m_bDisableIntercept					;
		[System.NonSerialized] public bool					m_bDisableRebound					;
		[System.NonSerialized] public bool					m_bDisableStamina					;

		[Range(0f, 1f)] public float						m_fFormationPressureMax;
		[Range(0f, 50f)] public float						m_fFormationFillGapsDistance;
		public float										m_fMoveStickDeadZone;
		/// <summary>
		/// Used only through its square, which Awake computes once (10 becomes 100); changing this
		/// field later leaves m_fStraightBallDistanceSqr as it was.
		/// </summary>
		[SerializeField] float								m_fStraightBallDistance = 10f;
		[System.NonSerialized] public float					m_fStraightBallDistanceSqr;
		public float										m_fStraightBallAngle = 60f;						// Passes with ball speed greater than this angle are considered straight balls (not bounces)
		public float										m_fToMoveBallDistance = 2.25f; 					// Distance to detect player will move the ball when he hits
		public float										m_fToMoveBallDistanceAI = 1.5f; 				// Distance to detect AI player will receive from moving ball
		/// <summary>
		/// Set once in Awake to m_fMoveStickDeadZone squared, so a dead zone of 0.2 gives 0.04.
		/// </summary>
		[System.NonSerialized] public float					m_fMoveDeadZoneSqr;
		public float										m_fAnnulHitsTimeAfterReceiveChange = 0.4f;

		public SoundUnit									m_oPeriodOver;
		public SoundUnit 									m_oEndGame;

		public SoundUnit									m_oShotClockEnd;
		public SoundUnit 									m_oShotClockTicTac;
		[System.NonSerialized] public int					m_iShotTicTacClockSoundStart		= 3;
		
		/// <summary>
		/// Both are recreated by every initializeMode call; the new MatchState inherits only the
		/// restart flag consumed from the one it replaces.
		/// </summary>
		[System.NonSerialized] public GameplayMode			m_oMode;
		[System.NonSerialized] public MatchState			m_oMatchState;
		[System.NonSerialized] public List<PlayerEntity>	m_aoPlayers							= new List<PlayerEntity>();
		[System.NonSerialized] public List<TeamEntity>		m_aoTeams							= new List<TeamEntity>();
		[System.NonSerialized] public BasketMatchSettings.eControlMode[]		m_aiInputControlModeForTeam0;
		[System.NonSerialized] public BasketMatchSettings.eControlMode[]		m_aiInputControlModeForTeam1;

		/// <summary>
		/// Match phases are entered through changeMatchState or the state's own changeToMe; queries
		/// such as canPause and isInBallInPlay test whether the matching component
		/// isActiveAndEnabled.
		/// </summary>
		public State										m_oBallInPlay						;
		public State										m_oIntro							;
		public State										m_oStartPeriod						;
		public State										m_oJumpBall							;
		public State										m_oSidelineThrowIn					;
		public State										m_oBaselineThrowIn					;
		public State										m_oThrowIn							;
		public State										m_oShotClockViolation				;
		public State										m_oScored							;
		public State										m_oFreeThrow						;
		public State										m_oPeriodEnded						;
		public State										m_oFirstHalfEnded					;
		public State										m_oSecondHalfEnded					;
		public State										m_oMatchEnd							;
		public State										m_oAbandonMatch						;

		public UpdateJumpBall								m_oUpdateKickOff					;
		public UpdateThrowIn								m_oUpdateThrowIn					;

		public GameObject									m_oEventScore						;
		public GameObject									m_oEventsScore2						;
		public GameObject									m_oEventsScore3						;
		public GameObject 									m_oEventMatchStarted				;
		public GameObject									m_oQuarterEndEvent					;
		public GameObject 									m_oEventMatchEnded					;

		public List<string>									m_asVictoryAnimations				= new List<string>();

		/// <summary>
		/// setPossession copies the current team here only when the current one is not null. So
		/// after possession drops to null, this still names the last team that held it, and the
		/// shot clock violation in updateMatch relies on that.
		/// </summary>
		private TeamEntity									m_oTeamPossessionPrevious;
		private TeamEntity									m_oTeamPossession;
		public  TeamEntity									TeamPossession { get { return m_oTeamPossession; } }
		public  TeamEntity									PresviousTeam { get { return m_oTeamPossessionPrevious; } }
		private bool										m_bRestartMatch;
		/// <summary>
		/// Latch so matchAbandoned runs once, even though MatchState keeps reporting the abandon on
		/// later frames; initializeMode clears it for the next match.
		/// </summary>
		private bool										m_bMatchAbandoned;

		private int											m_iLastPointsScored;

		/// <summary>
		/// This class clears it when a period is prepared or starts playing and sets it when a
		/// period ends; it is only written here.
		/// </summary>
		[System.NonSerialized]
		public bool											m_bAvoidChangePlayer;
		public float										m_fTimeDifferenceToOwn = 0.4f;
		public float										m_fTimeToComparePossessionsForOfensiveInput = 0.4f;

		public void setAvoidChangePlayer(bool _bValue)
		{
			m_bAvoidChangePlayer = _bValue;
		}

		/// <summary>
		/// Write-only; the stored entry angle is later handed to CourtManager.setBallToNet when a
		/// score is processed.
		/// </summary>
		public UnityEngine.Vector2							BallScoreAngleEnter	{ set { m_v2BallScoreAngleEnter = value; } }
		private UnityEngine.Vector2							m_v2BallScoreAngleEnter;

		public BallEntity 									m_oBall;

		public List<PlayerEntity>							GetPlayerEntities()
		{
			return m_aoPlayers;
		}

		public int GetLastPointsScore()
		{
			return m_iLastPointsScored;
		}
		
		/// <summary>
		/// m_fGameTime and m_fTimersTime both grow by Time.deltaTime in updateGameplay, and
		/// m_fFixedGameTime by Time.fixedDeltaTime. ResetGameTime zeroes only the game and fixed
		/// clocks, so TimersTime keeps counting across resets. The static accessors go through
		/// Instance.
		/// </summary>
		private float 										m_fTimersTime;
		public static float 								GameTime 			{ get { return Instance.m_fGameTime; } }
		private float 										m_fGameTime;
		public static float 								TimersTime 			{ get { return Instance.m_fTimersTime; } }
		public static float 								FixedGameTime 		{ get { return Instance.m_fFixedGameTime; } }
		private float 										m_fFixedGameTime;
		
		private bool										m_bBallInPlay;
		/// <summary>
		/// Makes the shot clock end sound play once per expiry while updateMatch waits for the ball
		/// to be safe to end. It is cleared by the violation itself, by startPeriod and by
		/// RestShootClock.
		/// </summary>
		private bool										m_bShotClockEndEventsDone;

		public void ResetGameTime()
		{
			m_fGameTime = 0.0f;
			m_fFixedGameTime = 0.0f;
		}

		/// <summary>
		/// Only a real change does anything. Switching to true puts both teams into their gameplay
		/// formation, while switching to false touches no team, which lets initializeMode set it
		/// before the team list is built.
		/// </summary>
		public bool BallInPlay { get{ return m_bBallInPlay; } set{ if (m_bBallInPlay != value) { m_bBallInPlay = value; if (value) { m_aoTeams[0].setFormationGameplay(); m_aoTeams[1].setFormationGameplay(); } } } }

		/// <summary>
		/// Squares the two inspector distances once for the rest of the match and turns on
		/// UseAllRewiredGamePlayers.
		/// </summary>
		public override void	Awake()
		{
			base.Awake();
			m_fStraightBallDistanceSqr = m_fStraightBallDistance*m_fStraightBallDistance;
			m_fMoveDeadZoneSqr = m_fMoveStickDeadZone*m_fMoveStickDeadZone; 

			RewiredManager.Instance.UseAllRewiredGamePlayers(true);
		}

		/// <summary>
		/// Looks up the scene objects named "team1" and "team2", which become team indexes 0 and 1;
		/// if either is missing, GetComponent is called on null and throws. Players are collected
		/// including inactive children, team 0's first, so m_aoPlayers[0] is team 0's first player
		/// whenever that team has any; the practice branch depends on this.
		/// </summary>
		public static void initializeTeamsAndPlayers(List<TeamEntity> _aoTeams, List<PlayerEntity> _aoPlayers)
		{
			_aoTeams.Clear();

			_aoTeams.Add(GameObject.Find("team1").GetComponent<TeamEntity>());
			_aoTeams.Add(GameObject.Find("team2").GetComponent<TeamEntity>());

			_aoTeams[0].m_iTeamIndex = 0;
			_aoTeams[1].m_iTeamIndex = 1;

			_aoTeams[0].m_aoPlayers = _aoTeams[0].GetComponentsInChildren<PlayerEntity>(true);
			_aoTeams[1].m_aoPlayers = _aoTeams[1].GetComponentsInChildren<PlayerEntity>(true);

			_aoPlayers.Clear();
			_aoPlayers.AddRange(_aoTeams[0].m_aoPlayers);
			_aoPlayers.AddRange(_aoTeams[1].m_aoPlayers);
		}

		/// <summary>
		/// Order matters here. The teams must be found before settings and player ids are applied
		/// to them, MatchState.startMatch runs before possession is cleared, and m_oMode.initialize
		/// runs only after the combat, AI, UI and camera managers are initialized. Practice then
		/// keeps only the first player, while a normal match activates this state machine.
		/// </summary>
		public void initializeMode()
		{
			applyDebugRules();
			m_bMatchAbandoned = false;

			m_oBall = GameUtils.ms_oBall;
			m_oBall.gameObject.SetActive(true);
			m_oBall.setAppearance(SaveManager.saveData.m_sBallId);
			BallInPlay = false;

			m_oBall.transform.position = Vector3.up * (m_oBall.m_fRadius + m_oBall.m_fBallSkin);
			m_oBall.resetBall();
			m_oBall.BallState = eBallState.Free;

			if (GameCommon.Instance.isPractice())
			{
				m_oMode = new PracticeMode();
				GameCommon.Instance.setDefaultSettings();
			}
			else
			{
				m_oMode = new NormalMode();
			}

			// On the first call there is no previous MatchState, so the null-conditional falls
			// back to false; otherwise the restart flag is consumed from the old state before it
			// is replaced.
			bool bMatchRestart = m_oMatchState?.consumeMatchRestarted() ?? false;
			m_oMatchState = new MatchState(bMatchRestart);

			initializeTeamsAndPlayers(m_aoTeams, m_aoPlayers);

			// True whenever a MenuManager instance exists; initializeTeam receives the negation.
			bool bQuickPlay = MenuManager.Instance != null;
			BasketMatchSettings aoBasketMatchSettings = GameCommon.Instance.getMatchSettings();
			m_oMatchState.m_aoTeam0					= aoBasketMatchSettings.m_oTeam0;
			m_oMatchState.m_aoTeam1					= aoBasketMatchSettings.m_oTeam1;
			// Divides by the highest tier index. With four tiers, tier 2 gives 2 / 3 ≈ 0.67, the
			// top tier gives 1, and SetDifficulty below receives that value times 100, about 67.
			m_oMatchState.m_fDifficulty 			= aoBasketMatchSettings.m_iDifficulty / (float)(AIDifficultyManager.Instance.DifficultyTiersCount - 1);
			m_oMatchState.m_fPeriodTotalTime 		= aoBasketMatchSettings.m_iPeriodLengthInSeconds;
			m_oMatchState.m_fMaxPossessionTime 		= aoBasketMatchSettings.m_iMaxPossessionInSeconds;
			m_oMatchState.m_sTime 					= GameUtils.secondsToFormatedString(m_oMatchState.m_fPeriodTotalTime);

			m_aoTeams[0].m_bAwayColors				= aoBasketMatchSettings.m_bUseAwayColorsTeam0;
			m_aoTeams[1].m_bAwayColors				= aoBasketMatchSettings.m_bUseAwayColorsTeam1;

			readPlayerIds(aoBasketMatchSettings.m_aoPlayerInputsForTeam0, out m_aiPlayerIdsTeam0, out m_aiInputControlModeForTeam0);
			readPlayerIds(aoBasketMatchSettings.m_aoPlayerInputsForTeam1, out m_aiPlayerIdsTeam1, out m_aiInputControlModeForTeam1);

			GameCommon.Instance.SetDifficulty(m_oMatchState.m_fDifficulty * 100);
			m_aoTeams[0].initializeTeam(m_aiPlayerIdsTeam0, m_aiInputControlModeForTeam0, 0, m_oMatchState.m_aoTeam0, !bQuickPlay);
			m_aoTeams[1].initializeTeam(m_aiPlayerIdsTeam1, m_aiInputControlModeForTeam1, 1, m_oMatchState.m_aoTeam1, !bQuickPlay);
			m_aoTeams[0].m_bLeftOrRightSide = true;
			m_aoTeams[1].m_bLeftOrRightSide = false;

			m_oMatchState.startMatch();

			setPossession(null);

			CombatManager.Instance.initialize();

			AIDifficultyManager.Instance.applyTiers();
			AIManager.Instance.initialize();
			RewiredManager.Instance.RequirePlayingPlayers(true);
			RewiredManager.Instance.AllowPlayerJoining(false);
			InGameUI.Instance.initialize();
			MenuCameraFinder.Instance.reset();
			CameraManager.Instance.initialize();

			CrowdManager.Instance.setCrowdsActive(!GameCommon.Instance.isPractice());
			if(!GameCommon.Instance.isPractice())
				CrowdManager.Instance.showOnlyMenuCrowds(false);

			m_oMode.initialize();

			if (GameCommon.Instance.isPractice())
			{
				// Practice plays with m_aoPlayers[0] alone, forced under human control and locked
				// in focus. Every other player is stopped, moved 1000 units along negative x,
				// released from the field bounds and deactivated; deactivate restores the bounds,
				// the active state and the focus lock.
				m_aoTeams[0].forceChangePlayerControl(m_aoPlayers[0]);
				m_aoPlayers[0].assureHumanControl();
				m_aoPlayers[0].m_bBlockChangeFocus = true;

				for(int i = 1; i < m_aoPlayers.Count; ++i)
				{
					m_aoPlayers[i].toGameStopped(false);
					m_aoPlayers[i].m_bKeepInsideField = false;
					m_aoPlayers[i].setPosition(Vector3.left*1000);
					m_aoPlayers[i].gameObject.SetActive(false);
				}

				PracticeManager.Instance.activate();
			}
			else
			{
				GameUtils.ms_oBall.gameObject.SetActive(true);
				CrowdManager.Instance.startMatch();
				
				// A normal match activates this singleton, while practice hands control to
				// PracticeManager instead.
				GameplayManager.Instance.activate();
			}
		}

		/// <summary>
		/// Builds match settings from two fixed team ids and the inspector input strings. In
		/// practice, team 0 gets input 0 and team 1 none. Both pick-team sides become selectable,
		/// and the result replaces GameCommon's settings.
		/// </summary>
		private void setTempSettings()
		{
			var aoTempSettings 							= new BasketMatchSettings();
			aoTempSettings.m_oTeam0 					= BasketTeamManager.Instance.getTeam(-8);
			aoTempSettings.m_oTeam1 					= BasketTeamManager.Instance.getTeam(-22);

			readTempInputs(ref aoTempSettings.m_aoPlayerInputsForTeam0, GameCommon.Instance.isPractice() ? "0" : m_sPlayersTeam0);
			readTempInputs(ref aoTempSettings.m_aoPlayerInputsForTeam1, GameCommon.Instance.isPractice() ? "" : m_sPlayersTeam1);

			PickTeamUI.m_oConfig.m_bCanSelectTeamLeft 	= true;
			PickTeamUI.m_oConfig.m_bCanSelectTeamRight 	= true;

			GameCommon.Instance.setMatchSettings(aoTempSettings);
		}

		/// <summary>
		/// Turns a comma list into one PlayerInput per entry, each id coming from
		/// RewiredManager.PlayerJoinsDebug. "0,8" gives two inputs, and a string that
		/// Utils.isNullOrEmpty accepts gives a zero-length array rather than null.
		/// </summary>
		private void readTempInputs(ref BasketMatchSettings.PlayerInput[] _aoPlayerInput, string _sInputs)
		{
			int[] aiIntegerArray = new int[]{};

			if (!Utils.isNullOrEmpty(_sInputs))
				aiIntegerArray = Array.ConvertAll(_sInputs.Split(','), int.Parse);

			_aoPlayerInput = new BasketMatchSettings.PlayerInput[aiIntegerArray.Length];
			for (int iPlayerInput = 0; iPlayerInput < aiIntegerArray.Length; iPlayerInput++)
			{
				_aoPlayerInput[iPlayerInput] = new BasketMatchSettings.PlayerInput();
				_aoPlayerInput[iPlayerInput].m_iPlayerId = RewiredManager.Instance.PlayerJoinsDebug(aiIntegerArray[iPlayerInput]);
			}
		}

		/// <summary>
		/// Needs m_aoTeams already filled by initializeMode, since both teams are indexed directly.
		/// </summary>
		public void assignInputs(in BasketMatchSettings.PlayerInput[] _aoPlayerInputsForTeam0, in BasketMatchSettings.PlayerInput[] _aoPlayerInputsForTeam1)
		{
			readPlayerIds(_aoPlayerInputsForTeam0, out m_aiPlayerIdsTeam0, out m_aiInputControlModeForTeam0);
			readPlayerIds(_aoPlayerInputsForTeam1, out m_aiPlayerIdsTeam1, out m_aiInputControlModeForTeam1);

			
			m_aoTeams[0].assignPlayerIds(m_aiPlayerIdsTeam0, m_aiInputControlModeForTeam0, true);
			m_aoTeams[1].assignPlayerIds(m_aiPlayerIdsTeam1, m_aiInputControlModeForTeam1, true);
		}

		/// <summary>
		/// Produces two parallel arrays of equal length, where index i of each comes from input i;
		/// a null input array throws.
		/// </summary>
		private void readPlayerIds(in BasketMatchSettings.PlayerInput[] _aoPlayerInput, out int[] _aiPlayerIds, out BasketMatchSettings.eControlMode[] _aiControlModeInputs)
		{
			_aiPlayerIds = new int[_aoPlayerInput.Length];
			_aiControlModeInputs = new BasketMatchSettings.eControlMode[_aoPlayerInput.Length];

			for (int iPlayerInput = 0; iPlayerInput < _aiPlayerIds.Length; iPlayerInput++)
			{
				_aiPlayerIds[iPlayerInput] = _aoPlayerInput[iPlayerInput].m_iPlayerId;
				_aiControlModeInputs[iPlayerInput] = _aoPlayerInput[iPlayerInput].m_iControlMode;
			}
		}

		/// <summary>
		/// Match settings are reset when this object is destroyed, unless m_bRestartMatch is set;
		/// the call is skipped when GameCommon.Instance is null.
		/// </summary>
		private void OnDestroy()
		{
			if (!m_bRestartMatch && GameCommon.Instance != null)
				GameCommon.Instance.resetMatchSettings();
		}

		#region common functions

		/// <summary>
		/// Only the first call of a match starts it and zeroes both team scores; later calls just
		/// set sides and re-enter the start period state.
		/// </summary>
		public void startPeriod()
		{
			if (!m_oMatchState.m_bMatchStarted)
			{
				m_oMatchState.startMatch();
				m_oMode.startMatch();
				m_aoTeams[0].m_iScore = 0;
				m_aoTeams[1].m_iScore = 0;
			}
			// Team 0 is on the left for periods below 2 and on the right from period 2 on, so
			// periods 0 and 1 put it left and periods 2 and 3 put it right.
			m_aoTeams[0].m_bLeftOrRightSide = m_oMatchState.m_iPeriod < 2;
			m_aoTeams[1].m_bLeftOrRightSide = !m_aoTeams[0].m_bLeftOrRightSide;
			m_oBall.m_bScoreIn = false;
			m_bShotClockEndEventsDone = false;
			m_oStartPeriod.changeToMe(false);
		}

		/// <summary>
		/// Freezes every player on the ground plane, then lays out the court for the next period.
		/// Periods above 3 get a centred ball and the jump ball formation, with everyone facing the
		/// ball. Periods accepted by isBetween(1, 3) get the baseline throw-in layout below. Period
		/// 0 takes neither branch.
		/// </summary>
		public void preparePeriod()
		{
			foreach(var oPlayer in m_aoPlayers)
			{
				oPlayer.clearPendingTransitions();
				if (oPlayer.getActiveChildState() != null)
					oPlayer.toGameStopped(true);

				oPlayer.setPosition(oPlayer.transform.position.toYAt(0));
				oPlayer.stop();
			}

			setAvoidChangePlayer(false);
			m_aoTeams[0].m_bLeftOrRightSide = m_oMatchState.m_iPeriod < 2;
			m_aoTeams[1].m_bLeftOrRightSide = !m_aoTeams[0].m_bLeftOrRightSide;
			m_oBall.hideTrails();
			if(m_oMatchState.m_iPeriod > 3)
			{
				GameUtils.ms_oBall.releaseBall();
				m_oBall.transform.position = Vector3.up * (m_oBall.m_fRadius + m_oBall.m_fBallSkin);
				m_oBall.resetBall();
				CameraManager.Instance.resetCamera();
				CameraManager.Instance.m_oGameplayCamera.teleportCameraToBall();

				for (int iTeam = 0; iTeam < GameplayManager.Instance.m_aoTeams.Count; iTeam++)
				{
					TeamEntity oTeam = GameplayManager.Instance.m_aoTeams[iTeam];
					oTeam.setFormationJumpBall();
					oTeam.teleportToFormationDestination();
				}
				foreach(var oPlayer in m_aoPlayers)
				{
					oPlayer.toIdle(false);
					oPlayer.stop(false);
					oPlayer.setWantedForward(Utils.toVector3xz(GameUtils.posXZ(m_oBall) - GameUtils.posXZ(oPlayer)), true);
				}
			}
			int iPeriod = m_oMatchState.m_iPeriod;
			if(Utils.isBetween(iPeriod, 1, 3))
			{
				// The team that lost the jump throws in periods 1 and 2, and the jump winner in
				// period 3. For example, with team 0 winning the jump, team 1 throws in periods 1
				// and 2 and team 0 throws in period 3.
				int iJumpTeam = m_oMatchState.m_bJumpWonTeam0 == (iPeriod == 3) ? 0 : 1;
				TeamEntity oThrowerTeam = m_aoTeams[iJumpTeam];
				setPossession(oThrowerTeam);

				// The spot is the baseline throw position on the thrower team's own side. The ball
				// sits one radius above it, and the thrower is moved there only after the
				// formation teleport, so the later write keeps it on the spot.
				var v3Position = SceneSingleton<CourtManager>.Instance.getBaselineThrowPosition(oThrowerTeam.m_bLeftOrRightSide).toVector3xz();

				m_oBall.stopAtPosition(v3Position + Vector3.up*m_oBall.m_fRadius);

				// The first player in the team's array throws, and the other members of that team
				// turn to face the spot.
				var oThrower = oThrowerTeam.m_aoPlayers[0];
				for (int iTeam = 0; iTeam < m_aoTeams.Count; iTeam++)
				{
					TeamEntity oTeam = GameplayManager.Instance.m_aoTeams[iTeam];
					oTeam.m_bAttack = oTeam == oThrowerTeam;
					oTeam.setFormationBaselineThrowIn();
					m_aoTeams[iTeam].teleportToFormationDestination(true);
					
					if(oTeam == oThrowerTeam)
					{
						foreach(var player in oTeam.m_aoPlayers)
						{
							if (player != oThrower)
								player.setWantedForward(v3Position - player.transform.position, true);
						}
					}
				}
				oThrower.setPosition(v3Position);

				CameraManager.Instance.resetCamera();
				CameraManager.Instance.m_oGameplayCamera.teleportCameraToBall();
			}

			foreach(var oPlayer in m_aoPlayers)
			{
				oPlayer.m_oSprintVFX.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Any period that isBetween(iPeriod, 1, 3) rejects, period 0 included, counts as extra and
		/// restarts with a jump ball and no possession; otherwise the thrower team inbounds from
		/// its baseline.
		/// </summary>
		public void startPlayingPeriod()
		{
			setAvoidChangePlayer(false);
			int iPeriod = m_oMatchState.m_iPeriod;
			bool bIsExtra = !Utils.isBetween(iPeriod, 1, 3);

			InGameUI.Instance.setPeriod(iPeriod);

			m_oBall.releaseBall();
			m_oBall.BallState = eBallState.Free;

			if (bIsExtra)
			{
				setPossession(null);
				m_oJumpBall.changeToMe(false);
				return;
			}

			// Same rule as in preparePeriod: in period 2 with team 0 having won the jump, true is
			// compared with false, index 1 is picked, and team 1 throws in.
			int iThrowTeam = m_oMatchState.m_bJumpWonTeam0 == (iPeriod == 3) ? 0 : 1;
			TeamEntity oThrowerTeam = m_aoTeams[iThrowTeam];
			setPossession(oThrowerTeam);

			var v2Position = SceneSingleton<CourtManager>.Instance.getBaselineThrowPosition(oThrowerTeam.m_bLeftOrRightSide);
			m_oBall.stopAtPosition(v2Position.toVector3xz() + Vector3.up*m_oBall.m_fRadius);
			CameraManager.Instance.m_oGameplayCamera.teleportCameraToBall();
			CommentatorManager.Instance.RefreshAllDataOnPeriodEnded();

			var oThrower = oThrowerTeam.m_aoPlayers[0];
			m_oUpdateThrowIn.setup(oThrower, v2Position,true, false, true);
			changeMatchState(m_oThrowIn);
		}

		/// <summary>
		/// Only flags the abandon in MatchState, after lifting the playing-player requirement when
		/// Rewired reports required players missing; the next updateMatch tears the match down
		/// through matchAbandoned.
		/// </summary>
		public void abandonMatch()
		{
			if (RewiredManager.Instance.MissingRequiredPlayers())
				RewiredManager.Instance.RequirePlayingPlayers(false);

			m_oMatchState.abandonMatch();
		}

		public bool isMatchAbandoned()
		{
			return m_oMatchState.m_bMatchAbandon;
		}

		/// <summary>
		/// Unlike the match end in endPeriod, this path plays no end sound, fires no
		/// MatchEndedEvent and starts no crowd celebration before switching to the match end state.
		/// </summary>
		void matchAbandoned()
		{
			PartyManager.Instance.setCurrentModifierEnabled(false);
			m_oBall.m_bScoreIn = false;
			m_oMatchState.resetPossession(true);
			endMatch();
			changeMatchState(m_oMatchEnd);
		}

		/// <summary>
		/// A player still holding the ball has it released, given a downward velocity and passed to
		/// executeShot with that player; then every player is stopped. The period number is
		/// captured before advancePeriod runs, so the switch below uses the value it had before
		/// that call.
		/// </summary>
		public void endPeriod()
		{
			if (m_bDisablePeriodChange)
				return;

			PartyManager.Instance.setCurrentModifierEnabled(false);

			for(int iPlayer = 0; iPlayer < m_aoPlayers.Count; ++iPlayer)
			{
				if (m_aoPlayers[iPlayer].hasTheBall())
				{
					m_oBall.releaseBall();
					m_oBall.m_v3Velocity = Vector3.down;
					m_oBall.executeShot(m_aoPlayers[iPlayer], false, true);
				}

				m_aoPlayers[iPlayer].toGameStopped(false);
				m_aoPlayers[iPlayer].stop();
			}

			int iPeriod = m_oMatchState.m_iPeriod;

			m_oBall.m_bScoreIn = false;
			m_oMatchState.resetPossession(true);
			setPossession(null);
			setAvoidChangePlayer(true);

			// A true result ends the match; the crowd celebration gets true when team 1 leads, and
			// a draw passes false.
			if (m_oMatchState.advancePeriod())
			{
				endMatch();
				AudioManager.Instance.playSoundUnit(m_oEndGame);
				SignalBus.AbstractFire(new MatchEndedEvent());
				changeMatchState(m_oMatchEnd);
				CrowdManager.Instance.startCelebrating(m_oMatchState.m_aiScore[1] > m_oMatchState.m_aiScore[0], 10f);
			}
			else
			{
				// A lead of more than 10 for a human team counts: 25 to 14 (11) checks
				// TAKE_THE_LEAD, while 24 to 14 (10) does not.
				if (m_oMatchState.m_aiScore[0] - m_oMatchState.m_aiScore[1] > 10 && m_aoTeams[0].isHumanTeam())
					StateMachineSingleton<AchievementsManager>.Instance.checkAchievements(AchievementType.TAKE_THE_LEAD);

				if (m_oMatchState.m_aiScore[1] - m_oMatchState.m_aiScore[0] > 10 && m_aoTeams[1].isHumanTeam())
					StateMachineSingleton<AchievementsManager>.Instance.checkAchievements(AchievementType.TAKE_THE_LEAD);

				ThemesTransitionMixer.Instance.jumpToNext(eMusicThemesType.MatchTheme);
				ThemesTransitionMixer.Instance.MixSourceTargetTheme(eMusicThemesType.MatchTheme, 2f);
				
				// Period 1 leads to the first half state, and period 3 to the second half state
				// after the OT check. Period 0 leads to the plain period end after the 30-point
				// BALLIN check, and any other period also uses the plain period end.
				switch(iPeriod)
				{
					case 1:
					{
						changeMatchState(m_oFirstHalfEnded);
						break;
					}
					case 3:
					{
						StateMachineSingleton<AchievementsManager>.Instance.checkAchievements(AchievementType.OT);
						changeMatchState(m_oSecondHalfEnded);
						break;
					}
					case 0:
					{
						if (m_oMatchState.m_aiScore[0] >= 30 && m_aoTeams[0].isHumanTeam())
							StateMachineSingleton<AchievementsManager>.Instance.checkAchievements(AchievementType.BALLIN);

						if (m_oMatchState.m_aiScore[1] >= 30 && m_aoTeams[1].isHumanTeam())
							StateMachineSingleton<AchievementsManager>.Instance.checkAchievements(AchievementType.BALLIN);

						changeMatchState(m_oPeriodEnded);
						break;
					}
					default:
					{
						changeMatchState(m_oPeriodEnded);
						break;
					}
				}
			}
		}

		public void resetFacing()
		{
			for(int iPlayer = 0; iPlayer < m_aoPlayers.Count; ++iPlayer)
			{
				m_aoPlayers[iPlayer].setUpdateFacing(true);
			}
		}

		public void gotoNextMatchPeriod()
		{
			if (m_bDisablePeriodChange)
				return;

			if (!m_oMatchState.m_bMatchFinished)
				startPeriod();
		}

		/// <summary>
		/// Re-enables each player component before stopping it, and hides trails and head
		/// indicators so no play visuals remain after the match.
		/// </summary>
		public void endMatch()
		{
			for(int iPlayer = 0; iPlayer < m_aoPlayers.Count; ++iPlayer)
			{
				PlayerEntity oPlayer = m_aoPlayers[iPlayer];
				oPlayer.enabled = true;
				oPlayer.stop();
				oPlayer.toGameStopped(false);
				oPlayer.showTrail(false);
				oPlayer.m_oEntityUI.showPlayerHeadIndicators(false);
			}
			m_oBall.hideTrails();
		}

		#endregion

		#region Fixed update

		public override void	fixedUpdate()
		{
			base.fixedUpdate();
			fixedUpdateGameplay();
		}
		
		/// <summary>
		/// Advances the fixed clock and the ball's fixed step, after the base state machine's fixed
		/// step.
		/// </summary>
		public void				fixedUpdateGameplay()
		{
			m_fFixedGameTime += Time.fixedDeltaTime;
			m_oBall.fixedUpdate();
		}

		#endregion Fixed update

		#region Update

		public override void	update()
		{
			base.update();
			updateGameplay();
		}
		
		/// <summary>
		/// Runs the frame in a fixed order: AI, pass markers hidden, teams, ball, active players,
		/// combat, AI rechecks, the mode and updateMatch, then camera, UI, crowds and the pause
		/// check. Teams, combat and camera stop updating once the match is finished, while ball,
		/// players and UI keep going.
		/// </summary>
		public void				updateGameplay()
		{
			m_fGameTime += Time.deltaTime;
			m_fTimersTime += Time.deltaTime;

			AIManager.Instance.update();
			
			// Every pass marker is hidden before teams and players update, so a marker is visible
			// after this frame only if something later in the frame shows it again.
			resetPassTarget();		
			if (!m_oMatchState.m_bMatchFinished)
			{
				for (int i = 0; i < m_aoTeams.Count; ++i)
				{
					m_aoTeams[i].update();
				}
			}
			m_oBall.update();
			for(int i = 0; i < m_aoPlayers.Count; ++i)
			{
				// Inactive player objects, such as those practice hides, are skipped.
				if (m_aoPlayers[i].gameObject.activeSelf)
					m_aoPlayers[i].update();
			}

			if (!m_oMatchState.m_bMatchFinished)
				CombatManager.Instance.update();

			if (AIManager.Instance.m_bMustRecheckAI)
				AIManager.Instance.recheckAIStates();

			m_oMode.update();
			updateMatch();

			if (!m_oMatchState.m_bMatchFinished)
				CameraManager.Instance.updateCamera();

			InGameUI.Instance.update();
			CrowdManager.Instance.updateCrowds();

			if (canPause() && RewiredManager.Instance.GetActionDownAnyPlayer("pause"))
			{
				SignalBus.FireWithArgs(new OnGamePause(false));
				EventManager.Instance.TriggerEvent("PauseGame");
			}
			m_oBall.m_bUpdateAfterFixedDone = true;

			// A ball below y = 0 is lifted back over the ground and logged.
			if (m_oBall.transform.position.y < 0)
			{
				m_oBall.assurePositionOverGround();
				Debug.LogWarning("ball went under ground");
			}
		}

		public override void	lateUpdate()
		{
			base.lateUpdate();
			lateUpdateGameplay();
		}
		
		/// <summary>
		/// Any player found below y = 0 while the match is unfinished is logged and put back at y =
		/// 0, and Debug.Break pauses the editor.
		/// </summary>
		public void				lateUpdateGameplay()
		{
			for (int i = 0; i < m_aoTeams.Count; ++i)
			{
				m_aoTeams[i].lateUpdate();
			}
			
			for(int i = 0; i < m_aoPlayers.Count; ++i)
			{
				m_aoPlayers[i].lateUpdate();

				if (!m_oMatchState.m_bMatchFinished && m_aoPlayers[i].transform.position.y < 0)
				{
					m_aoPlayers[i].Log("UnderGround! " + m_aoPlayers[i].transform.position.y, true);
					Utils.setPositionY(m_aoPlayers[i].transform, 0);
					Debug.Break();
				}
			}

			m_oBall.lateUpdate();

			InGameUI.Instance.lateUpdate();
		}

		#endregion

		#region Match mechanics

		/// <summary>
		/// Checks a pending abandon, the period clock, a score and out-of-bounds in that order,
		/// with each earlier outcome returning or excluding the later ones. Only the abandon is
		/// checked while the ball is not in play, and the shot clock check at the end still runs
		/// after the out-of-bounds branch if the ball remains in play.
		/// </summary>
		public void updateMatch()
		{
			if (m_oMatchState.m_bMatchAbandon && !m_bMatchAbandoned)
			{
				m_bMatchAbandoned = true;
				matchAbandoned();
				return;
			}

			if (!BallInPlay)
				return;

			bool bDecreasePeriodTime = false;
			// Practice never decreases the period clock, so its periods never end from time.
			if (!GameCommon.Instance.isPractice())
				bDecreasePeriodTime = m_oMatchState.update();

			// Running out of time ends the period only once the ball reports isSafeToEnd; until
			// then the other checks continue.
			if (!m_bDisablePeriodChange && bDecreasePeriodTime && m_oBall.isSafeToEnd())
			{
				endPeriod();
				return;
			}
			else if (checkScore())
			{
				score();
			}
			else if (!m_bDisableThrowIn)
			{
				Vector3 v3BallPosition = m_oBall.transform.position;
				// The court rect grows by the ball radius, and the out-of-bounds rect by 2 more. A
				// ball outside the court rect is out only right after a bounce or while rolling or
				// stopped. A ball outside the larger rect is out even in flight. A ball in hands
				// is never out.
				Rect rCourtRadius = UnityUtils.expand(SceneSingleton<CourtManager>.Instance.m_rCourt, m_oBall.m_fRadius);
				Rect rOOBRadius = UnityUtils.expand(rCourtRadius, 2f);

				bool bDetectedOutOfCourt = !rCourtRadius.Contains(v3BallPosition.toVector2xz());
				bool bDetectedOutOfBounds = !rOOBRadius.Contains(v3BallPosition.toVector2xz());
				bool bMovingBall = m_oBall.justBounced() || m_oBall.isRolling() || m_oBall.isStopped();

				if (!m_oBall.isInHands() && (bDetectedOutOfCourt && bMovingBall || bDetectedOutOfBounds))
				{
					// Practice gives the ball straight back to the first player instead of
					// starting a throw-in.
					if (GameCommon.Instance.isPractice())
					{
						m_oBall.BallState = eBallState.Free;
						GameUtils.ms_oBall.releaseBall();
						GameUtils.ms_oBall.takeBall(m_aoPlayers[0], true);
						m_aoPlayers[0].toMoveBall();
						SignalBus.FireWithArgs(new OutBoundsEvent());
					}
					else if (!Utils.isBetween(v3BallPosition.z, rCourtRadius.yMin, rCourtRadius.yMax))
					{
						//Sideline throw-in
						Vector2 v2BallInside = new Vector3(Mathf.Clamp(v3BallPosition.x, rCourtRadius.xMin + 2f, rCourtRadius.xMax - 2f), v3BallPosition.z < 0 ? rCourtRadius.yMin - 0.8f : rCourtRadius.yMax + 0.8f);
						// The rect's y range holds court z, so a z outside it means the ball
						// crossed a sideline. The throw spot keeps x at least 2 inside each end
						// and sits 0.8 beyond the nearer sideline; with xMax 15, a ball at x 14
						// throws from x 13. Otherwise the baseline branch gives the ball to the
						// last toucher's rival, on the hoop side the ball left, where x < 0 means
						// left.
						sidelineThrowIn(m_oBall.PlayerLastTouched, v2BallInside);
					}
					else
					{
						//Baseline throw-in
						baselineThrowIn(m_oBall.PlayerLastTouched.m_oMyTeam.getRivalTeam(), v3BallPosition.x < 0);
					}
				}
			}

			// The end sound fires once when the possession clock runs out. The violation waits for
			// isSafeToEnd, then the ball is left free, and the rival of the possessing team, or of
			// the previous team when nobody holds possession, gets a baseline throw-in.
			if (BallInPlay && !m_bDisableShotClock && m_oMatchState.isPossessionEnded())
			{
				if (m_bShotClockEndEventsDone == false)
				{
					m_bShotClockEndEventsDone = true;
					AudioManager.Instance.playSoundUnit(m_oShotClockEnd);
				}

				if (m_oBall.isSafeToEnd())
				{
					m_bShotClockEndEventsDone = false;
					m_oBall.PlayerOwner?.cancelCharge();
					m_oBall.leaveBall();
					m_oBall.m_bScoreIn = false;
					m_oBall.PlayerOwner?.toMove();
					shotClockViolation(m_oTeamPossession == null ? StateMachineSingleton<GameplayManager>.Instance.PresviousTeam.getRivalTeam() : StateMachineSingleton<GameplayManager>.Instance.m_oTeamPossession.getRivalTeam());
				}
			}
		}

		/// <summary>
		/// Clears the shot clock sound latch so the next expiry plays it again.
		/// </summary>
		public void RestShootClock()
		{
			m_bShotClockEndEventsDone = false;
		}

		public void quitMatch()
		{
			endMatch();
			AudioManager.Instance.stopAllSounds();
			CameraManager.Instance.resetCamera();
			InGameUI.Instance.resetUI();

			foreach (var player in m_aoPlayers)
				player.resetPlayer();
		}
		
		/// <summary>
		/// The throw-in sequence is cancelled before MatchState restarts, the players are reset
		/// after the state machine's own reset, and the component is re-enabled last.
		/// </summary>
		public void restartMatch()
		{
			m_oUpdateThrowIn.cancelSequenceIfNeeded();
			m_oMatchState.restartMatch();
			PartyManager.Instance.setCurrentModifierEnabled(false);
			reset();
			foreach (var player in m_aoPlayers)
				player.reset();
			enabled = true;
		}

		public void resetPassTarget()
		{
			for(int i = 0; i < m_aoPlayers.Count; ++i)
			{
				m_aoPlayers[i].m_oEntityUI.showPassMarker(false);
			}
		}

		/// <summary>
		/// Pause is refused while any of these six phases is active.
		/// </summary>
		bool canPause()
		{
			return !m_oIntro				.isActiveAndEnabled &&
					!m_oPeriodEnded			.isActiveAndEnabled &&
					!m_oFirstHalfEnded		.isActiveAndEnabled &&
					!m_oSecondHalfEnded		.isActiveAndEnabled &&
					!m_oMatchEnd			.isActiveAndEnabled &&
					!m_oStartPeriod			.isActiveAndEnabled;
		}

		#endregion
		
		#region Getters

		public void toStateBallInPlay()
		{
			changeMatchState(m_oBallInPlay);
		}
		
		private void changeMatchState(State _oTarget)
		{
			changeState(_oTarget);
		}
		
		/// <summary>
		/// True whenever the intro state is not active and enabled, so it also reports true before
		/// the intro has begun.
		/// </summary>
		public bool isMatchStarted()
		{
			return !m_oIntro.isActiveAndEnabled;
		}
		
		public bool isInIntro()
		{
			return m_oIntro.isActiveAndEnabled;
		}
		
		public bool isInJumpBall()
		{
			return m_oJumpBall.isActiveAndEnabled;
		}
		
		public bool isInBallInPlay()
		{
			return m_oBallInPlay.isActiveAndEnabled;
		}
		
		public bool isInFreekick()
		{
			return m_oFreeThrow.isActiveAndEnabled;
		}
		
		public bool isThrowInSequenceRunning()
		{
			return m_oUpdateThrowIn.IsSequenceRunning;
		}
		
		/// <summary>
		/// m_bLeftOrRightSide true means left. With a single team, that team counts as left, while
		/// getRightTeam returns null.
		/// </summary>
		public TeamEntity getLeftTeam()
		{
			if (m_aoTeams.Count > 1)
			{
				if (m_aoTeams[0].m_bLeftOrRightSide)
					return m_aoTeams[0];
				else
					return m_aoTeams[1];
			}
			return m_aoTeams.Count > 0 ? m_aoTeams [0] : null;
		}

		public TeamEntity getRightTeam()
		{
			if (m_aoTeams.Count > 1)
			{
				if (m_aoTeams[0].m_bLeftOrRightSide)
					return m_aoTeams[1];
				else
					return m_aoTeams[0];
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Index 0 maps to 1, and every other index maps to 0.
		/// </summary>
		public TeamEntity getRivalTeam(TeamEntity oTeam)
		{
			return m_aoTeams[oTeam.m_iTeamIndex == 0 ? 1 : 0];
		}

		public void teleportAllTeamsToFormationDestination()
		{
			for (int iTeam = 0; iTeam < m_aoTeams.Count; ++iTeam)
			{
				m_aoTeams[iTeam].teleportToFormationDestination();
			}
		}

		/// <summary>
		/// Positive when the given team trails. Scores 40 to 50 with team 0 and a max difference of
		/// 20 give (50 - 40) / 20 = 0.5, and team 1 gets -0.5. A gap beyond the maximum clamps to
		/// ±1 before the time multiplier is applied. With fewer than two teams, both scores count
		/// as 0.
		/// </summary>
		public float getPressureFactorForTeam(int iTeamIndex, int iMaxDifference)
		{
			float fTeam1Points = 0;
			float fTeam2Points = 0;
			if (m_aoTeams != null && m_aoTeams.Count > 1)
			{
				fTeam1Points = m_aoTeams[0].m_iScore;
				fTeam2Points = m_aoTeams[1].m_iScore;
			}
			return Mathf.Clamp(((fTeam2Points - fTeam1Points) * (iTeamIndex == 1 ? -1f : 1f)) / iMaxDifference, -1f, 1) * m_oMatchState.getTimePressureMultiplier();
		}

		#endregion

			#region Score
		public bool checkScore()
		{
			return m_oBall.m_bScoreIn;
		}
		
		/// <summary>
		/// The ball's x picks the side (x &lt; 0 is left). The team on that side concedes, its
		/// rival receives the points, and the scorer is the receiving team's last player to touch
		/// the ball.
		/// </summary>
		private void score()
		{
			m_oBall.m_bScoreIn = false;
			bool bLeftOrRightScore = m_oBall.transform.position.x < 0;

			// Practice only drops the ball through the net and fires the event, with no points or
			// possession change.
			if (GameCommon.Instance.isPractice())
			{
				SceneSingleton<CourtManager>.Instance.setBallToNet(bLeftOrRightScore, m_v2BallScoreAngleEnter);
				SignalBus.AbstractFire(new ShootScoredEvent());
			}
			else
			{
				BallInPlay = false;

				TeamEntity oTeamPoints = bLeftOrRightScore ? getLeftTeam() : getRightTeam();
				TeamEntity oTeamReceivePoints = getRivalTeam(oTeamPoints);
				var oPlayerScored = m_oBall.getLastPlayerTouched(oTeamReceivePoints);
				if (oPlayerScored.isHuman())
				{
					if (m_oMatchState.m_aiScore[0] == 0 && m_oMatchState.m_aiScore[1] == 0)
						ProgressManager.Instance.addStat(ProgressStatEnum.SCORED_1ST_POINT, 1);
				
					if (oPlayerScored.m_oAvatar.GetFloat("mascotIndex") > 0)
						ProgressManager.Instance.addStat(ProgressStatEnum.SCORE_WITH_MASCOT, 1);
				}

				int iGoldStreak = -1;
				bool bIsGoldStreakTeam = false;
				if (GameCommon.Instance.isPartyMode())
				{
					if (PartyManager.Instance.GetPartyModifier() == ePartyModifier.GoldStreak)
					{
						// bIsGoldStreakTeam is true only when a golden team exists and it is not
						// the scorer's team.
						var oGoldStreak = PartyManager.Instance.PartyModifier as GoldStreak;
						if (oGoldStreak.GoldenTeam != null)
						{
							bIsGoldStreakTeam = oGoldStreak.GoldenTeam != oPlayerScored.m_oMyTeam;
						}
						PartyManager.Instance.scored(oPlayerScored);
						iGoldStreak = oGoldStreak.GetGoldStreak();
					}
					else
					{
						PartyManager.Instance.scored(oPlayerScored);
					}
				}

				SceneSingleton<CourtManager>.Instance.setBallToNet(bLeftOrRightScore, m_v2BallScoreAngleEnter);
				
				PlayerMatchStats oPlayerStats = oPlayerScored.getMatchStats();
				oTeamReceivePoints.shotScored();
				oTeamPoints.scoredOtherTeam();

				Vector3 v3ShootOrigin = oPlayerScored.m_vShotPosition;

				// Three points need a scorer on the receiving team and a last shot marked as
				// 3-point; anything else counts 2.
				bool _b3Points = oTeamReceivePoints == oPlayerScored.m_oMyTeam ? oPlayerScored.LastShootIs3Point : false;
				int iNormalPoints = _b3Points ? 3 : 2;
				int iBonusPoints = iNormalPoints;

				// The bonus is the party-mode adjustment alone: if party rules turn 2 into 4,
				// iBonusPoints is 2 and iNormalPoints 4, and outside party mode the bonus is 0.
				// The player's m_iBonus is then added to the normal points and cleared after the
				// event is built.
				iBonusPoints = calculatePoints(iNormalPoints, oPlayerScored) - iBonusPoints;

				iNormalPoints = calculatePoints(iNormalPoints, oPlayerScored);

				if (oPlayerScored.isHuman() && oPlayerScored.isInDunk() == false)
				{
					SceneSingleton<RewiredManager>.Instance.vibrate(oPlayerScored.m_iPlayerId, _b3Points
						? eVibrate._3Point
						: eVibrate._2Point);
				}
				
				
				iNormalPoints += oPlayerScored.m_iBonus;

				// The hoop chosen by the scorer's own side and the shot origin both pass through
				// this object's transform before the distance reported in the event is measured.
				Vector3 v3GoalPos = oPlayerScored.m_oMyTeam.m_bLeftOrRightSide ?
					SceneSingleton<CourtManager>.Instance.m_oHoopRightTransform.position :
					SceneSingleton<CourtManager>.Instance.m_oHoopLeftTransform.position;

				float fDistanceToScore = Vector3.Distance(transform.TransformPoint(v3GoalPos),
					transform.TransformPoint(v3ShootOrigin));
				
				m_oMatchState.score(oTeamReceivePoints.m_iTeamIndex, oTeamReceivePoints, iNormalPoints);

				var eventInfo = new ShootScoredEvent(
					fDistanceToScore,
					iNormalPoints,
					oTeamReceivePoints.m_iScore,
					oPlayerScored.isInDunk(),
					m_oMatchState.isPeriodTimeEnded(),
					true,
					oPlayerScored,
					oPlayerScored.m_iBonus,
					iGoldStreak,
					bIsGoldStreakTeam,
					iBonusPoints,
					Mathf.FloorToInt(m_oMatchState.m_fPossessionTime),
					false );
				oPlayerScored.m_iBonus = 0;
				SignalBus.AbstractFire(eventInfo);
				
				
				if (oTeamReceivePoints.isHumanTeam() && oTeamReceivePoints.getConsecutiveScored() >= 3)
					StateMachineSingleton<AchievementsManager>.Instance.checkAchievements(AchievementType.HOT_HANDS);

				if (oPlayerScored.m_oMyTeam.isHumanTeam())
				{
					if (oPlayerScored.isInAlleyOop())
						StateMachineSingleton<AchievementsManager>.Instance.alleyOop();

					if(m_oMatchState.getPossessionTimeLeft() <= 0)
					{
						oPlayerStats?.addValue(eAwardStat.SCORE_BUZZ_BEATER);
						StateMachineSingleton<AchievementsManager>.Instance.buzzBeater();
					}

					if (m_oMatchState.m_aiScore[0] + m_oMatchState.m_aiScore[1] == 0)
						oPlayerStats?.addValue(eAwardStat.SCORE_1ST);

					StateMachineSingleton<AchievementsManager>.Instance.scored(iNormalPoints, oPlayerScored.isInDunk());

					if (oPlayerScored.isHuman())
					{
						oPlayerScored.m_oMyTeam.m_aoAvatarStats[oPlayerScored.m_iIndexInTeam].addValue(eAwardStat.SCORE, iNormalPoints);
						oPlayerScored.m_oMyTeam.checkTripleDouble(oPlayerScored.m_iIndexInTeam);
					}
					oPlayerStats?.addValue(eAwardStat.SCORE, iNormalPoints);

					if (_b3Points)
						oPlayerStats?.addValue(eAwardStat.SCORE_3_POINTERS);

					if (SceneSingleton<CourtManager>.Instance.getPaint(oTeamReceivePoints.m_bLeftOrRightSide).Contains(oPlayerScored.m_vShotPosition.toVector2xz()))
						oPlayerStats?.addValue(eAwardStat.SCORE_PAINT);

					// Counts as a shot from the other court when the sign of the shot's x differs
					// from that of the receiving team's attack direction.
					if (Mathf.Sign(oPlayerScored.m_vShotPosition.x) != Mathf.Sign(oTeamReceivePoints.getAttackDirection().x))
					{
						oPlayerStats?.addValue(eAwardStat.SCORE_FROM_OTHER_COURT);
						StateMachineSingleton<AchievementsManager>.Instance.checkAchievements(AchievementType.BACKCOURT_BUCKET);
					}

					// The farthest distance is measured in xz from the shot position to the
					// conceding team's getHoopTransform.
					oPlayerStats?.setMax(eAwardStat.SCORE_FARTHEST, Utils.distance(oPlayerScored.m_vShotPosition.toVector2xz(), oTeamPoints.getHoopTransform().posXZ()));
				}

				m_iLastPointsScored = iNormalPoints;
				FENVERIXUtils.playEvents(m_oEventsScore2, false);
				FENVERIXUtils.playEvents(m_oBall.m_oScoreEvents, false);

				// Points, stats and events are already recorded by now; the flag skips only the
				// celebration and the follow-up period end or inbound.
				if (m_bDisableScore)
					return;

				CrowdManager.Instance.startCelebrating(oTeamReceivePoints == m_aoTeams[1], -1);

				// A basket made after the period time ran out ends the period at once.
				if (m_oMatchState.isPeriodTimeEnded() && !m_bDisablePeriodChange)
				{
					endPeriod();
				}
				else
				{
					setPossession(oTeamPoints);

					// Otherwise the conceding team takes possession, and its player nearest its
					// getHoopTransform inbounds from that team's baseline.
					PlayerEntity oPlayerBaseline					= oTeamPoints.getNearestPlayerToPosition(oTeamPoints.getHoopTransform().transform.position);
					m_oUpdateThrowIn.setup(oPlayerBaseline, SceneSingleton<CourtManager>.Instance.getBaselineThrowPosition(oTeamPoints.m_bLeftOrRightSide));
					changeMatchState(m_oScored);
				}
			}
		}

		/// <summary>
		/// Only party mode changes the points; otherwise they pass through unchanged.
		/// </summary>
		private int calculatePoints(int _iPoints, PlayerEntity _oPlayer)
		{
			if (GameCommon.Instance.isPartyMode())
				_iPoints = PartyManager.Instance.calculatePoints(_iPoints, _oPlayer);
			return _iPoints;
		}

		#endregion Score

		#region Throwins

		/// <summary>
		/// The culprit is the ball's last toucher, and the rival team's player nearest the spot
		/// throws.
		/// </summary>
		private void sidelineThrowIn(PlayerEntity _oCulpritPlayer, Vector2 _v2PositionThrows)
		{
			var oPlayerThrows = getRivalTeam(_oCulpritPlayer.m_oMyTeam).getNearestPlayerToPosition(_v2PositionThrows.toVector3xz());
			m_oUpdateThrowIn.setup(oPlayerThrows, _v2PositionThrows, false, true);
			
			changeMatchState(m_oSidelineThrowIn);
		}

		/// <summary>
		/// _oTeam is the team awarded the ball, and its player nearest its getHoopTransform
		/// inbounds from its own baseline.
		/// </summary>
		private void shotClockViolation(TeamEntity _oTeam)
		{
			PlayerEntity oPlayerThrows = _oTeam.getNearestPlayerToPosition(_oTeam.getHoopTransform().transform.position);
			m_oUpdateThrowIn.setup(oPlayerThrows, SceneSingleton<CourtManager>.Instance.getBaselineThrowPosition(_oTeam.m_bLeftOrRightSide));
			
			changeMatchState(m_oShotClockViolation);
		}

		/// <summary>
		/// _bLeftOrRight picks both the hoop whose nearest _oTeam player throws and the baseline
		/// spot.
		/// </summary>
		private void baselineThrowIn(TeamEntity _oTeam, bool _bLeftOrRight)
		{
			PlayerEntity oPlayerThrows = _oTeam.getNearestPlayerToPosition(SceneSingleton<CourtManager>.Instance.getHoopTransform(_bLeftOrRight).position);
			m_oUpdateThrowIn.setup(oPlayerThrows, SceneSingleton<CourtManager>.Instance.getBaselineThrowPosition(_bLeftOrRight), false, true);
			
			changeMatchState(m_oBaselineThrowIn);
		}

		/// <summary>
		/// Returns null whenever no throw-in sequence is running.
		/// </summary>
		public PlayerEntity getThrowInThrower()
		{
			if (!isThrowInSequenceRunning())
				return null;
			return m_oUpdateThrowIn.PlayerThrows;
		}

		/// <summary>
		/// Uses full 3D distance. On ties the earlier player in m_aoPlayers wins, and null comes
		/// back when no player matches iControlledBy.
		/// </summary>
		public PlayerEntity getNearestPlayerToPosition(Vector3 vPosition, ControlledBy iControlledBy = ControlledBy.Any)
		{
			PlayerEntity oPlayerToReturn = null;
			float fMinDistance = float.MaxValue;

			for (int iPlayer = 0; iPlayer < m_aoPlayers.Count; ++iPlayer)
			{
				if (iControlledBy == ControlledBy.Any || iControlledBy == m_aoPlayers[iPlayer].getControlledBy())
				{
					float fDistance = (m_aoPlayers[iPlayer].transform.position - vPosition).magnitude;
					if (fDistance < fMinDistance)
					{
						fMinDistance = fDistance;
						oPlayerToReturn = m_aoPlayers[iPlayer];
					}
				}
			}
			return oPlayerToReturn;
		}

        public bool anyOneDumping()
        {
            for (int i = 0; i < m_aoPlayers.Count; ++i)
				if (m_aoPlayers[i].isInDunk())
					return true;
			return false;
		}

		/// <summary>
		/// One teammate's candidate in getBestPass; a lower m_iScore is better.
		/// </summary>
		struct PassData
		{
			public eHitBall m_iHit;
			public PlayerEntity m_oTargetPlayer;
			public int m_iScore;
			public int m_iOpponentsBetweenPass;
		}

		/// <summary>
		/// Each bit of iPlayerMask allows the teammate with that m_iIndexInTeam, so the default
		/// 0b111 allows indexes 0 to 2, and the passer's own bit is always cleared. Allowed
		/// teammates score their xz distance to the rival board, truncated to int. The rest keep
		/// int.MaxValue and eHitBall.None, which is what comes back when no teammate is allowed.
		/// </summary>
		public Pair<eHitBall, PlayerEntity> getBestPass(PlayerEntity oPlayer, int iPlayerMask = 0b111)
		{
			iPlayerMask = iPlayerMask & ~(1 << oPlayer.m_iIndexInTeam);
			TeamEntity oMyTeam = oPlayer.m_oMyTeam;
			TeamEntity oOtherTeam = StateMachineSingleton<GameplayManager>.Instance.getRivalTeam(oPlayer.m_oMyTeam);

			Vector2 v2PlayerPosition = transform.position.toVector2xz();
			Vector2 v2HoopPosition = oOtherTeam.getBoardPosition().toVector2xz();

			PassData[] aPassData = new PassData[oMyTeam.m_aoPlayers.Length];
			float fDifficulty = StateMachineSingleton<GameplayManager>.Instance.m_oMatchState.m_fDifficulty;

			for (int iIndex = 0; iIndex < oMyTeam.m_aoPlayers.Length; ++iIndex)
			{
				var oTeammate = oMyTeam.m_aoPlayers[iIndex];
				aPassData[iIndex].m_iHit					= eHitBall.None;
				aPassData[iIndex].m_oTargetPlayer			= oTeammate;
				aPassData[iIndex].m_iScore					= int.MaxValue;

				if((iPlayerMask & (1 << oTeammate.m_iIndexInTeam)) > 0)
				{
					var v2Teammate = oTeammate.transform.position.toVector2xz(); 
					aPassData[iIndex].m_iScore				= (int) (v2HoopPosition-v2Teammate).magnitude;
					aPassData[iIndex].m_iHit				= eHitBall.Pass;

					int iPointToCover = 0;
					Pair<Vector2, Vector2> v2Result;

					for (int iIndex2 = 0; iIndex2 < oOtherTeam.m_aoPlayers.Length; ++iIndex2)
					{
						var v2Opponent = oOtherTeam.m_aoPlayers[iIndex2].transform.position.toVector2xz(); 
						// The opponent circle scales with difficulty: radius 2.5 at difficulty 1
						// and 0 at difficulty 0.
						var fRadius = 2.5f * StateMachineSingleton<GameplayManager>.Instance.m_oMatchState.m_fDifficulty;
						int iIntersections = UnityUtils.checkCircleIntersectionWithSegment(v2Opponent, fRadius, v2PlayerPosition, v2Teammate, out v2Result);
						aPassData[iIndex].m_iOpponentsBetweenPass += iIntersections > 0 ? 1 : 0;
					}

					aPassData[iIndex].m_iScore *= iPointToCover + 1;

					// Random noise shrinks as difficulty rises. A score of 12 at difficulty 0.5
					// with a random value of 0.4 becomes 12 × 1.2 = 14.4, truncated to 14; at
					// difficulty 1 the score is unchanged.
					aPassData[iIndex].m_iScore = (int) (aPassData[iIndex].m_iScore * (1f + UnityEngine.Random.value*(1 - fDifficulty)));
				}
			}

			// Sorts ascending, so index 0 holds the lowest score. Scores stay between 0 and
			// int.MaxValue, so the subtraction cannot overflow. Array.Sort is not stable, so tied
			// teammates may come out in either order.
			System.Array.Sort(aPassData, (a, b) => a.m_iScore - b.m_iScore);

			return new Pair<eHitBall, PlayerEntity>(aPassData[0].m_iHit, aPassData[0].m_oTargetPlayer);
		}

		#endregion

		#region Control player

		public void stopAllPlayers()
		{
			for(int iPlayer = 0; iPlayer < m_aoPlayers.Count; ++iPlayer)
			{
				var oPlayer = m_aoPlayers[iPlayer];
				oPlayer.toGameStopped(true);
				oPlayer.stop(true);
			}
		}

		/// <summary>
		/// Draws a new receive reaction time for every player from the range in its difficulty
		/// stats.
		/// </summary>
		public void calculatePlayerReactionTimes()
		{
			for(int iPlayer = 0; iPlayer < m_aoPlayers.Count; ++iPlayer)
			{
				var oPlayer = m_aoPlayers[iPlayer];
				oPlayer.DifficultyState.m_fReceiveReactionTime = RandomUtils.range(oPlayer.DifficultyStats.m_vReceiveReaction);
			}
		}

		/// <summary>
		/// Example: team A holds and null is passed, so previous becomes A and current null.
		/// Passing A again keeps previous A and calls resetPossession(false). Passing B then calls
		/// resetPossession(true). Passing the team already in possession changes nothing except
		/// copying it into the previous value.
		/// </summary>
		public void setPossession(TeamEntity _oTeam)
		{
			if (m_oTeamPossession != null)
				m_oTeamPossessionPrevious = m_oTeamPossession;
			if (_oTeam == null)
			{
				m_oTeamPossession = null;
				return;
			}
			else if (_oTeam != m_oTeamPossession)
			{
				m_oTeamPossession = _oTeam;
				m_oMatchState.resetPossession(_oTeam != m_oTeamPossessionPrevious);

				AIManager.Instance.recheckAI(m_oBall.PlayerOwner);

			}
		}

		#endregion

		/// <summary>
		/// Party mode turns the modifier off. Practice hides its UI, unlocks the first player's
		/// focus, and reactivates the other players inside the field bounds.
		/// </summary>
		public override void deactivate()
		{
			base.deactivate();
			if (GameCommon.Instance.isPartyMode())
			{
				PartyManager.Instance.setCurrentModifierEnabled(false);
			}
			else if( GameCommon.Instance.isPractice())
			{
				InGameUI.Instance.showPractice(false);
				
				m_aoPlayers[0].m_bBlockChangeFocus = false;
				for(int i = 1; i < m_aoPlayers.Count; ++i)
				{
					m_aoPlayers[i].m_bKeepInsideField = true;
					m_aoPlayers[i].gameObject.SetActive(true);
				}
			}
		}

		#region Debug

		private void applyDebugRules()
        {
        }
        
		#endregion
	}
}
