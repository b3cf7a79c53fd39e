namespace bounce
{
    /// <summary>
    /// What an achievement rewards. The first group counts a saved total (Achievement.getProgress)
    /// against the requirement; the second completes on the match or menu event of that name.
    /// </summary>
    public enum AchievementType
    {
        // Saved totals
        WILD_WEST,
        EASTERN_TRAVELS,
        LEAGUE_LOVE,
        INSIDE_MAN,
        NIGHT_NIGHT,
        POSTERIZE,
        MAKE_IT_RAIN,
        CLUTCH,
        DROPPING_DIMES,
        LOB_CITY,
        NOT_IN_MY_HOUSE,
        FAKE,
        CRASH_THE_BOARDS,
        MADE_IT_TO_THE_LEAGUE,
        COURT_ENTHUSIAST,
        BEAST_OF_THE_EAST,
        BEST_IN_THE_WEST,
        CHAMPIONSHIP_RING,
        PLAYERS_ONLY,
        CLEAN_SWEEP,

        // Single events, from TAKE_THE_LEAD on (AchievementsManager.checkAchievements counts on it)
        TAKE_THE_LEAD,
        OT,
        BALLIN,
        HOT_HANDS,
        BACKCOURT_BUCKET,
        TRIPLE_DOUBLE,
        TEAM_SPIRIT,
        BLOWOUT,
        FEELING_FRESH,
        BRAND_NEW
    }
}
