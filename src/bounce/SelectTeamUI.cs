/*
 * Team picker built on a ButtonSelector. onGroupChanged rebuilds the team list from the manager
 * minus a one-shot static filter, and onTeamChanged maps the selector's index back to a team. Each
 * frame, Update refreshes the navigation buttons and the favourite mark. Then, when the picker is
 * active and no confirmation message is open, it moves focus to the team button, toggles the
 * favourite, or raises m_oTeamSelectedEvent. Callers set m_aoTeamFilter before enabling the
 * object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

namespace bounce
{
	public class TeamSelectedEvent : UnityEvent<BasketTeam> { }

	public class DuplicateTeam : UnityEvent<BasketTeam> { }
	public class CreateNewTeam : UnityEvent { }

	public class SelectTeamUI : MonoBehaviour
	{
		public TeamSelectedEvent m_oTeamSelectedEvent = new TeamSelectedEvent();

		public ButtonSelector m_oTeamButtonSelector;
		public GameObject m_oGroupButton;
		public GameObject m_oTeamButton;
		public SuperAvatar m_oCrest;
		public GameObject m_oFavoriteMark;

		[System.NonSerialized] public BasketTeam m_oSelectedTeam;

		private bool m_bActive = true;

		private List<int> m_aiCurrentTeamFilter;
		private List<BasketTeam> m_aoCurrentTeams;

		// Filter
		public static List<int> m_aoTeamFilter;

		void Awake()
		{
			m_oCrest.InitAvatar();
		}

		//---------------------------------------------------------------------
		private void OnEnable()
		{
			m_oTeamButtonSelector.m_oOptionChangeEvent.RemoveAllListeners();
			m_oTeamButtonSelector.m_oOptionChangeEvent.AddListener( onTeamChanged );

			// Filter
			m_aiCurrentTeamFilter = m_aoTeamFilter;
			// Cleared so a filter applies only to the next opening.
			m_aoTeamFilter = null;

			setActive(true);
		}

		//---------------------------------------------------------------------
		public void onGroupChanged(string oGroupName)
		{
			// Kept so that selector option i maps to m_aoCurrentTeams[i] in onTeamChanged.
			m_aoCurrentTeams = SceneSingleton<BasketTeamManager>.Instance.getTeams();

			// Filter
			if ( m_aiCurrentTeamFilter != null )
			{
				for ( int i = 0; i < m_aiCurrentTeamFilter.Count; i++ )
					m_aoCurrentTeams.RemoveAll( x => ( x.m_iTeamUniqueId == m_aiCurrentTeamFilter[i] ) );
			}

			List<string> aoTeams = SceneSingleton<BasketTeamManager>.Instance.getTeamNames(m_aoCurrentTeams);

			m_oTeamButtonSelector.setOptions(aoTeams);

			// When selecting the first option reports failure, for example with an empty list, the
			// selected team is cleared.
			if ( !m_oTeamButtonSelector.setSelectedOption( 0 ) )
				m_oSelectedTeam = null;

			if ( aoTeams.Count == 0 ) //No available teams, disable selector and show message
			{
				m_oTeamButtonSelector.setInteractive(false, Localization.getTranslation( "menus_ui", "noTeams") );
			}
			else
			{
				m_oTeamButtonSelector.setInteractive(true, null);
			}		
		}

		public void onTeamChanged(string oTeamName)
		{
			// Relies on the selector's options matching the order of m_aoCurrentTeams. The team is
			// fetched again from the manager by its unique id.
			m_oSelectedTeam = SceneSingleton<BasketTeamManager>.Instance.getTeam(m_aoCurrentTeams[m_oTeamButtonSelector.m_iSelectedOption].m_iTeamUniqueId);
		}

		private void updateNavigationButtons(GameObject _oCurrentButton)
		{
			// Back and Continue always show; Favorite is added only while the team button has
			// focus.
			MenuNavigation.Button iButtons = MenuNavigation.Button.Back | MenuNavigation.Button.Continue;

			if ( _oCurrentButton == m_oTeamButton )
				iButtons |= MenuNavigation.Button.Favorite;

			// Favorite
			if ( !string.IsNullOrEmpty( m_oTeamButtonSelector.getSelectedOption() ) &&
				  m_oSelectedTeam != null &&
				  m_oSelectedTeam.m_oData.m_bFavorite )
				m_oFavoriteMark.SetActive( true );
			else
				m_oFavoriteMark.SetActive( false );

			// Set buttons
			SceneSingleton<MenuNavigation>.Instance.setButtons(iButtons);
			// The enabled state is reapplied to the selector every frame.
			setActive(m_bActive);
		}

		public void setActive(bool _bValue)
		{
			m_bActive = _bValue;
			m_oTeamButtonSelector.setButtonEnabled(m_bActive);
		}

		private void Update()
		{
			GameObject oCurrentButton = EventSystem.current.currentSelectedGameObject;
			updateNavigationButtons(oCurrentButton);

			if (!m_bActive)
				return;

			//Check if Confirmation Message is active first
			if (!SceneSingleton<ConfirmationMessage>.Instance.IsFinished())
				return;

			if (oCurrentButton == m_oGroupButton)
			{
				// Submit on the group button moves focus only when a team is available.
				if (SceneSingleton<RewiredManager>.Instance.GetMenuPlayerActionDown("UISubmit"))
				{
					if (m_oSelectedTeam != null)
						EventSystem.current.SetSelectedGameObject(m_oTeamButton);
				}
			}
			else if (oCurrentButton == m_oTeamButton)
			{
				if (m_oSelectedTeam != null)
				{
					// Change favorite
					if ( SceneSingleton<MenuNavigation>.Instance.getIsVisible( MenuNavigation.Button.Favorite ) &&
						SceneSingleton<RewiredManager>.Instance.GetMenuPlayerActionDown( "UIRandom" ) )
					{
						m_oSelectedTeam.m_oData.m_bFavorite = !m_oSelectedTeam.m_oData.m_bFavorite;
						m_oFavoriteMark.SetActive( m_oSelectedTeam.m_oData.m_bFavorite );
					}

					if (SceneSingleton<RewiredManager>.Instance.GetMenuPlayerActionDown("UISubmit"))
						m_oTeamSelectedEvent.Invoke(m_oSelectedTeam);
				}
			}
		}
	}
}
