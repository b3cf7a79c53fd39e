/*
 * Keeps the game's team roster. load clones each bundled team asset, indexes the clones by
 * m_iTeamUniqueId, and derives western and eastern lists (leaving out division NONE) plus
 * per-division groups for the divisions configured for each conference. Saved data is merged in
 * afterwards: once SaveManager reports its load done, Update swaps each saved BasketTeamData into
 * the matching team, and saveTeams writes every team's data back. load clears m_bLoadDone, so
 * after a reload the next Update applies the saved data again. Lookups by id go through getTeam,
 * where 0 returns the team held by m_aoEmptyBasketTeam.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace bounce
{
    public class BasketTeamManager : SceneSingleton<BasketTeamManager>
    {
        [SerializeField] public Texture m_oDefaultJersey;
        [SerializeField] public Texture m_oDefaultJerseyAway;
        [SerializeField] private List<BasketTeamContainer> m_aoBundledTeams = new List<BasketTeamContainer>();
        [SerializeField] private List<eDivision> m_oWesternDivisions = new List<eDivision>();

        [SerializeField] private List<eDivision> m_oEasternDivisions = new List<eDivision>();

        [SerializeField] private BasketTeamContainer m_aoEmptyBasketTeam;

        private bool m_bLoadDone;
        private List<BasketTeam> m_aoWesternTeams = new List<BasketTeam>();
        private List<BasketTeam> m_aoEasternTeams = new List<BasketTeam>();
        private Dictionary<eDivision, List<BasketTeam>> m_oWesternTeamsByDivision = new Dictionary<eDivision, List<BasketTeam>>();
        private Dictionary<eDivision, List<BasketTeam>> m_oEasternTeamsByDivision = new Dictionary<eDivision, List<BasketTeam>>();
        [System.NonSerialized] private List<BasketTeam> m_aoTeams = new List<BasketTeam>();

        /// <summary>
        /// Serves id lookups for getTeam and the save merge; load overwrites entries by id and
        /// never clears the dictionary.
        /// </summary>
        private Dictionary<int, BasketTeam> m_dTeams = new Dictionary<int, BasketTeam>();

        /// <summary>
        /// Without bCopy the manager's own list is returned, so a caller's changes alter the roster
        /// the manager holds. With bCopy, a new list holding the same team objects is returned.
        /// </summary>
        public List<BasketTeam> GetWesternTeams(bool bCopy = false)
        {
            if (!bCopy)
            {
                return m_aoWesternTeams;
            }

            return new List<BasketTeam>(m_aoWesternTeams);
        }

        public List<BasketTeam> GetEasternTeams(bool bCopy = false)
        {
            if (!bCopy)
            {
                return m_aoEasternTeams;
            }

            return new List<BasketTeam>(m_aoEasternTeams);
        }

        /// <summary>
        /// Hands out the manager's own dictionary, which has keys only for divisions listed in
        /// m_oWesternDivisions.
        /// </summary>
        public Dictionary<eDivision, List<BasketTeam>> GetWesternTeamsByDivision => m_oWesternTeamsByDivision;

        public Dictionary<eDivision, List<BasketTeam>> GetEasternTeamsByDivision => m_oEasternTeamsByDivision;

        /// <summary>
        /// Calling it again rebuilds m_aoTeams from the bundled teams.
        /// </summary>
        public void load()
        {
            m_bLoadDone = false;
            m_aoTeams.Clear();

            // First add all bundled teams to the list of teams and to the dictionary
            for (int i = 0; i < m_aoBundledTeams.Count; i++)
            {
                // Clear the AvatarData from the clone containers
                for (int iMember = 0; iMember < m_aoBundledTeams[i].m_oTeam.m_oData.m_aoMembers.Length; iMember++)
                {
                    // This writes into the bundled asset's own member data before cloning; because
                    // Clone is shallow, the clone sees the same cleared values.
                    m_aoBundledTeams[i].m_oTeam.m_oData.m_aoMembers[iMember].m_aoExtraData = null;
                }

                BasketTeam oTeam = m_aoBundledTeams[i].m_oTeam.Clone() as BasketTeam;
                // Copies the team id into the data block so saved data can later be matched back
                // to this team. Since the shallow clone shares the data block with the asset, the
                // asset's data receives the id too.
                oTeam.m_oData.m_iTeamUniqueId = oTeam.m_iTeamUniqueId;

                // If an id appears twice, the dictionary keeps the later team while m_aoTeams
                // holds both.
                m_dTeams[oTeam.m_iTeamUniqueId] = oTeam;

                m_aoTeams.Add(oTeam);
            }

            // These lists are built anew, so lists obtained from earlier GetWesternTeams or
            // GetEasternTeams calls keep their old contents.
            m_aoWesternTeams = m_aoTeams.Where(oTeam => (oTeam.m_eConference == BasketTeam.eConference.WESTERN) && (oTeam.m_eDivision != eDivision.NONE)).ToList();
            m_aoEasternTeams = m_aoTeams.Where(oTeam => (oTeam.m_eConference == BasketTeam.eConference.EASTERN) && (oTeam.m_eDivision != eDivision.NONE)).ToList();

            foreach (eDivision eDivision in m_oWesternDivisions)
            {
                // A configured division with no matching team gets an empty list rather than a
                // missing key.
                m_oWesternTeamsByDivision[eDivision] = m_aoWesternTeams.Where(team => team.m_eDivision == eDivision).ToList();
            }

            foreach (eDivision eDivision in m_oEasternDivisions)
            {
                m_oEasternTeamsByDivision[eDivision] = m_aoEasternTeams.Where(team => team.m_eDivision == eDivision).ToList();
            }
        }

        public void reload()
        {
            load();
        }

        private void Update()
        {
            // Saved team data is only available after SaveManager has finished loading, so the
            // merge waits for it.
            if (!SceneSingleton<SaveManager>.Instance.IsLoadDone())
            {
                return;
            }


            if (m_bLoadDone)
            {
                return;
            }

            m_bLoadDone = true;

            // Let's replace all the teams that are in save
            List<BasketTeam.BasketTeamData> aoSavedTeams = SaveManager.saveData.m_aoSavedTeams;

            for (int i = 0; i < aoSavedTeams.Count; i++)
            {
                BasketTeam.BasketTeamData oData = aoSavedTeams[i];
                // The saved object itself becomes the team's data, so later edits show up in the
                // save list until saveTeams replaces it. A saved id with no loaded team throws
                // KeyNotFoundException.
                m_dTeams[oData.m_iTeamUniqueId].m_oData = oData;
            }
        }

        public bool isLoadDone()
        {
            return m_bLoadDone;
        }

        /// <summary>
        /// Positive ids only log an error and are still looked up. 0 returns the team from
        /// m_aoEmptyBasketTeam, which is not in m_aoTeams. Any other id missing from the dictionary
        /// throws KeyNotFoundException.
        /// </summary>
        public BasketTeam getTeam(int _iTeamId)
        {
            if (_iTeamId > 0)
            {
                Debug.LogError("TRYING TO GET A TEAM WITH A POSITIVE VALUE, ALL BUNDLE TEAMS ARE NEGATIVES OR 0");
            }

            if (_iTeamId == 0)
            {
                return m_aoEmptyBasketTeam.m_oTeam;
            }

            return m_dTeams[_iTeamId];
        }

        public List<string> getTeamNames()
        {
            return getTeamNames(m_aoTeams);
        }

        /// <summary>
        /// A null list means all teams. Names come from DisplayName and are sorted with the default
        /// string comparer unless bSort is false, so name i need not belong to aoTeams[i].
        /// </summary>
        public List<string> getTeamNames(List<BasketTeam> aoTeams = null, bool bSort = true)
        {
            if (aoTeams == null)
            {
                aoTeams = m_aoTeams;
            }

            List<string> aoNameList = new List<string>();

            if (aoTeams != null)
            {
                for (int i = 0; i < aoTeams.Count; i++)
                {
                    aoNameList.Add(aoTeams[i].DisplayName);
                }

                if (bSort)
                {
                    aoNameList.Sort();
                }
            }

            return aoNameList;
        }

        /// <summary>
        /// Ids are always sorted ascending, so their order does not follow the input order.
        /// </summary>
        public List<int> getTeamIds(List<BasketTeam> aoTeams = null)
        {
            if (aoTeams == null)
            {
                aoTeams = m_aoTeams;
            }

            List<int> aoTeamIds = new List<int>();

            if (aoTeams != null)
            {
                for (int i = 0; i < aoTeams.Count; i++)
                {
                    aoTeamIds.Add(aoTeams[i].m_iTeamUniqueId);
                }

                aoTeamIds.Sort();
            }

            return aoTeamIds;
        }


        public List<BasketTeam> getTeams()
        {
            return m_aoTeams;
        }

        public int getBundledTeamCount()
        {
            return m_aoBundledTeams.Count;
        }

        /// <summary>
        /// Builds the list in m_aoTeams order, replaces the save's team list with it and writes the
        /// save immediately.
        /// </summary>
        public void saveTeams()
        {
            List<BasketTeam.BasketTeamData> aoTeamData = new List<BasketTeam.BasketTeamData>();
            for (int i = 0; i < m_aoTeams.Count; i++)
            {
                aoTeamData.Add(m_aoTeams[i].m_oData);
            }

            SaveManager.saveData.m_aoSavedTeams = aoTeamData;
            SaveManager.save();
        }

        /// <summary>
        /// Searches all teams in order and returns the sprite of the first logo whose unlock id
        /// equals m_sId, or null when none matches.
        /// </summary>
        public Sprite getLogo(string m_sId)
        {
            for (int i = 0; i < m_aoTeams.Count; i++)
            {
                for (int j = 0; j < m_aoTeams[i].m_aoLogos.Count; j++)
                {
                    if (m_aoTeams[i].m_aoLogos[j].m_sUnlockID.Equals(m_sId))
                    {
                        return m_aoTeams[i].m_aoLogos[j].m_oLogo;
                    }
                }
            }

            return null;
        }
    }
}
