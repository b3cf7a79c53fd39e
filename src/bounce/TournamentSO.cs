/*
 * Holds the saved state of one season for the player's team: win/loss records split by conference,
 * an in-season group tournament with quarterfinal, semifinal and final stages, a play-in, and
 * playoff series that run to four wins. SeasonTournament is the root object, and most of its
 * members read or write the nested save data. Those members pick the eastern or western copy by
 * comparing m_ePlayingConference with a self/other flag. Playoff rounds must be filled by the
 * SetUp methods before SimulateRoundStep or SavePlayOffsGame touch them. The player's own series
 * only advances through recorded games, while every other series is advanced by random simulation.
 * TournamentSO is an abstract ScriptableObject base for strategies that create a tournament,
 * initialise empty data and mark matches completed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Serialization;

namespace bounce
{
/// <summary>
/// Root save object for one season played by the team in m_iPlayingTeamID. Most properties below
/// are thin views into the nested save data that choose the eastern or western copy from
/// m_ePlayingConference.
/// </summary>
[System.Serializable]
public class SeasonTournament
{
    /// <summary>
    /// Stays at -2 until a team is assigned. The record lookups match against this ID, so with the
    /// default they find nothing unless a record carries -2.
    /// </summary>
    public int m_iPlayingTeamID = -2;
    public int m_iPlayingGameIndex = 1;


    /// <summary>
    /// -1 is the fresh state, for which GetStateString reports "New" instead of reading the team
    /// record.
    /// </summary>
    public int m_iSeasonTournamentState = -1;
    public eSeasonTournamentState m_eSeasonTournamentState;

    public eSeasonSubState m_eSeasonTournamentSubState;

    public PlayerSimulationData m_oSimulationData = new PlayerSimulationData();


    /// <summary>
    /// Unity's FormerlySerializedAs lets serialized data stored under the listed name load into
    /// this field.
    /// </summary>
    [FormerlySerializedAs("m_oMatchSettingsSaveData")]
    public MatchSettingsSaveData oSeasonMatchSettingsSaveData = new MatchSettingsSaveData();

    /// <summary>
    /// The capacity of 82 only preallocates storage, and the list still grows past it.
    /// </summary>
    public List<SeasonMatch> m_oSeasonMatches = new List<SeasonMatch>(82);


    public InSeasonTournamentSaveData m_oPlayingSeasonTournamentSaveData = new InSeasonTournamentSaveData();

    /// <summary>
    /// Playoff series and counters, read and written straight through the GetPlayOffs* properties.
    /// </summary>
    [FormerlySerializedAs("m_oPlayingPlayOffTournamentSaveData")]
    public SeasonPlayOffsTournamentSaveData mOPlayingSeasonPlayOffTournamentSaveData = new SeasonPlayOffsTournamentSaveData();

    /// <summary>
    /// Play-in brackets, read through PlayInBracket.
    /// </summary>
    public PlayInTournamentSaveData m_sPlayInTournament = new PlayInTournamentSaveData();

    public List<eSeasonNotificationType> m_oPendingSeasonNotificationTypes = new List<eSeasonNotificationType>();

    public BasketTeam.eConference m_ePlayingConference;

    public int[] m_iSelfInSeasonTournamentGroup = new int[5];

    public bool m_bHasClassifiedToInSeasonQuarters = false;

    public bool m_bHasClassifiedToInSeasonSemiFinals = false;

    public bool m_bHasClassifiedToInSeasonFinals = false;

    public bool m_bHasWonTheSeason = false;

    public int m_iOwedVictories = 0;

    public int m_iOwedDefeats = 0;

    /// <summary>
    /// Returns the same object as oSeasonMatchSettingsSaveData, and the setter replaces that
    /// reference rather than copying its contents.
    /// </summary>
    public MatchSettingsSaveData SeasonMatchSetting
    {
        get { return oSeasonMatchSettingsSaveData; }
        set { oSeasonMatchSettingsSaveData = value; }
    }

    /// <summary>
    /// GetSelfTeamRecord and GetTeamRecord call FirstOrDefault on both arrays, so both must be
    /// assigned. The western array is searched first.
    /// </summary>
    public BasketTeamRecord[] m_oWesternBasketTeamRecords;
    public BasketTeamRecord[] m_oEasternBasketTeamRecords;

    /// <summary>
    /// Looks for m_iPlayingTeamID among the western records and falls back to the eastern ones
    /// through ??. It returns null if neither array holds the ID.
    /// </summary>
    public BasketTeamRecord GetSelfTeamRecord()
    {
        return m_oWesternBasketTeamRecords.FirstOrDefault(record => record.m_iPlayingTeamID == this.m_iPlayingTeamID) ??
               m_oEasternBasketTeamRecords.FirstOrDefault(record => record.m_iPlayingTeamID == this.m_iPlayingTeamID);
    }

    /// <summary>
    /// Same two-array lookup as GetSelfTeamRecord, for any team ID.
    /// </summary>
    public BasketTeamRecord GetTeamRecord(int iTeamID)
    {
        return m_oWesternBasketTeamRecords.FirstOrDefault(record => record.m_iPlayingTeamID == iTeamID) ??
               m_oEasternBasketTeamRecords.FirstOrDefault(record => record.m_iPlayingTeamID == iTeamID);
    }

    /// <summary>
    /// Once the state leaves -1, this dereferences the self record twice, so a record for
    /// m_iPlayingTeamID must exist. For example, 12 wins and 5 losses give "12 / 5".
    /// </summary>
    public string GetStateString()
    {
        if (m_iSeasonTournamentState == -1)
            return "New";

        return GetSelfTeamRecord().m_iVictories + " / " + GetSelfTeamRecord().m_iLoses;
    }

    /// <summary>
    /// Group slots 0–2 hold the western conference. Concatenating three five-team groups gives a
    /// new list of 15 IDs in group order.
    /// </summary>
    public List<int> GetWesternTeamSeasonGroups()
    {
        return this.m_oPlayingSeasonTournamentSaveData.m_sInSeasonTournamentGroups[0].TournamentGroup
            .Concat(this.m_oPlayingSeasonTournamentSaveData.m_sInSeasonTournamentGroups[1].TournamentGroup)
            .Concat(this.m_oPlayingSeasonTournamentSaveData.m_sInSeasonTournamentGroups[2].TournamentGroup).ToList();
    }

    /// <summary>
    /// Eastern counterpart, built the same way from group slots 3–5.
    /// </summary>
    public List<int> GetEasternTeamSeasonGroups()
    {
        return this.m_oPlayingSeasonTournamentSaveData.m_sInSeasonTournamentGroups[3].TournamentGroup
            .Concat(this.m_oPlayingSeasonTournamentSaveData.m_sInSeasonTournamentGroups[4].TournamentGroup)
            .Concat(this.m_oPlayingSeasonTournamentSaveData.m_sInSeasonTournamentGroups[5].TournamentGroup).ToList();
    }

    /// <summary>
    /// Returns the stored array itself, so writes through the result change the save data.
    /// </summary>
    public int[] GetWesternQuarterFinalsTeams()
    {
        return this.m_oPlayingSeasonTournamentSaveData.m_iInSeasonQuarterFinalsWest;
    }

    public int[] GetEasternQuarterFinalsTeams()
    {
        return this.m_oPlayingSeasonTournamentSaveData.m_iInSeasonQuarterFinalsEast;
    }

    /// <summary>
    /// The test bSelf != bIsEastern picks the western matches. For an eastern player, true gives
    /// east and false gives west, and for a western player it is the reverse. In effect, true means
    /// the player's own conference and false the other one.
    /// </summary>
    public SeasonMatch[] QuarterSeasonBracketGames(bool bSelf)
    {
        var bIsEastern = m_ePlayingConference == BasketTeam.eConference.EASTERN;

        if (bSelf != bIsEastern)
        {
            return this.m_oPlayingSeasonTournamentSaveData.m_iInSeasonQuarterFinalsWestMatches;
        }
        else
        {
            return this.m_oPlayingSeasonTournamentSaveData.m_iInSeasonQuarterFinalsEastMatches;
        }
    }

    /// <summary>
    /// iRound: 1 Quarters, 2 Semi Finals, 3 Finals
    /// </summary>
    /// <exception cref="ArgumentOutOfRangeException"></exception>
    public SeasonMatch[] InSeasonBrackets(int iRound = 0, BasketTeam.eConference eConference = BasketTeam.eConference.EASTERN)
    {
        // The default iRound of 0 falls to the throw, so callers must pass 1, 2 or 3. Round 3
        // ignores eConference because both conferences share one final.
        var bIsEastern = eConference == BasketTeam.eConference.EASTERN;
        switch (iRound)
        {
            case 1:
                return bIsEastern
                    ? this.m_oPlayingSeasonTournamentSaveData.m_iInSeasonQuarterFinalsEastMatches
                    : this.m_oPlayingSeasonTournamentSaveData.m_iInSeasonQuarterFinalsWestMatches;
            case 2:
                return bIsEastern
                    ? this.m_oPlayingSeasonTournamentSaveData.m_iInSeasonSemiFinalEastMatches
                    : this.m_oPlayingSeasonTournamentSaveData.m_iInSeasonSemiFinalsWestMatches;
            case 3:
                return this.m_oPlayingSeasonTournamentSaveData.m_iInSeasonFinalMatch;
            default:
                throw new ArgumentOutOfRangeException(nameof(iRound), iRound, null);
        }
    }

    /// <summary>
    /// Uses the same own/other selection as QuarterSeasonBracketGames and returns a one-element
    /// semifinal match array.
    /// </summary>
    public SeasonMatch[] SemiFinalsSeasonGame(bool bSelf)
    {
        var bIsEastern = m_ePlayingConference == BasketTeam.eConference.EASTERN;

        if (bSelf != bIsEastern)
        {
            return this.m_oPlayingSeasonTournamentSaveData.m_iInSeasonSemiFinalsWestMatches;
        }

        return this.m_oPlayingSeasonTournamentSaveData.m_iInSeasonSemiFinalEastMatches;
    }

    /// <summary>
    /// Reads and writes slot 0 of the one-element final match array.
    /// </summary>
    public SeasonMatch FinalsSeasonGame
    {
        get => this.m_oPlayingSeasonTournamentSaveData.m_iInSeasonFinalMatch[0];
        set => this.m_oPlayingSeasonTournamentSaveData.m_iInSeasonFinalMatch[0] = value;
    }

    public int[] WesternSemiFinals
    {
        get => this.m_oPlayingSeasonTournamentSaveData.m_iInSeasonSemiFinalsWest;
        set => this.m_oPlayingSeasonTournamentSaveData.m_iInSeasonSemiFinalsWest = value;
    }

    public int[] EasternSemiFinals
    {
        get => this.m_oPlayingSeasonTournamentSaveData.m_iInSeasonSemiFinalsEast;
        set => this.m_oPlayingSeasonTournamentSaveData.m_iInSeasonSemiFinalsEast = value;
    }

    public int[] InSeasonFinals
    {
        get => this.m_oPlayingSeasonTournamentSaveData.m_iInSeasonFinal;
        set => this.m_oPlayingSeasonTournamentSaveData.m_iInSeasonFinal = value;
    }

    /// <summary>
    /// Read/write pass-through to the playoff state. The same field chooses the round (1–4) that
    /// SavePlayOffsGame records into.
    /// </summary>
    public int GetPlayOffsState
    {
        get => this.mOPlayingSeasonPlayOffTournamentSaveData.m_iPlayOffsState;
        set => this.mOPlayingSeasonPlayOffTournamentSaveData.m_iPlayOffsState = value;
    }

    public int GetPlayOffsGamesCount
    {
        get => this.mOPlayingSeasonPlayOffTournamentSaveData.m_iPlayOffsGamesCount;
        set => this.mOPlayingSeasonPlayOffTournamentSaveData.m_iPlayOffsGamesCount = value;
    }

    public int GetPlayOffsVictories
    {
        get => this.mOPlayingSeasonPlayOffTournamentSaveData.m_iVictoriesInPlayOffs;
        set => this.mOPlayingSeasonPlayOffTournamentSaveData.m_iVictoriesInPlayOffs = value;
    }

    public int GetPlayOffsLoses
    {
        get => this.mOPlayingSeasonPlayOffTournamentSaveData.m_iLosesInPlayOffs;
        set => this.mOPlayingSeasonPlayOffTournamentSaveData.m_iLosesInPlayOffs = value;
    }

    /// <summary>
    /// The conference is chosen in two steps. First, bSelf picks the player's conference (true) or
    /// the opposite one (false). Then, if bByConference is set, that choice is discarded and
    /// eConference is used. For example, a western player passing bSelf false and bByConference
    /// false gets the eastern bracket.
    /// </summary>
    public SeasonMatch[] PlayInBracket(bool bSelf = false, int iRound = 0, bool bByConference = false, BasketTeam.eConference eConference = BasketTeam.eConference.EASTERN)
    {
        bool bIsEastern;
        if (bSelf)
        {
            bIsEastern = m_ePlayingConference == BasketTeam.eConference.EASTERN;
        }
        else
        {
            bIsEastern = m_ePlayingConference != BasketTeam.eConference.EASTERN;
        }

        if (bByConference)
        {
            bIsEastern = eConference == BasketTeam.eConference.EASTERN;
        }

        // Round 1 returns the two-match first-round array and round 2 the one-match second-round
        // array. The default iRound of 0 throws.
        switch (iRound)
        {
            case 1:
                return bIsEastern ? m_sPlayInTournament.m_aoPlayInEastFirstRound : m_sPlayInTournament.m_aoPlayInWestFirstRound;
            case 2:
                return bIsEastern ? m_sPlayInTournament.m_oPlayInEastSecondRound : m_sPlayInTournament.m_oPlayInWestSecondRound;
            default:
                throw new ArgumentOutOfRangeException(nameof(iRound), iRound, null);
        }
    }

    /// <summary>
    /// Getter and setter both follow m_ePlayingConference, so reading a value and assigning it back
    /// touches the same conference array.
    /// </summary>
    public int[] SelfInSeasonQuarterBracket
    {
        get => m_ePlayingConference == BasketTeam.eConference.EASTERN
            ? m_oPlayingSeasonTournamentSaveData.m_iInSeasonQuarterFinalsEast
            : m_oPlayingSeasonTournamentSaveData.m_iInSeasonQuarterFinalsWest;
        set
        {
            if (m_ePlayingConference == BasketTeam.eConference.EASTERN)
                m_oPlayingSeasonTournamentSaveData.m_iInSeasonQuarterFinalsEast = value;
            else
                m_oPlayingSeasonTournamentSaveData.m_iInSeasonQuarterFinalsWest = value;
        }
    }

    /// <summary>
    /// Mirror of SelfInSeasonQuarterBracket: an eastern player reads and writes the western array,
    /// and any other player the eastern one.
    /// </summary>
    public int[] OtherInSeasonQuarterBracket
    {
        get => m_ePlayingConference != BasketTeam.eConference.EASTERN
            ? m_oPlayingSeasonTournamentSaveData.m_iInSeasonQuarterFinalsEast
            : m_oPlayingSeasonTournamentSaveData.m_iInSeasonQuarterFinalsWest;
        set
        {
            if (m_ePlayingConference == BasketTeam.eConference.EASTERN)
                m_oPlayingSeasonTournamentSaveData.m_iInSeasonQuarterFinalsWest = value;
            else
                m_oPlayingSeasonTournamentSaveData.m_iInSeasonQuarterFinalsEast = value;
        }
    }

    /// <summary>
    /// Semifinal counterpart of SelfInSeasonQuarterBracket, using the two-team semifinal arrays.
    /// </summary>
    public int[] SelfInSeasonSemisBracket
    {
        get => m_ePlayingConference == BasketTeam.eConference.EASTERN
            ? m_oPlayingSeasonTournamentSaveData.m_iInSeasonSemiFinalsEast
            : m_oPlayingSeasonTournamentSaveData.m_iInSeasonSemiFinalsWest;
        set
        {
            if (m_ePlayingConference == BasketTeam.eConference.EASTERN)
                m_oPlayingSeasonTournamentSaveData.m_iInSeasonSemiFinalsEast = value;
            else
                m_oPlayingSeasonTournamentSaveData.m_iInSeasonSemiFinalsWest = value;
        }
    }

    /// <summary>
    /// Mirror of SelfInSeasonSemisBracket for the opposite conference.
    /// </summary>
    public int[] OtherInSeasonSemisBracket
    {
        get => m_ePlayingConference != BasketTeam.eConference.EASTERN
            ? m_oPlayingSeasonTournamentSaveData.m_iInSeasonSemiFinalsEast
            : m_oPlayingSeasonTournamentSaveData.m_iInSeasonSemiFinalsWest;
        set
        {
            if (m_ePlayingConference == BasketTeam.eConference.EASTERN)
                m_oPlayingSeasonTournamentSaveData.m_iInSeasonSemiFinalsWest = value;
            else
                m_oPlayingSeasonTournamentSaveData.m_iInSeasonSemiFinalsEast = value;
        }
    }

    /// <summary>
    /// Self with western gives slots 0–2, self with eastern gives slots 3–5, and bSelf false flips
    /// the choice. ToArray builds a new array, but its entries are the same group objects held in
    /// the save data.
    /// </summary>
    public InSeasonTournamentGroup[] GetConferenceTournamentGroups(bool bSelf)
    {
        bool bIsWestern = m_ePlayingConference == BasketTeam.eConference.WESTERN;
        if (bSelf != bIsWestern)
        {
            return m_oPlayingSeasonTournamentSaveData.m_sInSeasonTournamentGroups.Skip(3).Take(3).ToArray();
        }
        else
        {
            return m_oPlayingSeasonTournamentSaveData.m_sInSeasonTournamentGroups.Take(3).ToArray();
        }
    }

    public int InSeasonFinalsWinner
    {
        get => this.m_oPlayingSeasonTournamentSaveData.m_iInSeasonFinalsWinner;
        set => this.m_oPlayingSeasonTournamentSaveData.m_iInSeasonFinalsWinner = value;
    }
}



/// <summary>
/// The array sizes fix the bracket shape: six five-team groups; per conference, four
/// quarterfinalists with two matches and two semifinalists with one match; and two finalists with
/// one final match.
/// </summary>
[System.Serializable]
public class InSeasonTournamentSaveData
{
    public int m_iInSeasonFinalsWinner;

    public int m_iInSeasonCPURound;

    /// <summary>
    /// Every reader in SeasonTournament treats indices 0–2 as western groups and 3–5 as eastern.
    /// </summary>
    public InSeasonTournamentGroup[] m_sInSeasonTournamentGroups = new InSeasonTournamentGroup[6];


    public int[] m_iInSeasonQuarterFinalsWest = new int[4];
    public SeasonMatch[] m_iInSeasonQuarterFinalsWestMatches = new SeasonMatch[2];


    public int[] m_iInSeasonQuarterFinalsEast = new int[4];
    public SeasonMatch[] m_iInSeasonQuarterFinalsEastMatches = new SeasonMatch[2];


    public int[] m_iInSeasonSemiFinalsWest = new int[2];
    public SeasonMatch[] m_iInSeasonSemiFinalsWestMatches = new SeasonMatch[1];


    public int[] m_iInSeasonSemiFinalsEast = new int[2];
    public SeasonMatch[] m_iInSeasonSemiFinalEastMatches = new SeasonMatch[1];


    public int[] m_iInSeasonFinal = new int[2];
    public SeasonMatch[] m_iInSeasonFinalMatch = new SeasonMatch[1];
}

/// <summary>
/// Each conference's play-in has a two-match first round and a one-match second round, each kept as
/// a SeasonMatch array.
/// </summary>
[System.Serializable]
public class PlayInTournamentSaveData
{
    public int m_iPlayInGamesCount;

    public int m_iVictoriesInPlayIn;

    public int[] m_iClassifiedWestTeam = new int[8];

    public int[] m_iClassifiedEastTeam = new int[8];

    public SeasonMatch[] m_aoPlayInWestFirstRound = new SeasonMatch[2];

    public SeasonMatch[] m_aoPlayInEastFirstRound = new SeasonMatch[2];

    public SeasonMatch[] m_oPlayInWestSecondRound = new SeasonMatch[1];

    public SeasonMatch[] m_oPlayInEastSecondRound = new SeasonMatch[1];

    public int m_iPlayInStartPosition = -1;
}

/// <summary>
/// Each conference plays four series, then two, then one, and the two survivors meet in
/// m_oSeasonFinals. Round numbers 1–4 in SimulateRoundStep and SavePlayOffsGame follow that order.
/// </summary>
[System.Serializable]
public class SeasonPlayOffsTournamentSaveData
{
    /// <summary>
    /// In a newly constructed object, the first- and second-round slots are null entries until
    /// SetUpFirstRound and SetUpSecondRound fill them. The third-round and finals series exist from
    /// construction.
    /// </summary>
    public SeasonPlayOffsKnockOut[] m_aoWesternFirstRound = new SeasonPlayOffsKnockOut[4];
    public SeasonPlayOffsKnockOut[] m_aoWesternSecondRound = new SeasonPlayOffsKnockOut[2];
    public SeasonPlayOffsKnockOut m_oWesternThridRound = new();

    public SeasonPlayOffsKnockOut[] m_aoEasternFirstRound = new SeasonPlayOffsKnockOut[4];
    public SeasonPlayOffsKnockOut[] m_aoEasternSecondRound = new SeasonPlayOffsKnockOut[2];
    public SeasonPlayOffsKnockOut m_oEasternThridRound = new();

    public SeasonPlayOffsKnockOut m_oSeasonFinals = new SeasonPlayOffsKnockOut();


    public int[] m_iClassifiedWestTeamInOrder = new int[8];

    public int[] m_iClassifiedEastTeamInOrder = new int[8];

    public int m_iPlayOffsGamesCount;

    public int m_iVictoriesInPlayOffs;

    public int m_iLosesInPlayOffs;

    public int m_iPlayOffsState;


    /// <summary>
    /// One series between team IDs m_iPlayerAID and m_iPlayerBID. Each score pair keeps series wins
    /// in First and accumulated points in Second. The series ends when either side reaches four
    /// wins.
    /// </summary>
    [System.Serializable]
    public class SeasonPlayOffsKnockOut
    {
        /// <summary>
        /// Counts the games played through SimulateNextRound.
        /// </summary>
        public int m_iRound;
        public int m_iPlayerAID;
        public int m_iPlayerBID;
        public Pair<int, int> m_iTeamAScores;
        public Pair<int, int> m_iTeamBScores;

        public SeasonPlayOffsKnockOut()
        {
        }

        public SeasonPlayOffsKnockOut(int iPlayerAID, int iPlayerBID)
        {
            this.m_iPlayerAID = iPlayerAID;
            this.m_iPlayerBID = iPlayerBID;
        }

        public bool IsMatchOver()
        {
            return m_iTeamAScores.First == 4 || m_iTeamBScores.First == 4;
        }

        /// <summary>
        /// Checks only team A, so while the series is still running it returns m_iPlayerBID. Call
        /// it after IsMatchOver returns true.
        /// </summary>
        public int GetWinner()
        {
            return m_iTeamAScores.First == 4 ? m_iPlayerAID : m_iPlayerBID;
        }

        /// <summary>
        /// bVictory is from the point of view of iSelfID. If self is team A, a win goes to A.
        /// Otherwise a win goes to B and a loss to A, which also covers an iSelfID matching neither
        /// side. For example, if self is B and wins 105–98, B's First rises by 1, A's Second by 98
        /// and B's Second by 105.
        /// </summary>
        public void RegisterPlayerGame(bool bVictory, int iSelfID, int iTeamAPoints, int iTeamBPoints)
        {
            if (iSelfID == m_iPlayerAID)
            {
                if (bVictory)
                    m_iTeamAScores.First += 1;
                else
                    m_iTeamBScores.First += 1;
            }
            else if (bVictory)
            {
                m_iTeamBScores.First += 1;
            }
            else
            {
                m_iTeamAScores.First += 1;
            }

            // Rebuilding both pairs keeps the win counts set above and adds this game's points for
            // each team.
            m_iTeamAScores = new Pair<int, int>(m_iTeamAScores.First, m_iTeamAScores.Second + iTeamAPoints);
            m_iTeamBScores = new Pair<int, int>(m_iTeamBScores.First, m_iTeamBScores.Second + iTeamBPoints);
        }

        /// <summary>
        /// Rejects any series that contains iPlayinId, so the tracked team's series never advances
        /// by simulation and moves only through RegisterPlayerGame.
        /// </summary>
        public bool CanSimulate(int iPlayinId)
        {
            return m_iPlayerAID != iPlayinId && m_iPlayerBID != iPlayinId && !IsMatchOver();
        }

        public void SimulateNextRound()
        {
            if (IsMatchOver())
                return;

            // Unity's integer Random.Range excludes its upper bound, so each side scores 80–149.
            int iTeamAPoints = UnityEngine.Random.Range(80, 150);
            int iTeamBPoints = UnityEngine.Random.Range(80, 150);

            // Ties are broken toward team A: 120–120 becomes 125–115.
            if (iTeamAPoints == iTeamBPoints)
            {
                iTeamAPoints += 5;
                iTeamBPoints -= 5;
            }

            // The winner gets one series win, and its drawn points are added to its Second.
            if (iTeamAPoints > iTeamBPoints)
            {
                m_iTeamAScores.First++;
                m_iTeamAScores = new Pair<int, int>(m_iTeamAScores.First, m_iTeamAScores.Second + iTeamAPoints);
            }
            else
            {
                m_iTeamBScores.First++;
                m_iTeamBScores = new Pair<int, int>(m_iTeamBScores.First, m_iTeamBScores.Second + iTeamBPoints);
            }

            m_iRound++;
        }
    }


    /// <summary>
    /// Rounds 1–3 step both conferences through SimulateRound, wrapping each single third-round
    /// series in a one-element array. Any other round number does nothing.
    /// </summary>
    public void SimulateRoundStep(int iRound, int iPlayinId, bool simulateAll = false)
    {
        switch (iRound)
        {
            case 1:
                SimulateRound(m_aoWesternFirstRound, m_aoEasternFirstRound, iPlayinId, simulateAll);
                return;
            case 2:
                SimulateRound(m_aoWesternSecondRound, m_aoEasternSecondRound, iPlayinId, simulateAll);
                return;
            case 3:
                SimulateRound(new SeasonPlayOffsKnockOut[] { m_oWesternThridRound }, new SeasonPlayOffsKnockOut[] { m_oEasternThridRound }, iPlayinId, simulateAll);
                return;
            case 4:
                // The finals is a single series, so it is stepped here directly rather than
                // through SimulateRound.
                while (m_oSeasonFinals.CanSimulate(iPlayinId))
                {
                    m_oSeasonFinals.SimulateNextRound();
                    if (!simulateAll)
                        break;
                }
                return;
            default:
                break;
        }
    }

    /// <summary>
    /// Both arrays are walked by the western length, so they must be the same size. With
    /// simulateAll, every eligible series is played out to four wins. Otherwise each eligible
    /// series gets one game, e.g. up to eight games for a first round of four series per side.
    /// </summary>
    private void SimulateRound(SeasonPlayOffsKnockOut[] westernRound, SeasonPlayOffsKnockOut[] easternRound, int iPlayinId, bool simulateAll)
    {
        for (int i = 0; i < westernRound.Length; i++)
        {
            if (simulateAll)
            {
                while (westernRound[i].CanSimulate(iPlayinId))
                {
                    westernRound[i].SimulateNextRound();
                }
                while (easternRound[i].CanSimulate(iPlayinId))
                {
                    easternRound[i].SimulateNextRound();
                }
                continue;
            }
            if (westernRound[i].CanSimulate(iPlayinId))
            {
                westernRound[i].SimulateNextRound();
            }
            if (easternRound[i].CanSimulate(iPlayinId))
            {
                easternRound[i].SimulateNextRound();
            }
        }
    }

    /// <summary>
    /// Pairs consecutive entries, so series i gets teams 2i and 2i+1: indices 0 and 1 meet in
    /// series 0, and 6 and 7 in series 3. Both arrays therefore need eight IDs already in matchup
    /// order. Fresh series objects start with reset scores.
    /// </summary>
    public void SetUpFirstRound(int[] aoWesternTeams, int[] aoEasternTeams)
    {
        for (int i = 0; i < m_aoWesternFirstRound.Length; i++)
        {
            int iCalculation = i * 2;

            m_aoWesternFirstRound[i] = new SeasonPlayOffsKnockOut(aoWesternTeams[iCalculation], aoWesternTeams[iCalculation + 1]);
            m_aoEasternFirstRound[i] = new SeasonPlayOffsKnockOut(aoEasternTeams[iCalculation], aoEasternTeams[iCalculation + 1]);
        }
    }

    /// <summary>
    /// Same consecutive pairing for two series per conference, so each array needs four IDs.
    /// </summary>
    public void SetUpSecondRound(int[] aoWesternTeams, int[] aoEasternTeams)
    {
        for (int i = 0; i < m_aoWesternSecondRound.Length; i++)
        {
            int iCalculation = i * 2;

            m_aoWesternSecondRound[i] = new SeasonPlayOffsKnockOut(aoWesternTeams[iCalculation], aoWesternTeams[iCalculation + 1]);
            m_aoEasternSecondRound[i] = new SeasonPlayOffsKnockOut(aoEasternTeams[iCalculation], aoEasternTeams[iCalculation + 1]);
        }
    }

    /// <summary>
    /// Replaces each conference's single series with a fresh one between entries 0 and 1.
    /// </summary>
    public void SetUpThirdRound(int[] aoWesternTeams, int[] aoEasternTeams)
    {
        m_oWesternThridRound = new SeasonPlayOffsKnockOut(aoWesternTeams[0], aoWesternTeams[1]);
        m_oEasternThridRound = new SeasonPlayOffsKnockOut(aoEasternTeams[0], aoEasternTeams[1]);
    }

    /// <summary>
    /// Unlike the other setup methods, this writes the IDs into the existing finals object, so its
    /// scores and round counter stay as they were.
    /// </summary>
    public void SetUpFinals(int iTeamA, int iTeamB)
    {
        m_oSeasonFinals.m_iPlayerAID = iTeamA;
        m_oSeasonFinals.m_iPlayerBID = iTeamB;
    }

    /// <summary>
    /// bTeamA is passed on as the victory flag relative to iSelfID. m_iPlayOffsState picks the
    /// round: 1 and 2 search the conference's series for one containing iSelfID, 3 takes that
    /// conference's single series, and 4 takes the finals regardless of eConference.
    /// </summary>
    public void SavePlayOffsGame(bool bTeamA, int iSelfID, int iTeamAPoints, int iTeamBPoints, BasketTeam.eConference eConference)
    {
        SeasonPlayOffsKnockOut currentSelf;
        switch (m_iPlayOffsState)
        {
            case 1:
                currentSelf = eConference == BasketTeam.eConference.EASTERN ? m_aoEasternFirstRound.FirstOrDefault(match => match.m_iPlayerAID == iSelfID || match.m_iPlayerBID == iSelfID) :
                    m_aoWesternFirstRound.FirstOrDefault(match => match.m_iPlayerAID == iSelfID || match.m_iPlayerBID == iSelfID);

                break;
            case 2:
                currentSelf = eConference == BasketTeam.eConference.EASTERN ? m_aoEasternSecondRound.FirstOrDefault(match => match.m_iPlayerAID == iSelfID || match.m_iPlayerBID == iSelfID) :
                    m_aoWesternSecondRound.FirstOrDefault(match => match.m_iPlayerAID == iSelfID || match.m_iPlayerBID == iSelfID);

                break;
            case 3:
                currentSelf = eConference == BasketTeam.eConference.EASTERN ? m_oEasternThridRound :
                    m_oWesternThridRound;

                break;
            case 4:
                currentSelf = m_oSeasonFinals;

                break;
            default:
                currentSelf = null;
                break;
        }

        // A null series, from a state outside 1–4 or from no series containing iSelfID, records
        // nothing and only writes a log line.
        if (currentSelf != null)
        {
            currentSelf.RegisterPlayerGame(bTeamA, iSelfID, iTeamAPoints, iTeamBPoints);
            return;
        }

        DebugManager.log("No play offs match found", eLogFlags.TALREFEN);
    }
}

/// <summary>
/// Holds one group's five team IDs. TournamentGroup hands out the stored array itself, so changing
/// its elements changes the group.
/// </summary>
[System.Serializable]
public class InSeasonTournamentGroup
{
    public int[] m_iInSeasonTournamentGroup = new int[5];

    public int[] TournamentGroup
    {
        get => m_iInSeasonTournamentGroup;
        set => m_iInSeasonTournamentGroup = value;
    }
}

/// <summary>
/// Abstract ScriptableObject base for season tournament strategies. Subclasses create a tournament
/// for a playing team, initialise empty data from optional initialization data, and handle a
/// completed match state.
/// </summary>
public abstract class TournamentSO : ScriptableObject, ISeasonTournamentStrategy
{
    public abstract void CreateTournament(int iPlayingTeamID);

    public abstract void InitializateNewTournamentEmptyData(ITournamentInitializationStrategyData mData = null);

    public abstract void MarkMatchAsCompleted(MatchState oMatchState);
}
}
