using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;

namespace bounce
{
	// *********************************************************************************
	// CLASS
	public class AvatarManager : SceneSingleton<AvatarManager>
	{
        // Bundled with the project
		[SerializeField]
		public List<AvatarDataContainer> m_aoBundledAvatarContainers = new List<AvatarDataContainer>();
		/// <summary>
		/// Filled once by load() from the containers, in container order. Only deleteAvatar reads
		/// the by-ID map, to restore a shipped look.
		/// </summary>
		List<AvatarData> m_aoBundledAvatars = new List<AvatarData>();
		Dictionary<int, AvatarData> m_dBundledAvatarsById = new Dictionary<int, AvatarData>();

		// User saved avatars
		List<AvatarData> m_aoAvatars = new List<AvatarData>();
		Dictionary<int, AvatarData> m_dAvatarsById = new Dictionary<int, AvatarData>();

        [SerializeField]
        private SuperAvatar m_oSuperAvatar;
		/// <summary>
		/// Starts at 0 and takes the minimum of the bundled IDs, so it never rises above 0.
		/// </summary>
		int m_iLastUniqueIdForBundledAvatar;
		/// <summary>
		/// Highest saved ID, or 0 if none. New user avatars take the next value: saved IDs 3 and 7
		/// give 8 next.
		/// </summary>
		int m_iLastUniqueIdForEditorAvatar;
		bool m_bInitialized;
		bool m_bLoadDone;

		//------------------------------------------------------------------------//
		// METHODS															      //
		//------------------------------------------------------------------------//
		public void load()
		{
			// Clearing the flag makes Update re-read the save list once SaveManager reports it has
			// loaded. InitAvatar runs on every call.
			m_bLoadDone = false;
            m_oSuperAvatar.InitAvatar();

			// load() may be called again, and without this guard the bundled list would collect
			// duplicates.
			if(!m_bInitialized)
			{
				m_bInitialized = true;

				// Store bundled avatar in a dictionary by ID
				for(int i = 0; i < m_aoBundledAvatarContainers.Count; ++i)
				{
					AvatarData oAvatarData = m_aoBundledAvatarContainers[i].m_oAvatarData;
					m_dBundledAvatarsById[oAvatarData.m_iAvatarUniqueId] = oAvatarData;
					m_aoBundledAvatars.Add(oAvatarData);

					// Last unique ID is negative (for bundled avatars)
					m_iLastUniqueIdForBundledAvatar = Mathf.Min(m_iLastUniqueIdForBundledAvatar, oAvatarData.m_iAvatarUniqueId);
				}
			}
		}

		public void reload()
		{
			m_bLoadDone = false;
		}

		/// <summary>
		/// Polls every frame until the save is loaded, then runs once per load() or reload().
		/// </summary>
		private void Update()
		{
			// When the save file is loaded
			if(!m_bLoadDone && SceneSingleton<SaveManager>.Instance.IsLoadDone())
			{
				// Set first, so a later reload() is the only way to run this block again.
				m_bLoadDone = true;

                // Get avatar list from the save file
                m_aoAvatars = SceneSingleton<SaveManager>.Instance.m_oSaveData.m_aoSavedAvatars;
                m_dAvatarsById.Clear();

				// If the list is empty, initialize the default avatars
				if(m_aoAvatars.Count == 0)
				{
					// An empty save is seeded with the shipped avatars. Their IDs are kept, so
					// they keep their own type.
					for(int i = 0; i < m_aoBundledAvatars.Count; i++)
					{
                        // Not marked as edited, since these are the player's initial avatars
                        setAvatar(m_aoBundledAvatars[i], false);

					}
				}

				// Index editor avatars by unique ID (in a dictionary)
				for(int i = 0; i < m_aoAvatars.Count; ++i)
				{
					m_dAvatarsById[m_aoAvatars[i].m_iAvatarUniqueId] = m_aoAvatars[i];
					// Last unique ID is positive (for user editor avatars)
					m_iLastUniqueIdForEditorAvatar = Mathf.Max(m_iLastUniqueIdForEditorAvatar, m_aoAvatars[i].m_iAvatarUniqueId);
				}

                DebugManager.log("Avatars Read: " + m_aoAvatars.Count + " (" + m_aoAvatars.Where(oAvatar => oAvatar.m_eAvatarType == eAvatarType.EDITOR).ToList().Count + " user created)", eLogFlags.AVATAR_EDITOR);
			}
		}

		public void saveAvatars()
		{
            DebugManager.log("SaveAvatars", eLogFlags.AVATAR_EDITOR);
            // Assigns the same list back, which matters if reload() replaced the save data's list.
            SceneSingleton<SaveManager>.Instance.m_oSaveData.m_aoSavedAvatars = m_aoAvatars;
			SceneSingleton<SaveManager>.Instance.saveAvatars();
		}

		//-------------------------------------------------------------------------//
		/**
		 * Sets a avatar into the local avatar list. If already exists it is replaced; else, pushed.
		 * NOTE: Doesn't do any saving
		 */
		public int setAvatar(AvatarData _oAvatarData, bool _bMarkEdited = true)
		{
			// Fix the Avatar Order
			orderAvatarData(_oAvatarData);

			// When renaming avatar, don't set to as edited
			if(_bMarkEdited)
			{
				// Only shipped or mascot avatars are flagged as edited. User avatars are always
				// edits.
				if(_oAvatarData.m_eAvatarType != eAvatarType.EDITOR)
				{
					_oAvatarData.m_bEdited = true;
				}
			}

			// Replaces by ID, so the stored object becomes the instance passed in.
			if(m_dAvatarsById.ContainsKey(_oAvatarData.m_iAvatarUniqueId))
			{
				// The avatar was already contained in the list, replace previous value
				for(int i = 0; i < m_aoAvatars.Count; i++)
				{
					if(m_aoAvatars[i].m_iAvatarUniqueId == _oAvatarData.m_iAvatarUniqueId)
					{
						m_aoAvatars[i] = _oAvatarData;
						break;
					}
				}
			}
			else
			{
                // Set unique ID and type if not set before
				if(_oAvatarData.m_iAvatarUniqueId == 0)
				{
					// An ID of 0 means the avatar is new. It gets the next positive ID and always
					// becomes an editor avatar. Any other unknown ID keeps its own ID and type.
					_oAvatarData.m_iAvatarUniqueId = ++m_iLastUniqueIdForEditorAvatar;
					_oAvatarData.m_eAvatarType = eAvatarType.EDITOR;
				}

				// Push the avatar
                // NOTE: this is necessary to count avatars to see if we exceed the maximam number of avatars
				m_aoAvatars.Add(_oAvatarData);
			}

			// Always update dict
			m_dAvatarsById[_oAvatarData.m_iAvatarUniqueId] = _oAvatarData;

			// Sort the list using the avatar unique id
			m_aoAvatars.Sort(
				delegate(AvatarData o1, AvatarData o2) {
					// Sorts by ID, highest first, so the newest user avatars come first and
					// bundled ones last. Example: 8, 3, -2, -5.
					return o2.m_iAvatarUniqueId.CompareTo(o1.m_iAvatarUniqueId);
				}
			);

			return _oAvatarData.m_iAvatarUniqueId;
		}

		//-------------------------------------------------------------------------//
		/**
		* Order
		*/
		private void orderAvatarData(AvatarData _oAvatarData)
		{
			// Rebuilds the values in the SuperAvatar's control order. A value whose name is not in
			// that order is dropped. For a repeated name, only the first value is kept.
			List<ControlValue> aAux 		  	 = _oAvatarData.values.toList();
			List<ControlValue> m_aControlValues  = new List<ControlValue>();

			for(int iControlIndex = 0;  iControlIndex < m_oSuperAvatar.m_asOrderedControls.Count; ++iControlIndex)
			{
				if(aAux.Exists(x => x.m_name == m_oSuperAvatar.m_asOrderedControls[iControlIndex]))
				{
					m_aControlValues.Add(aAux.Find(x => x.m_name == m_oSuperAvatar.m_asOrderedControls[iControlIndex]));
				}
			}

			_oAvatarData.values = m_aControlValues.ToArray();
		}

		public void switchFavorite(int _iUniqueId)
		{
			// Throws if the ID is unknown. The change is saved at once.
			m_dAvatarsById[_iUniqueId].m_bFavorite = !m_dAvatarsById[_iUniqueId].m_bFavorite;

			// Save avatars to disk
			saveAvatars();
		}

		//------------------------------------------------------------------------//
		// GETTERS															      //
		//------------------------------------------------------------------------//
		//-------------------------------------------------------------------------//
		/**
		 * Get all the avatars in the system (Bundled + Mascots + User-created)
		 */
		public List<AvatarData> getAvatars(eAvatarFilter _eFilter, int _iTeamId = 0, bool _bIgnoreUnlocks = false)
		{
			// Retrieve the list of user defined avatars
			List<AvatarData> aoAvatarList = new List<AvatarData>();

            // With ALL, every avatar is returned with no team or kind filtering. Only the unlock
            // check still applies.
            if(!Utils.contains(_eFilter, eAvatarFilter.ALL))
            {
                // Fetched even for team 0, but only used when a team is given.
                BasketTeam oTeam = SceneSingleton<BasketTeamManager>.Instance.getTeam(_iTeamId);

                // Add bundled avatars
                if(Utils.contains(_eFilter, eAvatarFilter.BUNDLED))
                {
                    // Special teams get mascots and superfans only, never bundled, user or
                    // favourite avatars.
                    if(_iTeamId == 0 || !oTeam.isSpecial())     // Only to None and non-special teams
                    {
                        aoAvatarList.AddRange(m_aoAvatars.Where(oAvatar => oAvatar.m_eAvatarType == eAvatarType.BUNDLED).ToList());
                    }
                }

                // Add mascots and/or superfans
                if(Utils.contains(_eFilter, eAvatarFilter.MASCOTS) || Utils.contains(_eFilter, eAvatarFilter.SUPERFANS))
                {
                    // Add ALL mascost or superfans (or both)
                    aoAvatarList.AddRange(m_aoAvatars.Where(oAvatar =>
                        (oAvatar.m_eAvatarType == eAvatarType.MASCOT && oAvatar.m_bSuperFan && Utils.contains(_eFilter, eAvatarFilter.SUPERFANS))     // Superfans
                     || (oAvatar.m_eAvatarType == eAvatarType.MASCOT && !oAvatar.m_bSuperFan && Utils.contains(_eFilter, eAvatarFilter.MASCOTS))      // Mascots
                    ).ToList());

                    // If a team is specified, filter avatars to those that match
                    if(_iTeamId != 0)
                    {
                        // This filter runs over everything gathered so far. For a regular team,
                        // bundled avatars already in the list survive only if their exclusive team
                        // is this team.
                        if(SceneSingleton<BasketTeamManager>.Instance.getTeam(_iTeamId).isSpecial())
                        {
                            // If the requested team is special, apply special rules for conference exclusivity
                            List<BasketTeam> aoTeams = SceneSingleton<BasketTeamManager>.Instance.getTeams().Where(oTeam2 => oTeam2.m_eConference == SceneSingleton<BasketTeamManager>.Instance.getTeam(_iTeamId).m_eConference).ToList();
                            // For a special team, an avatar is kept if its exclusive team shares
                            // the requested team's conference.
                            aoAvatarList = aoAvatarList.Where(oAvatar => aoTeams.Contains(SceneSingleton<BasketTeamManager>.Instance.getTeam(oAvatar.m_iTeamExclusive))).ToList();
                        }
                        else
                        {
                            // If the requested team is regular, simply apply an equality filter regarding team values
                            aoAvatarList = aoAvatarList.Where(oAvatar => oAvatar.m_iTeamExclusive == _iTeamId).ToList();
                        }
                    }
                }

                // Load User-created avatars
                if(Utils.contains(_eFilter, eAvatarFilter.EDITOR))
                {
                    if(_iTeamId == 0 || !oTeam.isSpecial())
                    {
                        // User and favourite avatars are added after the team filter, so they are
                        // never filtered by team. Nothing removes duplicates, so a favourite that
                        // matched an earlier kind appears twice.
                        aoAvatarList.AddRange(m_aoAvatars.Where(oAvatar => oAvatar.m_eAvatarType == eAvatarType.EDITOR).ToList());
                    }
                }

                // Add favorites
                if(Utils.contains(_eFilter, eAvatarFilter.FAVORITES))
                {
                    if(_iTeamId == 0 || !oTeam.isSpecial())     // Only to None and non-special teams
                    {
                        aoAvatarList.AddRange(m_aoAvatars.Where(oAvatar => oAvatar.m_bFavorite).ToList());
                    }
                }
            }
            else
            {
                aoAvatarList.AddRange(m_aoAvatars);
            }


			// Check unlockables
			if(!_bIgnoreUnlocks)
			{
				// An empty or null unlock ID means the avatar is always available.
				aoAvatarList = aoAvatarList.Where(oAvatar => Utils.isNullOrEmpty(oAvatar.m_sAvatarUnlock) || SaveManager.saveData.m_aoUnlockedUnlockables.Contains(oAvatar.m_sAvatarUnlock)).ToList();
			}

			// Return
			return aoAvatarList;
		}

		//-------------------------------------------------------------------------//
		/**
		 * Checks whether an avatar with the given unique ID exists
		 */
		public bool existsAvatar(int _iUniqueId)
		{
			return m_dAvatarsById.ContainsKey(_iUniqueId);
		}

        public AvatarData getAvatar(string _sUnlockableId)
        {
            // Returns the first match, or null when none matches.
            return m_aoAvatars.Find(oAvatar => string.Equals(oAvatar.m_sAvatarUnlock, _sUnlockableId));
        }

		//-------------------------------------------------------------------------//
		/**
		 * Get an avatar using it's unique id
		 */
		public AvatarData getAvatar(int _iUniqueId)
		{
			if(!m_dAvatarsById.ContainsKey(_iUniqueId))
			{
                // This can happen when someone downloads a replay of a user that has the avatar
                Debug.LogWarning("Avatar not found. Returning a random one.");
                // Unknown IDs never return null; they return a random avatar instead.
                return getRandomAvatar();
			}

			// Locate in disctionary
			return m_dAvatarsById[_iUniqueId];
		}

        //-------------------------------------------------------------------------//
        /**
         * Avatar pointed in scene by the SuperAvatar property
         */
        public SuperAvatar getSuperAvatar()
        {
            return m_oSuperAvatar;
        }

		//-------------------------------------------------------------------------//
		public AvatarData getRandomAvatar()
		{
			// Return random user-saved avatar
			if(m_aoAvatars.Count > 0) {
				// Mascots are never picked.
				return RandomUtils.getRandomElement(m_aoAvatars.Where(oAvatar => oAvatar.m_eAvatarType != eAvatarType.MASCOT).ToList(), "MASTER");
			}

			// Return a randomized avatar
			SceneSingleton<AvatarRandomizer>.Instance.randomizeAvatar(m_oSuperAvatar, false, false);
			// With no saved avatars, the shared scene SuperAvatar itself is randomized, which
			// changes its current look.
			return m_oSuperAvatar.GetAvatarData();
		}

		//-------------------------------------------------------------------------//
		/**
		 * Get the avatars created by the user, use this method to manage the 
		 * avatar count and avoid exceeding the maximam values
		 */
		public int getUserCreatedAvatarCount()
		{
			// This goes through getAvatars, so user avatars that are still locked are not counted.
			return getUserCreatedAvatars().Count;
		}

		//-------------------------------------------------------------------------//
		public List<AvatarData> getUserCreatedAvatars()
		{
            return getAvatars(eAvatarFilter.EDITOR);
		}

		//-------------------------------------------------------------------------//
		public bool isUserCreated(int _iAvatarUniqueId)
		{
			return m_dAvatarsById.ContainsKey(_iAvatarUniqueId) && m_dAvatarsById[_iAvatarUniqueId].m_eAvatarType == eAvatarType.EDITOR;
		}
        
        //-------------------------------------------------------------------------//
		public bool isMascot(int _iAvatarUniqueId)
		{
            // Linear scan over the list, not a dictionary lookup.
            return m_aoAvatars.Where(oAvatar => oAvatar.m_eAvatarType == eAvatarType.MASCOT && oAvatar.m_iAvatarUniqueId == _iAvatarUniqueId).Count() > 0;
		}

		//-------------------------------------------------------------------------//
		public void deleteAvatar(int _iAvatarUniqueId)
		{
			// Throws if the ID is unknown.
			AvatarData oAvatarData = m_dAvatarsById[_iAvatarUniqueId];
			deleteAvatar(oAvatarData);
		}

		//-------------------------------------------------------------------------//
		/**
		 * Delete the specified avatar with a unique id
         * Bundled ones: reset to bundled value
		 */
		public void deleteAvatar(AvatarData _oAvatarData)
		{
			// Removes by reference first, so the restore below can add the shipped entry under the
			// same ID.
			m_aoAvatars.Remove(_oAvatarData);
			m_dAvatarsById.Remove(_oAvatarData.m_iAvatarUniqueId);

			// Reset to original values
			if(_oAvatarData.m_eAvatarType != eAvatarType.EDITOR)
			{
				// Every non-editor ID must exist among the bundled avatars, or this lookup throws.
				setAvatar(m_dBundledAvatarsById[_oAvatarData.m_iAvatarUniqueId], false);	// This is important to keep original names for mascots
			}

			// Save avatars to disk
			saveAvatars();
		}

		//-------------------------------------------------------------------------//
		public bool canBeReverted(int _iAvatarUniqueId)
		{
			// Only BUNDLED avatars report true, although deleteAvatar also restores mascots.
			return  m_dAvatarsById.ContainsKey(_iAvatarUniqueId) && m_dAvatarsById[_iAvatarUniqueId].m_eAvatarType == eAvatarType.BUNDLED;
		}
	}
}
