/*
 * Shows the assets of one avatar control as a paged grid of buttons cloned from a template,
 * previews the highlighted asset on the avatar and commits it on submit. initPanel loads the asset
 * lists of the main and linked controls and builds the grid once. OnEnable reads the avatar's
 * current asset and opens its page, and on the next frame Update highlights that asset's button.
 * After that, Update turns player input into highlight moves and page changes, and each highlight
 * reaches OnHighlighted, which writes the asset to the avatar but leaves the editor's dirty flag
 * as it was. OnDisable puts back the last submitted asset, or the value saved for
 * m_sAvatarControlName_XOR when the selected index is -1.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Rewired;
using UnityEngine.EventSystems;

namespace bounce
{
	/// <summary>
	/// Provisional class to replace AssetSlider using new avatar system
	/// Unifies AssetPanel and PaginatedAssetPanel in a single implementation
	/// The former uses the highlighted button as the selected one and the latter uses an arrow for the selected button
	/// </summary>
	public class AssetPanel : MonoBehaviour
	{
		//---------------------------------------------------------------------------------------------------

		[System.Serializable]
		public class LinkedControl
		{
			/// <summary>
			/// Avatar control whose assets are shown and set next to the main control's, at the
			/// same asset index.
			/// </summary>
			public string m_avatarControlName;
			/// <summary>
			/// Filled by initPanel and not serialized, so it is empty until initPanel runs.
			/// </summary>
			[System.NonSerialized] public AvatarResource m_oAssetResource;
			/// <summary>
			/// Read with the main list's asset index in updateButtons, so each entry lines up with
			/// the main asset at that index.
			/// </summary>
			[System.NonSerialized] public List<Object> m_aoAssetsToShow;
		}

		/// <summary>
		/// Handed as an array to AvatarEditor.SetupModifiers every time the panel is enabled.
		/// </summary>
		[System.Serializable]
		public struct ModifierControls
		{
			public ModifierSliderType modifierType;
			public string avatarControlName;
		}

		//---------------------------------------------------------------------------------------------------

		public string avatarControlName;
		/// <summary>
		/// Hidden at the end of initPanel, so only its clones appear in the grid.
		/// </summary>
		public AssetButton referenceButton; // Declared in editor, used as template to instantiate the buttons
		/// <summary>
		/// Buttons per page is maxColumns * maxRows, 20 with these defaults.
		/// </summary>
		public int maxColumns = 5;
		public int maxRows    = 4;
		/// <summary>
		/// Offset of each column (x) and row (y) from the template's local position; the negative y
		/// puts later rows lower. With 5 columns the seventh button is row 1, column 1, at offset
		/// (110, -110).
		/// </summary>
		public Vector2 gap    = new Vector2(110, -110);

		/// <summary>
		/// setSelected moves this marker onto the button of the submitted asset; updateButtons
		/// hides it until that button is on the current page.
		/// </summary>
		public Image selected;  // In AssetSlider the image is enabled on the button that is selected, but here we could be using the mouse to highlight something, and this would confuse the player
		public PageMarker m_pageMarker;

		/// <summary>
		/// Can be empty; OnEnable passes it on either way.
		/// </summary>
		public ModifierControls[] allowedModifiers;

		[HeaderAttribute("Linked")]
		[SerializeField] List<LinkedControl> m_aoLinkedControls;

		/// <summary>
		/// When not empty, OnEnable saves this control's current value into m_sValueXOR (null if
		/// the avatar lacks the control), and OnDisable writes it back when m_iAssetIndexSelected
		/// is -1.
		/// </summary>
		[SerializeField] private string m_sAvatarControlName_XOR; // To keep track of original won asset id so that we can switch it back in Popback when pressing back
		AvatarResource          m_oAvatarResource;
		/// <summary>
		/// The order of this list defines the asset indices used everywhere: button i of page p
		/// shows index p * buttonsPerPage + i.
		/// </summary>
		List<UnityEngine.Object> m_aoAssetsToShow;

		/// <summary>
		/// One button per grid cell, created once and refilled on every page change.
		/// </summary>
		List<AssetButton> m_aoButtonList = new List<AssetButton>();
		int m_iCurrentPage = 0;
		int m_iButtonsPerPage;
		/// <summary>
		/// Set in initPanel as the rounded-up ratio of asset count to buttons per page: 23 assets
		/// at 20 per page give 2 pages.
		/// </summary>
		int m_iNumPages;

		/// <summary>
		/// Buttons shown on the current page; only the last page can have fewer than buttons per
		/// page.
		/// </summary>
		int m_iButtonCount;
		/// <summary>
		/// Asset index being previewed on the avatar.
		/// </summary>
		int m_iAssetIndexHighlighted = -1;
		/// <summary>
		/// Asset index last committed by submit; OnDisable uses it to undo an uncommitted preview.
		/// </summary>
		int m_iAssetIndexSelected = -1;
		/// <summary>
		/// Last button passed to OnHighlighted; getHighlightedButtonIndex finds its grid position.
		/// </summary>
		AssetButton m_oHighlightedButton;
		/// <summary>
		/// Button being previewed but not yet submitted. Update accepts a submit only while this is
		/// set, and setSelected clears it.
		/// </summary>
		AssetButton m_oTentativeButton;
		/// <summary>
		/// Set when OnHighlighted gets a different button. For that one frame Update ignores left
		/// and right and the page wrap of up and down, then clears the flag.
		/// </summary>
		bool m_bJustHighlighted;

		/// <summary>
		/// Cleared by Update on its first run after OnEnable; while set, OnHighlighted leaves the
		/// avatar unchanged.
		/// </summary>
		bool m_bJustEntered; // True if the first frame after entering

		/// <summary>
		/// Null means OnDisable has nothing to write back.
		/// </summary>
		string m_sValueXOR;

		SuperAvatar m_oAvatar; // If set specific avatar in scene different to the one loaded globally into AvatarEditor.m_oAvatarPlayer prefab
		/// <summary>
		/// Player whose Rewired actions Update reads; stays 0 unless setAvatar changes it.
		/// </summary>
		int m_iPlayerIndex; // In editor we set a different player than player 1

		/// <summary>
		/// Set when the grid buttons have no Button component. Highlighting then plays Animator
		/// states instead of using the EventSystem, and Update also moves the highlight inside rows
		/// and columns.
		/// </summary>
		bool m_bNoButtonsMode; // using spawned prefabs keyboard highlighting

		/// <summary>
		/// Must run before the panel is enabled, because OnEnable and Update use the lists and
		/// buttons built here. Needs at least one asset, since the first button decides the mode.
		/// </summary>
		public void initPanel()
		{
			m_oAvatarResource   = SceneSingleton<AvatarResources>.Instance.getAvatarResource( avatarControlName );
			m_aoAssetsToShow    = GameUtils.getObjects( m_oAvatarResource.getResourceList( true ) );

			for(int i=0;i< m_aoLinkedControls.Count; i++)
			{
				m_aoLinkedControls[i].m_oAssetResource = SceneSingleton<AvatarResources>.Instance.getAvatarResource( m_aoLinkedControls[i].m_avatarControlName );
				m_aoLinkedControls[i].m_aoAssetsToShow    = GameUtils.getObjects( m_aoLinkedControls[i].m_oAssetResource.getResourceList( true ) );
			}

			m_iButtonsPerPage = maxRows * maxColumns;
			// Rounds up, so a partly filled last page still counts.
			m_iNumPages = Mathf.CeilToInt( (float) m_aoAssetsToShow.Count / (float) m_iButtonsPerPage );

			// Makes fewer buttons than a full page only when all assets fit on one page.
			for ( int i = 0; i < Mathf.Min( m_iButtonsPerPage, m_aoAssetsToShow.Count ); ++i )
			{
				AssetButton button = Instantiate( referenceButton, referenceButton.transform.parent );

				m_aoButtonList.Add( button );
				// Row and column of the button just added: the seventh button (index 6) with 5
				// columns is row 1, column 1.
				int row     = ( m_aoButtonList.Count - 1 ) / maxColumns;
				int column  = ( m_aoButtonList.Count - 1 ) % maxColumns;
				Vector3 localPosition = new Vector3( gap.x * column, gap.y * row, 0 );
				button.GetComponent<RectTransform>().localPosition = referenceButton.GetComponent<RectTransform>().localPosition + localPosition;
				button.name = "Button " + column + "-" + row;
			}

			// Judged from the first clone only; every clone comes from the same template.
			m_bNoButtonsMode = ( m_aoButtonList[ 0 ].GetComponent<Button>() == null );

			referenceButton.gameObject.SetActive( false );
		}

		/// <summary>
		/// Without this call getAvatar falls back to AvatarEditor's m_oAvatarPlayer and input comes
		/// from player 0.
		/// </summary>
		public void setAvatar(int _iPlayerIndex, SuperAvatar _oAvatar)
		{
			m_iPlayerIndex = _iPlayerIndex;
			m_oAvatar = _oAvatar;
		}

		public void OnEnable()
		{
			// Set value XOR for popBack
			if ( !Utils.isNullOrEmpty( m_sAvatarControlName_XOR ) )
			{
				// A missing control gives null, so OnDisable skips the write-back.
				if ( getAvatar().HasAsset( m_sAvatarControlName_XOR ) )
				{
					m_sValueXOR = getAvatar().GetAsset( m_sAvatarControlName_XOR );
				}
				else
				{
					m_sValueXOR = null;
				}
			}

			// Setup modifiers - needs to be setup even if no modifiers (we might switch from different customizable types with modifiers to customizable types without them)
			SceneSingleton<AvatarEditor>.Instance.SetupModifiers( allowedModifiers );

			// The panel opens with the avatar's current asset both highlighted and selected, so
			// leaving at once changes nothing.
			updateAssetIndexHighlighted();
			m_iAssetIndexSelected = m_iAssetIndexHighlighted;
			// Page that holds the current asset: index 45 at 20 per page opens page 2. changePage
			// also redraws the buttons and places the selected marker.
			changePage( m_iAssetIndexHighlighted / ( maxRows * maxColumns ) );

			// Mark that we have entered the panel
			m_bJustEntered = true;
		}

		private void updateAssetIndexHighlighted()
		{
			m_iAssetIndexHighlighted = getCurrentResourceIndex();
		}

		/// <summary>
		/// Returns the list index of the avatar's current value, or 0 when the avatar lacks the
		/// control or no entry matches.
		/// </summary>
		private int getCurrentResourceIndex()
		{
			int assetIndex = 0;
			if ( getAvatar().HasAsset( avatarControlName ) )
			{
				// A MeshSelect control stores a float position in the getResourceList(false, true)
				// list, and the code turns it into an index in the getResourceList(false) list by
				// finding the same object. IndexOf gives -1 when that object is not in the full
				// list.
				if ( getAvatar().GetControl( avatarControlName ).m_controlType == ControlType.MeshSelect )
				{
					// It's a meshselect
					assetIndex = (int) getAvatar().GetFloat(avatarControlName);
					List<UnityEngine.Object> ao_resourceList = GameUtils.getObjects( m_oAvatarResource.getResourceList( false ) );
					List<UnityEngine.Object> ao_resourceFragmentedList = GameUtils.getObjects( m_oAvatarResource.getResourceList( false, true ) );
					assetIndex = ao_resourceList.IndexOf( ao_resourceFragmentedList[ assetIndex ] );
				}
				else
				{
					// It's a mesh
					List<UnityEngine.Object> ao_resourceList = GameUtils.getObjects( m_oAvatarResource.getResourceList( false ) );

					// Get avatar list
					string s = getAvatar().GetAsset( avatarControlName );

					// Check linked controls
					for (int j=0;j< m_aoLinkedControls.Count; j++)
					{
						// With linked controls, entry i matches only when both the main value and
						// this linked control's value match it. The linked list is read at the
						// main list's index.
						List<UnityEngine.Object> ao_resourceList1 = GameUtils.getObjects( m_aoLinkedControls[j].m_oAssetResource.getResourceList( false ) );
						string s1 = getAvatar().GetAsset( m_aoLinkedControls[j].m_avatarControlName );

						for ( int i = 0; i < ao_resourceList.Count; ++i )
						{
							// A null entry matches an empty stored value, and any other entry
							// matches by object name.
							bool isSame = ( ao_resourceList[ i ] != null && ao_resourceList[ i ].name == s )
								|| ( ao_resourceList[ i ] == null && s == "" );
							bool isSame1 = ( ao_resourceList1[ i ] != null && ao_resourceList1[ i ].name == s1 )
								|| ( ao_resourceList1[ i ] == null && s1 == "" );
							// Each linked control runs its own search, so a later linked control's
							// match replaces an earlier one.
							if ( isSame && isSame1)
							{
								assetIndex = i;
								break;
							}
						}
					}

					// Without linked controls, only the main value is matched, and the first
					// matching entry wins.
					if(m_aoLinkedControls.Count == 0)
					{
						for ( int i = 0; i < ao_resourceList.Count; ++i )
						{
							bool isSame = ( ao_resourceList[ i ] != null && ao_resourceList[ i ].name == s )
								|| ( ao_resourceList[ i ] == null && s == "" );
							if ( isSame )
							{
								assetIndex = i;
								break;
							}
						}
					}

				}

			}
			return assetIndex;
		}

		/// <summary>
		/// Hides every button and the marker, then shows just this page's slice. With 23 assets,
		/// page 1 starts at index 20 and shows min(20, 3) = 3 buttons.
		/// </summary>
		private void updateButtons()
		{
			selected.gameObject.SetActive( false );

			foreach ( AssetButton button in m_aoButtonList )
			{
				button.gameObject.SetActive( false );
			}

			int firstButtonIndex    = ( m_iCurrentPage * m_iButtonsPerPage );
			m_iButtonCount          = Mathf.Min( m_iButtonsPerPage, m_oAvatarResource.getResourceListCount() - firstButtonIndex );

			for ( int i = 0; i < m_iButtonCount; ++i )
			{
				int j = firstButtonIndex + i;
				Object aoAsset = m_oAvatarResource.getThumbnail( m_aoAssetsToShow[ j ] );
				m_aoButtonList[ i ].SetAsset( aoAsset, j );
				m_aoButtonList[ i ].gameObject.SetActive( true );

				// Set linked assets
				for (int k=0;k< m_aoLinkedControls.Count;k++)
				{
					// A button gets a linked thumbnail only if it carries more than k + 1
					// AssetButton components. Component 0 shows the main asset and component k + 1
					// shows linked control k.
					if(m_aoButtonList[ i ].GetComponents<AssetButton>().Length > k+1)
					{
						Object aoAsset_1 = m_aoLinkedControls[k].m_oAssetResource.getThumbnail( m_aoLinkedControls[k].m_aoAssetsToShow[j] );
						m_aoButtonList[ i ].GetComponents<AssetButton>()[k+1].SetAsset( aoAsset_1, j );
					}
				}

				// Puts the marker back on the submitted asset's button when that button is on this
				// page.
				if ( firstButtonIndex + i == m_iAssetIndexSelected )
				{
					m_iAssetIndexHighlighted = m_iAssetIndexSelected;
					setSelected( m_aoButtonList[ i ] );
				}
			}
		}

		#region Navigating
		/// <summary>
		/// Previews a button's asset on the avatar and remembers the button as the pending choice
		/// for submit.
		/// </summary>
		private void setAssetButtonToAvatar( AssetButton _oButton )
		{
			int assetIndex = _oButton.getAssetIndex();

			setAssetToAvatar( assetIndex );
			m_iAssetIndexHighlighted = assetIndex;
			m_oTentativeButton = _oButton;
		}

		/// <summary>
		/// Writes asset index _iAssetIndex to the avatar; this is the reverse of
		/// getCurrentResourceIndex. A MeshSelect control gets the asset's position in the
		/// fragmented list as a float. A mesh control gets the resource name, or "" for an empty
		/// entry, and each linked control gets its own entry at the same index.
		/// </summary>
		private void setAssetToAvatar(int _iAssetIndex)
		{
			SuperAvatar avatar = getAvatar(); // If set specific avatar in scene different to the one loaded globally into AvatarEditor.m_oAvatarPlayer prefab
			if ( avatar.GetControl(avatarControlName).m_controlType == ControlType.MeshSelect )
			{
				// Meshselect floats
				List<UnityEngine.Object> ao_resourceList = GameUtils.getObjects( m_oAvatarResource.getResourceList( false ) );
				List<UnityEngine.Object> ao_resourceListFragmented = GameUtils.getObjects( m_oAvatarResource.getResourceList( false, true ) );
				int value = ao_resourceListFragmented.IndexOf( ao_resourceList[ _iAssetIndex ] );

				avatar.SetFloat( avatarControlName, value );
			}
			else
			{
				// Mesh
				
				// Parent control
				Resource resource = m_oAvatarResource.getResourceList( false )[ _iAssetIndex ];
				string value = ( resource != null && resource.m_oResource != null ) ? resource.m_oResource.name : "";
				avatar.SetAsset( avatarControlName, value );
				SceneSingleton<AvatarResources>.Instance?.updateChildControls(avatarControlName, value);
				// Child controls
				for (int j=0;j< m_aoLinkedControls.Count; j++)
				{
					Object resource_1 = m_aoLinkedControls[j].m_oAssetResource.getResourceList( false )[ _iAssetIndex ].m_oResource;
					avatar.SetAsset( m_aoLinkedControls[j].m_avatarControlName, ( resource_1 != null ) ? resource_1.name : "" );
				}
			}
		}

		/// <summary>
		/// Commits the highlighted asset. The marker becomes the button's first child, so the UI
		/// draws it behind the button's other children, and clearing the pending button stops a
		/// second submit from repeating the commit.
		/// </summary>
		private void setSelected( AssetButton _oButton )
		{
			RectTransform rectTransform = _oButton.GetComponent<RectTransform>();

			selected.gameObject.SetActive( true );
			UnityUtils.setParent( selected.rectTransform, rectTransform );
			selected.rectTransform.localPosition = Vector3.zero;
			selected.rectTransform.localScale    = Vector3.one;
			selected.transform.SetSiblingIndex( 0 );
			m_iAssetIndexSelected = m_iAssetIndexHighlighted;

			m_oTentativeButton = null;
		}

		/// <summary>
		/// The first frame after OnEnable only highlights the current asset's button. Later frames
		/// handle submit, then paging and navigation, then move the highlight.
		/// </summary>
		public void Update()
		{
			if ( m_bJustEntered )
			{
				if ( m_iAssetIndexHighlighted < 0 )
				{
					DebugManager.log("Shouldn't reach this point anymore", eLogFlags.NONE);
					m_iAssetIndexHighlighted = 0;
				}

				int firstButtonIndex = m_iCurrentPage * m_iButtonsPerPage;
				int wantedButtonIndex = m_iAssetIndexHighlighted - firstButtonIndex;

				if(wantedButtonIndex < m_aoButtonList.Count)
				{
					// In no-buttons mode the resulting OnHighlighted call runs while
					// m_bJustEntered is still true, so the avatar is not changed.
					hightlightButton(m_aoButtonList[wantedButtonIndex]);
				}

				m_bJustEntered = false;
			}
			else
			{
				// Check submit button press
				if ( m_oTentativeButton != null && SceneSingleton<RewiredManager>.Instance.GetActionDown( m_iPlayerIndex, "UISubmit" ) )
				{
					setSelected( m_oTentativeButton );
					SceneSingleton<AvatarEditor>.Instance.setDirty();
				}

				// Check page change
				int direction = 0;
				int currentButtonIndex = getHighlightedButtonIndex();
				int nextButtonIndex = currentButtonIndex;
				
				// Shoulder button
				if ( SceneSingleton<RewiredManager>.Instance.GetActionDown( m_iPlayerIndex, "UIPageDown" ) )
				{
					direction = 1;
				}
				else if ( SceneSingleton<RewiredManager>.Instance.GetActionDown( m_iPlayerIndex, "UIPageUp" ) )
				{
					direction = -1;
				}
				// Navigation
				else if ( SceneSingleton<RewiredManager>.Instance.GetActionRepeating( m_iPlayerIndex, "UILeft" ) && !m_bJustHighlighted )
				{
					// Left from the first button goes to the last cell of the previous page. From
					// the first column of a later row it goes to the end of the row above, and in
					// no-buttons mode it steps back one.
					if ( currentButtonIndex == 0 && m_iCurrentPage > 0 )
					{
						direction = -1;
						nextButtonIndex = maxColumns * maxRows - 1;
					}
					else if ( currentButtonIndex % maxColumns == 0 && currentButtonIndex > 0 )
					{
						nextButtonIndex -= 1;
					}
                    else if(m_bNoButtonsMode && currentButtonIndex > 0)
                    {
						nextButtonIndex -= 1;
                    }
				}
				else if ( SceneSingleton<RewiredManager>.Instance.GetActionRepeating( m_iPlayerIndex, "UIRight" ) && !m_bJustHighlighted )
				{
					// Right from the last shown button goes to the first cell of the next page.
					// From the last column it goes to the next row, and in no-buttons mode it
					// steps forward one.
					if ( currentButtonIndex == m_iButtonCount - 1 && m_iCurrentPage < m_iNumPages - 1 )
					{
						direction = 1;
						nextButtonIndex = 0;
					}
					else if ( currentButtonIndex < m_iButtonCount - 1 && currentButtonIndex % maxColumns == maxColumns - 1 )
					{
						nextButtonIndex += 1;
					}
                    else if(m_bNoButtonsMode && currentButtonIndex < m_iButtonCount-1)
                    {
						nextButtonIndex += 1;
                    }
				}
				else if ( SceneSingleton<RewiredManager>.Instance.GetActionDown( m_iPlayerIndex, "UIDown" ) )
				{
					// Down from the bottom row keeps the column on the next page: with a 5 x 4
					// grid, index 17 becomes index 2.
					if ( currentButtonIndex / maxColumns == maxRows - 1 && !m_bJustHighlighted ) //Bottom row
					{
						direction = 1;
						nextButtonIndex -= maxColumns * ( maxRows - 1 );
					}
                    else if(m_bNoButtonsMode && currentButtonIndex / maxColumns < maxRows - 1)
                    {
                        // In no-buttons mode, down is clamped to the last shown button when the
                        // row below is shorter.
                        nextButtonIndex = Mathf.Min( nextButtonIndex + maxColumns, m_iButtonCount-1 );
                    }
				}
				else if ( SceneSingleton<RewiredManager>.Instance.GetActionDown( m_iPlayerIndex, "UIUp" ) )
				{
					// Up from the top row keeps the column on the previous page: index 2 becomes
					// index 17.
					if ( currentButtonIndex < maxColumns && !m_bJustHighlighted ) //Top row
					{
						direction = -1;
						nextButtonIndex += maxColumns * ( maxRows - 1 );
					}
                    else if(m_bNoButtonsMode && currentButtonIndex >= maxColumns)
                    {
						nextButtonIndex -= maxColumns;
                    }
				}

				m_bJustHighlighted = false;

				// Change highlighted button
				if ( direction != 0 )
				{
					int wantedPage = m_iCurrentPage + direction;
					// A page move past the first or last page is dropped, highlight included.
					if ( wantedPage >= 0 && wantedPage < m_iNumPages )
					{
						changePage( wantedPage );

						// If the target cell is hidden on a shorter page, the first button gets
						// the highlight instead.
						hightlightButton( (m_aoButtonList[ nextButtonIndex ].gameObject.activeSelf ? m_aoButtonList[ nextButtonIndex ] : m_aoButtonList[0]) );
					}
				}
				else if ( nextButtonIndex != currentButtonIndex )
				{
					hightlightButton((m_aoButtonList[ nextButtonIndex ].gameObject.activeSelf ? m_aoButtonList[ nextButtonIndex ] : m_aoButtonList[0]));
				}
			}
		}

		/// <summary>
		/// Returns 0 when no button is highlighted or the highlighted one is not in the grid.
		/// </summary>
		private int getHighlightedButtonIndex()
		{
			int index = m_aoButtonList.IndexOf( m_oHighlightedButton );

			if ( index < 0 )
			{
				index = 0;
			}

			return index;
		}

		private void changePage( int wantedPage )
		{
			m_iCurrentPage = wantedPage;

			updatePageMarker();
			updateButtons();
		}

		private void updatePageMarker()
		{
			m_pageMarker.UpdateMarker( m_iCurrentPage, m_iNumPages );
		}
		#endregion

		#region Event_Handling
		/// <summary>
		/// Gets called when a button is highlighted (called from AssetButton)
		/// </summary>
		/// <param name="_oAssetButton"></param>
		public void OnHighlighted( AssetButton _oAssetButton )
		{
			// Only a change of button sets the flag, so highlighting the same button again does
			// not block navigation.
			if ( m_oHighlightedButton != _oAssetButton )
			{
				m_bJustHighlighted = true;
			}

			m_oHighlightedButton = _oAssetButton;

			if ( !m_bJustEntered )
			{
				// Saves the dirty flag before the preview and clears it afterwards if it was
				// clean, so only submit marks the editor dirty.
				bool dirty = SceneSingleton<AvatarEditor>.Instance.isDirty();

				setAssetButtonToAvatar( _oAssetButton );

				if ( !dirty )
				{
					SceneSingleton<AvatarEditor>.Instance.resetDirty();
				}
			}
		}
		#endregion
		/// <summary>
		/// In no-buttons mode this swaps the Animator states and calls OnHighlighted directly.
		/// Otherwise it sets the EventSystem selection, and clearing it first makes the selection
		/// register even for the object already selected.
		/// </summary>
		private void hightlightButton(AssetButton _oAssetButton)
        {
            if(m_bNoButtonsMode)
            {
                if ( m_oHighlightedButton != null)
                {
                    m_oHighlightedButton.GetComponent<Animator>().StopPlayback();
                    m_oHighlightedButton.GetComponent<Animator>().Play("Normal");
                }
                if(_oAssetButton != null)
                {
                    _oAssetButton.GetComponent<Animator>().StopPlayback();
                    _oAssetButton.GetComponent<Animator>().Play("Highlighted");
                }
                OnHighlighted(_oAssetButton);
            }
            else
            {
                EventSystem.current.SetSelectedGameObject( null );
                EventSystem.current.SetSelectedGameObject( _oAssetButton.gameObject );

            }
        }

		public void OnDisable()
		{
			m_pageMarker.SetVisible( false );

			// A preview that was never submitted is undone by writing back the selected asset,
			// again without changing the dirty flag.
			if ( m_iAssetIndexSelected != -1 )
			{
				// When exiting customization options we want to update asset to what it was before
				if ( m_iAssetIndexSelected != m_iAssetIndexHighlighted )
				{
					// Only update if different than wanted asset
					bool dirty = SceneSingleton<AvatarEditor>.Instance.isDirty();

					setAssetToAvatar( m_iAssetIndexSelected );

					if ( !dirty )
					{
						SceneSingleton<AvatarEditor>.Instance.resetDirty();
					}
				}
			}
			else
			{
				// Set value XOR for popBack
				if ( m_sValueXOR != null )
				{
					// Runs only when no asset index was selected.
					getAvatar().SetAsset( m_sAvatarControlName_XOR, m_sValueXOR );
				}
			}

			// Check extras
			getAvatar()?.checkExtras();
		}

		/// <summary>
		/// Returns the avatar from setAvatar if one was given, otherwise the editor's player
		/// avatar.
		/// </summary>
		private SuperAvatar getAvatar()
		{
			if ( m_oAvatar == null )
			{
				return SceneSingleton<AvatarEditor>.Instance.m_oAvatarPlayer;
			}

			return m_oAvatar;
		}
	}
}
