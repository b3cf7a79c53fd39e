namespace bounce
{
    /// <summary>
    /// Values of SeasonTournament.GetPlayOffsState, which SeasonPlayOffs sets to 1 at the first
    /// round and raises by one per round: first round, second round, conference finals, finals.
    /// </summary>
    public enum eSeasonTournamentPlayOffsState
    {
        Final1 = 1,
        Final2,
        Final3,
        True_Final,
    }
}
