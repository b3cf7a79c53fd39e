/*
 * Holds the season tournament being played and drives it through the regular season, play-in and
 * playoffs by delegating to the strategy components and TournamentFactory. Season slots live in
 * SaveManager's save data, and the playing and coming-from flags live on GameCommon; the
 * properties only forward to them. DetermineEndOfSeasonStatus ranks the player within their
 * conference and picks direct playoffs, play-in or season end. The other end methods set the
 * tournament state to Ended and queue notifications, which SetSelectedSeasonTournamentSlot loads
 * later.
 */
namespace bounce
{
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    public class SeasonManager : SceneSingleton<SeasonManager>
    {
        [SerializeField] private SeasonTournament m_oPlayingSeasonTournament = null;
        [SerializeField] private SeasonNotificationManager m_oNotificationManager = null;
        [SerializeField] private SeasonRegularPhase m_oSeasonTournamentStrategy;
        [SerializeField] private InSeasonTournament m_oInSeasonTournamentStrategy;
        [SerializeField] private SeasonPlayOffs m_oSeasonPlayOffs = null;
        [SerializeField] private SeasonPlayIn m_oSeasonPlayIn = null;
        [SerializeField] private TournamentFactory m_oTournamentFactory= null;
        
        public ForcedGameType m_oForcedGameType;
        public bool m_bIsSeasonInAutoMode;

        /// <summary>
        /// Returns the save data's own list, so changes to its entries are saved with it.
        /// </summary>
        public List<SeasonTournament> GetSeasonTournaments
        {
            get
            {
                return SceneSingleton<SaveManager>.Instance.m_oSaveData.m_aoSeasonTournaments;
            }
            private set
            {
                SceneSingleton<SaveManager>.Instance.m_oSaveData.m_aoSeasonTournaments = value;
            }
        }

        public SeasonTournament PlayingSeasonTournament
        {
            get
            {
                return m_oPlayingSeasonTournament;
            }
            set
            {
                m_oPlayingSeasonTournament = value;
            }
        }

        public bool IsPlayingSeasonMatch
        {
            get
            {
                return SceneSingleton<GameCommon>.Instance.m_bPlayingSeason;
            }
            set
            {
                SceneSingleton<GameCommon>.Instance.m_bPlayingSeason = value;
            }
        }

        /// <summary>
        /// A read-once flag: the first read after it is set returns true and clears it, and later
        /// reads return false.
        /// </summary>
        public bool ComingFromSeason
        {
            get
            {
                if (SceneSingleton<GameCommon>.Instance.m_bComingFromSeason)
                {
                    SceneSingleton<GameCommon>.Instance.m_bComingFromSeason = false;
                    return true;
                }
                
                return SceneSingleton<GameCommon>.Instance.m_bComingFromSeason;
            }
            set
            {
                SceneSingleton<GameCommon>.Instance.m_bComingFromSeason = value;
            }
        }

        public int[][] InSeasonGroupDrawSystem()
        {
            // A new jagged array is built on each call, so callers can change it. Each row holds
            // the values 2, 2 and 1 in a different order.
            return new[]{new[]{2, 2, 1}, new[]{2, 1, 2}, new[]{1, 2, 2}};
        }

        void Start()
        {
            // The factory is initialized in Start, so match and slot calls routed through it need
            // Start to have run.
            m_oTournamentFactory.Initialize();
        }

        public void MarkSeasonMatchAsCompleted(MatchState oMatchState)
        {
            // Match completion is routed by the tournament's current state, then saved.
            m_oTournamentFactory.MarkSeasonConcreteMatchAsCompleted(PlayingSeasonTournament.m_eSeasonTournamentState, oMatchState);
            SaveManager.save();
        }

        public void CreateNewTournamentSlot(int iSelectedTeamId)
        {
            m_oTournamentFactory.CreateNewConcreteTournamentSlot(iSelectedTeamId);
            SetPlayingSeason(m_oPlayingSeasonTournament);
            SaveManager.save();
        }

        private void SetPlayingSeason(SeasonTournament tournament)
        {
            m_oPlayingSeasonTournament = tournament;
        }

        public void SetSelectedSeasonTournamentSlot(int index)
        {
            // An index outside the list throws. The chosen tournament's pending notification queue
            // is loaded into the notification manager.
            m_oPlayingSeasonTournament = GetSeasonTournaments[index];
            if (m_oPlayingSeasonTournament == null)
            {
                Debug.LogError("No season tournament selected");
            }
            m_oNotificationManager.SetNewSeasonNotificationQueue(m_oPlayingSeasonTournament.m_oPendingSeasonNotificationTypes);
        }

        public void DeleteSeasonSlot(int iSeasonSlot)
        {
            // Replacing instead of removing keeps the list length and every other slot's index
            // unchanged.
            GetSeasonTournaments[iSeasonSlot] = new SeasonTournament();
            SaveManager.save();
        }

        public void DetermineEndOfSeasonStatus()
        {
            // OrderByDescending is a stable sort, so teams with equal victories keep their
            // previous relative order; the sorted arrays are written back to the tournament.
            List<BasketTeamRecord> orderedByVictoriesWesternTeams = PlayingSeasonTournament.m_oWesternBasketTeamRecords.OrderByDescending(record => record.m_iVictories).ToList();
            List<BasketTeamRecord> orderedByVictoriesEasternTeams = PlayingSeasonTournament.m_oEasternBasketTeamRecords.OrderByDescending(record => record.m_iVictories).ToList();

            PlayingSeasonTournament.m_oEasternBasketTeamRecords = orderedByVictoriesEasternTeams.ToArray();
            PlayingSeasonTournament.m_oWesternBasketTeamRecords = orderedByVictoriesWesternTeams.ToArray();
            
            var playerTeamId = PlayingSeasonTournament.m_iPlayingTeamID;
            int ranking = 0;
            
            // Ranking is the 1-based position of the player's own record in their conference: a
            // record at index 2 gives ranking 3. If the record is not found, IndexOf gives -1, so
            // ranking becomes 0 and falls into the first branch below.
            ranking = PlayingSeasonTournament.m_ePlayingConference == BasketTeam.eConference.EASTERN
                ? System.Array.IndexOf(orderedByVictoriesEasternTeams.ToArray(),
                    PlayingSeasonTournament.GetSelfTeamRecord())
                : System.Array.IndexOf(orderedByVictoriesWesternTeams.ToArray(),
                    PlayingSeasonTournament.GetSelfTeamRecord());
            
            ranking++;
            
            int[] westernClassifiedTeams = new int[10];
            int[] easternClassifiedTeams = new int[10];
            

            var mData = new PlayOffsInitializationData();
            DebugManager.log("Season Ranking is " + ranking.ToString(), eLogFlags.TALREFEN);

            if (ranking == 1)
            {
                // Only first place in the player's own conference reaches this call, which
                // receives that conference.
                StateMachineSingleton<AchievementsManager>.Instance.regularSeasonEastFirstPosition(PlayingSeasonTournament.m_ePlayingConference);
            }
            
            // Ranks 1 to 6 go straight to playoffs. The other teams' play-in is simulated first,
            // then the playoffs are built with the player's team and a classification notification
            // is queued.
            if (ranking <= 6)
            {
                // Each conference list needs at least 10 records, because the loops read the top
                // 10 IDs by index; the same holds in all three branches.
                for (int i = 0; i < 10; i++)
                {
                    westernClassifiedTeams[i] = orderedByVictoriesWesternTeams[i].m_iPlayingTeamID;
                }

                for (int i = 0; i < 10; i++)
                {
                    easternClassifiedTeams[i] = orderedByVictoriesEasternTeams[i].m_iPlayingTeamID;
                }
                
                mData.westernClassifiedTeam = westernClassifiedTeams;
                mData.easternClassifiedTeam = easternClassifiedTeams;
                mData.m_eSeasonSubState = eSeasonSubState.SeasonDirectPlayOffs;
                m_oSeasonPlayIn.SimulateNonPlayerPlayIn(mData);
                m_oSeasonPlayOffs.InitializateNewTournamentEmptyData(mData);
                m_oSeasonPlayOffs.CreateTournament(playerTeamId);
                m_oPlayingSeasonTournament.m_oPendingSeasonNotificationTypes.Add(eSeasonNotificationType.PlayoffsClassification);
            }else if (ranking <= 10)
            {
                // Ranks 7 to 10 enter the play-in, which is created for the player's team; no
                // playoffs are set up in this branch.
                westernClassifiedTeams = new int[10];
                easternClassifiedTeams = new int[10];
                for (int i = 0; i < 10; i++)
                {
                    westernClassifiedTeams[i] = orderedByVictoriesWesternTeams[i].m_iPlayingTeamID;
                }
            
                for (int i = 0; i < 10; i++)
                {
                    easternClassifiedTeams[i] = orderedByVictoriesEasternTeams[i].m_iPlayingTeamID;
                }
            
                
                mData.westernClassifiedTeam = westernClassifiedTeams;
                mData.easternClassifiedTeam = easternClassifiedTeams;
                DebugManager.log("CLASSIFIED TO PLAY IN", eLogFlags.TALREFEN);
                m_oSeasonPlayIn.InitializateNewTournamentEmptyData(mData);
                m_oSeasonPlayIn.CreateTournament(playerTeamId);
                m_oPlayingSeasonTournament.m_oPendingSeasonNotificationTypes.Add(eSeasonNotificationType.PlayInTournamentClassification);
            }
            else
            {
                // Below rank 10 the player's season ends, and play-in and playoffs are simulated
                // without the player. SetSeasonStateEnded then queues AlmostMadeItPlayIn after the
                // notification added here, so two notifications are pending.
                m_oPlayingSeasonTournament.m_oPendingSeasonNotificationTypes.Add(eSeasonNotificationType.SeasonEndNoPlayoffsOrPlayIns);
                
                for (int i = 0; i < 10; i++)
                {
                    westernClassifiedTeams[i] = orderedByVictoriesWesternTeams[i].m_iPlayingTeamID;
                }
            
                for (int i = 0; i < 10; i++)
                {
                    easternClassifiedTeams[i] = orderedByVictoriesEasternTeams[i].m_iPlayingTeamID;
                }
                
                mData.westernClassifiedTeam = westernClassifiedTeams;
                mData.easternClassifiedTeam = easternClassifiedTeams;
                m_oSeasonPlayIn.SimulateNonPlayerPlayIn(mData);
                m_oSeasonPlayOffs.SimulateWholePlayOffs();
                SetSeasonStateEnded();
                DebugManager.log("Season Ranking is not enough to make to play ins nither playoffs", eLogFlags.NONE);
            }
        }

        public void AdvanceToPlayOffsFromPlayIn(ITournamentInitializationStrategyData mData)
        {
            // The given data, not the regular-season table, seeds the playoffs, which are created
            // for the playing team.
            m_oPlayingSeasonTournament.m_oPendingSeasonNotificationTypes.Add(eSeasonNotificationType.PlayoffsClassification);
            m_oSeasonPlayOffs.InitializateNewTournamentEmptyData(mData);
            m_oSeasonPlayOffs.CreateTournament(PlayingSeasonTournament.m_iPlayingTeamID);
        }
        
        public void RecordSeasonChampionship(int iVictories, int iDefeats)
        {
            StateMachineSingleton<AchievementsManager>.Instance.nbaFinalsSeries();
            // The finals achievement call happens on every championship. The second call needs
            // zero simulated playoff games and a 4-0 series.
            if (m_oPlayingSeasonTournament.m_oSimulationData.m_iPlayOffsPhaseSimulations == 0 && iVictories == 4 && iDefeats == 0)
            {
                StateMachineSingleton<AchievementsManager>.Instance.playOffsBestOf7();
            }
            
            m_oPlayingSeasonTournament.m_eSeasonTournamentState = eSeasonTournamentState.Ended;
            // Matches at or after the current game index are removed, leaving only games already
            // reached.
            m_oPlayingSeasonTournament.m_oSeasonMatches.RemoveAll(match => match.m_iGameIndex >= m_oPlayingSeasonTournament.m_iPlayingGameIndex);
            m_oPlayingSeasonTournament.m_bHasWonTheSeason = true;
            endActivityPS5();
        }
        
        public void SetSeasonLostInPlayIn()
        {
            m_oPlayingSeasonTournament.m_oPendingSeasonNotificationTypes.Add(eSeasonNotificationType.AlmostMadeItPlayIn);
            m_oPlayingSeasonTournament.m_eSeasonTournamentState = eSeasonTournamentState.Ended;
            endActivityPS5();
        }
        
        private void SetSeasonStateEnded()
        {
            m_oPlayingSeasonTournament.m_oPendingSeasonNotificationTypes.Add(eSeasonNotificationType.AlmostMadeItPlayIn);
            m_oPlayingSeasonTournament.m_eSeasonTournamentState = eSeasonTournamentState.Ended;
            // Unlike the other end methods, this one also sets the sub-state to SeasonLost.
            m_oPlayingSeasonTournament.m_eSeasonTournamentSubState = eSeasonSubState.SeasonLost;
            endActivityPS5();
        }

        public void SetSeasonEndedAndAddNotificationType(eSeasonNotificationType oNotificationType)
        {
            // This is the general end path: any notification type is queued and the state is set
            // to Ended.
            m_oPlayingSeasonTournament.m_oPendingSeasonNotificationTypes.Add(oNotificationType);
            m_oPlayingSeasonTournament.m_eSeasonTournamentState = eSeasonTournamentState.Ended;
            endActivityPS5();
        }

        private void endActivityPS5()
        {
        }

        

        public enum ForcedGameType
        {
            ForcedWin,
            ForcedLose
        }
    }
}
