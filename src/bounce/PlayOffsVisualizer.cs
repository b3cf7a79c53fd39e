/*
 * Fills arrays of SelectTeamElement UI slots with bracket data for several tournament views: the
 * season play-offs by conference plus finals, the in-season group draw and knockout, the play-in
 * rounds, and the PlayOffsManager brackets. Tournament state is read from the SeasonManager or
 * PlayOffsManager scene singletons, and each team id is resolved through BasketTeamManager. Most
 * helpers share one mapping: slot i shows match i/2, an even slot shows side A and an odd slot
 * side B, and scores are swapped so each slot's own score comes first. A missing match or a team
 * id of 0 shows the TBC placeholder, and seed numbers come from fixed lookup tables indexed by a
 * team's place in an order array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sirenix.Utilities;
using UnityEngine;

namespace bounce
{
    [CreateAssetMenu(fileName = "PlayOffsVisualizer", menuName = "ScriptableObjects/PlayOffsVisualizer", order = 0)]
    public class PlayOffsVisualizer : ScriptableObject
    {
        /// <summary>
        /// Both managers are resolved on every access, so the asset keeps no scene reference, but
        /// the singletons must exist in the loaded scene whenever a SetUp method runs.
        /// </summary>
        private SeasonManager m_oSeasonManager => SceneSingleton<SeasonManager>.Instance;
        private BasketTeamManager m_oBasketTeamManager => SceneSingleton<BasketTeamManager>.Instance;

        /// <summary>
        /// Indexed by a team's index in the East-then-West quarter-final list built in
        /// SetUpInSeasonTournamentBrackets, and the value is passed as the bracket position. The
        /// pattern repeats after four entries, so East index 1 and West index 5 both give 4.
        /// </summary>
        private int[] m_InSeasonBracketPositions = new int[8] { 1, 4, 2, 3, 1, 4, 2, 3 };
        /// <summary>
        /// Indexed by a team's index in its conference's classified order, or by slot index in
        /// SetUpPlayOffsClassifieds. Each adjacent pair sums to 9; for example, index 1 gives 8 and
        /// index 6 gives 2. Any index above 7 throws.
        /// </summary>
        private int[] m_iPlayOffsFirstRoundPositions = new int[8] { 1, 8, 4, 5, 3, 6, 2, 7 };

        /// <summary>
        /// One conference's slots for SetUpPlayOffs. m_oThirdRound is fed a single knockout, so it
        /// can hold at most two slots, because slot i reads knockout i/2.
        /// </summary>
        [Serializable]
        public struct PlayOffsEightBracketVisualizer
        {
            public SelectTeamElement[] m_oFirstRound;
            public SelectTeamElement[] m_oSecondRound;
            public SelectTeamElement[] m_oThirdRound;
            public SelectTeamElement m_oFinals;
        }

        [Serializable]
        public struct PlayOffsSixtenBracketVisualizer
        {
            public SelectTeamElement[] m_oFirstRound;
            public SelectTeamElement[] m_oSecondRound;
            public SelectTeamElement[] m_oThirdRound;
            public SelectTeamElement[] m_oFourRound;
            public SelectTeamElement[] m_oFinals;
        }
        
        /// <summary>
        /// Slot rounds for SetUpEightBracketPlayOffs, which shows teams only, without scores.
        /// </summary>
        [Serializable]
        public struct PlayOffsFourBracketVisualizer
        {
            public SelectTeamElement[] m_oFirstRound;
            public SelectTeamElement[] m_oSecondRound;
            public SelectTeamElement[] m_oThirdRound;
        }
        
        /// <summary>
        /// Wraps one round's slots in a class so a list of rounds can be serialized as an array of
        /// these rather than as a jagged array.
        /// </summary>
        [Serializable]
        public class BracketVisualizer
        {
            public SelectTeamElement[] oBracket;
        }

        /// <summary>
        /// In-season knockout slots for one conference. SetUpInSeasonTournamentBrackets fills the
        /// finals array only on the Eastern instance.
        /// </summary>
        [Serializable]
        public struct PlayOffsFourTournamentBrackets
        {
            public SelectTeamElement[] m_oQuarterFinalsBracket;
            public SelectTeamElement[] m_oSemiFinalsBracket;
            public SelectTeamElement[] m_oFinalsBracket;
        }

        [Serializable]
        public struct PlayInBracketsVisualizer
        {
            public SelectTeamElement[] m_oFirstRoundBracket; 
            public SelectTeamElement[] m_oSecondRoundBracket; 
            public SelectTeamElement[] m_oPlayInFinalBracket; 
        }

        [Serializable]
        public struct InSeasonGroupsVisualizer
        {
            public SelectTeamElement[] m_oWesternInSeasonGroups; 
            public SelectTeamElement[] m_oEasternInSeasonGroups; 
        }

        /// <summary>
        /// Fills each conference's three rounds from the season play-off save data, then the two
        /// halves of the shared finals. Each team's seed is looked up from its conference's
        /// classified order.
        /// </summary>
        public void SetUpPlayOffs(PlayOffsEightBracketVisualizer oWesternVisualizers, PlayOffsEightBracketVisualizer oEasternVisualizers)
        {
            SeasonPlayOffsTournamentSaveData l_oTournamentData = m_oSeasonManager.PlayingSeasonTournament.mOPlayingSeasonPlayOffTournamentSaveData;
            
            // These arrays order each conference's classified teams, and a team's index here is
            // mapped through m_iPlayOffsFirstRoundPositions to its seed label.
            int[] l_iWesternTeamInOrder = m_oSeasonManager.PlayingSeasonTournament.mOPlayingSeasonPlayOffTournamentSaveData.m_iClassifiedWestTeamInOrder;
            int[] l_iEasternTeamInOrder = m_oSeasonManager.PlayingSeasonTournament.mOPlayingSeasonPlayOffTournamentSaveData.m_iClassifiedEastTeamInOrder;

            SetUpPlayOffsBracket(oWesternVisualizers.m_oFirstRound, l_oTournamentData.m_aoWesternFirstRound, l_iWesternTeamInOrder);
            
            SetUpPlayOffsBracket(oWesternVisualizers.m_oSecondRound, l_oTournamentData.m_aoWesternSecondRound, l_iWesternTeamInOrder);

            // The third round is one knockout, so it is wrapped in a one-element array to reuse
            // the paired-slot helper, with slot 0 as player A and slot 1 as player B.
            SetUpPlayOffsBracket(oWesternVisualizers.m_oThirdRound, new SeasonPlayOffsTournamentSaveData.SeasonPlayOffsKnockOut[]
                { l_oTournamentData.m_oWesternThridRound }, l_iWesternTeamInOrder);

            SetUpPlayOffsBracket(oEasternVisualizers.m_oFirstRound, l_oTournamentData.m_aoEasternFirstRound, l_iEasternTeamInOrder);

            SetUpPlayOffsBracket(oEasternVisualizers.m_oSecondRound, l_oTournamentData.m_aoEasternSecondRound, l_iEasternTeamInOrder);

            SetUpPlayOffsBracket(oEasternVisualizers.m_oThirdRound, new SeasonPlayOffsTournamentSaveData.SeasonPlayOffsKnockOut[]
                { l_oTournamentData.m_oEasternThridRound }, l_iEasternTeamInOrder);
            
            // Both finals slots read the same knockout. The Eastern slot shows player A and the
            // Western slot shows player B, and each seed is looked up in that team's own
            // conference order.
            SetUpPlayOffsFinals(oEasternVisualizers.m_oFinals, l_oTournamentData.m_oSeasonFinals, l_oTournamentData.m_oSeasonFinals.m_iPlayerAID, l_iEasternTeamInOrder);
            SetUpPlayOffsFinals(oWesternVisualizers.m_oFinals, l_oTournamentData.m_oSeasonFinals, l_oTournamentData.m_oSeasonFinals.m_iPlayerBID, l_iWesternTeamInOrder);
        }

        /// <summary>
        /// Draws both conferences' in-season groups as plain team slots, with no scores.
        /// </summary>
        public void SetUpInSeasonGroups(InSeasonGroupsVisualizer oSeasonGroupsVisualizer)
        {
            int l_iPlayerId = m_oSeasonManager.PlayingSeasonTournament.m_iPlayingTeamID;
            SetUpPlayInDraw(oSeasonGroupsVisualizer.m_oEasternInSeasonGroups, m_oSeasonManager.PlayingSeasonTournament.GetEasternTeamSeasonGroups(),l_iPlayerId);
            SetUpPlayInDraw(oSeasonGroupsVisualizer.m_oWesternInSeasonGroups, m_oSeasonManager.PlayingSeasonTournament.GetWesternTeamSeasonGroups(),l_iPlayerId);
        }
        
        /// <summary>
        /// Fills the in-season knockout views. Quarter-finals and semi-finals go into each
        /// conference's struct, and the single final goes into the Eastern struct's finals bracket.
        /// </summary>
        public void SetUpInSeasonTournamentBrackets(PlayOffsFourTournamentBrackets oWesternBrackets, PlayOffsFourTournamentBrackets oEasternBrackets)
        {
            int l_iPlayerId = m_oSeasonManager.PlayingSeasonTournament.m_iPlayingTeamID;

            InSeasonTournamentSaveData l_oTournamentData = m_oSeasonManager.PlayingSeasonTournament.m_oPlayingSeasonTournamentSaveData;
            int[] l_iPositions = m_oSeasonManager.PlayingSeasonTournament.m_oPlayingSeasonTournamentSaveData.m_iInSeasonQuarterFinalsWest;
            // East comes first, then West, so East ids sit at indices 0–3 and West ids at 4–7,
            // which matches the repeating pattern of m_InSeasonBracketPositions.
            int[] l_iSeasonBracketPositions = m_oSeasonManager.PlayingSeasonTournament.m_oPlayingSeasonTournamentSaveData.m_iInSeasonQuarterFinalsEast.Concat(l_iPositions).ToArray();

            SetUpInSeasonRound(oWesternBrackets.m_oQuarterFinalsBracket, m_oSeasonManager.PlayingSeasonTournament.GetWesternQuarterFinalsTeams().ToList(),l_oTournamentData.m_iInSeasonQuarterFinalsWestMatches,l_iSeasonBracketPositions);
            
            SetUpInSeasonRound(oWesternBrackets.m_oSemiFinalsBracket, m_oSeasonManager.PlayingSeasonTournament.WesternSemiFinals.ToList(),l_oTournamentData.m_iInSeasonSemiFinalsWestMatches,l_iSeasonBracketPositions);
            SetUpInSeasonRound(oEasternBrackets.m_oQuarterFinalsBracket, m_oSeasonManager.PlayingSeasonTournament.GetEasternQuarterFinalsTeams().ToList(),l_oTournamentData.m_iInSeasonQuarterFinalsEastMatches,l_iSeasonBracketPositions);
            
            SetUpInSeasonRound(oEasternBrackets.m_oSemiFinalsBracket, m_oSeasonManager.PlayingSeasonTournament.EasternSemiFinals.ToList(),l_oTournamentData.m_iInSeasonSemiFinalEastMatches,l_iSeasonBracketPositions);
            SetUpInSeasonRound(oEasternBrackets.m_oFinalsBracket, m_oSeasonManager.PlayingSeasonTournament.InSeasonFinals.ToList(),l_oTournamentData.m_iInSeasonFinalMatch,l_iSeasonBracketPositions);
        }
        
        
        /// <summary>
        /// For each conference, fills the first and second play-in rounds with scores and standing
        /// positions, then the slots of the teams that came out classified.
        /// </summary>
        public void SetUpPlayInBrackets(PlayInBracketsVisualizer oWesternVisualizers, PlayInBracketsVisualizer oEasternVisualizers)
        {
            int l_iPlayerId = m_oSeasonManager.PlayingSeasonTournament.m_iPlayingTeamID;
            // Each team's index in its conference record array, plus one, is shown as its position
            // in SetUpPlayInBracket.
            BasketTeamRecord[] l_oWesternBasketTeamRecords = m_oSeasonManager.PlayingSeasonTournament.m_oWesternBasketTeamRecords;
            BasketTeamRecord[] l_oEasternBasketTeamRecords = m_oSeasonManager.PlayingSeasonTournament.m_oEasternBasketTeamRecords;
            
            SetUpPlayInBracket(oWesternVisualizers.m_oFirstRoundBracket, m_oSeasonManager.PlayingSeasonTournament.m_sPlayInTournament.m_aoPlayInWestFirstRound,l_oWesternBasketTeamRecords);
            SetUpPlayInBracket(oWesternVisualizers.m_oSecondRoundBracket, m_oSeasonManager.PlayingSeasonTournament.m_sPlayInTournament.m_oPlayInWestSecondRound,l_oWesternBasketTeamRecords);
            SetUpPlayOffsClassifieds(oWesternVisualizers.m_oPlayInFinalBracket, m_oSeasonManager.PlayingSeasonTournament.m_sPlayInTournament.m_iClassifiedWestTeam);
            
            SetUpPlayInBracket(oEasternVisualizers.m_oFirstRoundBracket, m_oSeasonManager.PlayingSeasonTournament.m_sPlayInTournament.m_aoPlayInEastFirstRound,l_oEasternBasketTeamRecords);
            SetUpPlayInBracket(oEasternVisualizers.m_oSecondRoundBracket, m_oSeasonManager.PlayingSeasonTournament.m_sPlayInTournament.m_oPlayInEastSecondRound,l_oEasternBasketTeamRecords);
            SetUpPlayOffsClassifieds(oEasternVisualizers.m_oPlayInFinalBracket, m_oSeasonManager.PlayingSeasonTournament.m_sPlayInTournament.m_iClassifiedEastTeam);
        }
        
        /// <summary>
        /// Draws one BracketVisualizer per round, where the loop index i is both the round index
        /// passed to the save-data indexer and the match list index. Passing i as the round limits
        /// the player highlight to the round that is currently being played.
        /// </summary>
        public void SetUpFourBracketPlayOffs(BracketVisualizer[] oEasternVisualizers, BracketVisualizer[] oWesternVisualizers, BracketVisualizer oFinalsVisualizer)
        {
            PlayOffsTournamentSaveData l_oTournamentData = SceneSingleton<PlayOffsManager>.Instance.PlayingPlayOffsTournament.m_PlayOffsTournamentSaveData;
            
            for (int i = 0; i < oEasternVisualizers.Length; i++)
            {
                SelectTeamElement[] oBracket = oEasternVisualizers[i].oBracket;
                int iPlayerId = 0;
                
                SetUpPlayOffsRound(oBracket,
                    l_oTournamentData[BasketTeam.eConference.EASTERN, i].ToList(),
                    iPlayerId,
                    l_oTournamentData.m_EasternPlayOffsMatches[i].oBracketMatches, i);
            }

            for (int i = 0; i < oWesternVisualizers.Length; i++)
            {
                SelectTeamElement[] oBracket = oWesternVisualizers[i].oBracket;
                int iPlayerId = 0;

                SetUpPlayOffsRound(oBracket,
                    l_oTournamentData[BasketTeam.eConference.WESTERN, i].ToList(),
                    iPlayerId,
                    l_oTournamentData.m_WesternPlayOffsMatches[i].oBracketMatches, i);
            }

            // The finals read the indexer with a third argument of true, and use GetMaxRoundValue
            // as their round, so the player highlight shows only when the round state equals that
            // value.
            SetUpPlayOffsRound(oFinalsVisualizer.oBracket,
                l_oTournamentData[BasketTeam.eConference.EASTERN,0,true].ToList(),
                0,
                l_oTournamentData.m_oPlayOffsFinalMatchUp.oBracketMatches, 
                SceneSingleton<PlayOffsManager>.Instance.PlayingPlayOffsTournament.GetMaxRoundValue);
        }


        /// <summary>
        /// Draws each conference's rounds as team-only slots through SetupRound, with no match
        /// data. The first round reads round index 1, and the next two both read index 2.
        /// </summary>
        public void SetUpEightBracketPlayOffs(PlayOffsFourBracketVisualizer oEasternVisualizers, PlayOffsFourBracketVisualizer oWesternVisualizers)
        {
            PlayOffsTournamentSaveData l_oTournamentData = SceneSingleton<PlayOffsManager>.Instance.PlayingPlayOffsTournament.m_PlayOffsTournamentSaveData;

            // Setup Eastern Team

            SetupRound(oEasternVisualizers.m_oFirstRound, 
                l_oTournamentData[BasketTeam.eConference.EASTERN, 1].ToList(),
                0
                );
            
            SetupRound(oEasternVisualizers.m_oSecondRound, 
                l_oTournamentData[BasketTeam.eConference.EASTERN, 2].ToList(),
                0
            );
            
            SetupRound(oEasternVisualizers.m_oThirdRound, 
                l_oTournamentData[BasketTeam.eConference.EASTERN, 2].ToList(),
                0
            );
            
            // Setup Western Team
            
            SetupRound(oWesternVisualizers.m_oFirstRound, 
                l_oTournamentData[BasketTeam.eConference.WESTERN, 1].ToList(),
                0
            );
            
            SetupRound(oWesternVisualizers.m_oSecondRound, 
                l_oTournamentData[BasketTeam.eConference.WESTERN, 2].ToList(),
                0
            );
            
            SetupRound(oWesternVisualizers.m_oThirdRound, 
                l_oTournamentData[BasketTeam.eConference.WESTERN, 2].ToList(),
                0
            );
        }



        /// <summary>
        /// An empty bracket turns every slot into TBC. Otherwise bracket needs at least
        /// visualizers.Length ids. Slot i reads match i/2, so for i = 3 it uses match 1 and, being
        /// odd, shows B's first score ahead of A's. A nonzero id with a null or empty match list
        /// leaves the slot untouched.
        /// </summary>
        public void SetUpPlayOffsRound(SelectTeamElement[] visualizers , List<int> bracket, int iSelfPlayingId, List<PlayOffsMatchUp> oMatches, int iPlayOffsRound = -1)
        {
            // Passed as the second team argument, so each slot is given no opposing team record.
            const BasketTeamRecord l_oDefaultTeam = null;
            
            if (bracket.Count == 0)
            {
                foreach (SelectTeamElement visualizer in visualizers)
                {
                    visualizer.setupTBC();
                }
                
                return;
            }
            
            for (int i = 0 ; i < visualizers.Length; i++)
            {
                int iTeamId = bracket[i];
                BasketTeam oTeam = m_oBasketTeamManager.getTeam(iTeamId);
                

                if (iTeamId == 0)
                {
                    visualizers[i].setupTBC();
                }
                else if (!oMatches.IsNullOrEmpty())
                {
                    PlayOffsMatchUp oPlayOffsMatchUp = oMatches[i/2];
                    int iTeamAScore = i % 2 == 0 ? oPlayOffsMatchUp.m_iTeamAScores.First : oPlayOffsMatchUp.m_iTeamBScores.First;
                    int iTeamBScore = i % 2 == 0 ? oPlayOffsMatchUp.m_iTeamBScores.First : oPlayOffsMatchUp.m_iTeamAScores.First;
                    // If the id is player A's (the Second item of the pair), A's flag (the First
                    // item) is used; any other id takes B's flag.
                    bool bIsPlayer = iTeamId == oPlayOffsMatchUp.m_oPlayerAdata.Second ? oPlayOffsMatchUp.m_oPlayerAdata.First : oPlayOffsMatchUp.m_oPlayerBdata.First;
                    // The highlight is kept only when this round is the tournament's current round
                    // state. The default of -1 is compared like any other value.
                    if(iPlayOffsRound != SceneSingleton<PlayOffsManager>.Instance.PlayingPlayOffsTournament.m_iPlayOffsRoundState)
                    {
                        bIsPlayer = false;
                    }

                    visualizers[i].setBracketVisualizer(oTeam, l_oDefaultTeam,0, iTeamAScore, iTeamBScore, bIsPlayer).WithOutPosition().NameAsInitials();
                }
            }
        }

        /// <summary>
        /// Slots and aoBracket are read in parallel, so aoBracket needs at least as many entries as
        /// there are slots. Each nonzero team gets its seed label by slot index; for example, slot
        /// 2 shows 4.
        /// </summary>
        private void SetUpPlayOffsClassifieds(SelectTeamElement[] visualizers, int[] aoBracket)
        {
            for (int i = 0 ; i < visualizers.Length; i++)
            {
                SelectTeamElement visualizer = visualizers[i];

                if (aoBracket[i] == 0)
                {
                    visualizer.setupTBC();
                }
                else
                {
                    BasketTeam l_oBasketTeam = m_oBasketTeamManager.getTeam(aoBracket[i]);
                    visualizer.setPlayInClassified(l_oBasketTeam, m_iPlayOffsFirstRoundPositions[i]);
                }
            }
        }

        /// <summary>
        /// An empty bracket turns every slot into TBC. Every nonzero id must appear in iPositions,
        /// because IndexOf returns -1 otherwise and the table lookup then throws. A team with no
        /// non-null match naming it on either side leaves its slot unchanged.
        /// </summary>
        private void SetUpInSeasonRound(SelectTeamElement[] visualizers, List<int> bracket, SeasonMatch[] seasonMatches, int[] iPositions)
        {
            if (bracket.Count == 0)
            {
                foreach (SelectTeamElement visualizer in visualizers)
                {
                    visualizer.setupTBC();
                }
                
                return;
            }
            
            for (int i = 0 ; i < visualizers.Length; i++)
            {
                int teamId = bracket[i];
                BasketTeam oTeam = m_oBasketTeamManager.getTeam(teamId);

                if (teamId == 0)
                {
                    visualizers[i].setupTBC();
                }
                else
                {
                    int iPlayOffsRecordIndex = Array.IndexOf(iPositions, teamId);
                    // For example, a West team at index 6 of the combined list gets position 2.
                    int iBracketPosition = m_InSeasonBracketPositions[iPlayOffsRecordIndex];

                    SeasonMatch seasonMatch = seasonMatches.Where(match => match != null).FirstOrDefault(match => match.m_iTeamAId == teamId || match.m_iTeamBId == teamId);

                    if (seasonMatch != null)
                    {
                        visualizers[i].setInSeasonBracket(oTeam, seasonMatch, iBracketPosition).NameAsInitials();
                    }
                }
            }
        }

        /// <summary>
        /// An empty bracket turns every slot into TBC. Otherwise each nonzero id is drawn with no
        /// opponent and scores of -1, and id 0 becomes TBC.
        /// </summary>
        private void SetupRound(SelectTeamElement[] visualizers, List<int> bracket, int iSelfPlayingId)
        {
            if (bracket.Count == 0)
            {
                foreach (SelectTeamElement visualizer in visualizers)
                {
                    BasketTeam oTeam = m_oBasketTeamManager.getTeam(0);
                    visualizer.setupTBC();
                }
                
                return;
            }
            
            for (int i = 0; i < visualizers.Length; i++)
            {
                int iTeamId = bracket[i];
                BasketTeam oTeam = m_oBasketTeamManager.getTeam(iTeamId);

                if (iTeamId == 0)
                {
                    visualizers[i].setupTBC();
                }
                else
                {
                    visualizers[i].setBracketVisualizer(oTeam, null, 0, -1, -1).NameAsInitials();
                }
            }
        }
        

        /// <summary>
        /// Unlike the other helpers, an empty bracket returns without touching the slots, so they
        /// keep whatever they showed before.
        /// </summary>
        private void SetUpPlayInDraw(SelectTeamElement[] visualizers , List<int> bracket, int iSelfPlayingId)
        {
            if (bracket.Count == 0)
            {
                return;
            }
            for (int i = 0; i < visualizers.Length; i++)
            {
                int iTeamId = bracket[i];

                if (iTeamId == 0)
                {
                    visualizers[i].setupTBC();
                }
                else
                {
                    BasketTeam oTeam = m_oBasketTeamManager.getTeam(iTeamId);
                    visualizers[i].setInSeasonDrawVisualizer(oTeam).NameAsInitials();
                }
            }
        }
        
        /// <summary>
        /// A null knockout, or either side still 0, shows TBC. Otherwise the scores are oriented to
        /// the shown team: if it is player A, A's first score comes first, and if not, B's does.
        /// The team must be in basketTeamRecords, because an index of -1 makes the table lookup
        /// throw. For example, order index 3 gives seed 5.
        /// </summary>
        private void SetUpPlayOffsFinals(SelectTeamElement oVisualizer, SeasonPlayOffsTournamentSaveData.SeasonPlayOffsKnockOut oBracket, int iPlayingTeamID, int[] basketTeamRecords)
        {
            if (oBracket == null)
            {
                oVisualizer.setupTBC();
                return;
            }
            
            if (oBracket.m_iPlayerAID == 0 || oBracket.m_iPlayerBID == 0)
            {
                oVisualizer.setupTBC();
                return;
            }
            
            int iTeamAScore = iPlayingTeamID == oBracket.m_iPlayerAID ? oBracket.m_iTeamAScores.First : oBracket.m_iTeamBScores.First;
            int iTeamBScore = iPlayingTeamID == oBracket.m_iPlayerAID ? oBracket.m_iTeamBScores.First : oBracket.m_iTeamAScores.First;

            BasketTeam oBasketTeam = m_oBasketTeamManager.getTeam(iPlayingTeamID);

            int iBracketPosition = m_iPlayOffsFirstRoundPositions[Array.IndexOf(basketTeamRecords, iPlayingTeamID)];
            oVisualizer.setSeasonPlayOffsBracket(oBasketTeam, iTeamAScore, iTeamBScore, iBracketPosition);
        }
        
        /// <summary>
        /// Each pair of slots shares knockout i/2. A null knockout, or either side still 0, puts
        /// both of that knockout's slots into TBC. For example, slot 5 reads knockout 2, shows
        /// player B, and puts B's first score ahead of A's. Every shown id must be in
        /// basketTeamRecords so the seed lookup stays in range.
        /// </summary>
        private void SetUpPlayOffsBracket(SelectTeamElement[] aoVisualizers, SeasonPlayOffsTournamentSaveData.SeasonPlayOffsKnockOut[] aoBracket, int[] basketTeamRecords)
        {
            for (int i = 0; i < aoVisualizers.Length; i++)
            {
                int iIndex = i / 2;
                SeasonPlayOffsTournamentSaveData.SeasonPlayOffsKnockOut l_oPlayOffsKnockOut = aoBracket[iIndex];

                if (l_oPlayOffsKnockOut == null || l_oPlayOffsKnockOut.m_iPlayerAID == 0 || l_oPlayOffsKnockOut.m_iPlayerBID == 0)
                {
                    aoVisualizers[i].setupTBC();
                }
                else
                {
                    bool bLeft = i % 2 == 0;
                    int iTeamId = (bLeft ? l_oPlayOffsKnockOut.m_iPlayerAID : l_oPlayOffsKnockOut.m_iPlayerBID);
                    int iTeamAScore = (bLeft ? l_oPlayOffsKnockOut.m_iTeamAScores.First : l_oPlayOffsKnockOut.m_iTeamBScores.First);
                    int iTeamBScore = (bLeft ? l_oPlayOffsKnockOut.m_iTeamBScores.First : l_oPlayOffsKnockOut.m_iTeamAScores.First);
                    
                    BasketTeam oBasketTeam = m_oBasketTeamManager.getTeam(iTeamId);

                    int iBracketPosition = m_iPlayOffsFirstRoundPositions[Array.IndexOf(basketTeamRecords, iTeamId)];
                    aoVisualizers[i].setSeasonPlayOffsBracket(oBasketTeam, iTeamAScore, iTeamBScore, iBracketPosition);
                }
            }
        }

        /// <summary>
        /// Each pair of slots shares match i/2, with side A on even slots and side B on odd ones,
        /// and each slot's own score comes first. A null match, or one with a side still 0, shows
        /// TBC.
        /// </summary>
        private void SetUpPlayInBracket(SelectTeamElement[] visualizers, SeasonMatch[] aoBracket, BasketTeamRecord[] basketTeamRecords)
        {
            for (int i = 0; i < visualizers.Length; i++)
            {
                int iIndex = i / 2;
                int iTeamID;

                SeasonMatch l_seasonMatch = aoBracket[iIndex];

                if (l_seasonMatch == null)
                {
                    visualizers[i].setupTBC();
                }
                else if (l_seasonMatch.m_iTeamAId == 0 || l_seasonMatch.m_iTeamBId == 0)
                {
                    visualizers[i].setupTBC();
                }
                else
                {
                    iTeamID = (i % 2 == 0 ? l_seasonMatch.m_iTeamAId : l_seasonMatch.m_iTeamBId);
                    int iTeamAScore = (i % 2 == 0 ? l_seasonMatch.m_iTeamAScore : l_seasonMatch.m_iTeamBScore);
                    int iTeamBScore = (i % 2 == 0 ? l_seasonMatch.m_iTeamBScore : l_seasonMatch.m_iTeamAScore);

                    // The record array must hold no null entries before the match, because the
                    // lambda reads a field from each record it checks.
                    BasketTeamRecord l_oBasketTeamRecord = basketTeamRecords.FirstOrDefault(record => record.m_iPlayingTeamID == iTeamID);
                    BasketTeam l_oBasketTeam = m_oBasketTeamManager.getTeam(iTeamID);

                    // The index is zero-based, so one is added. A record at index 6 shows position
                    // 7, and a team with no record gives -1 + 1 = 0 when the array has no null
                    // entries.
                    int iPosition = Array.IndexOf(basketTeamRecords, l_oBasketTeamRecord);
                    iPosition += 1;

                    visualizers[i].setPlayInVisualizer(l_oBasketTeam, l_oBasketTeamRecord, iPosition, iTeamAScore, iTeamBScore);
                }
            }
        }
    }
}
