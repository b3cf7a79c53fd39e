/*
 * Holds the tournament strategy assets and routes work to them. Initialize caches the scene
 * managers and maps the regular season, play-in and playoffs states to their strategies. Slot
 * creation runs the regular-phase and in-season builders in order, and match completion is
 * dispatched by state. Initialize must run before any other method, because the cached managers
 * and the state map are filled only there.
 */
using System.Collections.Generic;
using UnityEngine;


namespace bounce
{
    /// <summary>
    /// Scriptable Object to handle different tournament instances by calling these tournament creation methods
    /// </summary>
    [CreateAssetMenu(fileName = "SeasonTournamentFactory", menuName = "ScriptableObjects/SeasonTournamentFactory", order = 0)]
    public class TournamentFactory : ScriptableObject, IInitializable 
    {
        [SerializeField] TournamentPlayOffs m_oTournamentPlayOffs;
        [SerializeField] SeasonRegularPhase m_oSeasonTournamentStrategy;
        [SerializeField] InSeasonTournament m_oInSeasonTournamentStrategy;
        [SerializeField] SeasonPlayOffs m_oSeasonPlayOffs;
        [SerializeField] SeasonPlayIn m_oSeasonPlayIn;
        /// <summary>
        /// Starts empty, so a dispatch made before Initialize finds no strategy and only logs an
        /// error.
        /// </summary>
        private Dictionary<eSeasonTournamentState, ISeasonTournamentStrategy> m_oTournamentsStrategiesByState = new Dictionary<eSeasonTournamentState, ISeasonTournamentStrategy>();
        
        private SeasonManager m_oSeasonManager;
        private BasketTeamManager m_oBasketTeamManager;
        private PlayOffsManager m_oPlayOffsManager;
        private SeasonTournament m_oPlayingSeasonTournament => m_oSeasonManager.PlayingSeasonTournament;
        private PlayOffsTournament m_oPlayingPlayOffsTournament => m_oPlayOffsManager.PlayingPlayOffsTournament;
        public void Initialize()
        {
            m_oBasketTeamManager = SceneSingleton<BasketTeamManager>.Instance;
            m_oSeasonManager = SceneSingleton<SeasonManager>.Instance;
            m_oPlayOffsManager = SceneSingleton<PlayOffsManager>.Instance;

            // Only three states are mapped. The in-season and tournament playoffs assets are
            // called directly instead.
            m_oTournamentsStrategiesByState = new Dictionary<eSeasonTournamentState, ISeasonTournamentStrategy>
            {
                { eSeasonTournamentState.RegularSeason , m_oSeasonTournamentStrategy },
                { eSeasonTournamentState.PlayIn , m_oSeasonPlayIn },
                { eSeasonTournamentState.PlayOffs , m_oSeasonPlayOffs }
            };
        }

        /// <summary>
        /// The state and conference are set before any builder runs. Each strategy then prepares
        /// empty data before creating its tournament, and the regular season is built before the
        /// in-season tournament.
        /// </summary>
        public void CreateNewConcreteTournamentSlot(int iSelectedTeamId)
        {

            m_oPlayingSeasonTournament.m_eSeasonTournamentState = eSeasonTournamentState.RegularSeason;
            m_oPlayingSeasonTournament.m_ePlayingConference = m_oBasketTeamManager.getTeam(iSelectedTeamId).m_eConference;
            m_oSeasonTournamentStrategy.InitializateNewTournamentEmptyData();
            m_oSeasonTournamentStrategy.CreateTournament(iSelectedTeamId);
            m_oInSeasonTournamentStrategy.InitializateNewTournamentEmptyData();
            m_oInSeasonTournamentStrategy.CreateTournament(iSelectedTeamId);
        }
        
                

        public void CreateNewConcretePlayOffsTournamentSlot()
        {
            m_oPlayingPlayOffsTournament.m_ePlayOffsState = ePlayOffsTournamentState.Playing;
            m_oTournamentPlayOffs.InitializateNewTournamentEmptyData();
            // The playoffs tournament is created with 0 as its team id argument.
            m_oTournamentPlayOffs.CreateTournament(0);
        }
        

        public void MarkSeasonConcreteMatchAsCompleted(eSeasonTournamentState eSeasonTournamentState, MatchState oMatchState)
        {
            // A state without a mapped strategy only logs an error, and the match is not recorded.
            if (m_oTournamentsStrategiesByState.TryGetValue(eSeasonTournamentState, out var tournamentStrategy) )
            {
                DebugManager.log("match completed", eLogFlags.TALREFEN);
                
                tournamentStrategy.MarkMatchAsCompleted(oMatchState);
                return;
            }
            
            Debug.LogError("No Tournament strategy found, check tournament save data state");
        }
    }
}
