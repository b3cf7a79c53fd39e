/*
 * Runs the quick-match team picker. Awake builds one grid element per team, sorted ordinally by
 * m_sTeam, and wires two grid navigators and a separate random element into the same neighbor
 * layout. Update sends input first to an open settings panel, then to the panel hotkeys, and
 * otherwise either lets player 0 drive only the right navigator or, when both sides have players,
 * gives each side its own navigator. The picks live in two shared fields, the first for team 0 and
 * the second for team 1; once both are set, a further submit writes them into the match settings
 * and fires the side-select event. m_bComingBack keeps that state when the screen is enabled again
 * after side selection.
 */
using Rewired;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace bounce;

public class TeamSelectUI_QuickMatch : MonoBehaviour
{
	[SerializeField] private Transform m_oGrid;
	[SerializeField] private SelectTeamElement m_oTeamElement;
	[SerializeField] private SelectTeamElement m_oRandomElement;
	[SerializeField] private Image m_oLeftTeamLogo;
	[SerializeField] private Image m_oRightTeamLogo;
	[SerializeField] private MatchSettingsUI m_oSettingsPanel;
	[SerializeField] private PartySettingsPanel m_oPartySettingsPanel;
	/// <summary>
	/// Hidden while the party settings panel is open and shown again when it closes.
	/// </summary>
	[SerializeField] private List<GameObject> m_aoHideWhenParty;
	[SerializeField] private bool m_bAllowMultiplayer;
	[SerializeField] private bool m_bShowUnlockedMascots;

	/// <summary>
	/// Player ids read from the match settings for team 0 (left) and team 1 (right); both must be
	/// non-empty, along with m_bAllowMultiplayer, for two-player selection.
	/// </summary>
	private List<int> m_aiPlayersLeft = new List<int>();
	private List<int> m_aiPlayersRight = new List<int>();

	/// <summary>
	/// Both navigators share one element list, and single-player input drives only the right one.
	/// </summary>
	private MatrixNavigator m_oMatrixNavigatorRight = new MatrixNavigator();
	private MatrixNavigator m_oMatrixNavigatorLeft = new MatrixNavigator();

	private List<SelectTeamElement> m_aoSelectTeamElements = new List<SelectTeamElement>();
	/// <summary>
	/// Pick for team 0 (left side), while m_oSecondSelectedTeam holds team 1; GetTeam,
	/// BothTeamsSelected and GoToVersus all read these two.
	/// </summary>
	private INavigable m_oFirstSelectedTeam;
	private INavigable m_oSecondSelectedTeam;
	private int m_iColumns;
	private int m_iLeftTeamIndex;
	private int m_iRightTeamIndex;
	private bool m_bLeftSelected;
	private bool m_bRightSelected;
	private bool m_bRandomASelected;
	private bool m_bRandomBSelected;
	private bool m_bSettingsEnabled;
	private bool m_bPartySettingsEnabled;
	/// <summary>
	/// Set when leaving for side selection so that OnEnable keeps the current picks; cleared by
	/// GoBack and by the reset event registered in Awake.
	/// </summary>
	private bool m_bComingBack;
	
	//Construction

	private void Awake()
	{
		// The navigators lay the elements out using the grid's column constraint count.
		m_iColumns = m_oGrid.GetComponent<GridLayoutGroup>().constraintCount;

		List<BasketTeam> teams = SceneSingleton<BasketTeamManager>.Instance.getTeams();
		// The ordinal sort fixes the element order, and indices into m_aoSelectTeamElements, the
		// navigators' lists and the hard-coded neighbor indices below all depend on it.
		teams.Sort((BasketTeam first, BasketTeam second) =>
		{
			return string.Compare(first.m_sTeam, second.m_sTeam, StringComparison.Ordinal);
		});

		for (int i = 0; i < teams.Count; i++)
		{
			SelectTeamElement element = Utils.clone(m_oTeamElement, m_oGrid, true); 
			// Each clone takes the local position of grid child i as its starting position.
			Vector3 iniPos = m_oGrid.GetChild(i).GetComponent<RectTransform>().localPosition;
			element.setupTeamSelector(teams[i], iniPos, false);
			m_aoSelectTeamElements.Add(element);
		}

		List<INavigable> elements = m_aoSelectTeamElements.Cast<INavigable>().ToList();
		
		// Neighbor matrices are indexed [row, column] around the element, matching Update: [1,2]
		// is right, [1,0] left, [0,1] up and [2,1] down. Here element 31's right and element 0's
		// left lead to the random element.
		Dictionary<int,Action<INavigable>> specialCases = new Dictionary<int, Action<INavigable>>()
		{
			{31, t => t.m_aoNeighbors[1, 2] = m_oRandomElement},
			{ 0, t => t.m_aoNeighbors[1, 0] = m_oRandomElement}
		};

		// Each tuple pairs two element indices with an override that sends down (24, 31) or up (0,
		// 7) to the random element; how the pair is applied is left to WithSpecialListCases.
		List<(int value1, int value2, Action<INavigable> action)> specialListValues =
			new List<(int value1, int value2, Action<INavigable> action)>()
			{
				(24, 31, t => t.m_aoNeighbors[2,1] = m_oRandomElement),
				(0, 7, t => t.m_aoNeighbors[0,1] = m_oRandomElement)
			};
		
		// Both navigators get the same elements and overrides, so both players move through the
		// same layout.
		m_oMatrixNavigatorRight.SetUpNormalMatrix(elements, m_iColumns).WithSpecialCases(specialCases)
			.WithSpecialListCases(specialListValues);
		m_oMatrixNavigatorLeft.SetUpNormalMatrix(elements, m_iColumns).WithSpecialCases(specialCases)
			.WithSpecialListCases(specialListValues);
		
		// The random element links back into the grid: left to 31, up to 24, and right and down to
		// 0.
		INavigable[,] neighbors = new INavigable[3, 3];
		neighbors[1, 0] = m_aoSelectTeamElements[31];
		neighbors[1, 2] = m_aoSelectTeamElements[0];
		neighbors[0, 1] = m_aoSelectTeamElements[24];
		neighbors[2, 1] = m_aoSelectTeamElements[0];

		m_oRandomElement.SetNeighbors(neighbors);
		m_oRandomElement.m_bCanHover = true;

		specialCases.Clear();
		specialListValues.Clear();
		
		// Runs before OnEnable reads the settings, so a session with no settings yet gets one
		// input, player id 0, on team 0.
		setDefaultSettings();

		m_oSettingsPanel?.setTeamUI(this);

		// Clears m_bComingBack so that the next OnEnable resets the picks.
		SceneSingleton<EventManager>.Instance.StartListening("RESET_COMINGFROMSELECTSIDE_TEAMSELECTUI_QM",
			() => { m_bComingBack = false; });
	}

	private void OnEnable()
	{
		ShowUnLockedMascots();
		// Coming back from side selection skips this block, so picks, logos and player lists stay
		// as they were.
		if (!m_bComingBack)
		{
			for (int i = 0; i < m_aoSelectTeamElements.Count; i++)
			{
				m_aoSelectTeamElements[i].m_bCanHover = true;
			}
			m_oLeftTeamLogo.gameObject.SetActive(false);
			m_oRightTeamLogo.gameObject.SetActive(false);
			m_aiPlayersLeft.Clear();
			m_aiPlayersRight.Clear();

			BasketMatchSettings settings = SceneSingleton<GameCommon>.Instance.getMatchSettings();

			// The player lists are rebuilt each time, so isMultiplayerSelection and reset follow
			// the current settings.
			for (int i = 0; i < settings.m_aoPlayerInputsForTeam0.Length; i++)
			{
				m_aiPlayersLeft.Add(settings.m_aoPlayerInputsForTeam0[i].m_iPlayerId);
			}

			for (int i = 0; i < settings.m_aoPlayerInputsForTeam1.Length; i++)
			{
				m_aiPlayersRight.Add(settings.m_aoPlayerInputsForTeam1[i].m_iPlayerId);
			}

			reset();
		}

		updateNavigationButtons();
	}

		private void ShowUnLockedMascots()
		{
			if (!m_bShowUnlockedMascots)
			{
				return;
			}

			var manager = StateMachineSingleton<UnlockablesManager>.Instance;
			// Team ids that have an unlocked mascot or superfan item; a team found in either list
			// gets its mascot shown.
			var unlockedMascotTeamIds = manager.getUnlockables(eUnlockedItem.MASCOT, true)
				.Concat(manager.getUnlockables(eUnlockedItem.SUPERFAN, true))
				.Select(oUnlockable => oUnlockable.m_iTeamId)
				.ToList();

			// Elements without a team are skipped, since their id can't be read.
			var teamsWithTeam = m_aoSelectTeamElements.Where(aoSelectTeamElement => aoSelectTeamElement.m_oTeam != null);

			foreach (SelectTeamElement element in teamsWithTeam)
			{
				element.WithMascot(unlockedMascotTeamIds.Contains(element.m_oTeam.m_iTeamUniqueId));
			}
		}

		private void Update()
	{
		// The branches are checked in order and at most one runs per frame: an open panel takes
		// all input, then come the panel hotkeys, then team navigation.
		if (m_bSettingsEnabled)
		{
			m_oSettingsPanel.update();
		}
		else if(m_bPartySettingsEnabled)
		{
			m_oPartySettingsPanel.update();
		}
		else if (SceneSingleton<RewiredManager>.Instance.GetActionDownAnyPlayer("UIRandom") && m_oSettingsPanel != null)
		{
			m_oSettingsPanel.enable(eGameMode.QUICK_MATCH);
			m_bSettingsEnabled = true;
		}
		else if (SceneSingleton<GameCommon>.Instance.isPartyMode() &&
		         SceneSingleton<RewiredManager>.Instance.GetActionDownAnyPlayer("UIDelete") &&
		         m_oPartySettingsPanel != null)
		{
			UnityUtils.setActive(m_aoHideWhenParty,false);
			m_oPartySettingsPanel.enable(this);
			m_bPartySettingsEnabled = true;
		}
		else if (!isMultiplayerSelection())
		{
			// Single-player: only player 0's input counts, and it drives the right navigator for
			// both picks.
			if (SceneSingleton<RewiredManager>.Instance.GetActionDown(0, "UIRight"))
			{
				m_oMatrixNavigatorRight.Navigate(new Vector2(1,2), true);
			}
			else if (SceneSingleton<RewiredManager>.Instance.GetActionDown(0, "UILeft"))
			{
				m_oMatrixNavigatorRight.Navigate(new Vector2(1,0), true);
			}
			else if (SceneSingleton<RewiredManager>.Instance.GetActionDown(0, "UIUp"))
			{
				m_oMatrixNavigatorRight.Navigate(new Vector2(0,1), true);
			}
			else if (SceneSingleton<RewiredManager>.Instance.GetActionDown(0, "UIDown"))
			{
				m_oMatrixNavigatorRight.Navigate(new Vector2(2,1), true);
			}
			else if (SceneSingleton<RewiredManager>.Instance.GetActionDown(0, "UISubmit"))
			{
				SetActionIndividual(m_oMatrixNavigatorRight.currentNavigable);
			}
			else if (SceneSingleton<RewiredManager>.Instance.GetActionDown(0, "UICancel"))
			{
				Remove(m_oMatrixNavigatorRight.currentNavigable);
			}
		}
		else
		{
			// Two-player: each side reads only its own player ids, and the right side is handled
			// first each frame.
			updateSelectTeams(true,m_aiPlayersRight);
			updateSelectTeams(false,m_aiPlayersLeft);
		}
		
	}

	private void GoToVersus()
	{
		// Both picks must be set. Their positions in the navigator list index
		// m_aoSelectTeamElements, which relies on the order built in Awake. Picks are always team
		// elements, because a random choice is replaced by a drawn team before it is stored.
		BasketMatchSettings settings = SceneSingleton<GameCommon>.Instance.getMatchSettings();

		int leftTeamIndex = m_oMatrixNavigatorRight.Navegables.IndexOf(m_oFirstSelectedTeam);
		int rightTeamIndex = m_oMatrixNavigatorRight.Navegables.IndexOf(m_oSecondSelectedTeam);
		
		settings.m_oTeam0 = m_aoSelectTeamElements[leftTeamIndex].m_oTeam;
		settings.m_oTeam1 = m_aoSelectTeamElements[rightTeamIndex].m_oTeam;
		
		SceneSingleton<EventManager>.Instance.TriggerEvent("SelectSide");
		AudioHelper.PlayUISelect();
		
		m_bComingBack = true;
	}

	/// <summary>
	/// Handles at most one action per frame for one side, in the order right, left, up, down,
	/// submit, cancel, and any of that side's player ids can trigger it.
	/// </summary>
	private void updateSelectTeams(bool bRightPlayer, List<int> _aiInputs)
	{
		MatrixNavigator myNavigator = bRightPlayer ? m_oMatrixNavigatorRight : m_oMatrixNavigatorLeft;
		if (SceneSingleton<RewiredManager>.Instance.GetActionDown(_aiInputs, "UIRight"))
		{
			myNavigator.Navigate(new Vector2(1,2), bRightPlayer);
		}
		else if (SceneSingleton<RewiredManager>.Instance.GetActionDown(_aiInputs, "UILeft"))
		{
			myNavigator.Navigate(new Vector2(1,0), bRightPlayer);
		}
		else if (SceneSingleton<RewiredManager>.Instance.GetActionDown(_aiInputs, "UIUp"))
		{
			myNavigator.Navigate(new Vector2(0,1), bRightPlayer);
		}
		else if (SceneSingleton<RewiredManager>.Instance.GetActionDown(_aiInputs, "UIDown"))
		{
			myNavigator.Navigate(new Vector2(2,1), bRightPlayer);
		}
		else if (SceneSingleton<RewiredManager>.Instance.GetActionDown(_aiInputs, "UISubmit"))
		{
			AcceptActionMultiplayer(bRightPlayer);
		}
		else if (SceneSingleton<RewiredManager>.Instance.GetActionDown(_aiInputs, "UICancel"))
		{
			CancelActionMultiplayer(bRightPlayer);
		}
	}

	/// <summary>
	/// A false _bLeftOrRight is the left side (first pick) and true is the right side (second
	/// pick). Cancel with nothing picked leaves the screen; otherwise it undoes that side's pick
	/// and unlocks its navigator.
	/// </summary>
	private void CancelActionMultiplayer(bool _bLeftOrRight)
	{
		MatrixNavigator myNavigator = !_bLeftOrRight ? m_oMatrixNavigatorLeft : m_oMatrixNavigatorRight;
		INavigable mySelected = !_bLeftOrRight ? m_oFirstSelectedTeam : m_oSecondSelectedTeam;
		// A side's navigator locks on the element it submitted, so a cursor on random means the
		// pick was drawn, and the cursor then stays on random instead of jumping to the team.
		bool cancelRandom = myNavigator.currentNavigable == m_oRandomElement;
		
		// With both picks in and the cursor on random, the random element is released first.
		if (BothTeamsSelected() && cancelRandom)
		{
			m_oRandomElement.Press(false,true);
		}
		
		if (mySelected == null && !_bLeftOrRight)
		{
			GoBack();
		}
		else if(cancelRandom && mySelected != null)
		{
			myNavigator.m_bCanNavigate = true;
			m_oRandomElement.setHighlighted(true);
			if (!_bLeftOrRight)
			{
				m_oLeftTeamLogo.gameObject.SetActive(false);
				m_oFirstSelectedTeam.Press(false, true);
				m_oFirstSelectedTeam.m_bCanHover = true;
				m_oFirstSelectedTeam = null;
			}
			else
			{
				m_oRightTeamLogo.gameObject.SetActive(false);
				m_oSecondSelectedTeam.Press(false, true);
				m_oSecondSelectedTeam.m_bCanHover = true;
				m_oSecondSelectedTeam = null;
			}
		}
		else if (!_bLeftOrRight)
		{
			// A normal pick is released and the cursor returns to that team, hovered.
			m_oFirstSelectedTeam.Press(false, true);
			m_oFirstSelectedTeam.m_bCanHover = true;
			myNavigator.currentNavigable = m_oFirstSelectedTeam;
			myNavigator.currentNavigable.Hovered(true, true);
			m_oFirstSelectedTeam = null;
		}
		else
		{
			// The right side with no pick also leaves the screen.
			if(m_oSecondSelectedTeam == null)
			{
				GoBack();
				return;
			}
			m_oSecondSelectedTeam.Press(false, true);
			m_oSecondSelectedTeam.m_bCanHover = true;
			myNavigator.currentNavigable = m_oSecondSelectedTeam;
			myNavigator.currentNavigable.Hovered(true, true);
			m_oSecondSelectedTeam = null;
		}
		myNavigator.m_bCanNavigate = true;
	}


	/// <summary>
	/// Single-player submit. Example: submitting on team A stores it as the first pick and moves
	/// the cursor one step right; submitting on team B stores the second pick and locks the
	/// navigator; a third submit hits the locked check and goes to GoToVersus.
	/// </summary>
	private void SetActionIndividual(INavigable navigable)
	{
		bool isRandomElement = (SelectTeamElement)navigable == m_oRandomElement;
		if (!m_oMatrixNavigatorRight.m_bCanNavigate) {
			GoToVersus();
			return;
		}
		// Submitting on the team already picked undoes it through Remove instead.
		if (navigable == GetTeam())
		{
			Remove(navigable);
			return;
		}

		// Random keeps drawing until it lands on a team other than the current pick.
		if (isRandomElement)
		{
			do
			{
				int randomIndex = UnityEngine.Random.Range(0, m_aoSelectTeamElements.Count);
				navigable = m_aoSelectTeamElements[randomIndex];
			} while (navigable == GetTeam());
		}

		if (m_oFirstSelectedTeam == null)
		{
			navigable.Press(true,true);
			navigable.Hovered(false,true);
			m_oFirstSelectedTeam = navigable;

			// After a random pick the cursor stays on the random element so it can be used again.
			if (!isRandomElement)
			{
				m_oMatrixNavigatorRight.Navigate(new Vector2(1,2),true);
			}
		}
		else if (m_oSecondSelectedTeam == null)
		{
			m_oSecondSelectedTeam = navigable;
			m_oSecondSelectedTeam.Press(true,true);
			m_oSecondSelectedTeam.Hovered(false,true);
			m_oSecondSelectedTeam.Navigate(new Vector2(1,2),true);
				
			if (!isRandomElement)
			{
				m_oMatrixNavigatorRight.m_bCanNavigate = false;
			}
		}
		else
		{
			GoToVersus();
		}

		// When the second pick came from random, the random element is shown pressed and the
		// navigator locks here instead.
		if (BothTeamsSelected() && isRandomElement)
		{
			m_oRandomElement.Press(true,true);
			m_oRandomElement.Hovered(false,true);
			m_oMatrixNavigatorRight.m_bCanNavigate = false;
		}
		// Narration uses the resolved team, so a random pick announces the team that was drawn.
		SignalBus.AbstractFire(new TeamNarrationEvent(((SelectTeamElement) navigable).m_oTeam.m_iTeamUniqueId, false), true);
	}

	/// <summary>
	/// Two-player submit for one side. Only the left side can start the match once both picks
	/// exist; a side that has already picked has its navigator locked, so its submits are ignored.
	/// </summary>
	private void AcceptActionMultiplayer(bool _bLeftOrRight)
	{
		if (BothTeamsSelected() && !_bLeftOrRight)
		{
			GoToVersus();
			return;
		}
		
		MatrixNavigator myNavigator = !_bLeftOrRight ? m_oMatrixNavigatorLeft : m_oMatrixNavigatorRight;
		MatrixNavigator otherMyNavigator = !_bLeftOrRight ? m_oMatrixNavigatorRight : m_oMatrixNavigatorLeft;
		if(!myNavigator.m_bCanNavigate){return;}
		
		bool isRandomElement = (SelectTeamElement)myNavigator.currentNavigable == m_oRandomElement;
	
		INavigable navigableMy = myNavigator.currentNavigable;
		INavigable mySelected = !_bLeftOrRight ? m_oFirstSelectedTeam : m_oSecondSelectedTeam;
		if (isRandomElement)
		{
			// The draw skips this side's own pick and whatever element the other cursor is on,
			// which after the other side has picked is that side's chosen team.
			do
			{
				int randomIndex = UnityEngine.Random.Range(0, m_aoSelectTeamElements.Count);
				navigableMy = m_aoSelectTeamElements[randomIndex];
			} while (navigableMy == mySelected || navigableMy == otherMyNavigator.currentNavigable);
		}
		
		if (!_bLeftOrRight)
		{
			m_oFirstSelectedTeam = navigableMy;
		}
		else
		{
			m_oSecondSelectedTeam = navigableMy;
		}
		navigableMy.Press(true, true);
		navigableMy.Hovered(false, _bLeftOrRight);
		navigableMy.m_bCanHover = false;
		
		// If both sides picked through random, the random element is shown pressed.
		if (BothTeamsSelected() && isRandomElement && otherMyNavigator.currentNavigable == m_oRandomElement)
		{
			m_oRandomElement.Press(true,true);
			m_oRandomElement.setHighlighted(false);
		}
		
		// Locking marks this side as done, and CancelActionMultiplayer unlocks it.
		myNavigator.m_bCanNavigate = false;
	}

	private void updateNavigationButtons()
	{
		// Party mode adds the party settings button.
		if (SceneSingleton<GameCommon>.Instance.isPartyMode())
		{
			SceneSingleton<MenuNavigation>.Instance.setButtons(MenuNavigation.Button.Continue | MenuNavigation.Button.Back
			                                                                                | MenuNavigation.Button.MatchSettings | MenuNavigation.Button.PartySettings);
		}
		else
		{
			SceneSingleton<MenuNavigation>.Instance.setButtons(MenuNavigation.Button.Continue | MenuNavigation.Button.Back
			                                                                                | MenuNavigation.Button.MatchSettings);	
		}
	}

	private void setDefaultSettings()
	{
		BasketMatchSettings settings = SceneSingleton<GameCommon>.Instance.getMatchSettings();
			
		// Existing settings are kept unchanged.
		if (settings != null)
		{
			return;
		}
			
		settings = new BasketMatchSettings();
		settings.m_aoPlayerInputsForTeam0 = new BasketMatchSettings.PlayerInput[1];
		settings.m_aoPlayerInputsForTeam0[0] = new BasketMatchSettings.PlayerInput {m_iPlayerId = 0};

		SceneSingleton<GameCommon>.Instance.setMatchSettings(settings);
	}

	public void closeSettingsPanel()
	{
		m_bSettingsEnabled = false;
		m_oSettingsPanel.disable();
	}

	public void closePartySettingsPanel()
	{
		m_bPartySettingsEnabled = false;
		UnityUtils.setActive(m_aoHideWhenParty,true);
		updateNavigationButtons();
		// Party settings are saved when the panel closes.
		SaveManager.save();
	}

	public SelectTeamElement getLeftTeam()
	{
		return m_aoSelectTeamElements[m_iLeftTeamIndex];
	}
	#region NavigationMethods

			private bool BothTeamsSelected()
		{
			return m_oFirstSelectedTeam != null && m_oSecondSelectedTeam != null;
		}

		private void GoBack()
		{
			m_bComingBack = false;
			SceneSingleton<EventManager>.Instance.TriggerEvent("Back");
		}

		/// <summary>
		/// Single-player undo on the right navigator, one step per call: with no pick it leaves the
		/// screen, with one pick it clears that pick, and with two picks it removes only the
		/// second.
		/// </summary>
		private void Remove(INavigable navigable)
		{
			bool isRandomElement = (SelectTeamElement)navigable == m_oRandomElement;
			if (m_oFirstSelectedTeam == null)
			{
				m_oMatrixNavigatorRight.currentNavigable.Hovered(false,true);
				GoBack();
			}
			else if(m_oSecondSelectedTeam == null)
			{
				m_oMatrixNavigatorRight.currentNavigable.Hovered(false,true);

				// For a normal pick the cursor returns to the first team, which the next lines
				// release and hover; after a random pick the cursor stays on random and the team
				// is released directly.
				if (!isRandomElement)
				{
					m_oMatrixNavigatorRight.currentNavigable = m_oFirstSelectedTeam;
				}
				else
				{
					m_oFirstSelectedTeam.Press(false,true);
				}
				m_oMatrixNavigatorRight.currentNavigable.Press(false,true);
				m_oMatrixNavigatorRight.currentNavigable.Hovered(true,true);
				m_oFirstSelectedTeam = null;
				m_oSecondSelectedTeam = null;
				m_oRightTeamLogo.gameObject.SetActive(false);
			}
			else
			{
				INavigable auxselectedTeam = m_oSecondSelectedTeam;
				m_oMatrixNavigatorRight.m_bCanNavigate = true;
				auxselectedTeam.Press(false,true);
				m_oRightTeamLogo.gameObject.SetActive(false);
				// The second team is hovered again and gets the cursor, unless the pick came from
				// random, in which case the random element is released and hovered instead.
				if (!isRandomElement)
				{
					auxselectedTeam.Hovered(true,true);
				}

				if (!isRandomElement)
				{
					m_oMatrixNavigatorRight.currentNavigable = m_oSecondSelectedTeam;
				}
				else
				{
					m_oRandomElement.Press(false,true);
					m_oRandomElement.Hovered(true,true);
				}
				m_oSecondSelectedTeam = null;
			}
			
			
		}

		private void OnHoveredTeam(INavigable navigable, bool bHovered, bool bRight)
		{
			// Before the first pick the hovered team shows in the left logo, and afterwards in the
			// right one. Only team elements get this handler in reset, so IndexOf finds the
			// hovered team.
			Image selectedTeamLogo = m_oFirstSelectedTeam == null ? m_oLeftTeamLogo : m_oRightTeamLogo;
			int teamIndex = m_oMatrixNavigatorRight.Navegables.IndexOf(navigable);
			selectedTeamLogo.gameObject.SetActive(true);
			selectedTeamLogo.sprite = m_aoSelectTeamElements[teamIndex].TeamLogoSprite;
			selectedTeamLogo.transform.localScale = m_aoSelectTeamElements[teamIndex].TeamLogo.m_vLogoScale;
			selectedTeamLogo.transform.localPosition = m_aoSelectTeamElements[teamIndex].TeamLogo.m_vLogoOffset;
		}

		private void OnHoveredTeamMultiplayer(INavigable navigable, bool bHovered, bool bRight)
		{
			Image selectedTeamLogo = bRight ? m_oRightTeamLogo : m_oLeftTeamLogo;
			MatrixNavigator myNavegator = bRight ? m_oMatrixNavigatorRight : m_oMatrixNavigatorLeft;
			MatrixNavigator otherNavegator = bRight ? m_oMatrixNavigatorLeft : m_oMatrixNavigatorRight;
			// selected is the other side's pick: the first pick for the right cursor and the
			// second for the left.
			INavigable selected = bRight ? m_oFirstSelectedTeam : m_oSecondSelectedTeam;
			if ((SelectTeamElement)navigable != m_oRandomElement)
			{
				int teamIndex = myNavegator.Navegables.IndexOf(navigable);
				selectedTeamLogo.gameObject.SetActive(true);
				selectedTeamLogo.sprite = m_aoSelectTeamElements[teamIndex].TeamLogoSprite;
				selectedTeamLogo.transform.localScale = m_aoSelectTeamElements[teamIndex].TeamLogo.m_vLogoScale;
				selectedTeamLogo.transform.localPosition = m_aoSelectTeamElements[teamIndex].TeamLogo.m_vLogoOffset;
				// Random stays highlighted while the other cursor rests on it without a pick, and
				// is unhighlighted once the other cursor moves elsewhere.
				if ((SelectTeamElement) otherNavegator.currentNavigable == m_oRandomElement && selected == null)
				{
					m_oRandomElement.setHighlighted(true);
				}				
				else if ((SelectTeamElement) otherNavegator.currentNavigable != m_oRandomElement)
				{
					m_oRandomElement.setHighlighted(false);
				}				
			}
			else
			{
				// Hovering random with both picks in shows it pressed.
				if (BothTeamsSelected())
				{
					m_oRandomElement.setHighlighted(false);
					m_oRandomElement.Press(true,true);
				}
				INavigable team = bRight ? m_oFirstSelectedTeam : m_oSecondSelectedTeam;
				m_oRandomElement.m_bCanHover = true;
				if ((SelectTeamElement) otherNavegator.currentNavigable == m_oRandomElement && selected == null)
				{
					m_oRandomElement.setHighlighted(true);
				}
				// Hovering random hides this side's logo.
				if (team == null)
				{
					selectedTeamLogo.gameObject.SetActive(false);
				}
				else
				{
					selectedTeamLogo.gameObject.SetActive(false);
				}
			}
			
		}
		
		private INavigable GetTeam()
		{
			// Returns the first pick if set, else the second, which may be null.
			return !(m_oFirstSelectedTeam != null) ? m_oSecondSelectedTeam : m_oFirstSelectedTeam;
		}

		private bool isMultiplayerSelection()
		{
			// Two-player mode needs multiplayer allowed and at least one player id on each side.
			return m_bAllowMultiplayer && m_aiPlayersLeft.Count > 0 && m_aiPlayersRight.Count > 0;
		}

		/// <summary>
		/// Rewires hover handlers for the current mode and clears both picks; handlers are set to
		/// null before adding, so repeated resets don't stack them.
		/// </summary>
		public void reset()
		{
			m_oRandomElement.m_bCanHover = true;
			if (isMultiplayerSelection())
			{
				m_oRandomElement.OnHovered = null;
				m_oRandomElement.OnHovered += OnHoveredTeamMultiplayer;
				foreach (SelectTeamElement team in m_aoSelectTeamElements)
				{
					team.OnHovered = null;
					team.setHighlighted(false);
					team.Press(false, false);
					team.m_bCanHover = true;
					team.OnHovered += OnHoveredTeamMultiplayer;
				}

				m_oFirstSelectedTeam = null;
				m_oSecondSelectedTeam = null;
				// Hovered's result becomes the cursor, with the right cursor starting on element 1
				// and the left on element 0, so the two begin on different teams.
				m_oMatrixNavigatorRight.currentNavigable = m_oMatrixNavigatorRight.Navegables[1].Hovered(true, true);
				m_oMatrixNavigatorRight.m_bCanNavigate = true;
				m_oMatrixNavigatorLeft.currentNavigable = m_oMatrixNavigatorLeft.Navegables[0].Hovered(true, false);
				m_oMatrixNavigatorLeft.m_bCanNavigate = true;
				m_oRandomElement.setHighlighted(false);
			}
			else
			{
				m_oRandomElement.setHighlighted(false);
				// In single-player the random element gets no hover handler, so hovering it
				// changes no logo.
				m_oRandomElement.OnHovered = null;
				foreach (SelectTeamElement team in m_aoSelectTeamElements)
				{
					team.OnHovered = null;
					team.setHighlighted(false);
					team.Press(false, false);
					team.OnHovered += OnHoveredTeam;
				}

				m_oFirstSelectedTeam = null;
				m_oSecondSelectedTeam = null;
				// Only the right navigator is used in single-player, and it starts on element 0.
				m_oMatrixNavigatorRight.currentNavigable = m_oMatrixNavigatorRight.Navegables[0].Hovered(true, true);
				m_oMatrixNavigatorRight.m_bCanNavigate = true;
			}
		}

		#endregion


}
