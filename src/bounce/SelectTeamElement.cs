/*
 * A team tile reused by team grids, season brackets and play-in views. Each setup method fills the
 * logo, name, colours and record text from a BasketTeam and returns the element, so calls can be
 * chained. It also implements INavigable: Navigate reads a neighbour from a two-dimensional array
 * indexed by the move direction and passes over tiles whose m_bCanHover is false. Hovering drives
 * the highlight frame, while pressing or selecting toggles the selected panel and plays the select
 * or back sound. Most bracket methods mirror the layout when the tile sits at a positive world x.
 */
using System;
using UnityEngine;
using RTLTMPro;

using UnityEngine.UI;

namespace bounce
{
	public class SelectTeamElement : MonoBehaviour, INavigable
	{
		[SerializeField] private Image m_oBG; //Used for hover
		[SerializeField] private Image m_oMascotIcon;
		[SerializeField] private Image m_oTeamLogo;
		[SerializeField] private Image m_oBanner;
		[SerializeField] private RTLTextMeshPro m_oTeamPosition;
		[SerializeField] private RTLTextMeshPro m_oTeamName;
		[SerializeField] private RTLTextMeshPro m_oTeamVictoriesLoses;
		[SerializeField] private GameObject m_oSelectedPanel;

		// TBC
		[SerializeField] private GameObject m_oTBC;

		// Controller Icon
		[SerializeField] private Image m_oControllerIcon;
		[SerializeField] private Image m_oSelectedFrameIcon;
		[SerializeField] private GameObject m_oGoldenFrame;


		[SerializeField] private GameObject m_oHumanControlled;

		[SerializeField] private HorizontalLayoutGroup m_oHorizontalLayoutGroup;
		[SerializeField] private HorizontalLayoutGroup m_oHorizontalLayOutNamePosition;

		/// <summary>
		/// Stored from setupTeamSelector's argument; nothing else in this class reads it.
		/// </summary>
		[NonSerialized] public Vector3 m_v3GridPosition;

		[NonSerialized] public BasketTeam m_oTeam;

		/// <summary>
		/// Only setSelected and setSeasonSelected write this; setHighlighted and
		/// SetSelectedByPlayOffs change just the frame.
		/// </summary>
		[NonSerialized] public bool m_bSelected;

		

		public Sprite TeamLogoSprite
		{
			get
			{
				return m_oTeam.getLogoSprite();
			}
		}

		public BasketTeam.TeamLogo TeamLogo
		{
			get
			{
				return m_oTeam.getLogo();
			}
		}

		/// <summary>
		/// A null team clears the name and logo but leaves the background colour and frames as they
		/// were. The controller icon is always switched off at the end, so setHumanControlled must
		/// be called after this to show it.
		/// </summary>
		public SelectTeamElement setupTeamSelector( BasketTeam oTeam, Vector3 _v3GridPosition = new Vector3(), bool bSpecial = false )
		{
			if (oTeam != null)
			{
				m_oTeam = oTeam;
				m_oTeamName.text = oTeam.m_sName;
				m_oTeamLogo.sprite = oTeam.getIcon();
				m_oBG.color = oTeam.m_oButtonColor;

				// Setup hides the highlight frame, so a reused tile starts unhighlighted, and the
				// golden frame shows only for special tiles.
				m_oSelectedFrameIcon.gameObject.SetActive(false);
				m_oGoldenFrame.SetActive(bSpecial);
			}
			else
			{
				m_oTeam = null;
				m_oTeamName.text = "";
				m_oTeamLogo.sprite = null;
			}		
			m_v3GridPosition = _v3GridPosition;

			//Controller
			m_oControllerIcon.enabled = false;

			return this;
		}

		public SelectTeamElement WithMascot(bool bMascot = true)
		{
			m_oMascotIcon.gameObject.SetActive(bMascot);
			return this;
		}

		public SelectTeamElement setHighlighted(bool _bValue)
		{
			m_oSelectedFrameIcon.gameObject.SetActive(_bValue);
			return this;
		}

		/// <summary>
		/// Drives both the selected panel and the frame, and picks the sound from the new value:
		/// select when true, back when false.
		/// </summary>
		public SelectTeamElement setSelected(bool _bSelected, bool _bPlaySound = true)
		{
			m_bSelected = _bSelected;

			m_oSelectedPanel.SetActive(_bSelected);
			m_oSelectedFrameIcon.gameObject.SetActive(_bSelected);

			if (_bPlaySound)
			{
				if (_bSelected)
					AudioHelper.PlayUISelect();
				else
					AudioHelper.PlayUIBack();
			}

			return this;
		}

		/// <summary>
		/// Toggles only the frame; m_bSelected and the selected panel stay as they were, and no
		/// sound plays.
		/// </summary>
		public SelectTeamElement SetSelectedByPlayOffs( bool bSelected )
		{
			m_oSelectedFrameIcon?.gameObject.SetActive( bSelected );
			return this;
		}
		/// <summary>
		/// Like setSelected, but it leaves the selected panel alone and always plays a sound.
		/// </summary>
		public SelectTeamElement setSeasonSelected(bool _bSelected)
		{
			m_bSelected = _bSelected;

			m_oSelectedFrameIcon.gameObject.SetActive(_bSelected);

			if (_bSelected)
				AudioHelper.PlayUISelect();
			else
				AudioHelper.PlayUIBack();

			return this;
		}

		public SelectTeamElement setHumanControlled(bool _bHumanControlled)
		{
			m_oControllerIcon.enabled = _bHumanControlled;
			return this;
		}

		public SelectTeamElement setBracketVisualizer(BasketTeam _oTeam, BasketTeamRecord oTeamRecord = null,
			int iTeamPosition = 0, int iVictories = -1, int iDefeats = -1, bool bHumanControlled = false, bool bFlip = false)
		{
			// Tiles at a positive world x always flip, so passing bFlip false cannot stop them.
			// Reversal is only ever turned on here, so a reused tile stays mirrored.
			if (transform.position.x > 0)
				bFlip = true;
			if (bFlip)
			{
				m_oHorizontalLayoutGroup.reverseArrangement = true;
				m_oHorizontalLayOutNamePosition.reverseArrangement = true;
			}

			m_oTBC?.SetActive(false);
			m_oTeam = _oTeam;

			m_oTeamLogo.sprite = _oTeam.getIcon();
			m_oTeamName.text = _oTeam.m_sName;
			m_oBanner.color = _oTeam.m_oButtonColor;

			// The banner keeps the team colour but at alpha 0.75.
			Color oBannerColor = m_oBanner.color;
			oBannerColor.a = 0.75f;
			m_oBanner.color = oBannerColor;
			m_oHumanControlled.SetActive(bHumanControlled);
			// Explicit counts are used only when neither is -1; for example, 3 and 1 give "3 / 1".
			// A record, if one is passed, overwrites this text below.
			if (iVictories != -1 && iDefeats != -1)
			{
				m_oTeamVictoriesLoses.text = iVictories.ToString() + " / " + iDefeats.ToString();
			}

			// Without a record, the position label keeps whatever visibility and text it had
			// before.
			if (oTeamRecord == null)
				return this;
			
			m_oTeamVictoriesLoses.text = oTeamRecord.m_iVictories.ToString() + " / " + oTeamRecord.m_iLoses.ToString();

			m_oTeamPosition.gameObject.SetActive(true);
			m_oTeamPosition.text = iTeamPosition.ToString();
			
			return this;
		}

		public SelectTeamElement setPlayInVisualizer(BasketTeam _oTeam,
													BasketTeamRecord oTeamRecord,
													int iTeamPosition, int iVictories, int iDefeats)
		{
			if (transform.position.x > 0)
			{
				m_oHorizontalLayoutGroup.reverseArrangement = true;
				m_oHorizontalLayOutNamePosition.reverseArrangement = true;
			}

			// A null team shows the TBC marker and returns before any text changes, so the tile
			// keeps its previous team's content.
			if (_oTeam == null)
			{
				m_oTBC?.SetActive(true);
				return this;
			}
			else
				m_oTBC?.SetActive(false);

			// A 0–0 record is treated as not yet played and shows the localised "match not
			// confirmed" text.
			if (iVictories == 0 && iDefeats == 0)
				m_oTeamVictoriesLoses.text = Localization.getTranslation("menus_ui", "match_not_confirmed");
			else
				m_oTeamVictoriesLoses.text = iVictories.ToString() + " / " + iDefeats.ToString();

			// The position text is set without activating its object, so it shows only if it is
			// already active.
			m_oTeamPosition.text = iTeamPosition.ToString();
			m_oTeam = _oTeam;
			m_oTeamLogo.sprite = _oTeam.getIcon();
			m_oTeamName.text = _oTeam.m_sAbbreviation;
			m_oBanner.color = _oTeam.m_oButtonColor;

			return this;
		}

		/// <summary>
		/// _oTeam must not be null; unlike setPlayInVisualizer, this method has no null check.
		/// </summary>
		public SelectTeamElement setSeasonPlayOffsBracket(BasketTeam _oTeam, int iVictories,  int iDefeats, int iTeamPosition)
		{
			if (transform.position.x > 0)
			{
				m_oHorizontalLayoutGroup.reverseArrangement = true;
				m_oHorizontalLayOutNamePosition.reverseArrangement = true;
			}

			m_oTBC?.SetActive(false);

			m_oTeam = _oTeam;

			m_oTeamLogo.sprite = _oTeam.getIcon();
			m_oTeamName.text = _oTeam.m_sAbbreviation;
			m_oTeamVictoriesLoses.text = iVictories.ToString() + " / " + iDefeats.ToString();
		
			m_oTeamPosition.gameObject.SetActive(true);
			m_oTeamPosition.text = iTeamPosition.ToString();
		
			return this;
		}

		public SelectTeamElement WithOutPosition(bool bValue = false)
		{
			m_oTeamPosition.gameObject.SetActive(bValue);
			return this;
		}

		/// <summary>
		/// The guard covers only the name label; m_oTeam must already be set, or the read below
		/// throws.
		/// </summary>
		public SelectTeamElement NameAsInitials()
		{
			if (!m_oTeamName)
				return this;
			m_oTeamName.text = m_oTeam.m_sAbbreviation;
			return this;
		}

		public SelectTeamElement withIcon()
		{
			if (m_oTeam == null)
				return this;
			m_oTeamLogo.sprite = m_oTeam.getIcon();
			return this;
		}

		/// <summary>
		/// Shows the team's score in a single season match. A null match means the game is not
		/// settled, so the TBC marker that was hidden above is shown again.
		/// </summary>
		public SelectTeamElement setInSeasonBracket(BasketTeam _oTeam, SeasonMatch oTeamRecord, int iTeamPosition = 0)
		{
			if (transform.position.x > 0)
			{
				m_oHorizontalLayoutGroup.reverseArrangement = true;
				m_oHorizontalLayOutNamePosition.reverseArrangement = true;
			}

			m_oTeam = _oTeam;

			m_oTeamLogo.sprite = _oTeam.getIcon();
			m_oTeamName.text = _oTeam.m_sName;

			m_oTBC?.SetActive(false);

			Color oBannerColor = m_oBanner.color;
			oBannerColor.a = 0.75f;
			m_oBanner.color = oBannerColor;

			// For example, seed 4 gives the text " 4 SEED".
			m_oTeamPosition.text = " " + iTeamPosition.ToString() + " SEED";

			if (oTeamRecord == null)
			{
				m_oTeamVictoriesLoses.text = Localization.getTranslation("menus_ui", "match_not_confirmed");
				m_oTBC?.SetActive(true);
				return this;
			}

			// Scores are read from this team's side. For example, 2 for and 1 against give "2 /
			// 1", while 0–0 falls back to the "match not confirmed" text.
			int iScore = oTeamRecord.GetTeamScore(m_oTeam.m_iTeamUniqueId);
			int iScoreOpponent = oTeamRecord.GetOtherTeamScore(m_oTeam.m_iTeamUniqueId);
			string victoryDefeat =  iScore.ToString() + " / " + iScoreOpponent.ToString();

			if (iScore == 0 && iScoreOpponent == 0)
				victoryDefeat = Localization.getTranslation("menus_ui", "match_not_confirmed");

			m_oTeamVictoriesLoses.text = victoryDefeat;

			return this;
		}

		/// <summary>
		/// A null team leaves the tile unchanged. The record text is blanked with a single space.
		/// </summary>
		public SelectTeamElement setPlayInClassified(BasketTeam oTeam, int iPosition)
		{
			if (oTeam == null)
				return this;

			m_oTBC?.SetActive(false);

			m_oTeam = oTeam;
			m_oTeamLogo.sprite = oTeam.getIcon();
			m_oTeamName.text = oTeam.m_sAbbreviation;
			m_oTeamPosition.text = " " + iPosition.ToString() + " SEED";
			m_oTeamVictoriesLoses.text = " ";

			return this;
		}

		/// <summary>
		/// This does not set m_oTeam, so methods that later read m_oTeam still see the previous
		/// team.
		/// </summary>
		public SelectTeamElement setInSeasonDrawVisualizer(BasketTeam _oTeam)
		{
			m_oTeamLogo.sprite = _oTeam.getIcon();
			m_oBG.color = _oTeam.m_oButtonColor;
			return this;
		}


		public SelectTeamElement setupTBC()
		{
			m_oTBC?.SetActive(true);
			m_oHumanControlled.gameObject.SetActive( false );
			return this;
		}

		public SelectTeamElement setUpWinner(BasketTeam oTeam)
		{
			m_oTBC?.SetActive(false);

			m_oTeam = oTeam;

			m_oTeamName.text = oTeam.m_sName;
			m_oTeamLogo.sprite = oTeam.getIcon();
			m_oBG.color = oTeam.m_oButtonColor;

			m_oSelectedFrameIcon.gameObject.SetActive(false);
			return this;
		}


		/// <summary>
		/// Cycles through the unlocked logos. Adding Count before the modulo keeps small negative
		/// steps in range: index 0, count 3 and delta -1 give (0 - 1 + 3) % 3 = 2. A count of zero
		/// throws DivideByZeroException.
		/// </summary>
		public SelectTeamElement selectLogoIndex(int _iDelta)
		{
			m_oTeam.m_oData.m_iCurrentLogoIndex = (m_oTeam.m_oData.m_iCurrentLogoIndex + _iDelta + m_oTeam.getUnlockedLogos().Count) % m_oTeam.getUnlockedLogos().Count;
			m_oTeamLogo.sprite = m_oTeam.getIcon();
			return this;
		}

		public INavigable Navigate(Vector2 pos, bool bLeftPlayer = false)
		{
			// The direction vector's components are truncated to ints and used as array indices. A
			// null neighbour keeps the focus on this tile.
			INavigable oNav = m_aoNeighbors[(int)pos.x, (int)pos.y];
			if (oNav == null) return this;
			// A neighbour that cannot be navigated forwards the same direction from itself, so
			// hidden or disabled tiles are jumped over.
			if (!oNav.CanNavigate())
				return oNav.Navigate(pos, bLeftPlayer);
			return oNav;
		}

		/// <summary>
		/// Hovering makes m_bCanHover false and unhovering makes it true again, which overwrites
		/// any value the owner set.
		/// </summary>
		public INavigable Hovered(bool hovered, bool bRightPlayer = true)
		{
			m_bCanHover = !hovered;
			
			OnHovered?.Invoke( this, hovered, bRightPlayer );
			setHighlighted( hovered );
			return this;
		}

		public Action<INavigable, bool, bool> OnHovered { get; set; }
		public bool m_bBeingHovered { get; set; }

		/// <summary>
		/// Unlike SetPressed, this leaves m_bIsPressed unchanged and does not raise OnPressed.
		/// </summary>
		public void Press(bool pressed, bool bWithAudio = true)
		{
			setSelected( pressed, bWithAudio );
		}

		/// <summary>
		/// setSelected receives the new state before the flag flips, and listeners receive that
		/// same new state.
		/// </summary>
		public void SetPressed()
		{
			setSelected( !m_bIsPressed, true );
			m_bIsPressed = !m_bIsPressed;
			OnPressed?.Invoke( this, m_bIsPressed );
		}

		public bool CanNavigate()
		{
			return m_bCanHover;
		}

		public void SetNeighbors(INavigable[,] aoNeighbors)
		{
			m_aoNeighbors = aoNeighbors;
		}

		public Action<INavigable, bool> OnPressed { get; set; }

		//---------------------------------------------------------------------
		public bool m_bCanHover { get; set; }
		public bool m_bIsPressed { get; set; }
		/// <summary>
		/// Assigned through SetNeighbors and indexed [x, y] by Navigate.
		/// </summary>
		public INavigable[,] m_aoNeighbors { get; set; }
	}
}
