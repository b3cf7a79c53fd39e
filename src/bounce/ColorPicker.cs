/*
 * Shows a palette of allowed colours and reports choices to a ColorPickerUser as they happen. The
 * buttons are cloned from a reference button the first time show runs, one per colour in
 * AvatarResources.m_aoPickerColors. Highlighting a button previews its colour, and pressing one
 * makes it the colour that close sends back. UI cancel also closes the picker. Wrap-around grid
 * navigation is built on the first open frame by reading the buttons' positions.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


namespace bounce
{
	/// <summary>
	/// What the colour picker reports to: each colour picked, and the close.
	/// </summary>
	public interface ColorPickerUser
	{
		void SetColor(Color _oColor);
		void OnColorPickerClose();
	}

	public class ColorPicker : SceneSingleton<ColorPicker>
	{
		[SerializeField] private GameObject m_oCanvas;
		[SerializeField] private MenuCanvas m_oMenuCanvas;
		[SerializeField] private Button m_oReferenceButton;
		[SerializeField] private Image m_oSelected;

		[System.NonSerialized] public bool m_bIsOpen;

		/// <summary>
		/// Stays -1 until Update measures the rows while the picker is open.
		/// </summary>
		private int m_iNumCols = -1;

		private List<Color> m_aoAllowedColors;
		private List<Button> m_aoColorButtons;

		private Button m_oHighlightedButton;

		private ColorPickerUser m_oCurrentUser;

		/// <summary>
		/// Colour sent again on close. Pressing a button replaces it, so close keeps a pressed
		/// colour but undoes highlight previews.
		/// </summary>
		private Color m_oInitialColor;
		private Button m_oMarkButton;

		public override void Awake()
		{
			base.Awake();
			// Null marks the buttons as not yet built; show builds them on first use.
			m_aoColorButtons = null;
		}

		private void initialize()
		{
			m_aoAllowedColors = AvatarResources.Instance.m_aoPickerColors.toList();

			m_aoColorButtons = new List<Button>();
			for( int i = 0; i < m_aoAllowedColors.Count; ++i )
			{
				Button oColorButton = Instantiate(m_oReferenceButton, m_oReferenceButton.transform.parent);
				oColorButton.GetComponent<Image>().color = m_aoAllowedColors[i];
				m_aoColorButtons.Add(oColorButton);
			}
			// The reference is hidden so that only the clones appear.
			m_oReferenceButton.gameObject.SetActive(false);
		}

		void setActive(bool _bValue)
		{
			m_oCanvas.SetActive(_bValue);
			m_bIsOpen = _bValue;
		}

		public void show(Color _oCurrentColor, ColorPickerUser _oCurrentUser)
		{
			if (m_aoColorButtons == null)
			{
				initialize();
			}

			setActive(true);
			m_oInitialColor = _oCurrentColor;
			m_oCurrentUser = _oCurrentUser;
			int iCurrentIndex = m_aoAllowedColors.IndexOf( _oCurrentColor );
			if( iCurrentIndex == -1 ) //if its not in the allowlist, find the closest color
			{
				// The nearest colour is chosen by Euclidean distance between toVector3 values,
				// with ties going to the earlier index.
				Vector3 oColor = UnityUtils.toVector3(_oCurrentColor);
				float fDist = (m_aoAllowedColors[0].toVector3() - oColor).magnitude;
				iCurrentIndex = 0;
				for (int i = 0; i < m_aoAllowedColors.Count; i++)
				{
					float fNewDist = (m_aoAllowedColors[i].toVector3() - oColor).magnitude;
					if( fNewDist < fDist )
					{
						fDist = fNewDist;
						iCurrentIndex = i;
					}
				}
			}
			markSelectedButton( m_aoColorButtons[iCurrentIndex] );
			// Stored so findNumberOfColumns can move the marker again once positions are measured.
			m_oMarkButton = m_aoColorButtons[iCurrentIndex];
			hightlightButton(m_aoColorButtons[iCurrentIndex]);
		}

		private void markSelectedButton(Button t)
		{
			m_oSelected.transform.position = t.transform.position;
		}

		public void OnButtonPressed(Button _oButton)
		{
			selectColor( getButtonColor(_oButton) );
			markSelectedButton(_oButton);
		}

		private void selectColor(Color _oColor)
		{
			m_oInitialColor = _oColor;
			m_oCurrentUser.SetColor(_oColor);
		}

		private void Update()
		{
			if (m_bIsOpen)
			{
				if (m_iNumCols == -1)
				{
					findNumberOfColumns();
				}

				if (SceneSingleton<RewiredManager>.Instance.GetMenuPlayerActionDown(RewiredConsts.Action.UICancel))
				{
					close();
				}
			}
		}

		private void findNumberOfColumns()
		{
			for (int i = 0; i < m_aoColorButtons.Count; i++)
			{
				if (m_aoColorButtons[i].transform.position.y != m_aoColorButtons[0].transform.position.y)
				{
					// The column count is the index of the first button whose y differs from
					// button 0. Example: buttons 0–5 share a row and button 6 sits lower, so there
					// are 6 columns. If all buttons share one row, the count stays -1, no
					// navigation is set, and the measurement repeats each frame.
					m_iNumCols = i;
					break;
				}
			}

			if (m_iNumCols != -1)
			{
				for (int i = 0; i < m_aoAllowedColors.Count; i++)
				{
					Navigation navigation = m_aoColorButtons[i].navigation;
					// Left from the first column wraps to the end of the row, clamped for a short
					// last row. With 6 columns and 14 buttons, left from 12 gives min(17, 13) =
					// 13.
					navigation.selectOnLeft = m_aoColorButtons[(i%m_iNumCols == 0) ? Mathf.Min(i + m_iNumCols - 1, m_aoColorButtons.Count - 1) : (i - 1)];
					// Right from the end of a row, or from the last button, wraps to the row
					// start. Right from 13 gives 13 - 13 % 6 = 12.
					navigation.selectOnRight = m_aoColorButtons[((i+1) % m_iNumCols == 0 || i + 1 == m_aoColorButtons.Count) ? (i - i % m_iNumCols) : (i + 1)];
					// Up and down wrap modulo the count. With 6 columns and 14 buttons, up from 2
					// gives (2 - 6 + 14) % 14 = 10, and down from 10 gives 16 % 14 = 2.
					navigation.selectOnUp = m_aoColorButtons[((i- m_iNumCols + m_aoColorButtons.Count) % m_aoColorButtons.Count)];
					navigation.selectOnDown = m_aoColorButtons[((i+ m_iNumCols) % m_aoColorButtons.Count)];
					m_aoColorButtons[i].navigation = navigation;
				}
			}

			markSelectedButton( m_oMarkButton );
		}

		public void close()
		{
			selectColor(m_oInitialColor);
			setActive(false);
			m_oCurrentUser.OnColorPickerClose();
		}

		private int getButtonIndex(Button _oButton)
		{
			return m_aoColorButtons.IndexOf(_oButton);
		}

		private Color getButtonColor(Button _oButton)
		{
			return m_aoAllowedColors[getButtonIndex(_oButton)];
		}

		public void OnHighlighted(Button _oButton)
		{
			// Only a change of highlight sends a preview, so repeated events for the same button
			// don't resend it.
			if (m_oHighlightedButton != _oButton)
			{
				m_oCurrentUser.SetColor(getButtonColor(_oButton));
			}

			m_oHighlightedButton = _oButton;
		}

		public void OnDeselect(Button _oButton)
		{
		}

		private void hightlightButton(Button _oButton)
		{
			// Clearing first makes the button get selected anew even if it was already the
			// selected object.
			EventSystem.current.SetSelectedGameObject(null);
			EventSystem.current.SetSelectedGameObject(_oButton.gameObject);
		}
	}
}
