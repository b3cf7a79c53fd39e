/*
 * Builds a grid of team tiles once, non-special teams first and each group sorted by name, and
 * moves player 0's cursor over it with a MatrixNavigator. Submit stores the tile under the cursor
 * in m_oSelectedTeam, while cancel and reset clear it. The tile list and the navigator's list come
 * from the same ordered list, so an index in one names the same team in the other.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace bounce
{
    public class SelectTeamRookie: Behavior
    {
	    [SerializeField] private Transform m_oGrid;
	    [SerializeField] private SelectTeamElement m_oTeamElement;

		private List<SelectTeamElement> m_aoSelectTeamElements = new List<SelectTeamElement>();
		private MatrixNavigator m_oMatrixNavigatorRight = new MatrixNavigator();

		private int m_iColumns;

		[System.NonSerialized]
		public SelectTeamElement m_oSelectedTeam;

		private bool m_bMatrixLoaded = false;

		public override void activate()
	    {
		    base.activate();
			
			// Later activations keep the existing tiles and cursor position instead of cloning
			// them again.
			if ( m_bMatrixLoaded ) return;

			// The column count comes from the grid's constraint count, so the navigation rows
			// match the visual layout.
			m_iColumns = m_oGrid.GetComponent<GridLayoutGroup>().constraintCount;

			List<BasketTeam> aoTeams = SceneSingleton<BasketTeamManager>.Instance.getTeams();

			// Order teams alphabetically, the special teams last
			aoTeams.Sort( (first, second) => first.isSpecial() != second.isSpecial() ? first.isSpecial().CompareTo( second.isSpecial() ) : (string.Compare( first.m_sTeam, second.m_sTeam, System.StringComparison.InvariantCultureIgnoreCase )) );

			for (int i = 0; i < aoTeams.Count; ++i)
			{
				SelectTeamElement oTeamElement = Utils.clone(m_oTeamElement, m_oGrid);
				// Each tile records the local position of the grid's i-th child as its grid
				// position.
				var oRect = m_oGrid.GetChild(i).GetComponent<RectTransform>();
				Vector3 oLocalPosition = oRect.localPosition;

				oTeamElement.setupTeamSelector(aoTeams[i], oLocalPosition);
				m_aoSelectTeamElements.Add(oTeamElement);
			}

			List<INavigable> converted = m_aoSelectTeamElements.Cast<INavigable>().ToList();
			// Assumes at least 32 teams; tiles 30 and 31, the two special teams, are hidden and made
			// unhoverable so navigation skips them.
			m_aoSelectTeamElements[30].gameObject.SetActive(false);
			m_aoSelectTeamElements[31].gameObject.SetActive(false);

#pragma warning disable
			m_oMatrixNavigatorRight.SetUpNormalMatrix(converted, m_iColumns);
			converted[30].m_bCanHover = false;
			converted[31].m_bCanHover = false;
			// The cursor starts on the first tile and is hovered at once, so the highlight shows
			// immediately.
			m_oMatrixNavigatorRight.currentNavigable = m_oMatrixNavigatorRight.Navegables[0];
			m_oMatrixNavigatorRight.currentNavigable.Hovered(true);
			m_bMatrixLoaded = true;
#pragma warning restore
		}

		public override void update()
		{
			m_oMatrixNavigatorRight.UpdateMatrixNavigation();
			// Submit is checked first, so if submit and cancel arrive in the same frame, cancel is
			// ignored.
			if ( SceneSingleton<RewiredManager>.Instance.GetActionDown( 0, "UISubmit" ) )
				SetActionIndividual( m_oMatrixNavigatorRight.currentNavigable );
			else if ( SceneSingleton<RewiredManager>.Instance.GetActionDown( 0, "UICancel" ) )
				Remove( m_oMatrixNavigatorRight.currentNavigable );
		}
		private void Remove( INavigable currentNavigable )
		{
			m_oSelectedTeam = null;
		}

		private void SetActionIndividual(INavigable currentNavigable)
		{
			AudioHelper.PlayUISelect();
			// Relies on Navegables keeping the same order as the tile list, so the index picks the
			// matching element.
			var iIndex = m_oMatrixNavigatorRight.Navegables.IndexOf( currentNavigable);
			m_oSelectedTeam = m_aoSelectTeamElements[iIndex];			
		}
		
		public void reset()
		{
			m_oSelectedTeam = null;
		}
	}
}
