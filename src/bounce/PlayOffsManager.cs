/*
 * Keeps the playoffs tournament currently being played and the saved list of playoffs slots, and
 * reports finished matches into that tournament. Slot data lives in SaveManager's save data, and
 * the playing and coming-from flags live on GameCommon, so these properties only forward to them.
 * Start must run before SetupPlayOffsTypeSlot, because it fills the table of pairs handed to each
 * playoffs type. Most changes end with SaveManager.save().
 */
namespace bounce
{
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    public class PlayOffsManager : SceneSingleton<PlayOffsManager>
    {
        [SerializeField] private PlayOffsTournament m_oPlayingPlayOffsTournament = null;
        [SerializeField] private TournamentFactory mOTournamentFactory = null;
        [SerializeField] private TournamentPlayOffs m_oTournamentPlayOffs = null;

        private Dictionary<ePlayOffsType, Pair<int, int>> m_oPlayOffs = new Dictionary<ePlayOffsType, Pair<int, int>>();
        
        /// <summary>
        /// Returns the save data's own list, so callers that change its entries change what gets
        /// saved.
        /// </summary>
        public List<PlayOffsTournament> GetPlayOffsTournament
        {
            get
            {
                return SceneSingleton<SaveManager>.Instance.m_oSaveData.m_aoPlayOffsTournaments;
            }
            private set
            {
                SceneSingleton<SaveManager>.Instance.m_oSaveData.m_aoPlayOffsTournaments = value;
            }
        }

        public PlayOffsTournament PlayingPlayOffsTournament
        {
            get
            {
                return m_oPlayingPlayOffsTournament;
            }
            set
            {
                m_oPlayingPlayOffsTournament = value;
            }
        }

        public bool IsPlayingPlayOffs
        {
            get
            {
                return SceneSingleton<GameCommon>.Instance.m_bPlayingPlayOffs;
            }
            set
            {
                SceneSingleton<GameCommon>.Instance.m_bPlayingPlayOffs = value;
            }
        }

        /// <summary>
        /// Reading this clears the flag: it returns true once after the flag is set, then false
        /// until it is set again.
        /// </summary>
        public bool IsComingFromPlayOffs
        {
            get
            {
                if (SceneSingleton<GameCommon>.Instance.m_bComingFromPlayOffs)
                {
                    SceneSingleton<GameCommon>.Instance.m_bComingFromPlayOffs = false;
                    return true;
                }
                
                return SceneSingleton<GameCommon>.Instance.m_bComingFromPlayOffs;
            }
            set
            {
                SceneSingleton<GameCommon>.Instance.m_bComingFromPlayOffs = value;
            }
        }

        public void Start()
        {
            m_oPlayingPlayOffsTournament = new PlayOffsTournament();
            // Each playoffs type maps to a fixed pair that SetupPlayOffsTypeSlot passes on
            // unchanged.
            m_oPlayOffs.Add(ePlayOffsType.PlayOffs8, new Pair<int, int>(){First=2, Second=4});
            m_oPlayOffs.Add(ePlayOffsType.PlayOffs16, new Pair<int, int>(){First=3, Second=8});
            m_oPlayOffs.Add(ePlayOffsType.PlayOffs32, new Pair<int, int>(){First=4, Second=16});
        }

        public void CreateNewPlayOffsSlot()
        {
            mOTournamentFactory.CreateNewConcretePlayOffsTournamentSlot();
            SetPlayingPlayOffs(m_oPlayingPlayOffsTournament);
            SaveManager.save();
        }

        public void SetupPlayOffsTypeSlot(ePlayOffsType eType)
        {
            Pair<int, int> matchWeights;
            // The TryGetValue result is not checked; a type missing from the table leaves
            // matchWeights at its default value.
            m_oPlayOffs.TryGetValue(eType, out matchWeights);
            m_oPlayingPlayOffsTournament.SetPlayOffsType(matchWeights, eType);
            SaveManager.save();
        }

        public void SetSelectedPlayOffsTournamentSlot(int index)
        {
            // An index outside the list throws. A null entry is logged but still becomes the
            // playing tournament.
            m_oPlayingPlayOffsTournament = GetPlayOffsTournament[index];
            if (m_oPlayingPlayOffsTournament == null)
            {
                Debug.LogError("No season tournament selected");
            }
        }

        private void SetPlayingPlayOffs(PlayOffsTournament oTournament)
        {
            m_oPlayingPlayOffsTournament = oTournament;
        }

        public void DeletePlayOffsSlot(int iPlayOffsSlotIndex)
        {
            // The entry is replaced rather than removed, so the list length and the indices of the
            // other slots stay the same.
            GetPlayOffsTournament[iPlayOffsSlotIndex] = new PlayOffsTournament();
            SaveManager.save();
        }

        public void MarkPlayOffsMatchAsCompleted(MatchState oMatchState)
        {
            BasketTeam winner = null, loser = null;
            int m_iTeamAScore = oMatchState.m_aiScore[0], m_iTeamBScore = oMatchState.m_aiScore[1];
            int oTeamAId = oMatchState.m_aoTeam0.m_iTeamUniqueId, oTeamBId = oMatchState.m_aoTeam1.m_iTeamUniqueId;
            // A tie leaves winner and loser null, and the method returns without recording
            // anything or saving.
            if (m_iTeamAScore > m_iTeamBScore)
            {
                winner = oMatchState.m_aoTeam0;
                loser =  oMatchState.m_aoTeam1;
            }
            else if(m_iTeamBScore > m_iTeamAScore)
            {
                winner = oMatchState.m_aoTeam1;
                loser =  oMatchState.m_aoTeam0;
            }

            if (winner == null || loser == null)
            {
                return;
            }
            
            var playoffsRoundState = m_oPlayingPlayOffsTournament.m_iPlayOffsRoundState;
            // The matchup is searched only in the current round, and the two team IDs may match in
            // either order.
            PlayOffsMatchUp match = m_oPlayingPlayOffsTournament.GetMatchUps(playoffsRoundState)
                .FirstOrDefault(match => match.m_oPlayerAdata.Second == oTeamAId && match.m_oPlayerBdata.Second == oTeamBId || match.m_oPlayerAdata.Second == oTeamBId && match.m_oPlayerBdata.Second == oTeamAId);
            if (match == null)
            {
                Debug.LogError(
                    "Error on playoffs match ended, couldnt find the playoffs match with the same teams as the played match");
                return;
            }
            
            // Scores are passed winner first. If team A (ID 5) wins 90-85, the call is
            // SetWinnerByID(5, 90, 85). When team B wins, the call gets B's ID, then B's score,
            // then A's score.
            match.SetWinnerByID(winner.m_iTeamUniqueId, winner.m_iTeamUniqueId == oTeamAId ? m_iTeamAScore : m_iTeamBScore, winner.m_iTeamUniqueId != oTeamAId ? m_iTeamAScore : m_iTeamBScore);
            m_oTournamentPlayOffs.SimulateNonHumanPlayOffsGames(match); 
            SaveManager.save();
        }
        
        public bool IsNextGameSingleHuman()
        {
            if (!IsPlayingPlayOffs)
            {
                return false;
            }

            // Returns false outside playoffs. Otherwise it returns true when the First flag of
            // either side of the playing matchup is false.
            var nextMatchUp = PlayingPlayOffsTournament.PlayingMatchUp;
            return !nextMatchUp.m_oPlayerAdata.First || !nextMatchUp.m_oPlayerBdata.First;
        }
    }
}
